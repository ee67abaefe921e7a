using System;
using System.Security.Cryptography;

namespace QuaraTro.XPort
{
    /// <summary>
    /// The AES key of an XPort, made from its MAC address.
    /// </summary>
    public static class XPortAESKey
    {
        /// <summary>
        /// The key size in bits that AES connections use.
        /// </summary>
        public const int DefaultKeySize = 128;

        /// <summary>
        /// Makes the key of keySize bits: the first bytes of the SHA-256 hash of the MAC address.
        /// </summary>
        /// <param name="keySize">Key size in bits: 128, 192 or 256.</param>
        /// <param name="mac">The six bytes of the MAC address.</param>
        public static byte[] GenerateAESKey(int keySize, byte[] mac)
        {
            byte[] key = new byte[keySize / 8];
            using (var sha = SHA256.Create())
            {
                Array.Copy(sha.ComputeHash(mac), key, key.Length);
            }
            return key;
        }
    }
}
