/*
 * Builds a fixed-size dialog in code that runs one device search when first shown and fills a
 * checkbox list with the ConnectionData results. After the dialog closes, Selected hands back the
 * ticked entries. The search runs on the UI thread, so the dialog stays blocked until Discover
 * returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Connection.Data;

namespace QuaraTro.Connection
{
    /// <summary>
    /// Searches the local networks for XPorts (a UDP broadcast) when shown and lets the user tick
    /// the ones to add.
    /// </summary>
    public class SearchForm : Form
    {
        private readonly CheckedListBox foundList = new CheckedListBox { Left = 12, Top = 12, Width = 360, Height = 200, CheckOnClick = true, TabIndex = 0 };

        public SearchForm()
        {
            var okButton = new Button { Text = "OK", Left = 216, Top = 224, TabIndex = 1, DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", Left = 297, Top = 224, TabIndex = 2, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { foundList, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Text = Strings.AddSearch;
            ClientSize = new System.Drawing.Size(384, 259);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Waiting for Shown puts the empty dialog on screen before the search blocks.
            Shown += (s, e) => Search();
        }

        /// <summary>
        /// The ticked devices after OK; empty after Cancel.
        /// </summary>
        public IEnumerable<ConnectionData> Selected
        {
            get
            {
                if (DialogResult != DialogResult.OK)
                    return Enumerable.Empty<ConnectionData>();
                // Every item in the list is a ConnectionData, because Search adds nothing else, so
                // the cast holds.
                return foundList.CheckedItems.Cast<ConnectionData>().ToList();
            }
        }

        private void Search()
        {
            UseWaitCursor = true;
            // Processing pending messages lets the window paint and show the wait cursor before
            // the blocking call.
            Application.DoEvents();
            var found = new BindingList<ConnectionData>();
            new Discovery.TcpClient().Discover(found);
            // Only entries present when Discover returns are listed; later additions to found are
            // not shown.
            foundList.Items.AddRange(found.ToArray());
            UseWaitCursor = false;
        }
    }
}
