/*
 * Shows one transceiver parameter as a row holding a name label, a numeric field and a reset
 * button, and hands the edited value to the parameter only when Apply is called. The parameterized
 * constructor binds the parameter and copies its range and current value into the field. The reset
 * button opens a menu below itself whose entries reload either the default or the parameter's
 * current value into the field. The parameterless constructor leaves mParameter unset, so Apply
 * and both menu entries rely on the parameterized one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELVENIA.Device.Parameter.Transceiver;

namespace TELVENIA.GUI.Controls
{
    /// <summary>
    /// Parameter-EditControl
    /// </summary>
    public class TransceiverParameterEditControl : UserControl
    {
        /// <summary>
        /// Parameter der Komponente
        /// </summary>
        private TransceiverParameter mParameter;

        /// <summary>
        /// In der Regel durch Visual Studio verwendet
        /// </summary>
        /// <remarks>
        /// Initialisiert das mParameter mit null und konstruiert das <see cref="TransceiverParameterEditControl"/>
        /// </remarks>
        public TransceiverParameterEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Konstruiert das <see cref="TransceiverParameterEditControl"/> mit von außen gesetzten Daten.
        /// </summary>
        /// <param name="a_parameter">Parameterdaten, die beim Aufruf aus der GUI übergeben werden.</param>
        /// <remarks>
        /// Anzeigename und Beschreibung werden in Label und als ToolTip gelegt.
        /// </remarks>
        public TransceiverParameterEditControl(TransceiverParameter a_parameter)
            : this()
        {
            mParameter = a_parameter;

            lName.Text = mParameter.Name;
            ttDescription.SetToolTip(lName, mParameter.Description);
            // Minimum and Maximum are set before Value so the current value lands inside the
            // parameter's own range rather than the designer's.
            nudValue.Minimum = mParameter.GetMinimumValue();
            nudValue.Maximum = mParameter.GetMaximumValue();
            nudValue.Value = mParameter.GetCurrentValue();
        }

        #region Methods
        /// <summary>
        /// Übernimmt den in der GUI eingestellten Wert in den Parameter.
        /// </summary>
        public void Apply()
        {
            // The decimal field value is cast to int, dropping any fractional part, before it is
            // stored.
            mParameter.SetCurrentValue((int)nudValue.Value);
        }
        #endregion

        #region Eventhandler

        private void bReset_Click(object sender, EventArgs e)
        {
            // bReset sits in tlpLayout, which fills this control from (0,0), so its coordinates
            // can be mapped with this control's PointToScreen; the point is the button's
            // lower-left corner.
            Point contextMenuStripPosition = PointToScreen(new Point(bReset.Left, bReset.Top + bReset.Height));
            cmsReset.Show(contextMenuStripPosition);
        }

        private void tsmiResetDefault_Click(object sender, EventArgs e)
        {
            // Only the field changes; the parameter keeps its value until Apply.
            nudValue.Value = mParameter.GetDefaultValue();
        }

        private void tsmiResetLast_Click(object sender, EventArgs e)
        {
            // Reloads the value still held by the parameter, discarding edits made since the last
            // Apply.
            nudValue.Value = mParameter.GetCurrentValue();
        }

        #endregion

        #region Designer

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private TableLayoutPanel tlpLayout;
        private QuaraTro.Controls.NumericUpDown nudValue;
        private Button bReset;
        private Label lName;
        private ToolTip ttDescription;
        private ContextMenuStrip cmsReset;
        private ToolStripMenuItem tsmiResetDefault;
        private ToolStripMenuItem tsmiResetLast;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tlpLayout = new TableLayoutPanel();
            this.nudValue = new QuaraTro.Controls.NumericUpDown();
            this.bReset = new Button();
            this.lName = new Label();
            this.ttDescription = new ToolTip(this.components);
            this.cmsReset = new ContextMenuStrip(this.components);
            this.tsmiResetDefault = new ToolStripMenuItem();
            this.tsmiResetLast = new ToolStripMenuItem();
            this.tlpLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            this.cmsReset.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpLayout
            // 
            this.tlpLayout.ColumnCount = 3;
            this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.tlpLayout.ColumnStyles.Add(new ColumnStyle());
            this.tlpLayout.Controls.Add(this.nudValue, 1, 0);
            this.tlpLayout.Controls.Add(this.bReset, 2, 0);
            this.tlpLayout.Controls.Add(this.lName, 0, 0);
            this.tlpLayout.Dock = DockStyle.Fill;
            this.tlpLayout.Location = new Point(0, 0);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 1;
            this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpLayout.Size = new Size(300, 30);
            this.tlpLayout.TabIndex = 0;
            // 
            // nudValue
            // 
            this.nudValue.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.nudValue.Location = new Point(162, 5);
            this.nudValue.Name = "nudValue";
            this.nudValue.Size = new Size(54, 20);
            this.nudValue.TabIndex = 0;
            this.nudValue.TextAlign = HorizontalAlignment.Right;
            // 
            // bReset
            // 
            this.bReset.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.bReset.Location = new Point(222, 3);
            this.bReset.Name = "bReset";
            this.bReset.Size = new Size(75, 23);
            this.bReset.TabIndex = 1;
            this.bReset.Text = "Rücksetzen";
            this.bReset.UseVisualStyleBackColor = true;
            this.bReset.Click += new EventHandler(this.bReset_Click);
            // 
            // lName
            // 
            this.lName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lName.Location = new Point(3, 0);
            this.lName.Name = "lName";
            this.lName.Size = new Size(153, 30);
            this.lName.TabIndex = 2;
            this.lName.Text = "Parameter-Name";
            this.lName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cmsReset
            // 
            this.cmsReset.Items.AddRange(new ToolStripItem[] {
                this.tsmiResetDefault,
                this.tsmiResetLast});
            this.cmsReset.Name = "cmsReset";
            this.cmsReset.Size = new Size(145, 48);
            // 
            // tsmiResetDefault
            // 
            this.tsmiResetDefault.Name = "tsmiResetDefault";
            this.tsmiResetDefault.Size = new Size(152, 22);
            this.tsmiResetDefault.Text = "Standardwert";
            this.tsmiResetDefault.Click += new EventHandler(this.tsmiResetDefault_Click);
            // 
            // tsmiResetLast
            // 
            this.tsmiResetLast.Name = "tsmiResetLast";
            this.tsmiResetLast.Size = new Size(152, 22);
            this.tsmiResetLast.Text = "Letzter Wert";
            this.tsmiResetLast.Click += new EventHandler(this.tsmiResetLast_Click);
            // 
            // TransceiverParameterEditControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tlpLayout);
            this.Name = "TransceiverParameterEditControl";
            this.Size = new Size(300, 30);
            this.tlpLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            this.cmsReset.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
