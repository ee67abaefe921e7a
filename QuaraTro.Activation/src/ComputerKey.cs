namespace QuaraTro.Activation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;

    using QuaraTro.Utilities;

    /// <summary>
    /// Represents the computer key used for matching against the key generated for locking.
    /// </summary>
    public class ComputerKey : IEquatable<ComputerKey>
    {
        /// <summary>
        /// The length of the key, in bytes
        /// </summary>
        private const int KeyLength = 12;

        /// <summary>
        /// An array of bytes representing the key.
        /// </summary>
        public byte[] Key;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputerKey"/> class.
        /// </summary>
        /// <param name="version">The activation version being used</param>
        /// <param name="diskId">A, possibly empty, array of bytes containing the disk ID to use.</param>
        /// <param name="macAddress">A, possibly empty, array of bytes containing the MAC Address to use.</param>
        public ComputerKey(ActivationVersion version, byte[] diskId = null, byte[] macAddress = null)
        {
            var systemInformation = new SystemInformation(version, diskId, macAddress);
            
            // This isn't saved if its version 1 to match the original v9 behaviour
            if (version != ActivationVersion.V1)
            {
                this.DiskId = systemInformation.DiskId;
                this.MACAddress = systemInformation.MACAddress;
            }
            
            var sha = new SHA1CryptoServiceProvider();

            byte[] hashValue = sha.ComputeHash(systemInformation.ToArray());

            // SHA-1 yields 20 bytes and only the first KeyLength (12) are kept. Changing KeyLength
            // changes every generated key, and it must stay in step with the six four-digit groups
            // required by ReValid.
            var temp = new ArrayView<byte>(hashValue, 0, KeyLength);
            this.Key = temp.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputerKey"/> class.
        /// </summary>
        /// <param name="key">The string representation of the key.</param>
        /// <param name="diskId">A String that can be provided with the Computer Key with details about the disk ID. Will be ignored if not provided</param>
        /// <param name="macAddress">A String that can be provided with the Computer Key with details about the MAC Address. Will be ignored if not provided</param>
        /// <exception cref="System.ArgumentException">If the key length is incorrect.</exception>
        /// <exception cref="System.ArgumentException">If the input string could not be parsed as a Computer Key.</exception>
        public ComputerKey(string key, string diskId = null, string macAddress = null)
        {
            var bytes = ComputerKey.ToBytes(key);
            if (bytes.Length != KeyLength)
            {
                throw new ArgumentException(string.Format(Strings.InvalidKeyLength, KeyLength, bytes.Length));
            }
            else
            {
                this.Key = bytes;
            }

            // Both strings must be given. If only one is supplied, both are ignored. Invalid
            // Base64 throws FormatException.
            if (diskId != null && macAddress != null)
            {
                this.DiskId = Convert.FromBase64String(diskId);
                this.MACAddress = Convert.FromBase64String(macAddress);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputerKey"/> class.
        /// </summary>
        /// <param name="key">An array of bytes representing the key.</param>
        /// <param name="diskId">A, possibly empty, array of bytes containing the disk ID to use.</param>
        /// <param name="macAddress">A, possibly empty, array of bytes containing the MAC Address to use.</param>
        /// <exception cref="System.ArgumentException">If the key length is incorrect.</exception>
        public ComputerKey(byte[] key, byte[] diskId = null, byte[] macAddress = null)
        {
            if (key.Length != KeyLength)
            {
                throw new ArgumentException(string.Format(Strings.InvalidKeyLength, KeyLength, key.Length));
            }
            else
            {
                // The caller's array is stored as is, so later changes to it show up in Key.
                this.Key = key;
            }

            // Both arrays must be given, otherwise neither is recorded.
            if (diskId != null && macAddress != null)
            {
                this.DiskId = diskId;
                this.MACAddress = macAddress;
            }
        }

        /// <summary>
        /// Gets the Disk ID. If null no ID has been recorded.
        /// </summary>
        public byte[] DiskId { get; private set; }

        /// <summary>
        /// Gets the MAC address. If null no address has been recorded.
        /// </summary>
        public byte[] MACAddress { get; private set; }

        /// <summary>
        /// Returns the string representation of the computer Key. i.e. it groups the bytes in pairs
        /// separated by a hyphen
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            string temp = string.Empty;
            for (int i = 0; i < this.Key.Length; i += 2)
            {
                // Bytes are read in pairs, so Key must have an even length. A 12-byte key gives
                // six groups of four upper-case hex digits, 29 characters in all.
                temp += string.Format("{0:X2}{1:X2}", this.Key[i], this.Key[i + 1]);
                if (i < this.Key.Length - 2)
                {
                    temp += "-";
                }
            }

            return temp;
        }

        /// <summary>
        /// Converts a String into an array of bytes.
        /// </summary>
        /// <param name="input">The string to convert.</param>
        /// <returns>An array of bytes.</returns>
        /// <exception cref="System.ArgumentException">If the input could not be parsed.</exception>
        public static byte[] ToBytes(string input)
        {
            Match m = ReValid.Match(input);
            if (!m.Success)
            {
                throw new ArgumentException(Strings.InvalidComputerKeyString);
            }
            else
            {
                // Group 1 repeats, so Groups[1].Value would hold only the last group. The Captures
                // collection holds all six, and they are joined into one 24-character hex string.
                string temp = m.Groups[1].Captures.Cast<Capture>().Aggregate(string.Empty, (string current, Capture c) => current + c.Value);
                return Converter.HexStr2Bytes(temp);
            }
        }

        /// <summary>
        /// Returns true if the input string is a valid Computer Key.
        /// </summary>
        /// <param name="input">The string to test.</param>
        /// <returns>True if it is, false otherwise.</returns>
        public static bool IsValid(string input)
        {
            // A null input throws ArgumentNullException from Regex.Match instead of returning
            // false.
            return ReValid.Match(input).Success;
        }

        /// <summary>
        /// Compares this key to the one passed as an argument
        /// </summary>
        /// <param name="other">The other key to compare it to.</param>
        /// <returns><c>True</c> if they are the same, <c>false</c> otherwise.</returns>
        public bool Equals(ComputerKey other)
        {
            // Only Key is compared. DiskId and MACAddress play no part in equality.
            if (other == null)
            {
                return false;
            }

            if (other.Key == null)
            {
                return this.Key == null;
            }
            else
            {
                return other.Key.SequenceEqual(this.Key);
            }
        }

        /// <summary>
        /// The precompiled Regular Expression for validating ComputerKey strings.
        /// </summary>
        private static readonly Regex ReValid = new Regex("^(?:([A-Fa-f0-9]{4})(?:-?)){6}$", RegexOptions.Compiled);
    }
}
