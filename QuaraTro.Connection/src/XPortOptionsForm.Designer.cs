namespace QuaraTro.Connection
{
    partial class XPortOptionsForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XPortOptionsForm));
            this.nameLbl = new System.Windows.Forms.Label();
            this.ipLbl = new System.Windows.Forms.Label();
            this.rebootBtn = new System.Windows.Forms.Button();
            this.enableBtn = new System.Windows.Forms.Button();
            this.disableBtn = new System.Windows.Forms.Button();
            this.serverConnectionLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // nameLbl
            // 
            resources.ApplyResources(this.nameLbl, "nameLbl");
            this.nameLbl.Name = "nameLbl";
            // 
            // ipLbl
            // 
            resources.ApplyResources(this.ipLbl, "ipLbl");
            this.ipLbl.Name = "ipLbl";
            // 
            // rebootBtn
            // 
            resources.ApplyResources(this.rebootBtn, "rebootBtn");
            this.rebootBtn.Name = "rebootBtn";
            this.rebootBtn.UseVisualStyleBackColor = true;
            this.rebootBtn.Click += new System.EventHandler(this.rebootBtn_Click);
            // 
            // enableBtn
            // 
            resources.ApplyResources(this.enableBtn, "enableBtn");
            this.enableBtn.Name = "enableBtn";
            this.enableBtn.UseVisualStyleBackColor = true;
            this.enableBtn.Click += new System.EventHandler(this.enableBtn_Click);
            // 
            // disableBtn
            // 
            resources.ApplyResources(this.disableBtn, "disableBtn");
            this.disableBtn.Name = "disableBtn";
            this.disableBtn.UseVisualStyleBackColor = true;
            this.disableBtn.Click += new System.EventHandler(this.disableBtn_Click);
            // 
            // serverConnectionLbl
            // 
            resources.ApplyResources(this.serverConnectionLbl, "serverConnectionLbl");
            this.serverConnectionLbl.Name = "serverConnectionLbl";
            // 
            // XPortOptionsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.serverConnectionLbl);
            this.Controls.Add(this.disableBtn);
            this.Controls.Add(this.enableBtn);
            this.Controls.Add(this.rebootBtn);
            this.Controls.Add(this.ipLbl);
            this.Controls.Add(this.nameLbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "XPortOptionsForm";
            this.Load += new System.EventHandler(this.XPortOptionsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.Label ipLbl;
        private System.Windows.Forms.Button rebootBtn;
        private System.Windows.Forms.Button enableBtn;
        private System.Windows.Forms.Button disableBtn;
        private System.Windows.Forms.Label serverConnectionLbl;
    }
}
