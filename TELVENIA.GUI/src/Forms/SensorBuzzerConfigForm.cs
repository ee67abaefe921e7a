/*
 * A dialog with one checkbox per device component that is an alarm indicator with toggleable
 * indication. Each checkbox shows whether alarm indication is enabled. On load, editing controls
 * are gated by feature and edition, then Reset fills the list from the data manager's device.
 * Apply copies the checkbox states back onto the components only if something changed, the device
 * is connected and monitoring is stopped. OK closes only when Apply succeeds, while Abort closes
 * without applying.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using TELVENIA.GUI.States;
using TELVENIA.GUI.States.Manager;
using TELVENIA.Device;
using TELVENIA.Data;
using QuaraTro.Connection;
using QuaraTro.SystemDefs;
using QuaraTro.Controls;

namespace TELVENIA.GUI.Forms
{
    public partial class SensorBuzzerConfigForm : Form
    {
        StateManagerCentral _stateManager;
        Manager _dataManager;
        ControlAvailabilityManager _availability = new ControlAvailabilityManager();

        public SensorBuzzerConfigForm(StateManagerCentral stateManager, Manager dataManager)
        {
            InitializeComponent();
            Icon = QuaraTro.Product.Global.Get().Icon;
            _stateManager = stateManager;
            _dataManager = dataManager;

            // Clicks routed through the availability manager as unavailable show the standard
            // message, with this form as owner.
            _availability.OnUnavailableControlClick += new ControlAvailabilityManager.UnavailableControlClickHandler(_availability_OnUnavailableControlClick);
        }

        private void BuzzerConfigFormLoad(object sender, EventArgs e)
        {
            // Without the "config.srd" feature, every list-editing control is marked unavailable,
            // but OK and Abort are left alone.
            if (!Program.GetFeatures().Contains("config.srd"))
            {
                _availability.SetControlUnavailable(sensorList);
                _availability.SetControlUnavailable(allBtn);
                _availability.SetControlUnavailable(noneBtn);
                _availability.SetControlUnavailable(applyBtn);
                _availability.SetControlUnavailable(resetBtn);
            }

            // Outside the light edition, unavailable controls are hidden. In the light edition
            // they stay visible.
            if (Program.ActivationInfo.Edition != Program.ActivationInfo.Product.LightEdition)
            {
                sensorList.Visible = _availability.IsControlAvailable(sensorList);
                allBtn.Visible = _availability.IsControlAvailable(allBtn);
                noneBtn.Visible = _availability.IsControlAvailable(noneBtn);
                applyBtn.Visible = _availability.IsControlAvailable(applyBtn);
                resetBtn.Visible = _availability.IsControlAvailable(resetBtn);
            }

            // The list is filled even when it is hidden or unavailable.
            Reset();
        }

        private void AllBtnClick(object sender, EventArgs e)
        {
            sensorList.BeginUpdate();
            for(int i = 0; i < sensorList.Items.Count; i++)
                sensorList.SetItemChecked(i, true);
            sensorList.EndUpdate();
        }

        private void NoneBtnClick(object sender, EventArgs e)
        {
            sensorList.BeginUpdate();
            for(int i = 0; i < sensorList.Items.Count; i++)
                sensorList.SetItemChecked(i, false);	
            sensorList.EndUpdate();
        }

        private void ApplyBtnClick(object sender, EventArgs e)
        {
            Apply();
        }

        private void AbortBtnClick(object sender, EventArgs e)
        {
            Close();
        }

        private void ResetBtnClick(object sender, EventArgs e)
        {
            Reset();
        }

        private void OkBtnClick(object sender, EventArgs e)
        {
            if(Apply())
                Close();
        }

        void _availability_OnUnavailableControlClick(object a_sender, object a_original_sender, EventArgs a_evArgs)
        {
            Utilities.ShowControlUnavailableMessage(this);
        }

        private void Reset()
        {
            sensorList.BeginUpdate();
            sensorList.Items.Clear();
            // Each list item is the component object itself, so Apply writes onto the device's
            // components. The initial check state is the component's current
            // AlarmIndicationEnabled.
            List<IAlarmIndicator> lai = _dataManager.Device.Components.Where(c => c.IsAlarmIndicator).Cast<IAlarmIndicator>().Where(iai => iai.AlarmIndicationToggleEnabled).ToList();
            foreach(var iai in lai)
                sensorList.Items.Add(iai, iai.AlarmIndicationEnabled);
            sensorList.EndUpdate();
        }

        private bool IsDirty()
        {
            // IndexOf finds the position of the same object to read its checkbox. The first
            // mismatch makes the form dirty, and an empty list is never dirty.
            foreach(IAlarmIndicator iai in sensorList.Items)
                if(iai.AlarmIndicationEnabled != sensorList.GetItemChecked(sensorList.Items.IndexOf(iai)))
                    return true;
            return false;
        }

        private bool Apply()
        {
            // With no changes there is nothing to write, so OK can close even while disconnected.
            if(!IsDirty())
                return true;
            
            if(!_stateManager.IsConnected)
            {
                MessageBox.Show(Strings.ErrorOnlyApplyWhenConnected, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            
            // If monitoring runs, the user must agree to stop it. A refusal or failed stop returns
            // false and keeps the dialog open.
            if(_stateManager.IsRunning
               && !Utilities.StopMonitoring(this, Strings.ConfirmNeedsToStopMonitoring, this.Text, _stateManager, _dataManager.Device))
                return false;

            // Every listed component is assigned its own checkbox state, including the unchanged
            // ones.
            foreach(IAlarmIndicator iai in sensorList.Items)
                iai.AlarmIndicationEnabled = sensorList.GetItemChecked(sensorList.Items.IndexOf(iai));
            return true;
        }
    }
}
