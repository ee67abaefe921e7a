/*
 * A zone that belongs to a PhysicalZone and has a zero-based number, an active flag and a name.
 * Each setter does nothing if the value is unchanged, and otherwise stores the value and raises a
 * property-changed notification. Setting Parent also moves this zone from the old parent's
 * VirtualZones collection into the new one, so membership follows the property. ShortName shows
 * the number plus one: Number 0 shows as "VZ1".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TELVENIA.Device
{
    [Serializable]
    public class VirtualZone : Zone, ICloneable
    {
        private int _number;
        private bool _active;
        private string _name;
        private PhysicalZone _parent;

        public VirtualZone(PhysicalZone parent, int id, int number)
            : base(id)
        {
            // Without a name, the default name is built from number + 1, which matches ShortName.
            ConstructorCommon(parent, string.Format(Strings.VirtualZoneFmt, number + 1), number);
        }

        public VirtualZone(PhysicalZone parent, int id, int number, string name)
            : base(id)
        {
            ConstructorCommon(parent, name, number);
        }

        public VirtualZone(PhysicalZone parent, int id, int number, string name, int maxPoints)
            : base(id, maxPoints)
        {
            ConstructorCommon(parent, name, number);
        }

        private void ConstructorCommon(PhysicalZone parent, string name, int number)
        {
            // Parent is set first, so the zone joins the parent's VirtualZones before it has a
            // name. Number 0 and Active false equal the field defaults, so those two assignments
            // raise no notification.
            Parent = parent;
            Name = name;
            Number = number;
            Active = false;
        }

        public int Number
        {
            get { return _number; }
            set 
            {
                if (_number == value)
                    return;
                _number = value;
                RaisePropertyChanged("Number");
            }
        }
        public bool Active 
        { 
            get { return _active; }
            set { 
                if (_active == value) 
                    return; 
                _active = value;
                RaisePropertyChanged("Active"); 
            }
        }

        public override string Name { 
            get { return _name; } 
            set { 
                if (_name == value) 
                    return;
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public override string ShortName { get { return string.Format("VZ{0}", Number + 1); } }
        public override string FullName { get { return string.Format("({0}) {1}", ShortName, Name); } }

        public PhysicalZone Parent 
        { 
            get { return _parent; }
            set
            {
                // Returning early on the same parent keeps it from being removed and then added
                // again, and from firing a notification for nothing.
                if (_parent == value)
                    return;

                // The old parent loses the zone before the field changes. Passing null detaches
                // the zone from any list.
                if (_parent != null) 
                    _parent.VirtualZones.Remove(this); 

                _parent = value;

                // The notification fires before the zone is added to the new parent's list, so
                // handlers see the new Parent while the zone is not yet in that collection.
                RaisePropertyChanged("Parent");

                if (_parent != null) 
                    _parent.VirtualZones.Add(this); 
            }
        }

        public VirtualZone Clone()
        {
            return (VirtualZone)((System.ICloneable)this).Clone();
        }
        object System.ICloneable.Clone()
        {
            // A shallow copy: the clone shares the parent and the name, but the Parent setter
            // never runs, so the clone is not added to the parent's VirtualZones.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Four leading spaces indent the name under its physical zone.
        /// </summary>
        public override string IndentedName { get { return string.Format("    {0}", Name); } }
    }
}
