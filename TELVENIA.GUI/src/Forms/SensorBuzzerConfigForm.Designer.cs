namespace TELVENIA.GUI.Forms
{
    partial class SensorBuzzerConfigForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SensorBuzzerConfigForm));
            this.resetBtn = new System.Windows.Forms.Button();
            this.applyBtn = new System.Windows.Forms.Button();
            this.abortBtn = new System.Windows.Forms.Button();
            this.okBtn = new System.Windows.Forms.Button();
            this.allBtn = new System.Windows.Forms.Button();
            this.noneBtn = new System.Windows.Forms.Button();
            this.sensorList = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // resetBtn
            // 
            resources.ApplyResources(this.resetBtn, "resetBtn");
            this.resetBtn.Name = "resetBtn";
            this.resetBtn.UseVisualStyleBackColor = true;
            this.resetBtn.Click += new System.EventHandler(this.ResetBtnClick);
            // 
            // applyBtn
            // 
            resources.ApplyResources(this.applyBtn, "applyBtn");
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new System.EventHandler(this.ApplyBtnClick);
            // 
            // abortBtn
            // 
            resources.ApplyResources(this.abortBtn, "abortBtn");
            this.abortBtn.Name = "abortBtn";
            this.abortBtn.UseVisualStyleBackColor = true;
            this.abortBtn.Click += new System.EventHandler(this.AbortBtnClick);
            // 
            // okBtn
            // 
            resources.ApplyResources(this.okBtn, "okBtn");
            this.okBtn.Name = "okBtn";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.OkBtnClick);
            // 
            // allBtn
            // 
            resources.ApplyResources(this.allBtn, "allBtn");
            this.allBtn.Name = "allBtn";
            this.allBtn.UseVisualStyleBackColor = true;
            this.allBtn.Click += new System.EventHandler(this.AllBtnClick);
            // 
            // noneBtn
            // 
            resources.ApplyResources(this.noneBtn, "noneBtn");
            this.noneBtn.Name = "noneBtn";
            this.noneBtn.UseVisualStyleBackColor = true;
            this.noneBtn.Click += new System.EventHandler(this.NoneBtnClick);
            // 
            // sensorList
            // 
            resources.ApplyResources(this.sensorList, "sensorList");
            this.sensorList.CheckOnClick = true;
            this.sensorList.FormattingEnabled = true;
            this.sensorList.MultiColumn = true;
            this.sensorList.Name = "sensorList";
            // 
            // SensorBuzzerConfigForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sensorList);
            this.Controls.Add(this.noneBtn);
            this.Controls.Add(this.allBtn);
            this.Controls.Add(this.resetBtn);
            this.Controls.Add(this.applyBtn);
            this.Controls.Add(this.abortBtn);
            this.Controls.Add(this.okBtn);
            this.Name = "SensorBuzzerConfigForm";
            this.Load += new System.EventHandler(this.BuzzerConfigFormLoad);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button resetBtn;
        private System.Windows.Forms.Button applyBtn;
        private System.Windows.Forms.Button abortBtn;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button allBtn;
        private System.Windows.Forms.Button noneBtn;
        private System.Windows.Forms.CheckedListBox sensorList;
    }
}
