using System.Collections.Generic;
using System.Drawing;
using QuaraTro.OEM;

namespace QuaraTro.Product
{
    /// <summary>
    /// A product: its names, editions, art, update location and the OEM that sells it.
    /// </summary>
    public interface IProduct
    {
        /// <summary>
        /// The product id, the first group (four digits) of every registration key.
        /// </summary>
        int Id { get; }

        string FullName { get; }

        /// <summary>
        /// The name used in the registry paths of W5.3 and older.
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// The project file extension, without the dot.
        /// </summary>
        string FileExtension { get; }

        IOEM OEM { get; }

        Icon Icon { get; }

        Image MainLogo { get; }

        /// <summary>
        /// The logo shown in home edition mode.
        /// </summary>
        Image MainLogoHA { get; }

        /// <summary>
        /// A new list of all editions on every call.
        /// </summary>
        List<IEdition> Editions { get; }

        IEdition LightEdition { get; }

        IEdition HomeEdition { get; }

        IEdition FullEdition { get; }

        IEdition AdminEdition { get; }

        string UpdateInfoProductName { get; }

        string UpdateURL { get; }

        string UpdateInfoFilename { get; }

        /// <summary>
        /// Product data by name, e.g. the admin login's password hash and TOTP secret.
        /// </summary>
        IDictionary<string, object> CustomAttributes { get; }
    }
}
