namespace QuaraTro.Controls
{
    partial class AdvancedCheckListEditorControl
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuaraTro.Controls.AdvancedCheckListEditorControl));
            this.flpCheckList = new System.Windows.Forms.FlowLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnNone = new System.Windows.Forms.Button();
            this.btnAll = new System.Windows.Forms.Button();
            this.ttItemTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.pButtons = new System.Windows.Forms.Panel();
            this.pButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // flpCheckList
            // 
            resources.ApplyResources(this.flpCheckList, "flpCheckList");
            this.flpCheckList.BackColor = System.Drawing.SystemColors.Window;
            this.flpCheckList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.flpCheckList.Name = "flpCheckList";
            this.flpCheckList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.flpCheckList_MouseMove);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnNone
            // 
            resources.ApplyResources(this.btnNone, "btnNone");
            this.btnNone.Name = "btnNone";
            this.btnNone.UseVisualStyleBackColor = true;
            this.btnNone.Click += new System.EventHandler(this.btnNone_Click);
            // 
            // btnAll
            // 
            resources.ApplyResources(this.btnAll, "btnAll");
            this.btnAll.Name = "btnAll";
            this.btnAll.UseVisualStyleBackColor = true;
            this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
            // 
            // pButtons
            // 
            this.pButtons.Controls.Add(this.btnNone);
            this.pButtons.Controls.Add(this.btnOK);
            this.pButtons.Controls.Add(this.btnAll);
            resources.ApplyResources(this.pButtons, "pButtons");
            this.pButtons.Name = "pButtons";
            // 
            // AdvancedCheckListEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flpCheckList);
            this.Controls.Add(this.pButtons);
            this.MinimumSize = new System.Drawing.Size(260, 100);
            this.Name = "AdvancedCheckListEditorControl";
            this.pButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flpCheckList;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnNone;
        private System.Windows.Forms.Button btnAll;
        private System.Windows.Forms.ToolTip ttItemTooltip;
        private System.Windows.Forms.Panel pButtons;
    }
}
