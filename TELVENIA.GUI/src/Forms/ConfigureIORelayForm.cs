/*
 * Edits one relay output held in an IOMData object, which the caller passes in and this dialog
 * changes in place. The constructor copies the control flags, pulse length and delay into the
 * controls through InitOptions. Each change of a check box or the type list runs UpdateOptions,
 * which enables only the inputs that matter for the chosen mode. Apply writes the controls back
 * into the same object only when AllowEditing is true, yet closes with OK in both cases; Cancel
 * leaves the object untouched.
 */
using System;
using System.Windows.Forms;

using TELVENIA.Device.Components;
using TELVENIA.Device.Types;


namespace TELVENIA.GUI.Forms
{
	#region class ConfigureIORelayForm
	public class ConfigureIORelayForm : Form {

		#region Types
		/// <summary>
		/// Each value equals the index of its item in typeCombo, so SelectedIndex is cast straight
		/// to this type.
		/// </summary>
		public enum OutputType {
			Static	= 0,
			Impulse	= 1,
			Frequency = 2
		}
		#endregion Types
		#region Fields
		private IOModule		mIOModule;
		private IOMData			mIOMData;
		private int				mModuleAddress;
		/// <summary>
		/// True while controls are set from code, so the change events they raise do not run
		/// UpdateOptions on a half-filled form.
		/// </summary>
		private bool			mUpdateSuspended;
		/// <summary>
		/// False until the caller sets AllowEditing, so without that call Apply writes nothing
		/// back.
		/// </summary>
		private bool			mAllowEditing;
		#endregion Fields


		#region Constructor
		public ConfigureIORelayForm( IOModule ioModule, IOMData iomData, int moduleAddress ) {
			mIOModule		= ioModule;
			mIOMData		= iomData;
			mModuleAddress	= moduleAddress;
			Icon			= QuaraTro.Product.Global.Get().Icon;

			InitializeComponent();
			InitOptions( mIOMData );

			moduleNameLabel.Text	= mIOModule.FullName;
			relayCaptionLabel.Text	= String.Format( TELVENIA.GUI.Strings.RelayConfigurationCaptionFormat, iomData.RelayNumber, mModuleAddress );
			descriptionLabel.Text	= IOMData.GetConfigDataEventNameList( iomData.Event );
		}
		#endregion  Constructor


		#region Properties
		/// <summary>
		/// Switches the five editors and Apply together, whatever state UpdateOptions left them in.
		/// </summary>
		public bool AllowEditing {
			get { return mAllowEditing; }
			set {
				mAllowEditing		= value;
				enabledCheck.Enabled		= mAllowEditing;
				delayCheck.Enabled			= mAllowEditing;
				typeCombo.Enabled			= mAllowEditing;
				pulseFreqUpDown.Enabled		= mAllowEditing;
				delayUpDown.Enabled			= mAllowEditing;
				applyButton.Enabled			= mAllowEditing;
			}
		}
		#endregion Properties


		#region Methods
		/// <summary>
		/// With updates suspended, setting the controls runs no enable rules; the single
		/// UpdateOptions call at the end applies them once, after all values are in place.
		/// </summary>
		private void InitOptions( IOMData mIOMData ) {
			mUpdateSuspended				= true;

			enabledCheck.Checked			= !mIOMData.Ctrl.FieldDisabled;
			delayCheck.Checked				= mIOMData.Ctrl.FieldDelay;

			bool	impulse	= mIOMData.Ctrl.FieldImpulse;
			bool	freq	= mIOMData.Ctrl.FieldFreq;
			// Impulse alone gives Impulse and frequency alone gives Frequency; both flags set, or
			// neither, fall back to Static.
			if ( impulse && !freq )
				typeCombo.SelectedIndex				= (int) OutputType.Impulse;
			else if ( freq && !impulse )
				typeCombo.SelectedIndex				= (int) OutputType.Frequency;
			else
				typeCombo.SelectedIndex				= (int) OutputType.Static;

			// A stored value above the box's Maximum (20 here, 300 for the delay) makes this
			// assignment throw.
			pulseFreqUpDown.Value			= mIOMData.PulseLength;
			delayUpDown.Value				= mIOMData.PulseDelay;

			mUpdateSuspended				= false;

			UpdateOptions();
		}

