/*
 * Models the central unit as a component that is always enabled and always reachable, and that
 * sorts as the parent with id 0. Its status string is built from two fields: the status flags and
 * the RTC battery failure flag. Each setter raises a StatusString change only when its value
 * actually changes. Serialization writes only the status flags, so a deserialized instance starts
 * with the battery flag false.
 */
using System;
using System.Xml.Serialization;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using TELVENIA.Device.Types;
using System.Runtime.Serialization;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Components
{
	[Serializable]
	[TypeCode(TypeCodes.Components.Central)]
	public class CentralComponent : Component, IParent, IComparable
	{	
		#region Variables
		private CentralStatus _centralStatus;
		private bool _rtcBatteryFailed;
		#endregion

		#region .ctor
		public CentralComponent()
		{
			this._centralStatus = new CentralStatus(CentralStatus.Flags.NoError);
			this._rtcBatteryFailed = false;

			this.TypeCode = TypeCodes.Components.Central;
		}
		#endregion

		#region Properties
		public CentralStatus CentralStatus
		{
			get { return this._centralStatus; }
			set
			{
				// Assigning an equal status returns early, so listeners get no change
				// notification.
				if (this._centralStatus.Equals(value))
				{
					return;
				}

				this._centralStatus = value;

				// StatusString is raised instead of the property's own name because the displayed
				// text is derived from this field and the battery flag.
				this.RaisePropertyChanged("StatusString");
			}
		}

		public bool RTCBatteryFailed
		{
			get { return this._rtcBatteryFailed; }
			set
			{
				if (this._rtcBatteryFailed == value)
				{
					return;
				}

				this._rtcBatteryFailed = value;

				this.RaisePropertyChanged("StatusString");
			}
		}
		#endregion

		#region Methods
		public TypeCodes.Central GetTypeCodeCentral()
		{
			Type t = this.GetType();
			// The true argument also finds an attribute inherited from a base class; only the
			// first code of the first attribute is used.
			object[] o = t.GetCustomAttributes(typeof(TypeCodeAttribute), true);

			if (o.Length > 0)
			{
				return (TypeCodes.Central)((TypeCodeAttribute)o[0]).Codes[0];
			}

			throw new InvalidOperationException(string.Format(Strings.ErrorDeviceHasNoTypeCode, this.LId, this.PhysicalId));
		}
		#endregion

		#region Overrides

		public override string FullName
		{
			// Produces text such as "(logId, physicalId) name", with base.Id formatted through
			// LogId.
			get { return string.Format("({0}, {1}) {2}", new LogId(base.Id), this.PhysicalId, this.Name); }
		}

		public override bool ShowBattery
		{
			get { return false; }
		}

		public override bool Enabled
		{
			get
			{
				return true;
			}
			// Whatever value is passed, the base is set to true.
			set
			{
				// central can't be disabled,
				// but this could not be treated as an error
				base.Enabled = true;
			}
		}

		public override bool Reachable
		{
			get { return true; }
		}
		
		/// <summary>
		/// With the battery failed and an empty status, only the battery text is returned; with a
		/// non-empty status the result is "status, battery text".
		/// </summary>
		protected override string GetStatusString()
		{
			if (this._rtcBatteryFailed)
			{
				if (this._centralStatus.IsEmpty())
				{
					return Strings.CentralStatusRTCBatteryFailed;
				}
				else
				{
					return string.Format("{0}, {1}", this.CentralStatus, Strings.CentralStatusRTCBatteryFailed);
				}
			}

			return this.CentralStatus.ToString();
		}

		#endregion

        #region IParent Members

        public byte ParentId
        {
            get { return 0; }
            set { throw new InvalidOperationException(); }
        }

        #endregion


        #region IComparable Members

        public int CompareTo(object obj)
        {
            // A non-IParent argument throws InvalidCastException here, while a null argument sorts
            // this instance after it.
            IParent ip = (IParent)obj;
            if (ip == null)
            {
                return 1;
            }

            return this.ParentId.CompareTo(ip.ParentId);
        }

        #endregion

        #region ISerializable Members

        protected CentralComponent(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info.Contains("_centralStatus"))
            {
                // A missing key or a stored null falls back to NoError below; the battery flag is
                // never read back, so it stays false.
                this._centralStatus = (CentralStatus)info.GetValue("_centralStatus", typeof(Types.CentralStatus));
            }
            else
            {
                this._centralStatus = new CentralStatus(CentralStatus.Flags.NoError);
            }

            if (this._centralStatus == null)
            {
                this._centralStatus = new CentralStatus(CentralStatus.Flags.NoError);
            }

            this.TypeCode = TypeCodes.Components.Central;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("_centralStatus", this._centralStatus);
        }

        #endregion
    }
}
