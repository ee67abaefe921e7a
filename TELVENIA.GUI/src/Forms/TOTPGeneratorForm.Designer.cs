namespace TELVENIA.GUI.Forms
{
    partial class TOTPGeneratorForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TOTPGeneratorForm));
            this.dtpTOTPTime = new System.Windows.Forms.DateTimePicker();
            this.btnNow = new System.Windows.Forms.Button();
            this.btnGenerate = new System.Windows.Forms.Button();
            this.btnQuaraTroCopy = new System.Windows.Forms.Button();
            this.lblQuaraTroCode = new System.Windows.Forms.Label();
            this.lblObdabexCaption = new System.Windows.Forms.Label();
            this.lblQuaraTroCaption = new System.Windows.Forms.Label();
            this.lblObdabexCode = new System.Windows.Forms.Label();
            this.btnObdabexCopy = new System.Windows.Forms.Button();
            this.tlpCodes = new System.Windows.Forms.TableLayoutPanel();
            this.lblTempActivationTitle = new System.Windows.Forms.Label();
            this.btnTempActivationCopy = new System.Windows.Forms.Button();
            this.lblTempActivationCode = new System.Windows.Forms.Label();
            this.tlpCodes.SuspendLayout();
            this.SuspendLayout();
            // 
            // dtpTOTPTime
            // 
            this.dtpTOTPTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpTOTPTime.Location = new System.Drawing.Point(12, 14);
            this.dtpTOTPTime.Name = "dtpTOTPTime";
            this.dtpTOTPTime.Size = new System.Drawing.Size(178, 20);
            this.dtpTOTPTime.TabIndex = 0;
            // 
            // btnNow
            // 
            this.btnNow.Location = new System.Drawing.Point(196, 12);
            this.btnNow.Name = "btnNow";
            this.btnNow.Size = new System.Drawing.Size(45, 23);
            this.btnNow.TabIndex = 1;
            this.btnNow.Text = "Jetzt";
            this.btnNow.UseVisualStyleBackColor = true;
            this.btnNow.Click += new System.EventHandler(this.btnNow_Click);
            // 
            // btnGenerate
            // 
            this.btnGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGenerate.Location = new System.Drawing.Point(247, 12);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(75, 23);
            this.btnGenerate.TabIndex = 2;
            this.btnGenerate.Text = "Generieren";
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            // 
            // btnQuaraTroCopy
            // 
            this.btnQuaraTroCopy.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnQuaraTroCopy.Location = new System.Drawing.Point(243, 6);
            this.btnQuaraTroCopy.Name = "btnQuaraTroCopy";
            this.btnQuaraTroCopy.Size = new System.Drawing.Size(64, 23);
            this.btnQuaraTroCopy.TabIndex = 2;
            this.btnQuaraTroCopy.Text = "Kopieren";
            this.btnQuaraTroCopy.UseVisualStyleBackColor = true;
            this.btnQuaraTroCopy.Click += new System.EventHandler(this.btnQuaraTroCopy_Click);
            // 
            // lblQuaraTroCode
            // 
            this.lblQuaraTroCode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblQuaraTroCode.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblQuaraTroCode.Location = new System.Drawing.Point(128, 0);
            this.lblQuaraTroCode.Name = "lblQuaraTroCode";
            this.lblQuaraTroCode.Size = new System.Drawing.Size(109, 35);
            this.lblQuaraTroCode.TabIndex = 1;
            this.lblQuaraTroCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblObdabexCaption
            // 
            this.lblObdabexCaption.AutoSize = true;
            this.lblObdabexCaption.Location = new System.Drawing.Point(3, 35);
            this.lblObdabexCaption.Name = "lblObdabexCaption";
            this.lblObdabexCaption.Size = new System.Drawing.Size(97, 13);
            this.lblObdabexCaption.TabIndex = 3;
            this.lblObdabexCaption.Text = "Admin Obdabex:";
            // 
            // lblQuaraTroCaption
            // 
            this.lblQuaraTroCaption.AutoSize = true;
            this.lblQuaraTroCaption.Location = new System.Drawing.Point(3, 0);
            this.lblQuaraTroCaption.Name = "lblQuaraTroCaption";
            this.lblQuaraTroCaption.Size = new System.Drawing.Size(68, 13);
            this.lblQuaraTroCaption.TabIndex = 0;
            this.lblQuaraTroCaption.Text = "Admin QuaraTro:";
            // 
            // lblObdabexCode
            // 
            this.lblObdabexCode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblObdabexCode.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblObdabexCode.Location = new System.Drawing.Point(128, 35);
            this.lblObdabexCode.Name = "lblObdabexCode";
            this.lblObdabexCode.Size = new System.Drawing.Size(109, 35);
            this.lblObdabexCode.TabIndex = 4;
            this.lblObdabexCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnObdabexCopy
            // 
            this.btnObdabexCopy.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnObdabexCopy.Location = new System.Drawing.Point(243, 41);
            this.btnObdabexCopy.Name = "btnObdabexCopy";
            this.btnObdabexCopy.Size = new System.Drawing.Size(64, 23);
            this.btnObdabexCopy.TabIndex = 5;
            this.btnObdabexCopy.Text = "Kopieren";
            this.btnObdabexCopy.UseVisualStyleBackColor = true;
            this.btnObdabexCopy.Click += new System.EventHandler(this.btnObdabexCopy_Click);
            // 
            // tlpCodes
            // 
            this.tlpCodes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpCodes.AutoSize = true;
            this.tlpCodes.ColumnCount = 3;
            this.tlpCodes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 125F));
            this.tlpCodes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpCodes.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tlpCodes.Controls.Add(this.btnObdabexCopy, 2, 1);
            this.tlpCodes.Controls.Add(this.lblObdabexCode, 1, 1);
            this.tlpCodes.Controls.Add(this.lblQuaraTroCaption, 0, 0);
            this.tlpCodes.Controls.Add(this.lblObdabexCaption, 0, 1);
            this.tlpCodes.Controls.Add(this.lblQuaraTroCode, 1, 0);
            this.tlpCodes.Controls.Add(this.btnQuaraTroCopy, 2, 0);
            this.tlpCodes.Controls.Add(this.lblTempActivationTitle, 0, 2);
            this.tlpCodes.Controls.Add(this.btnTempActivationCopy, 2, 2);
            this.tlpCodes.Controls.Add(this.lblTempActivationCode, 1, 2);
            this.tlpCodes.Location = new System.Drawing.Point(12, 44);
            this.tlpCodes.Name = "tlpCodes";
            this.tlpCodes.RowCount = 3;
            this.tlpCodes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpCodes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpCodes.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpCodes.Size = new System.Drawing.Size(310, 105);
            this.tlpCodes.TabIndex = 3;
            // 
            // lblTempActivationTitle
            // 
            this.lblTempActivationTitle.AutoSize = true;
            this.lblTempActivationTitle.Location = new System.Drawing.Point(3, 70);
            this.lblTempActivationTitle.Name = "lblTempActivationTitle";
            this.lblTempActivationTitle.Size = new System.Drawing.Size(117, 13);
            this.lblTempActivationTitle.TabIndex = 6;
            this.lblTempActivationTitle.Text = "Temporäre Aktivierung:";
            // 
            // btnTempActivationCopy
            // 
            this.btnTempActivationCopy.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnTempActivationCopy.Location = new System.Drawing.Point(243, 76);
            this.btnTempActivationCopy.Name = "btnTempActivationCopy";
            this.btnTempActivationCopy.Size = new System.Drawing.Size(64, 23);
            this.btnTempActivationCopy.TabIndex = 8;
            this.btnTempActivationCopy.Text = "Kopieren";
            this.btnTempActivationCopy.UseVisualStyleBackColor = true;
            this.btnTempActivationCopy.Click += new System.EventHandler(this.btnTempActivationCopy_Click);
            // 
            // lblTempActivationCode
            // 
            this.lblTempActivationCode.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTempActivationCode.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTempActivationCode.Location = new System.Drawing.Point(128, 70);
            this.lblTempActivationCode.Name = "lblTempActivationCode";
            this.lblTempActivationCode.Size = new System.Drawing.Size(109, 35);
            this.lblTempActivationCode.TabIndex = 7;
            this.lblTempActivationCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TOTPGeneratorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Tomato;
            this.ClientSize = new System.Drawing.Size(334, 161);
            this.Controls.Add(this.tlpCodes);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.btnNow);
            this.Controls.Add(this.dtpTOTPTime);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TOTPGeneratorForm";
            this.Text = "TOTP";
            this.Load += new System.EventHandler(this.TOTPGeneratorForm_Load);
            this.tlpCodes.ResumeLayout(false);
            this.tlpCodes.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DateTimePicker dtpTOTPTime;
        private System.Windows.Forms.Button btnNow;
        private System.Windows.Forms.Button btnGenerate;
        private System.Windows.Forms.Button btnQuaraTroCopy;
        private System.Windows.Forms.Label lblQuaraTroCode;
        private System.Windows.Forms.Label lblObdabexCaption;
        private System.Windows.Forms.Label lblQuaraTroCaption;
        private System.Windows.Forms.Label lblObdabexCode;
        private System.Windows.Forms.Button btnObdabexCopy;
        private System.Windows.Forms.TableLayoutPanel tlpCodes;
        private System.Windows.Forms.Label lblTempActivationTitle;
        private System.Windows.Forms.Button btnTempActivationCopy;
        private System.Windows.Forms.Label lblTempActivationCode;
    }
}
