namespace TELVENIA.GUI.Forms
{
    partial class PrintPreviewForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPreviewForm));
            this.printPreviewControl = new System.Windows.Forms.PrintPreviewControl();
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.controlPanel = new System.Windows.Forms.Panel();
            this.zoomFitVButton = new System.Windows.Forms.Button();
            this.zoomFitHButton = new System.Windows.Forms.Button();
            this.zoom1to1Button = new System.Windows.Forms.Button();
            this.zoomPercLabel = new System.Windows.Forms.Label();
            this.zoomOutButton = new System.Windows.Forms.Button();
            this.zoomInButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.pageSelectorLabel = new System.Windows.Forms.Label();
            this.printButton = new System.Windows.Forms.Button();
            this.pageSelector = new System.Windows.Forms.NumericUpDown();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.zoomToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayout.SuspendLayout();
            this.controlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pageSelector)).BeginInit();
            this.SuspendLayout();
            // 
            // printPreviewControl
            // 
            resources.ApplyResources(this.printPreviewControl, "printPreviewControl");
            this.printPreviewControl.Name = "printPreviewControl";
            // 
            // tableLayout
            // 
            resources.ApplyResources(this.tableLayout, "tableLayout");
            this.tableLayout.Controls.Add(this.printPreviewControl, 0, 1);
            this.tableLayout.Controls.Add(this.controlPanel, 0, 0);
            this.tableLayout.Name = "tableLayout";
            // 
            // controlPanel
            // 
            resources.ApplyResources(this.controlPanel, "controlPanel");
            this.controlPanel.Controls.Add(this.zoomFitVButton);
            this.controlPanel.Controls.Add(this.zoomFitHButton);
            this.controlPanel.Controls.Add(this.zoom1to1Button);
            this.controlPanel.Controls.Add(this.zoomPercLabel);
            this.controlPanel.Controls.Add(this.zoomOutButton);
            this.controlPanel.Controls.Add(this.zoomInButton);
            this.controlPanel.Controls.Add(this.cancelButton);
            this.controlPanel.Controls.Add(this.pageSelectorLabel);
            this.controlPanel.Controls.Add(this.printButton);
            this.controlPanel.Controls.Add(this.pageSelector);
            this.controlPanel.Name = "controlPanel";
            // 
            // zoomFitVButton
            // 
            this.zoomFitVButton.Image = global::TELVENIA.GUI.Properties.Resources.PrintZoomFitV;
            resources.ApplyResources(this.zoomFitVButton, "zoomFitVButton");
            this.zoomFitVButton.Name = "zoomFitVButton";
            this.zoomToolTip.SetToolTip(this.zoomFitVButton, resources.GetString("zoomFitVButton.ToolTip"));
            this.zoomFitVButton.UseVisualStyleBackColor = true;
            this.zoomFitVButton.Click += new System.EventHandler(this.zoomFitVButton_Click);
            // 
            // zoomFitHButton
            // 
            this.zoomFitHButton.Image = global::TELVENIA.GUI.Properties.Resources.printZoomFitH;
            resources.ApplyResources(this.zoomFitHButton, "zoomFitHButton");
            this.zoomFitHButton.Name = "zoomFitHButton";
            this.zoomToolTip.SetToolTip(this.zoomFitHButton, resources.GetString("zoomFitHButton.ToolTip"));
            this.zoomFitHButton.UseVisualStyleBackColor = true;
            this.zoomFitHButton.Click += new System.EventHandler(this.zoomFitHButton_Click);
            // 
            // zoom1to1Button
            // 
            this.zoom1to1Button.Image = global::TELVENIA.GUI.Properties.Resources.printZoom1to1;
            resources.ApplyResources(this.zoom1to1Button, "zoom1to1Button");
            this.zoom1to1Button.Name = "zoom1to1Button";
            this.zoomToolTip.SetToolTip(this.zoom1to1Button, resources.GetString("zoom1to1Button.ToolTip"));
            this.zoom1to1Button.UseVisualStyleBackColor = true;
            this.zoom1to1Button.Click += new System.EventHandler(this.zoom1to1Button_Click);
            // 
            // zoomPercLabel
            // 
            resources.ApplyResources(this.zoomPercLabel, "zoomPercLabel");
            this.zoomPercLabel.Name = "zoomPercLabel";
            // 
            // zoomOutButton
            // 
            this.zoomOutButton.Image = global::TELVENIA.GUI.Properties.Resources.printZoomOut;
            resources.ApplyResources(this.zoomOutButton, "zoomOutButton");
            this.zoomOutButton.Name = "zoomOutButton";
            this.zoomToolTip.SetToolTip(this.zoomOutButton, resources.GetString("zoomOutButton.ToolTip"));
            this.zoomOutButton.UseVisualStyleBackColor = true;
            this.zoomOutButton.Click += new System.EventHandler(this.zoomOutButton_Click);
            // 
            // zoomInButton
            // 
            this.zoomInButton.Image = global::TELVENIA.GUI.Properties.Resources.printZoomIn;
            resources.ApplyResources(this.zoomInButton, "zoomInButton");
            this.zoomInButton.Name = "zoomInButton";
            this.zoomToolTip.SetToolTip(this.zoomInButton, resources.GetString("zoomInButton.ToolTip"));
            this.zoomInButton.UseVisualStyleBackColor = true;
            this.zoomInButton.Click += new System.EventHandler(this.zoomInButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // pageSelectorLabel
            // 
            resources.ApplyResources(this.pageSelectorLabel, "pageSelectorLabel");
            this.pageSelectorLabel.Name = "pageSelectorLabel";
            // 
            // printButton
            // 
            resources.ApplyResources(this.printButton, "printButton");
            this.printButton.Name = "printButton";
            this.printButton.UseVisualStyleBackColor = true;
            this.printButton.Click += new System.EventHandler(this.printButton_Click);
            // 
            // pageSelector
            // 
            resources.ApplyResources(this.pageSelector, "pageSelector");
            this.pageSelector.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.pageSelector.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.pageSelector.Name = "pageSelector";
            this.pageSelector.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // printDialog
            // 
            this.printDialog.AllowSelection = true;
            this.printDialog.AllowSomePages = true;
            this.printDialog.UseEXDialog = true;
            // 
            // PrintPreviewForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayout);
            this.Name = "PrintPreviewForm";
            this.Resize += new System.EventHandler(this.PrintPreviewForm_Resize);
            this.tableLayout.ResumeLayout(false);
            this.controlPanel.ResumeLayout(false);
            this.controlPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pageSelector)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PrintPreviewControl printPreviewControl;
        private System.Windows.Forms.TableLayoutPanel tableLayout;
        private System.Windows.Forms.Panel controlPanel;
        private System.Windows.Forms.Label pageSelectorLabel;
        private System.Windows.Forms.Button printButton;
        private System.Windows.Forms.NumericUpDown pageSelector;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.PrintDialog printDialog;
        private System.Windows.Forms.Button zoomOutButton;
        private System.Windows.Forms.Button zoomInButton;
        private System.Windows.Forms.Button zoom1to1Button;
        private System.Windows.Forms.Label zoomPercLabel;
        private System.Windows.Forms.Button zoomFitVButton;
        private System.Windows.Forms.Button zoomFitHButton;
        private System.Windows.Forms.ToolTip zoomToolTip;
    }
}
