using System;

namespace QuaraTro.Connection.Data
{
    /// <summary>
    /// The entry that stands for no device; its stream reads nothing and writes nowhere.
    /// </summary>
    [Serializable]
    public class Null : ConnectionData, IEquatable<Null>
    {
        public Null()
        {
            Name = Strings.NullConnectionName;
        }

        public override Stream.Connection GetStream()
        {
            return new Stream.Null(this);
        }

        public override Stream.Connection TryGetStream()
        {
            return GetStream();
        }

        /// <summary>
        /// All Null entries are the same.
        /// </summary>
        public bool Equals(Null other)
        {
            return other != null;
        }

        public override bool Equals(ConnectionData other)
        {
            return other is Null;
        }
    }
}
