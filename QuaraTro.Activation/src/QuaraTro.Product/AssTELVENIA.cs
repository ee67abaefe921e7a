/*
 * Describes the product as one object whose four editions are built once per instance from three
 * static feature arrays: Light gets the base list, Home adds five entries to Light's, Full gets
 * the complete list, and Admin adds "admin" to Full's. The constructor fills the product's custom
 * attributes with fresh random bytes, so each AssTELVENIA instance carries different values. The
 * icon and logo are read from embedded resources through OpenResource, which LoadImage wraps;
 * QuaraTroOEM also calls LoadImage for its logo. Most of the other properties return constants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using QuaraTro.OEM;
using QuaraTro.SystemDefs.TELVENIA;

namespace QuaraTro.Product
{
    /// <summary>
    /// The product TELVENIA Assistant with its editions Light, Home, Full and Admin. Ids, names,
    /// demo length, feature sets and the update location are product decisions that the repo does
    /// not hold; the values here are plain choices (see README). The vendor's admin password hash
    /// and TOTP secret are not in the repo either: they are random bytes made at each start that
    /// nobody holds, and there is no temporary activation secret, so neither login can be passed.
    /// </summary>
    public class AssTELVENIA : IProduct
    {
        /// <summary>
        /// Every feature the program tests for, except "admin" and the home restriction
        /// "enforce.home".
        /// </summary>
        private static readonly string[] sFullFeatures =
        {
            "installer", "config.agroups", "config.greset", "config.srd", "config.srd.buzzers",
            "config.iom.output", "connection.fancy", "context.analyzer", "context.replace",
            "maintenance", "maintenance.commcheck", "maintenance.testalarm", "service.cgscan",
            "service.signalhistory", "operationjournal", "params.advanced", "sop.advanced",
            "radio.stoptraffic", "help.webupdate", "print.participants", "print.participants.status",
            "print.complete", "print.topology", "print.topology.image", "print.projectdata",
            "print.parameter"
        };

        /// <summary>
        /// The smallest set, seven features; Home is built on top of it.
        /// </summary>
        private static readonly string[] sLightFeatures =
        {
            "maintenance", "maintenance.testalarm", "operationjournal", "help.webupdate",
            "print.participants", "print.projectdata", "print.parameter"
        };

        /// <summary>
        /// Static field initializers run in textual order, so this array must stay below
        /// sLightFeatures. Declared above it, Concat would be handed null. The result has 7 + 5 =
        /// 12 entries.
        /// </summary>
        private static readonly string[] sHomeFeatures = sLightFeatures.Concat(new[]
        {
            "enforce.home", "config.srd", "config.srd.buzzers", "print.participants.status", "print.topology"
        }).ToArray();

        private readonly IOEM oem = new QuaraTroOEM();
        private readonly Icon icon = new Icon(OpenResource("Blank.ico"));
        /// <summary>
        /// MainLogo and MainLogoHA both return this one Image instance.
        /// </summary>
        private readonly Image logo = LoadImage("Blank.png");
        /// <summary>
        /// Each edition is created once per product, so LightEdition and the other edition
        /// properties return the same objects that appear in Editions.
        /// </summary>
        private readonly IEdition light = new EditionLight();
        private readonly IEdition home = new EditionHome();
        private readonly IEdition full = new EditionFull();
        private readonly IEdition admin = new EditionAdmin();
        private readonly Dictionary<string, object> customAttributes = new Dictionary<string, object>();

        public AssTELVENIA()
        {
            // Twenty bytes is the length of a SHA-1 digest. The random values are drawn again for
            // every AssTELVENIA instance.
            customAttributes["admin_password_sha1"] = RandomBytes(20);
            customAttributes["admin_totp_secret"] = RandomBytes(20);
        }

        public int Id
        {
            get { return 1; }
        }

        public string FullName
        {
            get { return "Assistant TELVENIA"; }
        }

        public string ShortName
        {
            get { return "AssTELVENIA"; }
        }

        public string FileExtension
        {
            get { return "telvenia"; }
        }

        public IOEM OEM
        {
            get { return oem; }
        }

        public Icon Icon
        {
            get { return icon; }
        }

        public Image MainLogo
        {
            get { return logo; }
        }

        public Image MainLogoHA
        {
            get { return logo; }
        }

        public List<IEdition> Editions
        {
            // Builds a fresh list on each call, in the order Light, Home, Full, Admin. Changing
            // the list leaves the product untouched, but the edition objects in it are shared.
            get { return new List<IEdition> { light, home, full, admin }; }
        }

        public IEdition LightEdition
        {
            get { return light; }
        }

        public IEdition HomeEdition
        {
            get { return home; }
        }

        public IEdition FullEdition
        {
            get { return full; }
        }

        public IEdition AdminEdition
        {
            get { return admin; }
        }

        public string UpdateInfoProductName
        {
            get { return "AssTELVENIA"; }
        }

        /// <summary>
        /// The vendor's update server is unknown: updates are looked for on this machine.
        /// </summary>
        public string UpdateURL
        {
            get { return "http://127.0.0.1:8088/update/"; }
        }

        public string UpdateInfoFilename
        {
            get { return "updateinfo.txt"; }
        }

        public IDictionary<string, object> CustomAttributes
        {
            get { return customAttributes; }
        }

        internal static Image LoadImage(string name)
        {
            using (var stream = OpenResource(name))
            {
                // Copying into a new Bitmap lets the stream be disposed: an Image from
                // Image.FromStream needs its stream open for as long as it lives.
                return new Bitmap(Image.FromStream(stream));
            }
        }

        private static Stream OpenResource(string name)
        {
            // For "Blank.png" the full resource name is "QuaraTro.Product.Blank.png".
            // GetManifestResourceStream returns null when no resource of that name is embedded.
            return typeof(AssTELVENIA).Assembly.GetManifestResourceStream("QuaraTro.Product." + name);
        }

        private static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            // RNGCryptoServiceProvider fills the array with cryptographically strong random bytes
            // and is disposed right after.
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// The common part of the editions.
        /// </summary>
        public abstract class Edition : IEdition
        {
            /// <summary>
            /// Each edition instance gets its own dictionary, seeded with the default device type.
            /// </summary>
            private readonly Dictionary<string, object> customAttributes = new Dictionary<string, object>
            {
                { "default_device_type", TypeCodes.Central.QuaraTro }
            };

            protected Edition(string name, int id, IEnumerable<string> features, int demoDays, bool allowTemporaryActivation)
            {
                Name = name;
                ID = id;
                // ToList copies the sequence, so the edition keeps its own list apart from the
                // static arrays.
                Features = features.ToList();
                // A demo length of 0 gives DemoAvailable false and a zero DemoLength; 30 gives
                // true and 30 days.
                DemoAvailable = demoDays > 0;
                DemoLength = TimeSpan.FromDays(demoDays);
                AllowTemporaryActivation = allowTemporaryActivation;
            }

            public string Name { get; private set; }

            public int ID { get; private set; }

            public List<string> Features { get; private set; }

            public bool DemoAvailable { get; private set; }

            public TimeSpan DemoLength { get; private set; }

            public bool AllowTemporaryActivation { get; private set; }

            public IDictionary<string, object> CustomAttributes
            {
                get { return customAttributes; }
            }

            /// <summary>
            /// Lets an edition shown as plain text, for example in a list, read as its name, such
            /// as "Home".
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        public class EditionLight : Edition
        {
            public const string EditionName = "Light";

            /// <summary>
            /// Id 1, no demo, temporary activation allowed.
            /// </summary>
            public EditionLight() : base(EditionName, 1, sLightFeatures, 0, true)
            {
            }
        }

        public class EditionHome : Edition
        {
            public const string EditionName = "Home";

            /// <summary>
            /// Id 2, with a 30-day demo and temporary activation allowed.
            /// </summary>
            public EditionHome() : base(EditionName, 2, sHomeFeatures, 30, true)
            {
            }
        }

        public class EditionFull : Edition
        {
            public const string EditionName = "Full";

            public EditionFull() : base(EditionName, 3, sFullFeatures, 30, true)
            {
            }
        }

        public class EditionAdmin : Edition
        {
            public const string EditionName = "Admin";

            /// <summary>
            /// Id 4: the 26 full features plus "admin" makes 27. It has no demo and does not allow
            /// temporary activation.
            /// </summary>
            public EditionAdmin() : base(EditionName, 4, sFullFeatures.Concat(new[] { "admin" }), 0, false)
            {
            }
        }
    }
}
