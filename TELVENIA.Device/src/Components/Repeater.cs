/*
 * Repeater component that keeps a one-byte parent id of its own. The id is raised as a property
 * change when it differs, sorts repeaters against any other IParent, and is written to and read
 * back from serialization under "ParentId".
 */
using System;
using System.Runtime.Serialization;
using QuaraTro.SystemDefs.TELVENIA;

namespace TELVENIA.Device.Components
{
    /// <summary>
    /// A repeater: a parent of the radio tree below the central. Base.UpdateParentIds numbers the
    /// repeaters by level.
    /// </summary>
    [Serializable]
    [TypeCode(TypeCodes.Components.Repeater, TypeCodes.Components.RepeaterLight, TypeCodes.Components.RepeaterMains)]
    public class Repeater : Component, IParent, IComparable
    {
        private byte _parentId;

        public Repeater()
        {
        }

        public byte ParentId
        {
            get { return _parentId; }
            set
            {
                // Setting the same id again raises no change notification, so re-applying a
                // numbering does not disturb listeners.
                if (_parentId == value)
                    return;
                _parentId = value;
                RaisePropertyChanged("ParentId");
            }
        }

        public int CompareTo(object obj)
        {
            // Anything that is not an IParent, including null, returns 1, so this repeater sorts
            // after it.
            IParent ip = obj as IParent;
            if (ip == null)
                return 1;
            return ParentId.CompareTo(ip.ParentId);
        }

        protected Repeater(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Must read the same key that GetObjectData writes.
            _parentId = info.GetByte("ParentId");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ParentId", _parentId);
        }
    }
}
