/*
 * Models one alarm group with a zero-based Id and turns that Id into a one-hot bit mask. Changing
 * Id raises PropertyChanged. The bit is used both to address the test sensor call for a broadcast
 * and to pick the components that should receive it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TELVENIA.Device
{
    using TELVENIA.Device.Connection.Commands;
    using TELVENIA.Device.Types;

    [Serializable]
    public class AlarmGroup : INotifyPropertyChanged, IBroadcastTestable
    {
        private int _id;


        /// <summary>
        /// Marked so that event subscribers are not serialized along with the group.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string info)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if a subscriber detaches between them.
            PropertyChangedEventHandler ev = this.PropertyChanged;
            if (ev != null)
                ev(this, new PropertyChangedEventArgs(info));
        }



        private AlarmGroup()
        {
        }

        public AlarmGroup(int id)
        {
            this.Id = id;
        }


        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public ushort Bit
        {
            get
            {
                // For Id 0 to 15 this gives a single bit; for example, Id 3 gives 8.
                return (ushort)(1 << this.Id);
            }
        }

        public string Name
        {
            get
            {
                return string.Format(TELVENIA.Device.Strings.AlarmGroupFmt, this.Id + 1);
            }
        }

        public string ShortName
        {
            get
            {
                // Shows the group one-based, so Id 0 gives "A1".
                return String.Format("A{0}", (Id + 1));
            }
        }

        public SensorCall TestBroadcast(bool acoustic, bool testAlarm, bool testConfiguration, byte delay)
        {
            SensorCall result;
            // The configuration check ignores acoustic and testAlarm; both calls carry this
            // group's bit as their group mask.
            if (testConfiguration)
            {
                result = SensorCall.TestConfigurationCheck((LogId)byte.MaxValue, (Types.Zone)(byte)85, (AGroups)this.Bit, true, delay);
            }
            else
            {
                result = SensorCall.CommunicationCheck((LogId)byte.MaxValue, (Types.Zone)(byte)85, (AGroups)this.Bit, acoustic, testAlarm, delay);
            }
            return result;
        }

        public string BroadcastName
        {
            get
            {
                return Name;
            }
        }

        public List<Component> GetBroadcastMembers(IEnumerable<Component> source, bool testAlarm)
        {
            // Keeps reachable components whose alarm-group mask shares this bit, plus parents
            // whatever their mask; a test alarm then drops the parents.
            var cmps = source.Where(c => c.AlarmGroups != null)
                            .Where(c => ((ushort)c.AlarmGroups & this.Bit) > 0 || c.IsParent)
                            .Where(c => c.Reachable);

            if (testAlarm)
                cmps = cmps.Where(c => !c.IsParent);

            return cmps.ToList();
        }
    }
}
