namespace TELVENIA.GUI.Forms
{
    partial class PINEntry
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PINEntry));
            this.instructionLabel = new System.Windows.Forms.Label();
            this.serialNumberLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.pinBox = new System.Windows.Forms.TextBox();
            this.generateButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // instructionLabel
            // 
            resources.ApplyResources(this.instructionLabel, "instructionLabel");
            this.instructionLabel.Name = "instructionLabel";
            // 
            // serialNumberLabel
            // 
            resources.ApplyResources(this.serialNumberLabel, "serialNumberLabel");
            this.serialNumberLabel.ForeColor = System.Drawing.Color.Red;
            this.serialNumberLabel.Name = "serialNumberLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // pinBox
            // 
            resources.ApplyResources(this.pinBox, "pinBox");
            this.pinBox.Name = "pinBox";
            this.pinBox.UseSystemPasswordChar = true;
            this.pinBox.TextChanged += new System.EventHandler(this.PINBoxTextChanged);
            this.pinBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PINBoxKeyDown);
            this.pinBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.pinBox_KeyPress);
            // 
            // generateButton
            // 
            resources.ApplyResources(this.generateButton, "generateButton");
            this.generateButton.Name = "generateButton";
            this.generateButton.UseVisualStyleBackColor = true;
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // PINEntry
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.generateButton);
            this.Controls.Add(this.pinBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.serialNumberLabel);
            this.Controls.Add(this.instructionLabel);
            this.Name = "PINEntry";
            this.Load += new System.EventHandler(this.PINEntryLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label instructionLabel;
        private System.Windows.Forms.Label serialNumberLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox pinBox;
        private System.Windows.Forms.Button generateButton;
    }
}
