namespace QuaraTro.Activation
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;

    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.Crypto.Signers;
    using Org.BouncyCastle.OpenSsl;
    using Org.BouncyCastle.Security;

    using QuaraTro.Utilities;

    /// <summary>
    /// The activation key.
    /// </summary>
    public class ActivationKey
    {
        /// <summary>
        /// The key length.
        /// </summary>
        private const int KeyLength = 28;

        /// <summary>
        /// The PEM reader
        /// </summary>
        private static readonly PemReader PemReader = 
            new PemReader(new StringReader(Resources.ActivationEllipticParameters));

        /// <summary>
        /// The public parameters.
        /// </summary>
        private static readonly ECPublicKeyParameters PublicParams =
            PemReader.ReadObject() as ECPublicKeyParameters;

        /// <summary>
        /// The regular expression used to validate an activation key string.
        /// </summary>
        private static readonly Regex ReValid =
            new Regex(@"^(?:([A-Fa-f0-9]{8})(?:-?)){7}$", RegexOptions.Compiled);

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationKey"/> class.
        /// </summary>
        /// <param name="key">
        /// The activation key string.
        /// </param>
        public ActivationKey(string key)
        {
            // The string must be seven groups of eight hex digits, dashes optional, so a valid
            // string always yields 28 bytes.
            this.Key = ToBytes(key);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationKey"/> class.
        /// </summary>
        /// <param name="key">
        /// The activation byte array.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Thrown when the key length is invalid.
        /// </exception>
        public ActivationKey(byte[] key)
        {
            // Verify splits the key into two equal halves for r and s, so any other length would
            // misalign the signature.
            if (key.Length != KeyLength)
            {
                throw new ArgumentException(string.Format(Strings.InvalidKeyLength, KeyLength, key.Length));
            }

            this.Key = key;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationKey"/> class.
        /// </summary>
        /// <param name="activationData">
        /// The activation data.
        /// </param>
        /// <param name="ecPrivateKey">
        /// The EC PEM private key.
        /// </param>
        public ActivationKey(ActivationData activationData, string ecPrivateKey)
        {
            var reader = new PemReader(new StringReader(ecPrivateKey));
            var pair = reader.ReadObject() as Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair;
            if (pair == null)
            {
                throw new ArgumentException();
            }

            var prv = pair.Private as ECPrivateKeyParameters;
            var rnd = new SecureRandom();

            var sparams = new ParametersWithRandom(prv, rnd);

            var signer = new ECDsaSigner();
            signer.Init(true, sparams);

            // The signature is made with a fresh SecureRandom, so signing the same data twice
            // gives different keys; both verify.
            var rs = signer.GenerateSignature(activationData.Data);

            // Each of r and s is padded to 14 bytes so Verify can split the key at the middle.
            var key = new System.Collections.Generic.List<byte>();
            key.AddRange(rs[0].ToByteArray());
            // Zeros are inserted at the front, which keeps the big-endian value of r unchanged.
            while (key.Count < 14)
            {
                key.Insert(0, 0);
            }

            key.AddRange(rs[1].ToByteArray());

            // Padding for s goes in at index 14, ahead of the s bytes and after the padded r,
            // again keeping its value unchanged.
            while (key.Count < KeyLength)
            {
                key.Insert(14, 0);
            }

            this.Key = key.ToArray();
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public byte[] Key { get; set; }

        /// <summary>
        /// Verifies the activation data with the key.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// True if the key is valid; otherwise false.
        /// </returns>
        public bool Verify(ActivationData data)
        {
            var signer = new ECDsaSigner();
            signer.Init(false, PublicParams);
            // The first half holds r and the second half holds s, matching the layout built by the
            // signing constructor.
            var r = new ArrayView<byte>(this.Key, 0, this.Key.Length / 2);
            var s = new ArrayView<byte>(this.Key, this.Key.Length / 2, this.Key.Length / 2);

            // BigInteger built from bytes is signed, so a half whose top bit is set reads as
            // negative and fails verification.
            return signer.VerifySignature(data.Data, new Org.BouncyCastle.Math.BigInteger(r.ToNewArray()), new Org.BouncyCastle.Math.BigInteger(s.ToNewArray()));
        }

        /// <summary>
        /// Converts the activation key to a string.
        /// </summary>
        /// <returns>
        /// The string representation of the key.
        /// </returns>
        public override string ToString()
        {
            var hex = string.Empty;
            // Each pass writes four bytes as eight hex digits; a 28-byte key gives seven groups
            // joined by six dashes.
            for (var i = 0; i < this.Key.Length; i += 4)
            {
                hex += string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", this.Key[i], this.Key[i + 1], this.Key[i + 2], this.Key[i + 3]);
                if (i < this.Key.Length - 4)
                {
                    hex += "-";
                }
            }

            return hex;
        }

        /// <summary>
        /// Converts an activation key string into a byte array.
        /// </summary>
        /// <param name="input">
        /// The activation key string.
        /// </param>
        /// <returns>
        /// The corresponding byte array.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// Thrown when the input is an invalid activation key string.
        /// </exception>
        public static byte[] ToBytes(string input)
        {
            var m = ReValid.Match(input);
            if (!m.Success)
            {
                throw new ArgumentException(Strings.InvalidActivationKeyString);
            }

            // Only the hex digits of each group are joined, so dashes, present or not, are dropped
            // before conversion.
            var valid =
                m.Groups[1].Captures.Cast<Capture>().Aggregate(string.Empty, (current, c) => current + c.Value);

            return Converter.HexStr2Bytes(valid);
        }

        /// <summary>
        /// Checks whether an input string is a valid activation key
        /// </summary>
        /// <param name="input">
        /// The input string.
        /// </param>
        /// <returns>
        /// True if the input is a valid activation key string; otherwise false.
        /// </returns>
        public static bool IsValid(string input)
        {
            return ReValid.Match(input).Success;
        }
    }
}