		/// <summary>
		/// With the relay disabled only the enable check stays usable. The pulse box is on only for
		/// Impulse or Frequency, and its label reads Frequency only in Frequency mode. The delay
		/// box also needs the delay check. Example: enabled, Static, delay checked leaves the pulse
		/// box off and the delay box on.
		/// </summary>
		private void UpdateOptions() {
			if ( mUpdateSuspended )
				return;
			mUpdateSuspended				= true;

			bool	enableState				= enabledCheck.Checked;
			typeCombo.Enabled				= enableState;
			OutputType	iomOutputType		= (OutputType) typeCombo.SelectedIndex;
			pulseFreqUpDown.Enabled			= enableState && (iomOutputType == OutputType.Impulse || iomOutputType == OutputType.Frequency);
			if ( iomOutputType == OutputType.Frequency )
				pulseFreqLabel.Text			= TELVENIA.GUI.Strings.Frequency;
			else
				pulseFreqLabel.Text			= TELVENIA.GUI.Strings.PulseLength;
			delayCheck.Enabled				= enableState;
			delayUpDown.Enabled				= enableState && delayCheck.Checked;

			mUpdateSuspended				= false;
		}

		/// <summary>
		/// The value the box shows. Mono does not count the first change of a box's text as typed,
		/// so its Value stays the old one; the shown text is taken as .NET takes typed text (kept
		/// within the box's range, ignored when it is no number).
		/// </summary>
		private static decimal TypedValue( NumericUpDown box ) {
			decimal	typed;
			// With Maximum 20, the text "25" sets Value to 20, while "abc" leaves Value as it was.
			if ( decimal.TryParse( box.Text, out typed ) )
				box.Value					= Math.Max( box.Minimum, Math.Min( box.Maximum, typed ) );
			return box.Value;
		}
		#endregion Methods


		#region EventHandlers
		private void cancelButton_Click( object sender, EventArgs e ) {
			DialogResult					= DialogResult.Cancel;
			Close();
		}

		private void applyButton_Click( object sender, EventArgs e ) {
			if ( mAllowEditing ) {
				mIOMData.Ctrl.FieldDisabled					= ! enabledCheck.Checked;
				mIOMData.Ctrl.FieldDelay					= delayCheck.Checked;

				OutputType	iomOutputType					= (OutputType) typeCombo.SelectedIndex;
				mIOMData.Ctrl.FieldImpulse					= iomOutputType == OutputType.Impulse;
				mIOMData.Ctrl.FieldFreq						= iomOutputType == OutputType.Frequency;
				// FieldActiv is set on every apply, and FieldSet is cleared only in Frequency
				// mode, so Static and Impulse both set it.
				mIOMData.Ctrl.FieldActiv					= true;
				mIOMData.Ctrl.FieldSet						= ! mIOMData.Ctrl.FieldFreq;

				// The boxes' maxima of 20 and 300 fit in byte and ushort.
				mIOMData.PulseLength						= (byte) TypedValue( pulseFreqUpDown );
				mIOMData.PulseDelay							= (ushort) TypedValue( delayUpDown );
			}

			// Closes with OK even when editing is off and nothing was written.
			DialogResult								= DialogResult.OK;
			Close();
		}

		private void enabledCheck_CheckedChanged( object sender, EventArgs e ) {
			UpdateOptions();
		}

		private void typeCombo_SelectedIndexChanged( object sender, EventArgs e ) {
			UpdateOptions();
		}

		private void delayCheck_CheckedChanged( object sender, EventArgs e ) {
			UpdateOptions();
		}
		#endregion EventHandlers


