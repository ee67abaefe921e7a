using System;
using System.Runtime.Serialization;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Components
{
    /// <summary>
    /// Smoke/heat detector (SRD-O, SRD-T, SRD-OT). Its two buzzer settings are feature bits of the
    /// component data: the alarm indication is the backup buzzer, the local one the local buzzer.
    /// </summary>
    [Serializable]
    [TypeCode(TypeCodes.Components.SRD_O, TypeCodes.Components.SRD_T, TypeCodes.Components.SRD_OT)]
    public class SRD4000 : PointComponent, IAlarmIndicator, ILocalAlarmIndicator
    {
        /// <summary>Under a norm the detector signals alarms, the sounders of the central sound.</summary>
        public static readonly bool DefaultAlarmIndicationEnabled = true;
        public static readonly bool DefaultLocalAlarmIndicationEnabled = false;
        /// <summary>In the home edition the detector itself sounds the alarm.</summary>
        public static readonly bool HomeAlarmIndicationEnabled = true;
        public static readonly bool HomeLocalAlarmIndicationEnabled = true;

        public SRD4000()
        {
            AlarmIndicationEnabled = DefaultAlarmIndicationEnabled;
            LocalAlarmIndicationEnabled = DefaultLocalAlarmIndicationEnabled;
        }

        protected SRD4000(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public bool AlarmIndicationToggleEnabled
        {
            get { return true; }
        }

        public bool AlarmIndicationEnabled
        {
            get { return HasFeature(ComponentData.FeatureBits.AlarmBackupBuzzer); }
            set
            {
                SetFeature(ComponentData.FeatureBits.AlarmBackupBuzzer, value);
                RaisePropertyChanged("AlarmIndicationStatus");
            }
        }

        public bool LocalAlarmIndicationToggleEnabled
        {
            get { return true; }
        }

        public bool LocalAlarmIndicationEnabled
        {
            get { return HasFeature(ComponentData.FeatureBits.LocalAlarmBuzzer); }
            set
            {
                SetFeature(ComponentData.FeatureBits.LocalAlarmBuzzer, value);
                RaisePropertyChanged("LocalAlarmIndicationStatus");
            }
        }

        private bool HasFeature(ComponentData.FeatureBits bit)
        {
            return (Features & (byte)bit) != 0;
        }

        private void SetFeature(ComponentData.FeatureBits bit, bool on)
        {
            Features = on ? (byte)(Features | (byte)bit) : (byte)(Features & ~(byte)bit);
        }
    }
}
