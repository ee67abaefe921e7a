using System;
using System.ComponentModel;

namespace TELVENIA.Device
{
    /// <summary>
    /// A zone of the project: the base of PhysicalZone and VirtualZone. Types.Zone is its one-byte
    /// wire form.
    /// </summary>
    [Serializable]
    public abstract class Zone : INotifyPropertyChanged, IComparable
    {
        private readonly int _id;
        private readonly int _maxPoints;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected Zone(int id)
            : this(id, -1)
        {
        }

        /// <summary>
        /// maxPoints -1 means no limit of its own.
        /// </summary>
        protected Zone(int id, int maxPoints)
        {
            _id = id;
            _maxPoints = maxPoints;
        }

        public int Id
        {
            get { return _id; }
        }

        public int MaxPoints
        {
            get { return _maxPoints; }
        }

        public abstract string Name { get; set; }

        public abstract string ShortName { get; }

        public virtual string FullName
        {
            get { return string.Format("({0}) {1}", ShortName, Name); }
        }

        public virtual string IndentedName
        {
            get { return Name; }
        }

        /// <summary>
        /// The zone itself: the value member of the zone drop-downs.
        /// </summary>
        public Zone Self
        {
            get { return this; }
        }

        protected void RaisePropertyChanged(string info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(info));
        }

        public int CompareTo(object obj)
        {
            var other = obj as Zone;
            return other == null ? 1 : _id.CompareTo(other._id);
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
