// Stands in for OtpSharp (not served): the TOTP members the program calls, handed on to the served
// Otp.NET (RFC 6238: HMAC-SHA-1, 30-second steps, 6 digits, the defaults of both libraries).
namespace OtpSharp
{
    /// <summary>
    /// A secret key held in memory.
    /// </summary>
    public class InMemoryKey
    {
        internal readonly OtpNet.InMemoryKey Key;

        public InMemoryKey(byte[] key)
        {
            Key = new OtpNet.InMemoryKey(key);
        }
    }

    /// <summary>
    /// Time-based one-time passwords for a secret key.
    /// </summary>
    public class Totp
    {
        private readonly OtpNet.Totp totp;

        public Totp(InMemoryKey secretKey)
        {
            totp = new OtpNet.Totp(secretKey.Key);
        }

        /// <summary>
        /// The code for the current time step (UTC).
        /// </summary>
        public string ComputeTotp()
        {
            return totp.ComputeTotp();
        }

        /// <summary>
        /// The seconds left in the current time step.
        /// </summary>
        public int RemainingSeconds()
        {
            return totp.RemainingSeconds();
        }
    }
}
