namespace TELVENIA.GUI {
	partial class NoiseMeasureToolForm {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.optionsPanel = new System.Windows.Forms.Panel();
			this.durationLbl = new System.Windows.Forms.Label();
			this.durationUd = new QuaraTro.Controls.NumericUpDown();
			this.startStopBtn = new System.Windows.Forms.Button();
			this.statusMessageLbl = new System.Windows.Forms.Label();
			this.statusTickLbl = new System.Windows.Forms.Label();
			this.statusTickTimer = new System.Windows.Forms.Timer(this.components);
			this.measurementsView = new QuaraTro.Controls.DataGridView();
			this.activeCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.idCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.nameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.fscCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value1Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value2Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value3Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value4Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value5Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value6Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value7Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value8Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value9Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.value10Col = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.averageCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.optionsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.durationUd)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.measurementsView)).BeginInit();
			this.SuspendLayout();
			// 
			// optionsPanel
			// 
			this.optionsPanel.Controls.Add(this.durationLbl);
			this.optionsPanel.Controls.Add(this.durationUd);
			this.optionsPanel.Controls.Add(this.startStopBtn);
			this.optionsPanel.Controls.Add(this.statusMessageLbl);
			this.optionsPanel.Controls.Add(this.statusTickLbl);
			this.optionsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.optionsPanel.Location = new System.Drawing.Point(0, 409);
			this.optionsPanel.Name = "optionsPanel";
			this.optionsPanel.Size = new System.Drawing.Size(792, 60);
			this.optionsPanel.TabIndex = 0;
			// 
			// durationLbl
			// 
			this.durationLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.durationLbl.AutoSize = true;
			this.durationLbl.Location = new System.Drawing.Point(103, 30);
			this.durationLbl.Name = "durationLbl";
			this.durationLbl.Size = new System.Drawing.Size(62, 13);
			this.durationLbl.TabIndex = 4;
			this.durationLbl.Text = "Messdauer:";
			// 
			// durationUd
			// 
			this.durationUd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.durationUd.Location = new System.Drawing.Point(171, 28);
			this.durationUd.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.durationUd.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.durationUd.Name = "durationUd";
			this.durationUd.Size = new System.Drawing.Size(50, 20);
			this.durationUd.TabIndex = 3;
			this.durationUd.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.durationUd.Value = new decimal(new int[] {
			5,
			0,
			0,
			0});
			this.durationUd.ValueChanged += new System.EventHandler(this.durationUd_ValueChanged);
			// 
			// startStopBtn
			// 
			this.startStopBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.startStopBtn.Location = new System.Drawing.Point(12, 25);
			this.startStopBtn.Name = "startStopBtn";
			this.startStopBtn.Size = new System.Drawing.Size(75, 23);
			this.startStopBtn.TabIndex = 2;
			this.startStopBtn.Text = "Start";
			this.startStopBtn.UseVisualStyleBackColor = true;
			this.startStopBtn.Click += new System.EventHandler(this.startStopBtn_Click);
			// 
			// statusMessageLbl
			// 
			this.statusMessageLbl.AutoSize = true;
			this.statusMessageLbl.Location = new System.Drawing.Point(34, 3);
			this.statusMessageLbl.Name = "statusMessageLbl";
			this.statusMessageLbl.Size = new System.Drawing.Size(0, 13);
			this.statusMessageLbl.TabIndex = 1;
			// 
			// statusTickLbl
			// 
			this.statusTickLbl.AutoSize = true;
			this.statusTickLbl.Location = new System.Drawing.Point(12, 3);
			this.statusTickLbl.Name = "statusTickLbl";
			this.statusTickLbl.Size = new System.Drawing.Size(0, 13);
			this.statusTickLbl.TabIndex = 0;
			// 
			// statusTickTimer
			// 
			this.statusTickTimer.Enabled = true;
			this.statusTickTimer.Interval = 1000;
			this.statusTickTimer.Tick += new System.EventHandler(this.statusTickTimer_Tick);
			// 
			// measurementsView
			// 
			this.measurementsView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.measurementsView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
			this.measurementsView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.activeCol,
			this.idCol,
			this.nameCol,
			this.fscCol,
			this.value1Col,
			this.value2Col,
			this.value3Col,
			this.value4Col,
			this.value5Col,
			this.value6Col,
			this.value7Col,
			this.value8Col,
			this.value9Col,
			this.value10Col,
			this.averageCol});
			this.measurementsView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.measurementsView.Location = new System.Drawing.Point(0, 0);
			this.measurementsView.Name = "measurementsView";
			this.measurementsView.RowHeadersWidth = 25;
			this.measurementsView.Size = new System.Drawing.Size(792, 409);
			this.measurementsView.TabIndex = 1;
			// 
			// activeCol
			// 
			this.activeCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.activeCol.DataPropertyName = "Enabled";
			this.activeCol.Frozen = true;
			this.activeCol.HeaderText = "✓";
			this.activeCol.MinimumWidth = 30;
			this.activeCol.Name = "activeCol";
			this.activeCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.activeCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.activeCol.Width = 30;
			// 
			// idCol
			// 
			this.idCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.idCol.DataPropertyName = "Id";
			this.idCol.Frozen = true;
			this.idCol.HeaderText = "#";
			this.idCol.MinimumWidth = 40;
			this.idCol.Name = "idCol";
			this.idCol.ReadOnly = true;
			this.idCol.Width = 40;
			// 
			// nameCol
			// 
			this.nameCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.nameCol.DataPropertyName = "Name";
			this.nameCol.HeaderText = "Name";
			this.nameCol.MinimumWidth = 50;
			this.nameCol.Name = "nameCol";
			this.nameCol.ReadOnly = true;
			// 
			// fscCol
			// 
			this.fscCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.fscCol.DataPropertyName = "Fsc";
			this.fscCol.DividerWidth = 1;
			this.fscCol.HeaderText = "FSC";
			this.fscCol.MinimumWidth = 40;
			this.fscCol.Name = "fscCol";
			this.fscCol.ReadOnly = true;
			this.fscCol.Width = 40;
			// 
			// value1Col
			// 
			this.value1Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value1Col.DataPropertyName = "NoiseValue1";
			this.value1Col.HeaderText = "1";
			this.value1Col.MinimumWidth = 40;
			this.value1Col.Name = "value1Col";
			this.value1Col.ReadOnly = true;
			this.value1Col.Width = 40;
			// 
			// value2Col
			// 
			this.value2Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value2Col.DataPropertyName = "NoiseValue2";
			this.value2Col.HeaderText = "2";
			this.value2Col.MinimumWidth = 40;
			this.value2Col.Name = "value2Col";
			this.value2Col.ReadOnly = true;
			this.value2Col.Width = 40;
			// 
			// value3Col
			// 
			this.value3Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value3Col.DataPropertyName = "NoiseValue3";
			this.value3Col.HeaderText = "3";
			this.value3Col.MinimumWidth = 40;
			this.value3Col.Name = "value3Col";
			this.value3Col.ReadOnly = true;
			this.value3Col.Width = 40;
			// 
			// value4Col
			// 
			this.value4Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value4Col.DataPropertyName = "NoiseValue4";
			this.value4Col.HeaderText = "4";
			this.value4Col.MinimumWidth = 40;
			this.value4Col.Name = "value4Col";
			this.value4Col.ReadOnly = true;
			this.value4Col.Width = 40;
			// 
			// value5Col
			// 
			this.value5Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value5Col.DataPropertyName = "NoiseValue5";
			this.value5Col.HeaderText = "5";
			this.value5Col.MinimumWidth = 40;
			this.value5Col.Name = "value5Col";
			this.value5Col.ReadOnly = true;
			this.value5Col.Width = 40;
			// 
			// value6Col
			// 
			this.value6Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value6Col.DataPropertyName = "NoiseValue6";
			this.value6Col.HeaderText = "6";
			this.value6Col.MinimumWidth = 40;
			this.value6Col.Name = "value6Col";
			this.value6Col.ReadOnly = true;
			this.value6Col.Width = 40;
			// 
			// value7Col
			// 
			this.value7Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value7Col.DataPropertyName = "NoiseValue7";
			this.value7Col.HeaderText = "7";
			this.value7Col.MinimumWidth = 40;
			this.value7Col.Name = "value7Col";
			this.value7Col.ReadOnly = true;
			this.value7Col.Width = 40;
			// 
			// value8Col
			// 
			this.value8Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value8Col.DataPropertyName = "NoiseValue8";
			this.value8Col.HeaderText = "8";
			this.value8Col.MinimumWidth = 40;
			this.value8Col.Name = "value8Col";
			this.value8Col.ReadOnly = true;
			this.value8Col.Width = 40;
			// 
			// value9Col
			// 
			this.value9Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value9Col.DataPropertyName = "NoiseValue9";
			this.value9Col.HeaderText = "9";
			this.value9Col.MinimumWidth = 40;
			this.value9Col.Name = "value9Col";
			this.value9Col.ReadOnly = true;
			this.value9Col.Width = 40;
			// 
			// value10Col
			// 
			this.value10Col.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.value10Col.DataPropertyName = "NoiseValue10";
			this.value10Col.DividerWidth = 1;
			this.value10Col.HeaderText = "10";
			this.value10Col.MinimumWidth = 40;
			this.value10Col.Name = "value10Col";
			this.value10Col.ReadOnly = true;
			this.value10Col.Width = 40;
			// 
			// averageCol
			// 
			this.averageCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.averageCol.DataPropertyName = "NoiseValueAverage";
			this.averageCol.HeaderText = "Ø";
			this.averageCol.MinimumWidth = 40;
			this.averageCol.Name = "averageCol";
			this.averageCol.ReadOnly = true;
			this.averageCol.Width = 40;
			// 
			// NoiseMeasureToolForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 469);
			this.Controls.Add(this.measurementsView);
			this.Controls.Add(this.optionsPanel);
			this.Name = "NoiseMeasureToolForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Rauschmessung";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NoiseMeasureToolForm_FormClosing);
			this.Load += new System.EventHandler(this.NoiseMeasureToolForm_Load);
			this.optionsPanel.ResumeLayout(false);
			this.optionsPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.durationUd)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.measurementsView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel optionsPanel;
		private QuaraTro.Controls.DataGridView measurementsView;
		private System.Windows.Forms.Label statusMessageLbl;
		private System.Windows.Forms.Label statusTickLbl;
		private System.Windows.Forms.Timer statusTickTimer;
		private System.Windows.Forms.Button startStopBtn;
		private QuaraTro.Controls.NumericUpDown durationUd;
		private System.Windows.Forms.Label durationLbl;
		private System.Windows.Forms.DataGridViewCheckBoxColumn activeCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn idCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn nameCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn fscCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn value1Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value2Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value3Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value4Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value5Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value6Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value7Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value8Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value9Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn value10Col;
		private System.Windows.Forms.DataGridViewTextBoxColumn averageCol;
	}
}
