using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WcsShare.DTO
{
    /// <summary>
    /// Deep copies of [Serializable] objects through binary serialization; [NonSerialized]
    /// fields come back empty.
    /// </summary>
    public static class ObjectCopier
    {
        public static T Clone<T>(T source)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
