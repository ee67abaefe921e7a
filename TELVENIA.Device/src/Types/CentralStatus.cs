using System;
using System.Collections.Generic;
using System.Linq;

namespace TELVENIA.Device.Types
{
    /// <summary>
    /// The status flags the central reports (CentralStatus frame). The bit layout is this
    /// product's own.
    /// </summary>
    [Serializable]
    public class CentralStatus : IEquatable<CentralStatus>
    {
        [Flags]
        public enum Flags : uint
        {
            None = 0,
            NoError = None,
            Alarm = 0x00000001,
            Reset = 0x00000002,
            InfoSilent = 0x00000004,
            FaultMainsFailed = 0x00000008,
            FaultBatteryLow = 0x00000010,
            FaultBatteryFailed = 0x00000020,
            FaultChargerFailed = 0x00000040,
            FaultDCFailed = 0x00000080,
            FaultDCOverload = 0x00000100,
            FaultEarthFault = 0x00000200,
            FaultFSC3Failed = 0x00000400,
            FaultSounder1Line = 0x00000800,
            FaultSounder2Line = 0x00001000,
            FaultAuxilliaryLine = 0x00002000,
            Discharged = 0x00004000,
            CriticalDischargeGSM = 0x00008000,
            LowDischargeGSM = 0x00010000,
            NoBattery = 0x00020000,
            IncorrectBattery = 0x00040000,
        }

        private const Flags FaultMask = Flags.FaultMainsFailed | Flags.FaultBatteryLow | Flags.FaultBatteryFailed |
            Flags.FaultChargerFailed | Flags.FaultDCFailed | Flags.FaultDCOverload | Flags.FaultEarthFault |
            Flags.FaultFSC3Failed | Flags.FaultSounder1Line | Flags.FaultSounder2Line | Flags.FaultAuxilliaryLine |
            Flags.Discharged | Flags.CriticalDischargeGSM | Flags.LowDischargeGSM | Flags.NoBattery | Flags.IncorrectBattery;

        private readonly Flags _flags;

        public CentralStatus(Flags flags)
        {
            _flags = flags;
        }

        public Flags Value
        {
            get { return _flags; }
        }

        public bool Has(Flags flag)
        {
            return (_flags & flag) != 0;
        }

        public bool HasAlarm
        {
            get { return Has(Flags.Alarm); }
        }

        public bool HasFault
        {
            get { return Has(FaultMask); }
        }

        public bool IsEmpty()
        {
            return _flags == Flags.None;
        }

        /// <summary>
        /// The names of the set flags, comma separated; flags without a text show their name.
        /// </summary>
        public static string GetFlagNames(Flags flags)
        {
            if (flags == Flags.None)
                return Strings.CentralStatusInfoNone;
            var names = new List<string>();
            foreach (Flags flag in Enum.GetValues(typeof(Flags)).Cast<Flags>().Where(f => f != Flags.None && (flags & f) == f))
                names.Add(Strings.ResourceManager.GetString("CentralStatus" + flag, Strings.Culture) ?? flag.ToString());
            return string.Join(", ", names.ToArray());
        }

        public bool Equals(CentralStatus other)
        {
            return other != null && other._flags == _flags;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CentralStatus);
        }

        public override int GetHashCode()
        {
            return (int)_flags;
        }

        public override string ToString()
        {
            return GetFlagNames(_flags);
        }
    }
}
