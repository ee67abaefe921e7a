namespace QuaraTro.Activation
{
    partial class ActivationForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationForm));
            this.provePurchase = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.infoTable = new System.Windows.Forms.TableLayoutPanel();
            this.compKeyBox = new System.Windows.Forms.TextBox();
            this.regKeyBox = new System.Windows.Forms.TextBox();
            this.companyBox = new System.Windows.Forms.TextBox();
            this.compKeyLbl = new System.Windows.Forms.Label();
            this.regKeyLbl = new System.Windows.Forms.Label();
            this.companyLbl = new System.Windows.Forms.Label();
            this.nameLbl = new System.Windows.Forms.Label();
            this.nameBox = new System.Windows.Forms.TextBox();
            this.editionsBox = new System.Windows.Forms.ComboBox();
            this.editionLbl = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.addressLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.activateEmailBtn = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.actKeyBox = new System.Windows.Forms.TextBox();
            this.activateBtn = new System.Windows.Forms.Button();
            this.demoBtn = new System.Windows.Forms.Button();
            this.iDontWannaBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.infoTable.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // provePurchase
            // 
            resources.ApplyResources(this.provePurchase, "provePurchase");
            this.provePurchase.Name = "provePurchase";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.infoTable);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // infoTable
            // 
            resources.ApplyResources(this.infoTable, "infoTable");
            this.infoTable.Controls.Add(this.compKeyBox, 1, 3);
            this.infoTable.Controls.Add(this.regKeyBox, 1, 2);
            this.infoTable.Controls.Add(this.companyBox, 1, 1);
            this.infoTable.Controls.Add(this.compKeyLbl, 0, 3);
            this.infoTable.Controls.Add(this.regKeyLbl, 0, 2);
            this.infoTable.Controls.Add(this.companyLbl, 0, 1);
            this.infoTable.Controls.Add(this.nameLbl, 0, 0);
            this.infoTable.Controls.Add(this.nameBox, 1, 0);
            this.infoTable.Controls.Add(this.editionsBox, 1, 4);
            this.infoTable.Controls.Add(this.editionLbl, 0, 4);
            this.infoTable.Name = "infoTable";
            // 
            // compKeyBox
            // 
            resources.ApplyResources(this.compKeyBox, "compKeyBox");
            this.compKeyBox.Name = "compKeyBox";
            this.compKeyBox.ReadOnly = true;
            this.compKeyBox.Enter += new System.EventHandler(this.textBox_SelectAll);
            // 
            // regKeyBox
            // 
            resources.ApplyResources(this.regKeyBox, "regKeyBox");
            this.regKeyBox.Name = "regKeyBox";
            this.regKeyBox.TextChanged += new System.EventHandler(this.ValidationChanged);
            this.regKeyBox.Enter += new System.EventHandler(this.textBox_SelectAll);
            this.regKeyBox.Validating += new System.ComponentModel.CancelEventHandler(this.RegKeyBoxValidating);
            // 
            // companyBox
            // 
            resources.ApplyResources(this.companyBox, "companyBox");
            this.companyBox.Name = "companyBox";
            this.companyBox.Enter += new System.EventHandler(this.textBox_SelectAll);
            // 
            // compKeyLbl
            // 
            resources.ApplyResources(this.compKeyLbl, "compKeyLbl");
            this.compKeyLbl.Name = "compKeyLbl";
            // 
            // regKeyLbl
            // 
            resources.ApplyResources(this.regKeyLbl, "regKeyLbl");
            this.regKeyLbl.Name = "regKeyLbl";
            // 
            // companyLbl
            // 
            resources.ApplyResources(this.companyLbl, "companyLbl");
            this.companyLbl.Name = "companyLbl";
            // 
            // nameLbl
            // 
            resources.ApplyResources(this.nameLbl, "nameLbl");
            this.nameLbl.Name = "nameLbl";
            // 
            // nameBox
            // 
            resources.ApplyResources(this.nameBox, "nameBox");
            this.nameBox.Name = "nameBox";
            this.nameBox.TextChanged += new System.EventHandler(this.ValidationChanged);
            this.nameBox.Enter += new System.EventHandler(this.textBox_SelectAll);
            this.nameBox.Validating += new System.ComponentModel.CancelEventHandler(this.NameBoxValidating);
            // 
            // editionsBox
            // 
            this.editionsBox.DisplayMember = "Name";
            resources.ApplyResources(this.editionsBox, "editionsBox");
            this.editionsBox.FormattingEnabled = true;
            this.editionsBox.Name = "editionsBox";
            this.editionsBox.ValueMember = "FeatureSet";
            this.editionsBox.SelectedIndexChanged += new System.EventHandler(this.EditionsBoxSelectedIndexChanged);
            this.editionsBox.TextChanged += new System.EventHandler(this.editionsBox_TextChanged);
            this.editionsBox.Validating += new System.ComponentModel.CancelEventHandler(this.editionsBox_Validating);
            // 
            // editionLbl
            // 
            resources.ApplyResources(this.editionLbl, "editionLbl");
            this.editionLbl.Name = "editionLbl";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.addressLabel);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.activateEmailBtn);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // addressLabel
            // 
            resources.ApplyResources(this.addressLabel, "addressLabel");
            this.addressLabel.Name = "addressLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // activateEmailBtn
            // 
            resources.ApplyResources(this.activateEmailBtn, "activateEmailBtn");
            this.activateEmailBtn.Name = "activateEmailBtn";
            this.activateEmailBtn.UseVisualStyleBackColor = true;
            this.activateEmailBtn.Click += new System.EventHandler(this.ActivateEmailBtnClick);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // actKeyBox
            // 
            resources.ApplyResources(this.actKeyBox, "actKeyBox");
            this.actKeyBox.Name = "actKeyBox";
            this.actKeyBox.TextChanged += new System.EventHandler(this.ValidationChanged);
            this.actKeyBox.Enter += new System.EventHandler(this.textBox_SelectAll);
            this.actKeyBox.Validating += new System.ComponentModel.CancelEventHandler(this.ActKeyBoxValidating);
            // 
            // activateBtn
            // 
            resources.ApplyResources(this.activateBtn, "activateBtn");
            this.activateBtn.Name = "activateBtn";
            this.activateBtn.UseVisualStyleBackColor = true;
            this.activateBtn.Click += new System.EventHandler(this.ActivateBtnClick);
            // 
            // demoBtn
            // 
            resources.ApplyResources(this.demoBtn, "demoBtn");
            this.demoBtn.Name = "demoBtn";
            this.demoBtn.UseVisualStyleBackColor = true;
            this.demoBtn.Click += new System.EventHandler(this.DemoBtnClick);
            // 
            // iDontWannaBtn
            // 
            resources.ApplyResources(this.iDontWannaBtn, "iDontWannaBtn");
            this.iDontWannaBtn.Name = "iDontWannaBtn";
            this.iDontWannaBtn.UseVisualStyleBackColor = true;
            this.iDontWannaBtn.Click += new System.EventHandler(this.IDontWannaBtnClick);
            // 
            // ActivationForm
            // 
            this.AcceptButton = this.activateBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.iDontWannaBtn);
            this.Controls.Add(this.demoBtn);
            this.Controls.Add(this.activateBtn);
            this.Controls.Add(this.actKeyBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.provePurchase);
            this.Name = "ActivationForm";
            this.Load += new System.EventHandler(this.ActivationFormLoad);
            this.groupBox1.ResumeLayout(false);
            this.infoTable.ResumeLayout(false);
            this.infoTable.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label provePurchase;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel infoTable;
        private System.Windows.Forms.Label compKeyLbl;
        private System.Windows.Forms.Label regKeyLbl;
        private System.Windows.Forms.Label companyLbl;
        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.TextBox companyBox;
        private System.Windows.Forms.TextBox compKeyBox;
        private System.Windows.Forms.TextBox regKeyBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button activateEmailBtn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label addressLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox actKeyBox;
        private System.Windows.Forms.Button activateBtn;
        private System.Windows.Forms.Button demoBtn;
        private System.Windows.Forms.TextBox nameBox;
        private System.Windows.Forms.Label editionLbl;
        private System.Windows.Forms.ComboBox editionsBox;
        private System.Windows.Forms.Button iDontWannaBtn;
    }
}
