/*
 * Lets the user read and set the central's clock. Reading sends SystemTimeGet and shows the reply
 * in the calendar and the time picker. Setting sends SystemTimeSet with either the picked date and
 * time or the PC's current time. A read runs on load and on the get button. The form listens to
 * the state manager and closes itself once the central is reported disconnected.
 */
using System;
using System.Windows.Forms;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TELVENIA.GUI.States.Manager;

namespace TELVENIA.GUI.Forms
{
	public partial class SystemTimeForm : Form
	{
		public SystemTimeForm(StateManagerCentral stateManager)
		{
			InitializeComponent();
			Icon = QuaraTro.Product.Global.Get().Icon;

			_stateManager = stateManager;
			_stateManager.StateChanged += CentralStateChanged;

			datePicker.TodayDate = DateTime.Today;
		}

		private void CentralStateChanged(OperationalStatusValue state)
		{
			if (state == OperationalStatusValue.Disconnected)
				Close();
		}

		private void SystemTimeFormLoad(object sender, EventArgs e)
		{
			update();
		}
		private void BtnCloseClick(object sender, EventArgs e)
		{
			Close();
		}

		private void BtnSetClick(object sender, EventArgs e)
		{
			DateTime time = timePicker.Value;
			DateTime day = datePicker.SelectionStart;
			// The date comes from the calendar and the time of day from the picker, with
			// milliseconds dropped. Unlike the PC-time button, this path does not read the clock
			// back afterwards.
			DateTime now = new DateTime(day.Year, day.Month, day.Day, time.Hour, time.Minute, time.Second);
			setTime(now);
		}

		private void systemTimeButton_Click(object sender, EventArgs e)
		{
			setTime(DateTime.Now);
			// Reading back makes the form show what the device reports after the set.
			update();
		}

		private void getButton_Click(object sender, EventArgs e)
		{
			update();
		}

		private void update()
		{
			showTime(getTime());
		}
		private void showTime(DateTime time)
		{
			try
			{
				// If the calendar rejects the value, the local date is selected instead. The time
				// picker below gets the same fallback.
				datePicker.SelectionStart = datePicker.SelectionEnd = time;
			}
			catch
			{
				datePicker.SelectionStart = datePicker.SelectionEnd = DateTime.Now;
			}

			try
			{
				timePicker.Value = time;
			}
			catch
			{
				timePicker.Value = DateTime.Now;
			}
		}
		private DateTime getTime()
		{
			SystemTimeGet systemTimeGet = new SystemTimeGet();
			SystemTimeGet result = _stateManager.CommunicationManager.SendAndReceive<SystemTimeGet>(systemTimeGet);

			// If converting the reply field throws, the local clock is returned instead of an
			// error.
			try
			{
				return (DateTime)result.FieldTime;
			}
			catch (Exception)
			{
				return DateTime.Now;
			}
		}
		private void setTime(DateTime time)
		{
			SystemTimeSet systemTimeSet = new SystemTimeSet((TimeStamp)time);
			_stateManager.CommunicationManager.Send(systemTimeSet);
		}

		private readonly StateManagerCentral _stateManager;
	}
}
