using System;
using WcsClientApi;

namespace TELVENIA.Device.Components
{
    [Serializable]
    [TypeCode(64u)]
    public class Sounder : PointComponent, IAlarmIndicator
    {
        private float _sounderEnergyVoltage;

        public Sounder()
        {

        }

        public float SounderEnergyVoltage
        {
            get { return _sounderEnergyVoltage; }
            set
            {
                // Exact float comparison; an equal value returns early, so no change notifications
                // fire for a no-op assignment.
                if (_sounderEnergyVoltage == value)
                    return;

                _sounderEnergyVoltage = value;
                RaisePropertyChanged("SounderEnergyVoltage");
                // Also raised under the name EnergyVoltage, so listeners bound to that name
                // refresh when this voltage changes.
                RaisePropertyChanged("EnergyVoltage");
            }
        }

        /// <summary>
        /// Gets whether alarm indication (e.g. LED, sounder, motor control) can be toggled (meaning: Alarm.IndicationRequired
        /// may or may not be true).
        /// </summary>
        public bool AlarmIndicationToggleEnabled { get { return false; } }

        /// <summary>
        /// Gets whether alarm indication (e.g. LED, sounder, motor control) is enabled; it is always true and cannot be
        /// set to false.
        /// </summary>
        public bool AlarmIndicationEnabled
        {
            get { return true; }
            set
            {
                // Assigning true is accepted and ignored; only false throws.
                if (!value)
                    throw new ArgumentException("AlarmIndicationEnabled must always be true.");
            }
        }

        #region Load & Save
        protected Sounder(System.Runtime.Serialization.SerializationInfo info,
                           System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        #endregion Load & Save
    }
}
