namespace TELVENIA.GUI
{
    partial class TemporaryActivationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemporaryActivationForm));
            this.tlpTOTP = new System.Windows.Forms.TableLayoutPanel();
            this.lDescription = new System.Windows.Forms.Label();
            this.tbTOTP = new System.Windows.Forms.TextBox();
            this.lTOTPTitle = new System.Windows.Forms.Label();
            this.lClock = new System.Windows.Forms.Label();
            this.tlpDialogOptions = new System.Windows.Forms.TableLayoutPanel();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.timerClock = new System.Windows.Forms.Timer(this.components);
            this.tlpTOTP.SuspendLayout();
            this.tlpDialogOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpTOTP
            // 
            resources.ApplyResources(this.tlpTOTP, "tlpTOTP");
            this.tlpTOTP.Controls.Add(this.lDescription, 0, 0);
            this.tlpTOTP.Controls.Add(this.tbTOTP, 1, 2);
            this.tlpTOTP.Controls.Add(this.lTOTPTitle, 0, 2);
            this.tlpTOTP.Controls.Add(this.lClock, 1, 1);
            this.tlpTOTP.Name = "tlpTOTP";
            // 
            // lDescription
            // 
            resources.ApplyResources(this.lDescription, "lDescription");
            this.tlpTOTP.SetColumnSpan(this.lDescription, 2);
            this.lDescription.Name = "lDescription";
            // 
            // tbTOTP
            // 
            resources.ApplyResources(this.tbTOTP, "tbTOTP");
            this.tbTOTP.Name = "tbTOTP";
            this.tbTOTP.TextChanged += new System.EventHandler(this.tbTOTP_TextChanged);
            // 
            // lTOTPTitle
            // 
            resources.ApplyResources(this.lTOTPTitle, "lTOTPTitle");
            this.lTOTPTitle.Name = "lTOTPTitle";
            // 
            // lClock
            // 
            resources.ApplyResources(this.lClock, "lClock");
            this.lClock.Name = "lClock";
            // 
            // tlpDialogOptions
            // 
            resources.ApplyResources(this.tlpDialogOptions, "tlpDialogOptions");
            this.tlpDialogOptions.Controls.Add(this.bOK, 1, 0);
            this.tlpDialogOptions.Controls.Add(this.bCancel, 2, 0);
            this.tlpDialogOptions.Name = "tlpDialogOptions";
            // 
            // bOK
            // 
            resources.ApplyResources(this.bOK, "bOK");
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Name = "bOK";
            this.bOK.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            resources.ApplyResources(this.bCancel, "bCancel");
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Name = "bCancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // timerClock
            // 
            this.timerClock.Enabled = true;
            this.timerClock.Interval = 1000;
            this.timerClock.Tick += new System.EventHandler(this.timerClock_Tick);
            // 
            // TemporaryActivationForm
            // 
            this.AcceptButton = this.bOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.Controls.Add(this.tlpTOTP);
            this.Controls.Add(this.tlpDialogOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TemporaryActivationForm";
            this.Load += new System.EventHandler(this.TemporaryActivationForm_Load);
            this.tlpTOTP.ResumeLayout(false);
            this.tlpTOTP.PerformLayout();
            this.tlpDialogOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tlpTOTP;
        private System.Windows.Forms.TableLayoutPanel tlpDialogOptions;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Label lDescription;
        private System.Windows.Forms.Label lTOTPTitle;
        private System.Windows.Forms.TextBox tbTOTP;
        private System.Windows.Forms.Label lClock;
        private System.Windows.Forms.Timer timerClock;
    }
}
