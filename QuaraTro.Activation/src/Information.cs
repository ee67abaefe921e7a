/*
 * Holds one activation record (registration, computer and activation keys, product, edition, owner
 * name and company) and reads and writes it in a registry key under the current user. KeysMatch is
 * decided once in the constructor by verifying the activation key against the other keys. The
 * constructor for an unactivated product attaches a Demo unless bypass is set, and such an
 * instance cannot be saved. The W5_3_or_older layout keeps one record per product. Newer versions
 * keep one subkey per computer-key string, plus the MAC and disk id in Base64, and loading falls
 * back to a stored record whose disk id or MAC still matches. Computer keys for this machine are
 * cached per activation version in a static dictionary.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Linq;
using QuaraTro.OEM;
using QuaraTro.Product;

namespace QuaraTro.Activation
{
    /// <summary>
    /// This simple class stores activation information.
    /// </summary>
    public class Information
    {
        #region constants

        /// <summary>
        /// These are registry value names. The last two hold the Base64 MAC and disk id bytes,
        /// which are only written for versions newer than W5_3_or_older.
        /// </summary>
        const string cRegistryRegistrationKey = "RegistrationKey";
        const string cRegistryComputerKey = "ComputerKey";
        const string cRegistryActivationKey = "ActivationKey";
        const string cRegistryName = "Name";
        const string cRegistryCompany = "Company";
        const string cRegistryEdition = "Edition";
        const string cRegistryMACAddress = "mid";
        const string cRegistryDiskId = "did";

        #endregion

        /// <summary>
        /// Created on first use by GetRealComputerKey, and shared by all instances for the lifetime
        /// of the process.
        /// </summary>
        static Dictionary<ActivationVersion, ComputerKey> sRealComputerKeys;

        /// <summary>
        /// Builds a record for an activated product. Product is taken from the registration key, so
        /// rk must not be null here.
        /// </summary>
        public Information(RegistrationKey rk, ComputerKey ck, ActivationKey ak, IEdition ed,
            string name, string comp, ActivationVersion version)
        {
            ConstructorCommon(rk, ck, ak, rk.Product, ed, name, comp, false, version, false);
        }

        /// <summary>
        /// Builds a record for a product that is not activated. With no keys, KeysMatch is false,
        /// and a Demo is attached unless bypass is true.
        /// </summary>
        public Information(IProduct prod, IEdition ed, ActivationVersion version, bool bypass)
        {
            ConstructorCommon(null, null, null, prod, ed, string.Empty, string.Empty, !bypass, version, bypass);
        }

        /// <summary>
        /// Every property that Demo reads (Edition, Product, Version) is assigned before new
        /// Demo(this) runs. KeysMatch short-circuits to false when any key is null, so Verify is
        /// only reached with all three keys present.
        /// </summary>
        void ConstructorCommon(RegistrationKey rk, ComputerKey ck, ActivationKey ak, IProduct prod, IEdition ed,
            string name, string comp, bool demo, ActivationVersion version, bool bypass)
        {
            RegistrationKey = rk;
            ComputerKey     = ck;
            ActivationKey   = ak;
            Product         = prod;
            Edition         = ed;
            Name            = name;
            Company         = comp;
            Version         = version;
            KeysMatch       = (rk != null) && (ck != null) && (ak != null) &&
                ak.Verify(new ActivationData(rk, ck, ed, Version));

            if (demo)
            {
                Demo = new Demo(this);
            }

            Bypass = bypass;
        }

        #region registry/filesystem I/O code

        static string getRegistryKeyPath(IProduct product)
        {
            return string.Format("Software\\{0}\\AssistantTELVENIA\\Activation", product.OEM.Name);
        }

        /// <summary>
        /// In newer versions the subkey is named after this machine's computer key, so reads and
        /// writes always use the current machine's key, whatever key an instance carries.
        /// </summary>
        static string getRegistryKeyName(IProduct product, ActivationVersion version)
        {
            if (version == ActivationVersion.W5_3_or_older)
            {
                return string.Format("Software\\{0}\\{1}\\Activation", product.OEM.Name, product.ShortName);
            }
            else
            {
                var ck = GetRealComputerKey(version);
                return string.Format("{0}\\{1}", getRegistryKeyPath(product), ck.ToString());
            }
        }

        public static Information FromRegistry(ActivationVersion version)
        {
            return FromRegistry(Global.Get(), version);
        }

        /// <summary>
        /// Returns null when the registry key is absent. A missing Edition value, or one that is
        /// not a DWORD, makes the (int) unboxing throw instead.
        /// </summary>
        public static Information FromRegistry(IProduct product, ActivationVersion version)
        {
            ComputerKey ck = GetRealComputerKey(version);
            string sck = ck.ToString();

            if (version == ActivationVersion.W5_3_or_older)
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(getRegistryKeyName(product, version));

                if (rk == null)
                {
                    return null;
                }

                string srk = (string)rk.GetValue(cRegistryRegistrationKey);
                string sck1 = (string)rk.GetValue(cRegistryComputerKey);
                string sak = (string)rk.GetValue(cRegistryActivationKey);
                string sname = (string)rk.GetValue(cRegistryName);
                string scomp = (string)rk.GetValue(cRegistryCompany);
                int sedition = (int)rk.GetValue(cRegistryEdition);

                RegistrationKey registrationKey = new RegistrationKey(srk);
                ComputerKey computerKey1 = new ComputerKey(sck1, null, null);
                ActivationKey activationKey = new ActivationKey(sak);
                // An unknown edition ID resolves to the product's LightEdition rather than
                // failing.
                IEdition edition = GetEditionFromID(registrationKey.Product, sedition);

                // A mismatch is only logged. The record is returned with the real key, so
                // KeysMatch decides validity by verifying against this machine's key.
                if (!sck1.Equals(sck))
                {
                    Console.WriteLine(string.Format("Activator: Registry computer key mismatch. Read {0} but actual key is {1}.", sck1, sck));
                }

                return new Information(registrationKey, ck, activationKey, edition, sname, scomp, version);
            }
            else
            {
                RegistryKey parent = Registry.CurrentUser.OpenSubKey(getRegistryKeyPath(product));
                if (parent == null)
                    return null;


                string[] ksubs = parent.GetSubKeyNames();
                // Tries first for a subkey named exactly after this machine's key, and accepts it
                // only if its stored ComputerKey value agrees with the name.
                if (ksubs.Contains<string>(sck))
                {
                    RegistryKey rk = parent.OpenSubKey(sck);
                    string srk = (string)rk.GetValue(cRegistryRegistrationKey);
                    string sck1 = (string)rk.GetValue(cRegistryComputerKey);
                    string sak = (string)rk.GetValue(cRegistryActivationKey);
                    string sname = (string)rk.GetValue(cRegistryName);
                    string scomp = (string)rk.GetValue(cRegistryCompany);
                    string smid = (string)rk.GetValue(cRegistryMACAddress);
                    string sdid = (string)rk.GetValue(cRegistryDiskId);
                    int sedition = (int)rk.GetValue(cRegistryEdition);
                    if (sck.Equals(sck1))
                    {
                        RegistrationKey registrationKey = new RegistrationKey(srk);
                        ComputerKey computerKey1 = new ComputerKey(sck1, sdid, smid);
                        ActivationKey activationKey = new ActivationKey(sak);
                        IEdition edition = GetEditionFromID(registrationKey.Product, sedition);

                        // Records saved before the MAC and disk id were stored get them from this
                        // machine. They are written under the same subkey, because
                        // getRegistryKeyName resolves to the current computer key.
                        if (smid == null || sdid == null)
                        {
                            RegistryKey rk1 = Registry.CurrentUser.CreateSubKey(getRegistryKeyName(product, version));
                            rk1.SetValue(cRegistryMACAddress, Convert.ToBase64String(ck.MACAddress), RegistryValueKind.String);
                            rk1.SetValue(cRegistryDiskId, Convert.ToBase64String(ck.DiskId), RegistryValueKind.String);
                        }
                        return new Information(registrationKey, ck, activationKey, edition, sname, scomp, version);
                    }
                    else
                    {
                        Console.Write("Stored computer key {0} does not match real computer key {1}.", sck1, sck);
                    }
                }


                // In case of slight changes made to the computer configuration (disk serial number, MAC address)
                // search for more stored activations on this computer; if found, check whether it has/must use
                // this disk serial number or MAC address; and check whether the adjusted computer key sequence
                // is the same as the one used to store the activation; if all is good, return the candidate
                // activation.
                foreach (string ksub in parent.GetSubKeyNames())
                {
                    // The fallback scans every subkey, including the exact match already rejected
                    // above.
                    RegistryKey rk = parent.OpenSubKey(ksub);

                    string srk = (string)rk.GetValue(cRegistryRegistrationKey);
                    string sck1 = (string)rk.GetValue(cRegistryComputerKey);
                    string sak = (string)rk.GetValue(cRegistryActivationKey);
                    string sname = (string)rk.GetValue(cRegistryName);
                    string scomp = (string)rk.GetValue(cRegistryCompany);
                    string smid = (string)rk.GetValue(cRegistryMACAddress);
                    string sdid = (string)rk.GetValue(cRegistryDiskId);
                    int sedition = (int)rk.GetValue(cRegistryEdition);

                    RegistrationKey registrationKey = new RegistrationKey(srk);
                    ComputerKey computerKey1 = new ComputerKey(sck1, sdid, smid);
                    ActivationKey activationKey = new ActivationKey(sak);
                    IEdition edition = GetEditionFromID(registrationKey.Product, sedition);
                    Console.WriteLine("Activation found for computer key: {0}, MAC {1}, DiskId {2}", sck1,
                        computerKey1.MACAddress == null ? "-" : String.Join(" ", computerKey1.MACAddress.Select(b => b.ToString("X2"))),
                        computerKey1.DiskId == null ? "-" : String.Join(" ", computerKey1.DiskId.Select(b => b.ToString("X2"))));
                    // Needs both stored parts and at least one equal to this machine's. The key
                    // rebuilt from the stored parts must also reproduce the stored key string.
                    // Example: after a network adapter change, the disk id still matches, the key
                    // rebuilt from the stored values equals the stored key, and the record is
                    // accepted.
                    if (computerKey1.DiskId != null && computerKey1.MACAddress != null)
                    {
                        if (computerKey1.DiskId.SequenceEqual(ck.DiskId) ||
                            computerKey1.MACAddress.SequenceEqual(ck.MACAddress))
                        {
                            Console.WriteLine("Activation disk ID or MAC address match current computer key");
                            var adjck = new ComputerKey(version, computerKey1.DiskId, computerKey1.MACAddress);
                            var adjsck = adjck.ToString();
                            Console.WriteLine("Adjusted computer key with forced disk ID and MAC address is {0}", adjsck);
                            if (adjsck.Equals(sck1))
                            {
                                Console.WriteLine("Accepting activation");
                                // Returns the stored computer key rather than the current one, so
                                // the activation key is verified against the key it was issued
                                // for.
                                return new Information(registrationKey, computerKey1, activationKey, edition, sname, scomp, version);
                            }
                        }
                    }
                }

                Console.WriteLine("No valid stored activation found.");
                return null;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for demo instances and incomplete records. It returns
        /// silently if the key cannot be created.
        /// </summary>
        public void ToRegistry()
        {
            if (this.Demo != null)
            {
                throw new InvalidOperationException();
            }
            if (this.RegistrationKey == null || this.ComputerKey == null || this.ActivationKey == null ||
                this.Product == null || this.Edition == null)
            {
                throw new InvalidOperationException();
            }

            RegistryKey rk = Registry.CurrentUser.CreateSubKey(getRegistryKeyName(this.Product, this.Version));

            if (rk == null)
            {
                return;
            }

            rk.SetValue(cRegistryRegistrationKey, this.RegistrationKey.ToString(), RegistryValueKind.String);
            rk.SetValue(cRegistryComputerKey, this.ComputerKey.ToString(), RegistryValueKind.String);
            rk.SetValue(cRegistryActivationKey, this.ActivationKey.ToString(), RegistryValueKind.String);
            // The edition is stored as a DWORD ID, matching the (int) casts used when reading.
            rk.SetValue(cRegistryEdition, GetEditionID(this.Product, this.Edition), RegistryValueKind.DWord);
            rk.SetValue(cRegistryName, this.Name, RegistryValueKind.String);
            rk.SetValue(cRegistryCompany, this.Company, RegistryValueKind.String);

            if (Version != ActivationVersion.W5_3_or_older)
            {
                rk.SetValue(cRegistryMACAddress, Convert.ToBase64String(ComputerKey.MACAddress), RegistryValueKind.String);
                rk.SetValue(cRegistryDiskId, Convert.ToBase64String(ComputerKey.DiskId), RegistryValueKind.String);
            }
        }

        #endregion

        /// <summary>
        /// Determines the ID of te given edition.
        /// </summary>
        /// <param name="edition">Edition.</param>
        /// <returns>Edition ID.</returns>
        public static int GetEditionID(IProduct product, IEdition edition)
        {
            return edition.ID;
        }

        /// <summary>
        /// Determines the edition from the given ID.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="id">Edition ID.</param>
        /// <returns>Edition.</returns>
        public static IEdition GetEditionFromID(IProduct product, int id)
        {
            // Returns the first edition with an equal ID. An unknown ID gives LightEdition.
            foreach (IEdition edition in product.Editions)
            {
                if (edition.ID == id)
                {
                    return edition;
                }
            }
            return product.LightEdition;
        }

        /// <summary>
        /// Repeated loads and saves see the same key for a version because the first computed value
        /// is reused.
        /// </summary>
        static ComputerKey GetRealComputerKey(ActivationVersion a_version)
        {
            // Initialize a cache for computer keys first, if none exists already
            if (sRealComputerKeys == null)
            {
                sRealComputerKeys = new Dictionary<ActivationVersion, ComputerKey>();
            }

            // If we have cached a computer key, use it
            if (sRealComputerKeys.ContainsKey(a_version))
            {
                return sRealComputerKeys[a_version];
            }

            // Otherwise let's calculate it and save it for future use
            ComputerKey ck = new ComputerKey(a_version, null, null);
            sRealComputerKeys[a_version] = ck;

            return ck;
        }

        /// <summary>
        /// Gets the registration key.
        /// </summary>
        public RegistrationKey RegistrationKey { get; private set; }

        /// <summary>
        /// Gets the computer key.
        /// </summary>
        public ComputerKey ComputerKey { get; private set; }

        /// <summary>
        /// Gets the activation key.
        /// </summary>
        public ActivationKey ActivationKey { get; private set; }

        /// <summary>
        /// Gets the product.
        /// </summary>
        public IProduct Product { get; private set; }

        /// <summary>
        /// Gets the activated edition.
        /// The registration key can be assumed to be valid,
        /// but the activation key could be invalid. Use KeysMatch
        /// to determine whether they match.
        /// </summary>
        public IEdition Edition { get; private set; }

        /// <summary>
        /// True when activation is valid.
        /// </summary>
        public bool KeysMatch { get; private set; }

        /// <summary>
        /// When Edition represents a demo, this property
        /// contains demo state information.
        /// </summary>
        public Demo Demo { get; private set; }

        /// <summary>
        /// The registered owner name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The registered owner company name.
        /// </summary>
        public string Company { get; private set; }

        /// <summary>
        /// Determines which version of activation algorithm and data
        /// is used. Version W5.3 is used in all Assistant versions
        /// before W5.4, and the new one in Assistant W5.4 and later.
        /// </summary>
        public ActivationVersion Version { get; private set; }

        /// <summary>
        /// True, when no activation has been required for the application start,
        /// i.e. it has been bypassed.
        /// </summary>
        public bool Bypass { get; private set; }
    }
}
