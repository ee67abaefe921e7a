/*
 * Provides a test form that moves files between the PC and a device through a
 * CommunicationManager, and runs a stress test that writes, reads back and compares a device file.
 * A read registers BlockReceived, which appends each incoming block to _binaryWriter until
 * _bytesTotal is reached. A write passes blockSource, which pulls chunks from _binaryReader until
 * it returns an empty array. Both paths share _bytesTotal, _bytesTransferred, _sw and the reader
 * and writer fields, so these fields hold the state of one transfer at a time. ContinueStressTest
 * is a stage counter advanced from those two completion points, and each pass grows the test data
 * by one byte.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// Also builds its own controls in InitializeComponent and attaches event handlers there.
    /// </summary>
    public class BlockTransferTest : Form
    {
        /// <summary>
        /// Supplies the BlockReceived and BlockException events and starts and stops transfers. The
        /// handlers are attached in the constructor and detached in Dispose and in the finalizer.
        /// </summary>
        private readonly CommunicationManager _commManager;

        /// <summary>
        /// Expected length of the current transfer. A write takes it from the source length, and a
        /// read receives it by reference from BlockTransferStartRead.
        /// </summary>
        private uint _bytesTotal;
        /// <summary>
        /// Running byte count, reset to 0 at each start. BlockReceived compares it with _bytesTotal
        /// to detect the end of a read.
        /// </summary>
        private uint _bytesTransferred;

        /// <summary>
        /// Set only by the read and write buttons. The stress test works on memory streams and
        /// leaves this null.
        /// </summary>
        private FileStream _fileStream;
        /// <summary>
        /// Destination for read blocks. When it is null, BlockReceived discards anything that
        /// arrives.
        /// </summary>
        private BinaryWriter _binaryWriter;
        /// <summary>
        /// Source that blockSource reads from during a write.
        /// </summary>
        private BinaryReader _binaryReader;

        /// <summary>
        /// Restarted after each successful transfer start. Its elapsed milliseconds are the divisor
        /// for the B/s figure.
        /// </summary>
        private Stopwatch _sw;

        /// <summary>
        /// The same device file name is used for every length, so each stress pass overwrites the
        /// previous file.
        /// </summary>
        private readonly string _stressFileName = "stresstest";
        /// <summary>
        /// Gate checked by ContinueStressTest, blockSource and the exception handler.
        /// </summary>
        private bool _stressTestRunning;
        /// <summary>
        /// Reference data that persists across passes and grows by one byte per length.
        /// </summary>
        private MemoryStream _stressWriteStream;
        /// <summary>
        /// Replaced with a new stream on each read pass.
        /// </summary>
        private MemoryStream _stressReadStream;
        /// <summary>
        /// Only ever appends to _stressWriteStream.
        /// </summary>
        private BinaryWriter _stressWriter;
        /// <summary>
        /// Upper length taken from stressMaxSize. The last pass writes exactly this many bytes.
        /// </summary>
        private int _stressMax;
        /// <summary>
        /// One less than the minimum the user entered. It is the offset used for the progress bar
        /// value.
        /// </summary>
        private int _stressMin;
        /// <summary>
        /// Length of the current pass. It always equals the length of _stressWriteStream once the
        /// write stage has appended its byte.
        /// </summary>
        private int _stressCurrent;
        /// <summary>
        /// 0 means idle or reset. ContinueStressTest raises it to 1 for write, 2 for read and 3 for
        /// compare.
        /// </summary>
        private int _stressTestStage;

        private IContainer components;
        private TextBox fileNameTextBox;
        private Button readButton;
        private Label statusLabel;
        private Button abortButton;
        private Button writeButton;
        private Button stressButton;
        private QuaraTro.Controls.NumericUpDown stressMaxSize;
        private QuaraTro.Controls.NumericUpDown stressMinSize;
        private ProgressBar stressTestProgress;
        private Label stressTestLabel;

        /// <summary>
        /// Subscribes to the manager's events, so the form must be disposed to detach them again.
        /// </summary>
        public BlockTransferTest( CommunicationManager commManager )
        {
            InitializeComponent();
            _commManager = commManager;
            _commManager.BlockReceived += BlockReceived;
            _commManager.BlockException += _commManager_BlockException;
            _stressTestRunning = false;
        }

        /// <summary>
        /// Detaches the same handlers as Dispose when the form is finalized.
        /// </summary>
        ~BlockTransferTest()
        {
            _commManager.BlockReceived -= BlockReceived;
            _commManager.BlockException -= _commManager_BlockException;
        }

        /// <summary>
        /// Handles each block the device sends during a read. Blocks that arrive while no writer is
        /// set are dropped, which covers blocks after an abort or a finished transfer.
        /// </summary>
        private void BlockReceived( byte[] block, byte sum )
        {
            if ( _binaryWriter == null )
            {
                return;
            }
            // Appends the raw block at the writer's current position, which is a file on disk or
            // the stress read buffer.
            _binaryWriter.Write( block );
            // Completion uses >=, so a final block that overshoots _bytesTotal still ends the
            // read.
            _bytesTransferred += (uint)block.Length;
            Int64 elapsed = _sw.ElapsedMilliseconds;
            // Skip the rate until at least one millisecond has passed, which avoids a division by
            // zero. The cast to Int64 keeps bytes times 1000 from overflowing uint. For example,
            // 5000 bytes in 250 ms show 20000 B/s.
            if ( elapsed > 0 )
            {
                // Queued with BeginInvoke, so the label is changed on the thread that owns it and
                // this handler does not wait for the UI.
                statusLabel.BeginInvoke ( new MethodInvoker ( () =>
                    statusLabel.Text =
                        String.Format ( "{0} / {1} bytes ({2} B/s)", _bytesTransferred, _bytesTotal,
                            (Int64)_bytesTransferred * 1000 / elapsed ) ) );
            }
            // Outside the stress test ContinueStressTest returns at once. In the read stage of the
            // stress test it moves on to the compare.
            if ( _bytesTransferred >= _bytesTotal )
            {
                // Dropping the writer makes any later block a no-op. For a plain read it also
                // closes the file on disk.
                CloseStreams();
                ContinueStressTest();
            }
        }

        /// <summary>
        /// Reports a transfer failure. During a stress test the current length is given up and the
        /// test goes on with the next one. Otherwise only the message is shown.
        /// </summary>
        private void _commManager_BlockException( Exception ex )
        {
            if ( _stressTestRunning )
            {
                String stage = "doing something";
                switch ( _stressTestStage )
                {
                    case 0:
                        stage = "writing";
                        break;
                    case 1:
                        stage = "reading";
                        break;
                    case 2:
                        stage = "comparing (?!)";
                        break;
                }
                // Reports the length that was in progress when the failure happened.
                MessageBox.Show ( String.Format ( "Block transfer exception while {0} at length {1}:\n{2}", stage,
                    _stressCurrent, ex.Message ) );
                // Reset to 0 so the test resumes with the next length instead of stopping.
                _stressTestStage = 0;
                // The stage goes from 0 to 1, so the failed length is not retried. For example,
                // with _stressCurrent at 5, the next pass writes 6 bytes.
                ContinueStressTest();
            }
            else
            {
                MessageBox.Show ( String.Format ( "Block transfer exception:\n{0}\n{1}", ex.GetType(), ex.Message ) );
            }
        }

        /// <summary>
        /// Steps the stress test: stage 1 writes, 2 reads back, 3 compares. The stage is
        /// incremented before the switch, so setting it to 0 and calling this starts the next
        /// length. Returns at once when no stress test runs, so plain reads and writes can call it
        /// too.
        /// </summary>
        private void ContinueStressTest()
        {
            if ( !_stressTestRunning )
            {
                return;
            }
            _stressTestStage++;
            switch ( _stressTestStage )
            {
                case 1: // write
                    // Checked before the increment, so the last length written equals _stressMax.
                    // With minimum 1 and maximum 3, _stressCurrent starts at 0, passes write 1, 2
                    // and 3 bytes, and the next call finishes.
                    if ( _stressCurrent >= _stressMax )
                    {
                        _stressTestRunning = false;
                        // The bar and label are hidden only on this successful path.
                        stressTestProgress.Visible = stressTestLabel.Visible = false;
                        MessageBox.Show ( "Stress test successfully finished." );
                        return;
                    }
                    // Set before the increment, so the value stays below Maximum.
                    stressTestProgress.Value = _stressCurrent - _stressMin;
                    _stressCurrent++;
                    // The previous write pass read the stream and moved its position, so move to
                    // the end before appending the new byte.
                    _stressWriteStream.Position = _stressWriteStream.Length;
                    // Appends the low 8 bits of the new length. With minimum 1 the stream holds 1,
                    // 2, 3 and so on, and the values wrap after 255 at length 256.
                    _stressWriter.Write( (Byte)(_stressCurrent & 0xff) );
                    // Shown as the new length followed by the stage.
                    stressTestLabel.Text = String.Format ( "{0} - write", _stressCurrent );
                    // This method can be reached from transfer callbacks, so the start of the
                    // write is queued to the form's thread.
                    statusLabel.BeginInvoke ( new MethodInvoker ( () =>
                    {
                        // Rewind so blockSource sends the stream from its first byte.
                        _stressWriteStream.Position = 0;
                        // A new reader is made each pass, because CloseStreams dropped the
                        // previous one after the last write.
                        _binaryReader = new BinaryReader( _stressWriteStream );
                        _stressWriteStream.Position = 0;
                        // By the prefill rule this equals _stressCurrent.
                        _bytesTotal = (uint)_stressWriteStream.Length;
                        _bytesTransferred = 0;

                        FileSystemError.ErrorEnum err;
                        try
                        {
                            // blockSource is then pulled for data. Its empty result at the end of
                            // the stream is what advances the stage to read.
                            err = _commManager.BlockTransferStartWrite ( blockSource, _stressFileName, _bytesTotal,
                                true, new RetryHandlerNever() );
                        }
                        catch ( Exception ex )
                        {
                            MessageBox.Show ( String.Format ( "Failed writing at length {0}:\n{1}", _stressCurrent,
                                ex.Message ) );
                            return;
                        }
                        if ( err != FileSystemError.ErrorEnum.NoError )
                        {
                            MessageBox.Show ( String.Format ( "Failed writing at length {0}:\n{1}", _stressCurrent,
                                FileSystemError.GetErrorName ( err ) ) );
                            _stressTestRunning = false;
                            return;
                        }
                        // Started only after the write has been accepted, so failed starts leave
                        // no timer running.
                        _sw = Stopwatch.StartNew();
                        statusLabel.Text = String.Format ( "0 / {0} bytes", _bytesTotal );
                    } ) );
                    break;
                case 2: // read
                    // Reached from blockSource once a write has delivered the full stream.
                    statusLabel.BeginInvoke ( new MethodInvoker ( () =>
                    {
                        // This pause runs on the form's thread and keeps the form unresponsive for
                        // a second.
                        Thread.Sleep ( 1000 );
                        stressTestLabel.Text = String.Format ( "{0} - read", _stressCurrent );
                        // A fresh buffer, so the compare sees only the bytes of this pass.
                        _stressReadStream = new MemoryStream();
                        // Setting the writer is what lets BlockReceived store the incoming blocks.
                        _binaryWriter = new BinaryWriter( _stressReadStream );
                        _bytesTransferred = 0;
                        FileSystemError.ErrorEnum err;
                        try
                        {
                            // _bytesTotal is passed by reference and receives the size of the
                            // device file, which must equal the length just written.
                            err = _commManager.BlockTransferStartRead ( _stressFileName, ref _bytesTotal,
                                new RetryHandlerNever() );
                        }
                        catch ( Exception ex )
                        {
                            MessageBox.Show ( String.Format ( "Failed reading at length {0}:\n{1}", _stressCurrent,
                                ex.Message ) );
                            return;
                        }
                        if ( err != FileSystemError.ErrorEnum.NoError )
                        {
                            MessageBox.Show ( String.Format ( "Failed reading at length {0}:\n{1}", _stressCurrent,
                                FileSystemError.GetErrorName ( err ) ) );
                            _stressTestRunning = false;
                            return;
                        }
                        // The uint and the int are both promoted to long for this comparison, so
                        // neither value wraps.
                        if ( _bytesTotal != _stressCurrent )
                        {
                            // Stops the read that was already started before the test ends.
                            _commManager.BlockTransferStop();
                            MessageBox.Show ( String.Format ( "Failed reading at length {0}:\nFile on device has incorrect length {1}.", _stressCurrent, _bytesTotal ) );
                            _stressTestRunning = false;
                            return;
                        }
                        // When this read completes, BlockReceived calls ContinueStressTest, which
                        // moves the stage to compare.
                        _sw = Stopwatch.StartNew();
                        statusLabel.Text = String.Format ( "0 / {0} bytes", _bytesTotal );
                    } ) );
                    break;
                case 3: // compare
                    statusLabel.BeginInvoke ( new MethodInvoker ( () =>
                    {
                        // Like the read stage, this pause runs on the form's thread.
                        Thread.Sleep ( 1000 );
                        Boolean mismatch = false;
                        // Compare lengths first so the byte loop never indexes past the read
                        // buffer.
                        if ( _stressWriteStream.Length != _stressReadStream.Length )
                        {
                            mismatch = true;
                        }
                        if ( !mismatch )
                        {
                            // ToArray copies the whole buffer regardless of the stream position.
                            byte[] bufWrite = _stressWriteStream.ToArray();
                            byte[] bufRead = _stressReadStream.ToArray();
                            // Stops at the first differing byte. The lengths are already equal
                            // here.
                            for ( int i = 0; !mismatch && i < bufWrite.Length; i++ )
                            {
                                if ( bufWrite[i] != bufRead[i] )
                                {
                                    mismatch = true;
                                }
                            }
                        }
                        if ( mismatch )
                        {
                            MessageBox.Show ( String.Format ( "Data mismatch at length {0}.", _stressCurrent ) );
                            _stressTestRunning = false;
                            return;
                        }
                        // Recursion on the form's thread. The write stage it reaches queues its
                        // own work with BeginInvoke, so the stack does not grow across lengths.
                        _stressTestStage = 0;
                        ContinueStressTest();
                    } ) );
                    break;
                // Any stage above 3 ends the test without a message.
                default:
                    _stressTestRunning = false;
                    break;
            }
        }

        /// <summary>
        /// Saves a device file locally. It opens the target file, then starts a read whose blocks
        /// reach BlockReceived.
        /// </summary>
        private void readButton_Click( object sender, EventArgs e )
        {
            var sfd = new SaveFileDialog
                      {
                          Filter = "Alle Dateien (*.*)|*.*",
                          Title = "Speichern",
                          OverwritePrompt = true
                      };
            // A cancelled dialog leaves FileName empty, which the check below relies on.
            sfd.ShowDialog( this );

            // An empty file name means the dialog was cancelled.
            if ( sfd.FileName == "" )
            {
                return;
            }
            try
            {
                // Create truncates an existing file or makes a new one.
                _fileStream = new FileStream ( sfd.FileName, FileMode.Create );
                _binaryWriter = new BinaryWriter( _fileStream );
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message );
            }

            FileSystemError.ErrorEnum err;
            try
            {
                // The device name comes from the text box. _bytesTotal receives the size the
                // device reports.
                err = _commManager.BlockTransferStartRead ( fileNameTextBox.Text, ref _bytesTotal,
                    new RetryHandlerNever() );
            }
            catch ( Exception ex )
            {
                MessageBox.Show ( String.Format ( "Failed to start block transfer: {0}", ex.Message ) );
                return;
            }
            if ( err != FileSystemError.ErrorEnum.NoError )
            {
                MessageBox.Show ( String.Format ( "Failed to start block transfer: {0}",
                    FileSystemError.GetErrorName ( err ) ) );
                return;
            }
            // The counter is reset only after a successful start.
            _sw = Stopwatch.StartNew();
            _bytesTransferred = 0;
            statusLabel.Text = String.Format ( "0 / {0} bytes", _bytesTotal );
        }

        /// <summary>
        /// Only the file stream is disposed. The reader and writer references are just dropped,
        /// because disposing them would also close the stress memory streams, which the compare
        /// stage and the next write pass still use.
        /// </summary>
        private void CloseStreams()
        {
            if ( _binaryWriter != null )
            {
                _binaryWriter = null;
            }
            if ( _binaryReader != null )
            {
                _binaryReader = null;
            }
            if ( _fileStream != null )
            {
                _fileStream.Dispose();
                _fileStream = null;
            }
        }

        /// <summary>
        /// Runs on every close, whether or not a transfer is active.
        /// </summary>
        private void BlockTransferTest_FormClosing( object sender, FormClosingEventArgs e )
        {
            // Stops the device transfer before releasing the streams, so later blocks find no
            // writer and are dropped.
            _commManager.Thread.BlockTransferStop();
            CloseStreams();
        }

        /// <summary>
        /// Stops the device transfer, drops the streams and clears the progress text.
        /// </summary>
        private void abortButton_Click( object sender, EventArgs e )
        {
            _commManager.Thread.BlockTransferStop();
            CloseStreams();
            statusLabel.Text = "";
        }

        /// <summary>
        /// Sends a local file to the device under the name in the text box. Data is pulled later
        /// through blockSource.
        /// </summary>
        private void writeButton_Click( object sender, EventArgs e )
        {
            var sfd = new OpenFileDialog
                      {
                          Filter = "Alle Dateien (*.*)|*.*"
                      };
            sfd.ShowDialog ( this );
            if ( sfd.FileName == "" )
            {
                return;
            }
            try
            {
                // Open requires the file to exist. Otherwise the exception is shown and nothing
                // starts.
                _fileStream = new FileStream ( sfd.FileName, FileMode.Open );
                _binaryReader = new BinaryReader( _fileStream );
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message );
                return;
            }
            // The file length becomes the declared size of the device file.
            _bytesTotal = (uint)_fileStream.Length;

            FileSystemError.ErrorEnum err;
            try
            {
                // The true flag and the retry handler are passed through unchanged. The stress
                // write uses the same arguments.
                err = _commManager.BlockTransferStartWrite ( blockSource, fileNameTextBox.Text, _bytesTotal, true,
                    new RetryHandlerNever() );
            }
            catch ( Exception ex )
            {
                MessageBox.Show ( String.Format ( "Failed to start block transfer: {0}", ex.Message ) );
                return;
            }
            if ( err != FileSystemError.ErrorEnum.NoError )
            {
                MessageBox.Show ( String.Format ( "Failed to start block transfer: {0}",
                    FileSystemError.GetErrorName ( err ) ) );
                return;
            }
            _sw = Stopwatch.StartNew();
            _bytesTransferred = 0;
            statusLabel.Text = String.Format ( "0 / {0} bytes", _bytesTotal );
        }

        /// <summary>
        /// Supplies up to maxBytes of data per call to a block write. An empty result is treated as
        /// the end of the source: the totals are checked, and in a stress test the next stage
        /// follows.
        /// </summary>
        private byte[] blockSource( uint maxBytes )
        {
            // ReadBytes returns fewer bytes near the end and an empty array once the stream is
            // exhausted. That empty array is the end signal below.
            var data = _binaryReader.ReadBytes( (int)maxBytes );
            Int64 elapsed = _sw.ElapsedMilliseconds;
            if ( elapsed > 0 )
            {
                // The rate shown counts only bytes already sent, not the data returned by this
                // call.
                statusLabel.BeginInvoke ( new MethodInvoker ( () =>
                    statusLabel.Text =
                        String.Format ( "{0} / {1} bytes ({2} B/s)", _bytesTransferred, _bytesTotal,
                            (Int64)_bytesTransferred * 1000 / elapsed ) ) );
            }
            // The count is updated after the rate text is queued, so the rate reflects earlier
            // chunks only.
            _bytesTransferred += (uint)data.Length;
            if ( _stressTestRunning )
            {
                // Logs every chunk request during a stress test, including the final empty one.
                _commManager.DoLogText( String.Format( "Writing {0} of {1} bytes. Stream lenght is {2} bytes, expected length {3}.", _bytesTransferred, _bytesTotal, _stressWriteStream.Length, _stressCurrent ) );
            }
            // The end of the source is reached. The checks below decide between an error message
            // and the next stage.
            if ( data.Length == 0 )
            {
                CloseStreams();
                if ( _bytesTransferred != _bytesTotal )
                {
                    if ( _stressTestRunning )
                    {
                        MessageBox.Show( String.Format( "Write error: Only wrote {0} of {1} bytes.\nStream lenght is {2} bytes, expected length {3}.", _bytesTransferred, _bytesTotal, _stressWriteStream.Length, _stressCurrent ) );
                    }
                    else
                    {
                        MessageBox.Show( String.Format( "Write error: Only wrote {0} of {1} bytes.", _bytesTransferred, _bytesTotal ) );
                    }
                }
                else if ( _stressTestRunning && _bytesTransferred != _stressWriteStream.Length )
                {
                    MessageBox.Show( String.Format( "Write error: Only wrote {0} of {1} bytes.\nStream lenght is {2} bytes, expected length {3}.", _bytesTransferred, _bytesTotal, _stressWriteStream.Length, _stressCurrent ) );
                }
                else
                {
                    // The only path to the read stage. Outside a stress test the call returns at
                    // once.
                    ContinueStressTest();
                }
            }
            // The empty array is returned to the transfer as well.
            return data;
        }

        /// <summary>
        /// Starts the stress test from the values in the two spin boxes.
        /// </summary>
        private void stressButton_Click( object sender, EventArgs e )
        {
            _stressMax = (int)stressMaxSize.Value;
            // A new buffer per run, so earlier runs leave no data behind.
            _stressWriteStream = new MemoryStream();
            _stressWriter = new BinaryWriter( _stressWriteStream );
            // Start one below the minimum and prefill that many bytes, because each write pass
            // first appends one byte. The stream length then always equals _stressCurrent. With a
            // minimum of 3, two bytes are prefilled and the first pass writes 3 bytes.
            _stressMin = (int)stressMinSize.Value - 1;
            for ( int i = 0; i < _stressMin; i++ )
            {
                // Prefill bytes are 0, 1, 2 and so on, in the same low-8-bit form as later bytes.
                _stressWriter.Write( (Byte)(i & 0xff) );
            }
            _stressCurrent = _stressMin;
            // Stage 0 makes the first ContinueStressTest call a write.
            _stressTestStage = 0;
            _stressTestRunning = true;
            // Progress starts at 0 for the first length. With minimum 1 and maximum 16 the bar's
            // maximum is 16 and its value goes from 0 to 15.
            stressTestProgress.Maximum = _stressMax - _stressCurrent;
            // Both stay visible until the test finishes successfully.
            stressTestProgress.Visible = stressTestLabel.Visible = true;
            // Runs the first write stage. Later stages follow from transfer callbacks.
            ContinueStressTest();
        }

        private void stressMinSize_KeyPress( object sender, KeyPressEventArgs e )
        {
            // Enter moves focus from the minimum field to the maximum field, and from there to the
            // start button.
            if ( e.KeyChar == '\r' )
            {
                stressMaxSize.Focus();
            }
        }

        /// <summary>
        /// Completes the Enter chain started in stressMinSize_KeyPress.
        /// </summary>
        private void stressMaxSize_KeyPress( object sender, KeyPressEventArgs e )
        {
            if ( e.KeyChar == '\r' )
            {
                stressButton.Focus();
            }
        }

        /// <summary>
        /// Detaches from the manager before the components are disposed, so no events reach a
        /// disposed form.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                _commManager.BlockReceived -= BlockReceived;
                _commManager.BlockException -= _commManager_BlockException;
            }
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Lays out the controls. The name box allows 12 characters and defaults to NAMES.TXT, and
        /// both spin boxes allow 1 to 1048576 with defaults of 1 and 16.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileNameTextBox = new System.Windows.Forms.TextBox();
            this.readButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.abortButton = new System.Windows.Forms.Button();
            this.writeButton = new System.Windows.Forms.Button();
            this.stressButton = new System.Windows.Forms.Button();
            this.stressMaxSize = new QuaraTro.Controls.NumericUpDown();
            this.stressMinSize = new QuaraTro.Controls.NumericUpDown();
            this.stressTestProgress = new System.Windows.Forms.ProgressBar();
            this.stressTestLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.stressMaxSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stressMinSize)).BeginInit();
            this.SuspendLayout();
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.Location = new System.Drawing.Point( 12, 12 );
            this.fileNameTextBox.MaxLength = 12;
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = new System.Drawing.Size( 100, 20 );
            this.fileNameTextBox.TabIndex = 0;
            this.fileNameTextBox.Text = "NAMES.TXT";
            // 
            // readButton
            // 
            this.readButton.Location = new System.Drawing.Point( 118, 10 );
            this.readButton.Name = "readButton";
            this.readButton.Size = new System.Drawing.Size( 75, 23 );
            this.readButton.TabIndex = 1;
            this.readButton.Text = "Lesen";
            this.readButton.UseVisualStyleBackColor = true;
            this.readButton.Click += new System.EventHandler( this.readButton_Click );
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point( 13, 40 );
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size( 0, 13 );
            this.statusLabel.TabIndex = 2;
            // 
            // abortButton
            // 
            this.abortButton.Location = new System.Drawing.Point( 280, 10 );
            this.abortButton.Name = "abortButton";
            this.abortButton.Size = new System.Drawing.Size( 75, 23 );
            this.abortButton.TabIndex = 3;
            this.abortButton.Text = "Abbrechen";
            this.abortButton.UseVisualStyleBackColor = true;
            this.abortButton.Click += new System.EventHandler( this.abortButton_Click );
            // 
            // writeButton
            // 
            this.writeButton.Location = new System.Drawing.Point( 199, 10 );
            this.writeButton.Name = "writeButton";
            this.writeButton.Size = new System.Drawing.Size( 75, 23 );
            this.writeButton.TabIndex = 2;
            this.writeButton.Text = "Schreiben";
            this.writeButton.UseVisualStyleBackColor = true;
            this.writeButton.Click += new System.EventHandler( this.writeButton_Click );
            // 
            // stressButton
            // 
            this.stressButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.stressButton.Location = new System.Drawing.Point( 485, 9 );
            this.stressButton.Name = "stressButton";
            this.stressButton.Size = new System.Drawing.Size( 75, 23 );
            this.stressButton.TabIndex = 6;
            this.stressButton.Text = "Stresstest";
            this.stressButton.UseVisualStyleBackColor = true;
            this.stressButton.Click += new System.EventHandler( this.stressButton_Click );
            // 
            // stressMaxSize
            // 
            this.stressMaxSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.stressMaxSize.Location = new System.Drawing.Point( 431, 11 );
            this.stressMaxSize.Maximum = new decimal( new int[] { 1048576, 0, 0, 0 } );
            this.stressMaxSize.Minimum = new decimal( new int[] { 1, 0, 0, 0 } );
            this.stressMaxSize.Name = "stressMaxSize";
            this.stressMaxSize.Size = new System.Drawing.Size( 48, 20 );
            this.stressMaxSize.TabIndex = 5;
            this.stressMaxSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.stressMaxSize.Value = new decimal( new int[] { 16, 0, 0, 0 } );
            this.stressMaxSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.stressMaxSize_KeyPress );
            // 
            // stressMinSize
            // 
            this.stressMinSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.stressMinSize.Location = new System.Drawing.Point( 377, 11 );
            this.stressMinSize.Maximum = new decimal( new int[] { 1048576, 0, 0, 0 } );
            this.stressMinSize.Minimum = new decimal( new int[] { 1, 0, 0, 0 } );
            this.stressMinSize.Name = "stressMinSize";
            this.stressMinSize.Size = new System.Drawing.Size( 48, 20 );
            this.stressMinSize.TabIndex = 4;
            this.stressMinSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.stressMinSize.Value = new decimal( new int[] { 1, 0, 0, 0 } );
            this.stressMinSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.stressMinSize_KeyPress );
            // 
            // stressTestProgress
            // 
            this.stressTestProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.stressTestProgress.Location = new System.Drawing.Point( 12, 94 );
            this.stressTestProgress.Name = "stressTestProgress";
            this.stressTestProgress.Size = new System.Drawing.Size( 548, 23 );
            this.stressTestProgress.TabIndex = 8;
            this.stressTestProgress.Visible = false;
            // 
            // stressTestLabel
            // 
            this.stressTestLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.stressTestLabel.AutoSize = true;
            this.stressTestLabel.Location = new System.Drawing.Point( 13, 78 );
            this.stressTestLabel.Name = "stressTestLabel";
            this.stressTestLabel.Size = new System.Drawing.Size( 0, 13 );
            this.stressTestLabel.TabIndex = 9;
            this.stressTestLabel.Visible = false;
            // 
            // BlockTransferTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Tomato;
            this.ClientSize = new System.Drawing.Size( 572, 129 );
            this.Controls.Add( this.stressTestLabel );
            this.Controls.Add( this.stressTestProgress );
            this.Controls.Add( this.stressMinSize );
            this.Controls.Add( this.stressMaxSize );
            this.Controls.Add( this.stressButton );
            this.Controls.Add( this.fileNameTextBox );
            this.Controls.Add( this.readButton );
            this.Controls.Add( this.writeButton );
            this.Controls.Add( this.abortButton );
            this.Controls.Add( this.statusLabel );
            this.Name = "BlockTransferTest";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BlockTransferTest";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.BlockTransferTest_FormClosing );
            ((System.ComponentModel.ISupportInitialize)(this.stressMaxSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stressMinSize)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
