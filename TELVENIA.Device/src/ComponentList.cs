using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QuaraTro.Utilities;
using TELVENIA.Device.Components;
using TELVENIA.Device.Types;

namespace TELVENIA.Device
{
    /// <summary>
    /// The components of a device (the central first), with the views its users ask for and the
    /// lookup by log id. Adding more ordinary components than MaxComponents or more repeaters
    /// than MaxRepeaters is refused.
    /// </summary>
    [Serializable]
    public class ComponentList : SerializableBindingList<Component>
    {
        private readonly Base _device;
        private uint _maxComponents;
        private uint _maxRepeaters;
        [NonSerialized]
        private Dictionary<LogId, Component> _logIdDict;

        public ComponentList(Base device, List<Component> components, uint maxComponents, uint maxRepeaters)
        {
            _device = device;
            _maxComponents = maxComponents;
            _maxRepeaters = maxRepeaters;
            foreach (Component c in components)
                Add(c);
        }

        public uint MaxComponents
        {
            get { return _maxComponents; }
            set { _maxComponents = value; }
        }

        public uint MaxRepeaters
        {
            get { return _maxRepeaters; }
            set { _maxRepeaters = value; }
        }

        /// <summary>
        /// The components that are not parents.
        /// </summary>
        public IEnumerable<Component> Ordinary
        {
            get { return this.Where(c => !c.IsParent); }
        }

        /// <summary>
        /// Everything except the central.
        /// </summary>
        public IEnumerable<Component> Participants
        {
            get { return this.Where(c => !(c is CentralComponent)); }
        }

        public IEnumerable<Repeater> Repeaters
        {
            get { return this.OfType<Repeater>(); }
        }

        /// <summary>
        /// The central and the repeaters.
        /// </summary>
        public IEnumerable<IParent> Parents
        {
            get { return this.OfType<IParent>(); }
        }

        /// <summary>
        /// The parents that have a place in the tree: the central and the repeaters with a parent.
        /// </summary>
        public IEnumerable<IParent> AssignedParents
        {
            get { return Parents.Where(p => p is CentralComponent || p.Parent != null); }
        }

        public IEnumerable<Component> GetChildren(IParent parent)
        {
            return this.Where(c => ReferenceEquals(c.Parent, parent));
        }

        /// <summary>
        /// The component with the log id, or null.
        /// </summary>
        public Component this[LogId id]
        {
            get
            {
                if (_logIdDict == null)
                    UpdateLogIdDict();
                Component comp;
                return _logIdDict.TryGetValue(id, out comp) ? comp : null;
            }
        }

        public bool Contains(LogId id)
        {
            return this[id] != null;
        }

        public void UpdateLogIdDict()
        {
            var dict = new Dictionary<LogId, Component>();
            foreach (Component c in this)
                dict[new LogId(c.Id)] = c;
            _logIdDict = dict;
        }

        public void ClearExceptCentral()
        {
            foreach (Component c in this.Where(c => !(c is CentralComponent)).ToList())
                Remove(c);
        }

        protected override void InsertItem(int index, Component item)
        {
            if (item is Repeater && Repeaters.Count() >= _maxRepeaters)
                throw new InvalidOperationException(Strings.ErrorMaximumRepeatersReached);
            if (!item.IsParent && Ordinary.Count() >= _maxComponents)
                throw new InvalidOperationException(Strings.ErrorMaximumParticipantsReached);
            if (item.Device == null)
                item.Device = _device;
            base.InsertItem(index, item);
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged || (e.PropertyDescriptor != null && e.PropertyDescriptor.Name == "Id"))
                _logIdDict = null;
            base.OnListChanged(e);
        }
    }
}
