/*
 * Runs one block transfer through the CommunicationManager while a modal dialog shows its
 * progress. Receive and Send attach handlers to the manager's block events and start the transfer.
 * They then call Run, which shows the dialog only when the start returned no error, and finally
 * blocks detach the handlers whatever the outcome. The byte count is changed and read through
 * Interlocked, and a 100 ms timer polls it to update the bar. The timer also closes the dialog
 * once the transfer thread reports normal mode. An abort, exception or start error is kept as the
 * message for GetErrorMessage.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection
{
    /// <summary>
    /// Copies a file from or to the central in block mode and shows the progress meanwhile; Abort
    /// stops the transfer at the next block. The dialog closes once the link is back in normal
    /// mode; the transfer succeeded if every byte went through.
    /// </summary>
    public class FileTransferForm : Form
    {
        private readonly CommunicationManager _commManager;
        private readonly IWin32Window _owner;
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Top };
        private readonly Label _status = new Label { Dock = DockStyle.Top };
        private readonly Button _abort = new Button { Dock = DockStyle.Bottom };
        /// <summary>
        /// A WinForms timer ticks on the UI thread, so UpdateProgress can change the controls
        /// directly.
        /// </summary>
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };
        /// <summary>
        /// Bytes expected: passed by ref into BlockTransferStartRead for a read, or taken from the
        /// stream for a write.
        /// </summary>
        private uint _total;
        /// <summary>
        /// Bytes moved so far, kept as a long so that Interlocked.Add and Interlocked.Read can work
        /// on it.
        /// </summary>
        private long _done;
        /// <summary>
        /// Stays null until an abort, a block exception or a start error; any non-null value makes
        /// Run return false.
        /// </summary>
        private string _error;

        public FileTransferForm(CommunicationManager commManager, IWin32Window owner)
        {
            _commManager = commManager;
            _owner = owner;

            Text = Strings.CommandNameBlockTransfer;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 80);
            _abort.Text = Strings.BlockTransferAckCodeNameAbort;
            // The error is set before the stop, so the transfer counts as failed even if every
            // byte had already gone through.
            _abort.Click += (sender, e) =>
            {
                _error = Strings.BlockTransferAckCodeNameAbort;
                _commManager.BlockTransferStop();
            };
            // Docked controls are laid out in reverse order of adding, so the progress bar, added
            // last, ends up at the very top.
            Controls.Add(_abort);
            Controls.Add(_status);
            Controls.Add(_progress);
            _timer.Tick += (sender, e) => UpdateProgress();
        }

        /// <summary>
        /// Reads the file from the central into data.
        /// </summary>
        public bool Receive(string fileName, Stream data)
        {
            // Writes each block to data in the order it arrives and adds its length to the count
            // the timer reads.
            CommunicationManager.BlockHandler received = (block, sum) =>
            {
                data.Write(block, 0, block.Length);
                Interlocked.Add(ref _done, block.Length);
            };
            _commManager.BlockReceived += received;
            _commManager.BlockException += BlockException;
            try
            {
                // _total goes by ref, so the start call can set the size before the dialog shows
                // it.
                var error = _commManager.BlockTransferStartRead(fileName, ref _total, _commManager.DefaultRetryHandler);
                return Run(error);
            }
            finally
            {
                // Both handlers are detached on every path, so a later transfer on the same
                // manager does not write into this stream.
                _commManager.BlockException -= BlockException;
                _commManager.BlockReceived -= received;
            }
        }

        /// <summary>
        /// Writes the rest of data (from its position on) to the file on the central.
        /// </summary>
        public bool Send(string fileName, Stream data)
        {
            // Counts only the bytes from the current position on; a 1000-byte stream at position
            // 200 sends 800 bytes.
            _total = (uint)(data.Length - data.Position);
            CommunicationThread.BlockSource source = maxBytes =>
            {
                // Asks for at most maxBytes and never more than what is left. Read may return
                // fewer, so the array is cut to the count actually read.
                var block = new byte[Math.Min(maxBytes, data.Length - data.Position)];
                int read = data.Read(block, 0, block.Length);
                Array.Resize(ref block, read);
                return block;
            };
            // Only the block length matters for progress; the sum argument is not used.
            CommunicationManager.BlockHandler sent = (block, sum) => Interlocked.Add(ref _done, block.Length);
            _commManager.BlockSent += sent;
            _commManager.BlockException += BlockException;
            try
            {
                var error = _commManager.BlockTransferStartWrite(source, fileName, _total, true, _commManager.DefaultRetryHandler);
                return Run(error);
            }
            finally
            {
                _commManager.BlockException -= BlockException;
                _commManager.BlockSent -= sent;
            }
        }

        public string GetErrorMessage()
        {
            if (_error != null)
                return _error;
            // With no recorded error, a full count gives an empty message, and a partial one gives
            // the status text with bytes done and total.
            return Interlocked.Read(ref _done) == _total ? string.Empty : StatusText();
        }

        private void BlockException(Exception ex)
        {
            // Only the message is kept, and a later exception replaces an earlier one.
            _error = ex.Message;
        }

        /// <summary>
        /// Shows the dialog until the transfer has ended.
        /// </summary>
        private bool Run(FileSystemError.ErrorEnum error)
        {
            // A failed start never shows the dialog; the error's name becomes the message.
            if (error != FileSystemError.ErrorEnum.NoError)
            {
                _error = FileSystemError.GetErrorName(error);
                return false;
            }
            _timer.Start();
            try
            {
                // Only UpdateProgress closes the form, so the timer is started before ShowDialog
                // blocks.
                ShowDialog(_owner);
            }
            finally
            {
                _timer.Stop();
            }
            // Success needs both: no recorded error and a byte count equal to the expected total.
            return _error == null && Interlocked.Read(ref _done) == _total;
        }

        private string StatusText()
        {
            return string.Format(Strings.CommunicationThreadBlockTransferStatus, Interlocked.Read(ref _done), _total);
        }

        private void UpdateProgress()
        {
            long done = Interlocked.Read(ref _done);
            // Percent of the total, capped at 100; an empty transfer shows as full. done is a
            // long, so done * 100 cannot overflow; 300 of 1200 bytes gives 300*100/1200 = 25.
            _progress.Value = _total == 0 ? 100 : (int)Math.Min(100, done * 100 / _total);
            _status.Text = StatusText();
            // Close ends the ShowDialog call in Run, which then stops the timer and checks the
            // result.
            if (_commManager.Thread.Mode == CommunicationThread.TransferMode.Normal)
                Close();
        }
    }
}
