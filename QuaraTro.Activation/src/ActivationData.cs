/*
 * Produces the byte string that an activation key is verified against. The four-argument
 * constructor concatenates the product id, the registration key bytes, the computer key bytes and
 * the edition id. For any version other than Original it appends a block of version-derived bytes.
 * It then stores the SHA-1 digest of that buffer in Data and keeps the raw buffer in UnhashedData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using QuaraTro.Product;

namespace QuaraTro.Activation
{
    public class ActivationData
    {
        public byte[] Data { get; set; }
        public byte[] UnhashedData { get; set; }

        /// <summary>
        /// Wraps existing bytes unchanged; UnhashedData stays null on this path.
        /// </summary>
        public ActivationData(byte[] data)
        {
            Data = data;
        }

        public ActivationData(RegistrationKey rk, ComputerKey ck, IEdition ed, ActivationVersion version)
        {
            List<byte> unhashed = new List<byte>();
            unhashed.AddRange(BitConverter.GetBytes(rk.Product.Id));
            unhashed.AddRange(rk.Key);
            unhashed.AddRange(ck.Key);
            int editionId = Information.GetEditionID(rk.Product, ed);
            unhashed.AddRange(BitConverter.GetBytes(editionId));
            // Original-version data ends at the edition id; only later versions append this block.
            if (version != ActivationVersion.Original)
            {
                unhashed.Add(34);
                unhashed.AddRange(BitConverter.GetBytes((uint)version));
                // C# applies & first, then ^, then |, so a version value of 1 gives 0x80000 |
                // 0x7FFFE = 0xFFFFE.
                unhashed.AddRange(BitConverter.GetBytes(((uint)version << 19) | ((uint)version & 0x7FFFF) ^ 0x7FFFF));
                unhashed.Add(131);
                unhashed.AddRange(BitConverter.GetBytes((uint)version * 317u));
            }
            UnhashedData = unhashed.ToArray();
            var cryptoTransformSHA1 = new SHA1CryptoServiceProvider();
            List<byte> hashed = new List<byte>(cryptoTransformSHA1.ComputeHash(UnhashedData));
            // SHA-1 output is 20 bytes, so ToString yields 40 hex characters.
            Data = hashed.ToArray();
        }

        public override string ToString()
        {
            // Each byte becomes two uppercase hex digits, in array order.
            return Data.Aggregate(string.Empty, (current, b) => current + string.Format("{0:X2}", b));
        }
    }
}