		#region Designer
		private System.ComponentModel.IContainer	components;
		private Label				moduleNameLabel;
		private Label				relayCaptionLabel;
		private CheckBox			enabledCheck;
		private Label				typeLabel;
		private Button				cancelButton;
		private Button				applyButton;
		private ComboBox			typeCombo;
		private NumericUpDown		pulseFreqUpDown;
		private NumericUpDown		delayUpDown;
		private Label				enabledLabel;
		private Label				pulseFreqLabel;
		private Label				delayLabel;
		private CheckBox			delayCheck;
		private Label				descriptionLabel;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if ( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ConfigureIORelayForm ) );
			this.moduleNameLabel = new System.Windows.Forms.Label();
			this.relayCaptionLabel = new System.Windows.Forms.Label();
			this.enabledCheck = new System.Windows.Forms.CheckBox();
			this.typeLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.applyButton = new System.Windows.Forms.Button();
			this.typeCombo = new System.Windows.Forms.ComboBox();
			this.pulseFreqUpDown = new System.Windows.Forms.NumericUpDown();
			this.delayUpDown = new System.Windows.Forms.NumericUpDown();
			this.enabledLabel = new System.Windows.Forms.Label();
			this.pulseFreqLabel = new System.Windows.Forms.Label();
			this.delayLabel = new System.Windows.Forms.Label();
			this.delayCheck = new System.Windows.Forms.CheckBox();
			this.descriptionLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pulseFreqUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.delayUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// moduleNameLabel
			// 
			resources.ApplyResources( this.moduleNameLabel, "moduleNameLabel" );
			this.moduleNameLabel.Name = "moduleNameLabel";
			// 
			// relayCaptionLabel
			// 
			resources.ApplyResources( this.relayCaptionLabel, "relayCaptionLabel" );
			this.relayCaptionLabel.Name = "relayCaptionLabel";
			// 
			// enabledCheck
			// 
			resources.ApplyResources( this.enabledCheck, "enabledCheck" );
			this.enabledCheck.Name = "enabledCheck";
			this.enabledCheck.UseVisualStyleBackColor = true;
			this.enabledCheck.CheckedChanged += new System.EventHandler( this.enabledCheck_CheckedChanged );
			// 
			// typeLabel
			// 
			resources.ApplyResources( this.typeLabel, "typeLabel" );
			this.typeLabel.Name = "typeLabel";
			// 
			// cancelButton
			// 
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler( this.cancelButton_Click );
			// 
			// applyButton
			// 
			resources.ApplyResources( this.applyButton, "applyButton" );
			this.applyButton.Name = "applyButton";
			this.applyButton.UseVisualStyleBackColor = true;
			this.applyButton.Click += new System.EventHandler( this.applyButton_Click );
			// 
			// typeCombo
			// 
			resources.ApplyResources( this.typeCombo, "typeCombo" );
			this.typeCombo.FormattingEnabled = true;
			this.typeCombo.Items.AddRange( new object[] {
				resources.GetString( "typeCombo.Items" ),
				resources.GetString( "typeCombo.Items1" ),
				resources.GetString( "typeCombo.Items2" )} );
			this.typeCombo.Name = "typeCombo";
			this.typeCombo.SelectedIndexChanged += new System.EventHandler( this.typeCombo_SelectedIndexChanged );
			// 
			// pulseFreqUpDown
			// 
			resources.ApplyResources( this.pulseFreqUpDown, "pulseFreqUpDown" );
			this.pulseFreqUpDown.Maximum = new decimal( new int[] { 20, 0, 0, 0 } );
			this.pulseFreqUpDown.Name = "pulseFreqUpDown";
			// 
			// delayUpDown
			// 
			resources.ApplyResources( this.delayUpDown, "delayUpDown" );
			this.delayUpDown.Maximum = new decimal( new int[] { 300, 0, 0, 0 } );
			this.delayUpDown.Name = "delayUpDown";
			// 
			// enabledLabel
			// 
			resources.ApplyResources( this.enabledLabel, "enabledLabel" );
			this.enabledLabel.Name = "enabledLabel";
			// 
			// pulseFreqLabel
			// 
			resources.ApplyResources( this.pulseFreqLabel, "pulseFreqLabel" );
			this.pulseFreqLabel.Name = "pulseFreqLabel";
			// 
			// delayLabel
			// 
			resources.ApplyResources( this.delayLabel, "delayLabel" );
			this.delayLabel.Name = "delayLabel";
			// 
			// delayCheck
			// 
			resources.ApplyResources( this.delayCheck, "delayCheck" );
			this.delayCheck.Name = "delayCheck";
			this.delayCheck.UseVisualStyleBackColor = true;
			this.delayCheck.CheckedChanged += new System.EventHandler( this.delayCheck_CheckedChanged );
			// 
			// descriptionLabel
			// 
			resources.ApplyResources( this.descriptionLabel, "descriptionLabel" );
			this.descriptionLabel.AutoEllipsis = true;
			this.descriptionLabel.Name = "descriptionLabel";
			// 
			// ConfigureIORelayForm
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.descriptionLabel );
			this.Controls.Add( this.delayCheck );
			this.Controls.Add( this.delayLabel );
			this.Controls.Add( this.pulseFreqLabel );
			this.Controls.Add( this.enabledLabel );
			this.Controls.Add( this.delayUpDown );
			this.Controls.Add( this.pulseFreqUpDown );
			this.Controls.Add( this.typeCombo );
			this.Controls.Add( this.applyButton );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.typeLabel );
			this.Controls.Add( this.enabledCheck );
			this.Controls.Add( this.relayCaptionLabel );
			this.Controls.Add( this.moduleNameLabel );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureIORelayForm";
			((System.ComponentModel.ISupportInitialize)(this.pulseFreqUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.delayUpDown)).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion
		#endregion Designer
	}
	#endregion class ConfigureIORelayForm
}
