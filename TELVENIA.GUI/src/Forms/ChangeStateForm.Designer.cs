#pragma warning disable 1591

namespace TELVENIA.GUI.Forms
{
	partial class ChangeStateForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label LabelInfo;
		private System.Windows.Forms.ComboBox ComboBoxFrom;
		private System.Windows.Forms.ComboBox ComboBoxNewState;
		private System.Windows.Forms.Label LabelFrom;
		private System.Windows.Forms.Label LabelNewState;
		private System.Windows.Forms.Button ButtonChange;
		private System.Windows.Forms.Button ButtonAbort;
		private System.Windows.Forms.CheckBox CheckBoxAssume;

		#region 
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.LabelInfo = new System.Windows.Forms.Label();
			this.ComboBoxFrom = new System.Windows.Forms.ComboBox();
			this.ComboBoxNewState = new System.Windows.Forms.ComboBox();
			this.LabelFrom = new System.Windows.Forms.Label();
			this.LabelNewState = new System.Windows.Forms.Label();
			this.ButtonChange = new System.Windows.Forms.Button();
			this.ButtonAbort = new System.Windows.Forms.Button();
			this.CheckBoxAssume = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// LabelInfo
			// 
			this.LabelInfo.AutoSize = true;
			this.LabelInfo.Location = new System.Drawing.Point(12, 9);
			this.LabelInfo.Name = "LabelInfo";
			this.LabelInfo.Size = new System.Drawing.Size(99, 13);
			this.LabelInfo.TabIndex = 0;
			this.LabelInfo.Text = "Change state of {0}";
			// 
			// ComboBoxFrom
			// 
			this.ComboBoxFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboBoxFrom.FormattingEnabled = true;
			this.ComboBoxFrom.Location = new System.Drawing.Point(70, 34);
			this.ComboBoxFrom.Name = "ComboBoxFrom";
			this.ComboBoxFrom.Size = new System.Drawing.Size(121, 21);
			this.ComboBoxFrom.TabIndex = 0;
			// 
			// ComboBoxNewState
			// 
			this.ComboBoxNewState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboBoxNewState.FormattingEnabled = true;
			this.ComboBoxNewState.Location = new System.Drawing.Point(70, 61);
			this.ComboBoxNewState.Name = "ComboBoxNewState";
			this.ComboBoxNewState.Size = new System.Drawing.Size(121, 21);
			this.ComboBoxNewState.TabIndex = 1;
			// 
			// LabelFrom
			// 
			this.LabelFrom.AutoSize = true;
			this.LabelFrom.Location = new System.Drawing.Point(12, 37);
			this.LabelFrom.Name = "LabelFrom";
			this.LabelFrom.Size = new System.Drawing.Size(55, 13);
			this.LabelFrom.TabIndex = 3;
			this.LabelFrom.Text = "Send from";
			// 
			// LabelNewState
			// 
			this.LabelNewState.AutoSize = true;
			this.LabelNewState.Location = new System.Drawing.Point(12, 64);
			this.LabelNewState.Name = "LabelNewState";
			this.LabelNewState.Size = new System.Drawing.Size(55, 13);
			this.LabelNewState.TabIndex = 4;
			this.LabelNewState.Text = "New state";
			// 
			// ButtonChange
			// 
			this.ButtonChange.Location = new System.Drawing.Point(15, 115);
			this.ButtonChange.Name = "ButtonChange";
			this.ButtonChange.Size = new System.Drawing.Size(75, 23);
			this.ButtonChange.TabIndex = 3;
			this.ButtonChange.Text = "Change";
			this.ButtonChange.UseVisualStyleBackColor = true;
			this.ButtonChange.Click += new System.EventHandler(this.ButtonChange_Click);
			// 
			// ButtonAbort
			// 
			this.ButtonAbort.Location = new System.Drawing.Point(97, 114);
			this.ButtonAbort.Name = "ButtonAbort";
			this.ButtonAbort.Size = new System.Drawing.Size(75, 23);
			this.ButtonAbort.TabIndex = 4;
			this.ButtonAbort.Text = "Abort";
			this.ButtonAbort.UseVisualStyleBackColor = true;
			this.ButtonAbort.Click += new System.EventHandler(this.ButtonAbort_Click);
			// 
			// CheckBoxAssume
			// 
			this.CheckBoxAssume.AutoSize = true;
			this.CheckBoxAssume.Location = new System.Drawing.Point(15, 88);
			this.CheckBoxAssume.Name = "CheckBoxAssume";
			this.CheckBoxAssume.Size = new System.Drawing.Size(156, 17);
			this.CheckBoxAssume.TabIndex = 2;
			this.CheckBoxAssume.Text = "Assume \"Decommissioned\"";
			this.CheckBoxAssume.UseVisualStyleBackColor = true;
			// 
			// ChangeStateForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.Color.Tomato;
			this.ClientSize = new System.Drawing.Size(228, 149);
			this.Controls.Add(this.CheckBoxAssume);
			this.Controls.Add(this.ButtonAbort);
			this.Controls.Add(this.ButtonChange);
			this.Controls.Add(this.LabelNewState);
			this.Controls.Add(this.LabelFrom);
			this.Controls.Add(this.ComboBoxNewState);
			this.Controls.Add(this.ComboBoxFrom);
			this.Controls.Add(this.LabelInfo);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeStateForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Change state...";
			this.Load += new System.EventHandler(this.ChangeStateForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}

#pragma warning restore 1591
