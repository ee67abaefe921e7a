using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Product;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device;
using TELVENIA.GUI.States.Manager;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// Registers participants: the central goes into register mode as the dialog opens, every
    /// component that asks to be registered is added to the project (in the zone chosen here) and
    /// listed. Closing leaves register mode; when components were registered the project is then
    /// saved and sent to the central.
    /// </summary>
    public class RegisterForm : Form, IInvokeHandler
    {
        public delegate void ComponentRegisteredHandler(Component component);

        /// <summary>
        /// Raised on the dialog's thread for each component registered.
        /// </summary>
        public event ComponentRegisteredHandler ComponentRegistered;

        private readonly StateManagerCentral mStateManager;
        private readonly TELVENIA.Data.Manager mDataManager;
        private readonly ComboBox mZone;
        private readonly Label mStatus;
        private readonly ListBox mRegistered;
        private ComponentRegistering mRegistering;
        private bool mAnyRegistered;

        public RegisterForm(StateManagerCentral stateManager, TELVENIA.Data.Manager dataManager)
        {
            mStateManager = stateManager;
            mDataManager = dataManager;

            Text = Strings.RegisterParticipant;
            Icon = Global.Get().Icon;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 330);

            mZone = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(120, 12), Size = new Size(288, 21) };
            // A participant always goes into a zone: the tree builder and the norm checks count
            // participants per zone.
            mZone.Items.AddRange(dataManager.Device.ActiveZones.Cast<object>().ToArray());
            if (mZone.Items.Count > 0)
                mZone.SelectedIndex = 0;
            mZone.SelectedIndexChanged += delegate
            {
                if (mRegistering != null)
                    mRegistering.NewZone = mZone.SelectedItem as Zone;
            };
            mStatus = new Label { Location = new Point(12, 42), Size = new Size(396, 20) };
            mRegistered = new ListBox { Location = new Point(12, 66), Size = new Size(396, 220) };
            var closeButton = new Button { Text = Strings.Close, Location = new Point(333, 295), Size = new Size(75, 23) };
            closeButton.Click += delegate { Close(); };

            Controls.AddRange(new Control[]
            {
                new Label { Text = Strings.Zone, Location = new Point(12, 15), Size = new Size(100, 20) }, mZone,
                mStatus, mRegistered, closeButton
            });
            CancelButton = closeButton;

            Shown += delegate { StartRegistering(); };
            FormClosing += RegisterFormClosing;
        }

        private void StartRegistering()
        {
            mRegistering = new ComponentRegistering(mStateManager.CommunicationManager, mDataManager.Device, this);
            mRegistering.NewZone = mZone.SelectedItem as Zone;
            mRegistering.StateChanged += RegisteringStateChanged;
            mRegistering.ComponentRegistered += RegisteringComponentRegistered;
            mRegistering.ErrorMessage += RegisteringErrorMessage;
            mRegistering.StartRegistering();
        }

        private bool Stopped
        {
            get
            {
                return mRegistering == null || mRegistering.State == ComponentRegisterState.Successful
                    || mRegistering.State == ComponentRegisterState.ModeStopped;
            }
        }

        private void RegisterFormClosing(object sender, FormClosingEventArgs e)
        {
            // Register mode is left first; the dialog closes once the central is back.
            if (!Stopped)
            {
                e.Cancel = true;
                mRegistering.StopRegistering();
                return;
            }
            if (mRegistering != null)
            {
                mRegistering.Dispose();
                mRegistering = null;
            }
            if (mAnyRegistered)
                SaveProject();
        }

        private void SaveProject()
        {
            while (!mDataManager.Save(this))
            {
                if (MessageBox.Show(this, TELVENIA.Device.Strings.RegisterFailedToSaveProjectDataDisk, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                    return;
            }
            while (!mDataManager.SendFileToDevice(this, Text))
            {
                if (MessageBox.Show(this, TELVENIA.Device.Strings.RegisterFailedToSaveProjectDataDevice, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                    return;
            }
        }

        private void RegisteringStateChanged(ComponentRegisterState state)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => RegisteringStateChanged(state)));
                return;
            }
            mStatus.Text = state.ToFormattedString();
            // Register mode has ended (asked for by closing, or it could not be started).
            if (state == ComponentRegisterState.Successful || state == ComponentRegisterState.ModeStopped)
                Close();
        }

        private void RegisteringComponentRegistered(Component component, bool overwritten)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => RegisteringComponentRegistered(component, overwritten)));
                return;
            }
            mAnyRegistered = true;
            mRegistered.Items.Add(string.Format("{0} ({1}, {2})", component.FullName, DisplayComponent.GetTypeName(component), component.PhysicalId));
            if (ComponentRegistered != null)
                ComponentRegistered(component);
        }

        private void RegisteringErrorMessage(string message)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => RegisteringErrorMessage(message)));
                return;
            }
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
