using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuaraTro.Product;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Maintenance;
using TELVENIA.GUI.States.Manager;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// Edits the maintenance interval of a device: the start of the last and of the next
    /// maintenance cycle and the reminder. Reset starts a new cycle of the same length today. OK
    /// keeps the values in the project and, while connected, writes the changed ones to the central.
    /// </summary>
    public class MaintenanceIntervalForm : Form
    {
        private readonly Base mDevice;
        private readonly StateManagerCentral mStateManager;
        private readonly DateTimePicker mPrevious;
        private readonly DateTimePicker mNext;
        private readonly CheckBox mReminder;

        public MaintenanceIntervalForm(Base device, StateManagerCentral stateManager)
        {
            mDevice = device;
            mStateManager = stateManager;
            var previous = device.Parameters.GetParameter<Previous>();
            var next = device.Parameters.GetParameter<Next>();
            var reminder = device.Parameters.GetParameter<Reminder>();

            Text = TELVENIA.Device.Strings.ParameterCategoryMaintenanceInterval;
            Icon = Global.Get().Icon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(482, 150);

            mPrevious = new DateTimePicker { Name = "previousPicker", Location = new Point(220, 12), Size = new Size(250, 20), Value = Clamp(previous.CastedValue) };
            mNext = new DateTimePicker { Name = "nextPicker", Location = new Point(220, 40), Size = new Size(250, 20), Value = Clamp(next.CastedValue) };
            mReminder = new CheckBox { Name = "reminderCheckBox", Text = reminder.Name, Location = new Point(12, 70), Size = new Size(396, 20), Checked = (bool)reminder.Value };
            var resetButton = new Button { Text = Strings.MaintenanceIntervalReset, Location = new Point(12, 115), Size = new Size(180, 23) };
            var okButton = new Button { Text = Strings.OK, Location = new Point(314, 115), Size = new Size(75, 23) };
            var cancelButton = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(395, 115), Size = new Size(75, 23) };
            resetButton.Click += delegate { ResetInterval(); };
            okButton.Click += delegate
            {
                if (Apply())
                    Close();
            };

            Controls.AddRange(new Control[]
            {
                new Label { Text = previous.Name, Location = new Point(12, 15), Size = new Size(200, 20) }, mPrevious,
                new Label { Text = next.Name, Location = new Point(12, 43), Size = new Size(200, 20) }, mNext,
                mReminder, resetButton, okButton, cancelButton
            });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private static DateTime Clamp(DateTime value)
        {
            // A device without a date reports DateTime.MinValue, which the picker cannot show.
            return value < DateTimePicker.MinimumDateTime ? DateTime.Today : value;
        }

        /// <summary>
        /// A new cycle of the current length (at least one day) starts today.
        /// </summary>
        public void ResetInterval()
        {
            TimeSpan interval = mNext.Value.Date - mPrevious.Value.Date;
            if (interval < TimeSpan.FromDays(1))
                interval = TimeSpan.FromDays(1);
            mPrevious.Value = DateTime.Today;
            mNext.Value = DateTime.Today + interval;
        }

        /// <summary>
        /// Keeps the values in the project and sends the changed ones to a connected central.
        /// </summary>
        public bool Apply()
        {
            var previous = mDevice.Parameters.GetParameter<Previous>();
            var next = mDevice.Parameters.GetParameter<Next>();
            var reminder = mDevice.Parameters.GetParameter<Reminder>();
            var changed = new List<DeviceParameter>();
            if (previous.CastedValue != mPrevious.Value)
            {
                previous.CastedValue = mPrevious.Value;
                changed.Add(previous);
            }
            if (next.CastedValue != mNext.Value)
            {
                next.CastedValue = mNext.Value;
                changed.Add(next);
            }
            if ((bool)reminder.Value != mReminder.Checked)
            {
                reminder.Value = mReminder.Checked;
                changed.Add(reminder);
            }

            if (changed.Count == 0 || !mStateManager.IsConnected)
                return true;
            try
            {
                foreach (DeviceParameter p in changed)
                    mDevice.CommunicationManager.Send(new ParameterWrite(p));
            }
            catch (Exception ex)
            {
                if (!(ex is CommunicationException || ex is TimeoutException || ex is AckCodeException))
                    throw;
                MessageBox.Show(this, Strings.MaintenanceIntervalResetFailed + Environment.NewLine + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
    }
}
