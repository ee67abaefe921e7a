using System;
using System.Runtime.Serialization;

namespace TELVENIA.Device
{
    /// <summary>
    /// The "not assigned" entry of the parent lists (Base.AllParents). A component given it as
    /// parent has no parent.
    /// </summary>
    [Serializable]
    public class NullParent : Component, IParent
    {
        public NullParent()
        {
        }

        protected NullParent(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        protected override string FormatFullName()
        {
            return Strings.NullParentFullName;
        }

        public override bool Reachable
        {
            get { return false; }
        }

        public byte ParentId
        {
            get { return 0xFF; }
            set { }
        }

        public int CompareTo(object obj)
        {
            return obj is NullParent ? 0 : -1;
        }
    }
}
