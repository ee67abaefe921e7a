using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using QuaraTro.Product;
using QuaraTro.Utilities;

namespace QuaraTro.Activation
{
    /// <summary>
    /// Represents a serial key for registration
    /// Key format:
    /// PPPP-KKKK-KKKK-KKKK-KKKK
    /// PPPP - product identifier
    /// KKKK - 8-byte random registration key in hexadecimal
    /// </summary>
    public class RegistrationKey
    {
        /// <summary>
        /// Key length in bytes
        /// </summary>
        const int KeyLength = 8;

        /// <summary>
        /// The raw key bytes.
        /// </summary>
        public byte[] Key;

        /// <summary>
        /// The product the key belongs to.
        /// </summary>
        public IProduct Product;

        /// <summary>
        /// RE used to validate input before ctor accepts it
        /// </summary>
        static readonly Regex ReValid = new Regex(
            "^([0-9]{4})-?(?:([A-Fa-f0-9]{4})(?:-?)){4}$",
            RegexOptions.Compiled);

        /// <summary>
        /// Generates a random key.
        /// </summary>
        /// <param name="product">Product for which the key is to be generated.</param>
        public RegistrationKey(IProduct product)
        {
            byte[] key = new byte[8];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(key);
            }

            this.ConstructorCommon(product, key);
        }

        /// <summary>
        /// Validates and accepts a key entered by the user
        /// </summary>
        /// <param name="key">Key</param>
        public RegistrationKey(string key)
        {
            // break the key into parts
            Match inputMatch = ReValid.Match(key);

            // Every hyphen is optional, so "1234-0A1B-2C3D-4E5F-6071" and "12340A1B2C3D4E5F6071"
            // both pass. The product part must be exactly 4 decimal digits.
            if (!inputMatch.Success)
            {
                throw new ArgumentException(Strings.InvalidRegistrationKeyString);
            }

            // regular expression grouping:
            // group 1: product ID (using integers for product identifiers now; 4-char strings were impractical)
            // group 2: key
            string strRawKey = inputMatch.Groups[2].Captures.Cast<Capture>().Aggregate(string.Empty,
                (String current, Capture c) => current + c.Value);

            // Group 2 repeats four times; joining its captures gives 16 hex digits, which become
            // the 8 key bytes.
            byte[] bytesKeyRaw = Converter.HexStr2Bytes(strRawKey); 
            // Leading zeros are dropped, e.g. "0042" gives 42; ToString pads the value back to
            // four digits.
            int productId = Convert.ToInt32(inputMatch.Groups[1].Captures[0].Value);

            this.ConstructorCommon(Global.GetById(productId), bytesKeyRaw);
        }

        /// <summary>
        /// Directly specifies product and raw key
        /// </summary>
        /// <param name="product">Product</param>
        /// <param name="key">Raw key</param>
        public RegistrationKey(IProduct product, byte[] key)
        {
            ConstructorCommon(product, key);
        }

        void ConstructorCommon(IProduct product, byte[] key)
        {
            // Every constructor passes through here, so Key always has exactly 8 bytes. The array
            // is stored by reference.
            if (key.Length != KeyLength)
            {
                throw new ArgumentException(string.Format(Strings.InvalidKeyLength, KeyLength, key.Length));
            }

            Key = key;
            Product = product;
        }

        /// <summary>
        /// Formats the registration key as a string.
        /// </summary>
        /// <returns>The registration key in its textual form.</returns>
        public override string ToString()
        {
            // Always hyphenated upper-case hex: product 42 with bytes 0A 1B 2C 3D 4E 5F 60 71
            // gives "0042-0A1B-2C3D-4E5F-6071". An ID above 9999 prints more than four digits and
            // no longer matches ReValid.
            string regKeyStr = string.Format("{0:0000}-", Product.Id);

            // Steps two bytes at a time, which relies on KeyLength being even.
            for (int i = 0; i < Key.Length; i += 2)
            {
                regKeyStr += string.Format("{0:X2}{1:X2}", Key[i], Key[i + 1]);
                if (i < Key.Length - 2)
                {
                    regKeyStr += "-";
                }
            }

            return regKeyStr;
        }

        /// <summary>
        /// Validates potential key for proper format
        /// </summary>
        /// <param name="input">Input to validate</param>
        /// <returns>True if it belongs to the expected format. False otherwise.</returns>
        public static bool IsValid(string input)
        {
            // Checks format only; the product ID is not looked up.
            return ReValid.Match(input).Success;
        }
    }
}
