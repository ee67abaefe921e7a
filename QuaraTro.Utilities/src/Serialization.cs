using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// Stores [Serializable] objects (lists of subclasses included) as a string, e.g. in the
    /// application settings.
    /// </summary>
    public static class Serialization
    {
        public static string SerializeToString<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static T Deserialize<T>(string text)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(text)))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
