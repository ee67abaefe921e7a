/*
 * Shows a PrintDocument in a preview with page navigation and zoom, then prints it on request. The
 * constructor binds the document and page count; the page selector drives the preview's start
 * page, and wheel turns over the preview step that selector. Each zoom button sets the preview's
 * Zoom and then calls UpdateZoomButtonsEnabled to refresh the percentage label and which buttons
 * are enabled. The form closes with OK only after printing; the cancel button closes it with
 * Cancel.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace TELVENIA.GUI.Forms
{
    public partial class PrintPreviewForm : Form
    {
        /// <summary>
        /// Accumulated wheel delta that must be exceeded before one page flip; with the usual 120
        /// per notch, two notches in one direction (240) flip a page.
        /// </summary>
        private const int mPageFlipMouseDelta = 200;

        private PrintDocument mDocument;
        private int mPageCount;
        /// <summary>
        /// Running sum of wheel deltas, reset to zero after each flip so every flip needs a fresh
        /// run past the threshold.
        /// </summary>
        private int mAccumulatedMouseDelta;

        public PrintPreviewForm(PrintDocument document, int pageCount)
        {
            InitializeComponent();

			this.Icon = QuaraTro.Product.Global.Get().Icon;

            mDocument = document;
            printPreviewControl.Document = mDocument;
            mPageCount = pageCount;

            pageSelector.ValueChanged += new EventHandler(pageSelector_ValueChanged);
            // The designer sets Minimum and Maximum to 1; the real page count becomes the maximum
            // here, and the selector is enabled only when there is more than one page.
            pageSelector.Select(1, 1);
            pageSelector.Maximum = mPageCount;
            pageSelector.Enabled = mPageCount > 1;

            printPreviewControl.MouseWheel += new MouseEventHandler(printPreviewControl_MouseWheel);
            UpdateZoomButtonsEnabled();
        }

        private void printPreviewControl_MouseWheel(object sender, MouseEventArgs e)
        {
            mAccumulatedMouseDelta += e.Delta;

            // Turning the wheel toward the user gives negative deltas and moves to the next page,
            // e.g. -120 then -120 gives -240 < -200; the value is clamped at Maximum.
            if (mAccumulatedMouseDelta < -PrintPreviewForm.mPageFlipMouseDelta)
            {
                mAccumulatedMouseDelta = 0;
                if (pageSelector.Value < pageSelector.Maximum)
                {
                    pageSelector.Value++;
                }
            }
            else if (mAccumulatedMouseDelta > PrintPreviewForm.mPageFlipMouseDelta)
            {
                mAccumulatedMouseDelta = 0;
                if (pageSelector.Value > pageSelector.Minimum)
                {
                    pageSelector.Value--;
                }
            }
        }

        private void pageSelector_ValueChanged(object sender, EventArgs e)
        {
            // The selector counts pages from 1 while StartPage counts from 0, so selector value 3
            // shows StartPage 2.
            printPreviewControl.StartPage = (int)(pageSelector.Value - 1);
        }

        private void printButton_Click(object sender, EventArgs e)
        {
			// Display the standard dialog box for printing
            printDialog.Document = mDocument;
            printDialog.AllowSelection = false;

            printDialog.PrinterSettings.MinimumPage = 1;
            // Preloads the dialog's page range as the whole document, 1 to mPageCount.
            printDialog.PrinterSettings.MaximumPage = mPageCount;
            printDialog.PrinterSettings.FromPage = printDialog.PrinterSettings.MinimumPage;
            printDialog.PrinterSettings.ToPage = printDialog.PrinterSettings.MaximumPage;

			DialogResult dr = printDialog.ShowDialog();
			// Settings are copied back whatever the dialog result, so choices made before
			// cancelling persist on the document.
			mDocument.PrinterSettings = printDialog.PrinterSettings;

			if (dr == DialogResult.OK)
			{
				// A print is assumed to actually be desired, so print it
				mDocument.Print();

				// Close the form, returning OK
				DialogResult = DialogResult.OK;
				this.Close();
			}
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
			// Cancel the print and close the form
			DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void UpdateZoomButtonsEnabled()
        {
            double zoom = printPreviewControl.Zoom;
            // Zoom 0.75 shows "75%", 1.5 shows "150%".
            zoomPercLabel.Text = string.Format("{0:00}%", zoom * 100);
            // The 0.5 to 2.0 limits match the zoom-in and zoom-out stops; a fit zoom outside that
            // range disables the matching button.
            zoomInButton.Enabled = zoom < 2.0;
            zoomOutButton.Enabled = zoom > 0.5;
            zoom1to1Button.Enabled = zoom != 1.0;
        }

        private void zoomInButton_Click(object sender, EventArgs e)
        {
            // Jumps to the next stop above the current zoom (0.75, 1.0, 1.5, 2.0), e.g. 0.9
            // becomes 1.0; 1.5 or above becomes 2.0.
            if (printPreviewControl.Zoom < 0.75)
                printPreviewControl.Zoom = 0.75;
            else if (printPreviewControl.Zoom < 1.0)
                printPreviewControl.Zoom = 1.0;
            else if (printPreviewControl.Zoom < 1.5)
                printPreviewControl.Zoom = 1.5;
            else
                printPreviewControl.Zoom = 2.0;

            UpdateZoomButtonsEnabled();
        }

        private void zoomOutButton_Click(object sender, EventArgs e)
        {
            // Mirror of zoom-in: e.g. 1.2 becomes 1.0; 0.75 or below becomes 0.5.
            if (printPreviewControl.Zoom > 1.5)
                printPreviewControl.Zoom = 1.5;
            else if (printPreviewControl.Zoom > 1.0)
                printPreviewControl.Zoom = 1.0;
            else if (printPreviewControl.Zoom > 0.75)
                printPreviewControl.Zoom = 0.75;
            else
                printPreviewControl.Zoom = 0.5;

            UpdateZoomButtonsEnabled();
        }

        private void zoom1to1Button_Click(object sender, EventArgs e)
        {
            printPreviewControl.Zoom = 1.0;

            UpdateZoomButtonsEnabled();
        }

        private void zoomFitHButton_Click(object sender, EventArgs e)
        {
            // Scales the page width to the control width less a vertical scrollbar, e.g. (850 -
            // 17) / 850 ≈ 0.98.
            printPreviewControl.Zoom = (double)(printPreviewControl.ClientSize.Width - SystemInformation.VerticalScrollBarWidth) / (double)printPreviewControl.Document.DefaultPageSettings.Bounds.Width;

            UpdateZoomButtonsEnabled();
        }

        private void zoomFitVButton_Click(object sender, EventArgs e)
        {
            // Same as fit width, using heights and the horizontal scrollbar height.
            printPreviewControl.Zoom = (double)(printPreviewControl.ClientSize.Height - SystemInformation.HorizontalScrollBarHeight) / (double)printPreviewControl.Document.DefaultPageSettings.Bounds.Height;

            UpdateZoomButtonsEnabled();
        }

        private void PrintPreviewForm_Resize(object sender, EventArgs e)
        {
            // Only refreshes the label and buttons; a fit zoom is not recomputed when the form is
            // resized.
            UpdateZoomButtonsEnabled();
        }
    }
}
