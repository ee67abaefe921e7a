/*
 * A window for typing hex bytes, sending them over a stream connection picked through a setup
 * dialog, and logging traffic in both directions with timestamps. The stream button switches
 * between Connect and Disconnect, and Send does nothing until Connect succeeds. Incoming chunks
 * are buffered in mReceivedBytes by the connection's DataReceived handler, and a timer flushes
 * them to the log once input pauses. Log and the timer handler re-post themselves to the UI
 * thread, so they can be called from any thread. Closing the form disconnects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuaraTro.Connection;
using QuaraTro.Connection.Data;
using QuaraTro.Controls;
using MiscUtil.Conversion;
using QuaraTro.Utilities;
using System.Globalization;
using QuaraTro.Product;

namespace TELVENIA.GUI.Forms
{
  public class RawCommunicationForm : Form
  {
    /// <summary>
    /// True only between a successful Connect and the next Disconnect; Connect, Disconnect and Send
    /// all check it first.
    /// </summary>
    private bool mConnected;
    private readonly SetupForm mSetupForm;
    private ConnectionData mConnectionData;
    private QuaraTro.Connection.Stream.Connection mConnection;
    private List<byte> mReceivedBytes;
    private System.Timers.Timer mReceivedTimer;

    private System.ComponentModel.IContainer components = null;
    private SuperRichTextBox logRtb;
    private TextBox sendTb;
    private Button sendBtn;
    private Button streamBtn;
    private Label streamLbl;
    private Button clearBtn;
    private CheckBox cbAddLengthAndCRC;

    public RawCommunicationForm(SetupForm setupForm)
    {
      InitializeComponent();

      Icon = Global.Get().Icon;

      // Without a caller-supplied setup form, the window builds its own and gives it the same
      // icon.
      if (setupForm == null)
      {
        mSetupForm = new SetupForm(true, false, true)
        {
          Icon = Icon,
        };
      }
      else
      {
        mSetupForm = setupForm;
      }

      mReceivedBytes = new List<byte>();
      // The timer is not started here; the first received chunk starts it. System.Timers.Timer
      // repeats by default, which is why the flush handler stops it.
      mReceivedTimer = new System.Timers.Timer();
      mReceivedTimer.Interval = 100;
      mReceivedTimer.Elapsed += mReceivedTimer_Elapsed;
    }

    private void streamBtn_Click(object sender, EventArgs e)
    {
      if (mConnected)
      {
        Disconnect();
        return;
      }

      Connect();
    }

    private void Connect()
    {
      if (mConnected) return;
      // Null means the user cancelled the setup dialog.
      var data = mSetupForm.GetConnection(this, false);
      if (data == null) return;

      mConnectionData = data;

      // The loop repeats only when the user picks Retry. Cancel returns without connecting.
      while (mConnection == null)
      {
        try
        {
          // A null result without an exception also ends the attempt, through the null check
          // below.
          mConnection = mConnectionData.TryGetStream();
        }
        catch (ConnectionData.GetStreamException exc)
        {
          var res = MessageBox.Show(exc.Message, exc.Subject, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
          if (res == DialogResult.Retry)
          {
            continue;
          }

          // Cancel leaves mConnection null, so the check below returns without subscribing or
          // marking the form connected.
          mConnection = null;
        }

        if (mConnection == null) return;

        mConnection.ConnectionError += mConnection_ConnectionError;
        mConnection.DataReceived += mConnection_DataReceived;
        mConnected = true;

        // Drops any bytes left over from an earlier session, so they are not logged under the new
        // one.
        mReceivedBytes.Clear();

        streamBtn.Text = "Close Stream";
        streamLbl.Text = mConnectionData.ToString();
      }
    }

    private void Disconnect()
    {
      if (!mConnected) return;

      // The port is closed before the reference is dropped, and the button and label are reset to
      // the disconnected text.
      mConnectionData = null;

      if (mConnection != null)
      {
        mConnection.ClosePort();
      }
      mConnection = null;

      mConnected = false;

      streamBtn.Text = "Open Stream...";
      streamLbl.Text = "Not connected";
    }

    private void mConnection_DataReceived(QuaraTro.Connection.Stream.Connection sender)
    {
      // Only the bytes queued at this moment are read; a zero count means there is nothing to
      // buffer.
      var length = sender.InQueueLength;
      if (length == 0) return;

      var buffer = new byte[length];
      sender.Read(buffer, 0, length);

      // The receive handler and the UI thread both use this list, so access is locked.
      lock (mReceivedBytes)
      {
        mReceivedBytes.AddRange(buffer);
      }

      // Each chunk restarts the 100 ms timer, so received bytes are logged only after 100 ms of
      // silence. A reply that arrives in several pieces then shows as one line.
      mReceivedTimer.Stop();
      mReceivedTimer.Start();
    }

    /// <summary>
    /// Elapsed runs on a thread-pool thread, so the work is re-posted to the UI thread before the
    /// log is touched.
    /// </summary>
    private void mReceivedTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      if (InvokeRequired)
      {
        MethodInvoker mib = delegate
        {
          // The re-posted call runs this same method on the UI thread, where it takes the other
          // branch.
          mReceivedTimer_Elapsed(sender, e);
        };
        BeginInvoke(mib);
      }
      else
      {
        // Stopped here so the timer does not keep firing while nothing new arrives.
        mReceivedTimer.Stop();

        lock (mReceivedBytes)
        {
          // The count can be zero when an earlier posted call has already flushed the buffer, and
          // then nothing is logged.
          if (mReceivedBytes.Count > 0)
          {
            Log("<< " + Converter.Bytes2HexStr(mReceivedBytes.ToArray(), false));
            mReceivedBytes.Clear();
          }
        }
      }
    }

    private void Log(string message)
    {
      if (InvokeRequired)
      {
        MethodInvoker mib = delegate
        {
          Log(message);
        };
        BeginInvoke(mib);
      }
      else
      {
        // Each entry is prefixed with the local time to the millisecond, e.g. "[hh:mm:ss.fff] <<
        // 01 02".
        logRtb.AppendText(string.Format("[{0}] {1}{2}", DateTime.Now.ToString("HH:mm:ss.fff"), message, Environment.NewLine));
      }
    }

    private void mConnection_ConnectionError(QuaraTro.Connection.Stream.Connection sender, Exception ex)
    {
      // Connection errors are written to the log with an "-- EX" prefix and the exception type,
      // not shown in a dialog.
      Log(string.Format("-- EX {0}: {1}", ex.GetType(), ex.Message));
    }

    private void sendBtn_Click(object sender, EventArgs e)
    {
      if (!mConnected) return;

      var text = sendTb.Text;
      // Spaces and commas both separate tokens and empty pieces are dropped, so "01, 02  03"
      // yields three tokens.
      var tokens = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

      var bytes = new List<byte>();
      try
      {
        foreach (var tok in tokens)
        {
          var prefixRemoved = "";
          // The prefix is removed only when at least one digit follows it.
          if (tok.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase) && tok.Length >= 3)
          {
            // The hex parser does not accept a "0x" prefix, so it is removed first; "0xA" becomes
            // "A" and sends 0A. A bare "0x" keeps its prefix, fails to parse, and the error is
            // shown in a dialog.
            prefixRemoved = tok.Substring(2);
          }
          else
          {
            prefixRemoved = tok;
          }

          // Digit count sets the width. Three or four digits become two bytes, little-endian, so
          // "1234" sends 34 12. Five to eight digits become four bytes, so "12345" sends 45 23 01
          // 00.
          switch (prefixRemoved.Length)
          {
            case 1:
            case 2:
              bytes.Add(byte.Parse(prefixRemoved, NumberStyles.HexNumber));
              break;
            case 3:
            case 4:
              bytes.AddRange(EndianBitConverter.Little.GetBytes(UInt16.Parse(prefixRemoved, NumberStyles.HexNumber)));
              break;
            case 5:
            case 6:
            case 7:
            case 8:
              bytes.AddRange(EndianBitConverter.Little.GetBytes(UInt32.Parse(prefixRemoved, NumberStyles.HexNumber)));
              break;
            default:
              // Any token that fails here stops the whole send before anything is written, because
              // the exception goes to the catch below.
              throw new FormatException("Token is longer than 8 hex digits: " + tok);
          }
        }

        // Empty input sends nothing and gets no length or CRC framing.
        if (bytes.Count == 0) return;

        if (cbAddLengthAndCRC.Checked)
        {
          // The length byte counts itself, the payload and the trailing CRC byte. For example, a
          // 3-byte payload gives 5. The CRC is computed over the length byte plus the payload.
          bytes.Insert(0, (byte)(bytes.Count + 2));
          var byteArr = bytes.ToArray();
          var arr = new ArraySegment<byte>(byteArr, 0, byteArr.Length);
          var crc = IxdalinCRC.Get(arr);
          bytes.Add(crc);
        }

        var sendBytes = bytes.ToArray();
        // Writing comes before logging, so if Write throws, no ">>" line is added and the error is
        // shown in a dialog.
        mConnection.Write(sendBytes);
        Log(">> " + Converter.Bytes2HexStr(sendBytes, false));
      }
      catch (Exception exc)
      {
        MessageBox.Show(this, exc.Message);
      }
    }

    private void clearBtn_Click(object sender, EventArgs e)
    {
      logRtb.Clear();
    }

    private void RawCommunicationForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Disconnect returns at once when no stream is open, so closing an unconnected window is
      // harmless.
      Disconnect();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the controls. AcceptButton makes Enter in the send box trigger Send.
    /// </summary>
    private void InitializeComponent()
    {
      this.sendTb = new System.Windows.Forms.TextBox();
      this.sendBtn = new System.Windows.Forms.Button();
      this.streamBtn = new System.Windows.Forms.Button();
      this.streamLbl = new System.Windows.Forms.Label();
      this.clearBtn = new System.Windows.Forms.Button();
      this.logRtb = new QuaraTro.Controls.SuperRichTextBox();
      this.cbAddLengthAndCRC = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // sendTb
      // 
      this.sendTb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.sendTb.BackColor = System.Drawing.Color.Black;
      this.sendTb.Font = new System.Drawing.Font("Consolas", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.sendTb.ForeColor = System.Drawing.Color.LimeGreen;
      this.sendTb.Location = new System.Drawing.Point(12, 532);
      this.sendTb.Name = "sendTb";
      this.sendTb.Size = new System.Drawing.Size(576, 25);
      this.sendTb.TabIndex = 4;
      // 
      // sendBtn
      // 
      this.sendBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.sendBtn.Location = new System.Drawing.Point(594, 534);
      this.sendBtn.Name = "sendBtn";
      this.sendBtn.Size = new System.Drawing.Size(57, 23);
      this.sendBtn.TabIndex = 5;
      this.sendBtn.Text = "Send";
      this.sendBtn.UseVisualStyleBackColor = true;
      this.sendBtn.Click += new System.EventHandler(this.sendBtn_Click);
      // 
      // streamBtn
      // 
      this.streamBtn.Location = new System.Drawing.Point(12, 12);
      this.streamBtn.Name = "streamBtn";
      this.streamBtn.Size = new System.Drawing.Size(87, 23);
      this.streamBtn.TabIndex = 0;
      this.streamBtn.Text = "Open Stream...";
      this.streamBtn.UseVisualStyleBackColor = true;
      this.streamBtn.Click += new System.EventHandler(this.streamBtn_Click);
      // 
      // streamLbl
      // 
      this.streamLbl.AutoSize = true;
      this.streamLbl.Location = new System.Drawing.Point(105, 17);
      this.streamLbl.Name = "streamLbl";
      this.streamLbl.Size = new System.Drawing.Size(78, 13);
      this.streamLbl.TabIndex = 1;
      this.streamLbl.Text = "Not connected";
      // 
      // clearBtn
      // 
      this.clearBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.clearBtn.Location = new System.Drawing.Point(723, 12);
      this.clearBtn.Name = "clearBtn";
      this.clearBtn.Size = new System.Drawing.Size(57, 23);
      this.clearBtn.TabIndex = 2;
      this.clearBtn.Text = "Clear";
      this.clearBtn.UseVisualStyleBackColor = true;
      this.clearBtn.Click += new System.EventHandler(this.clearBtn_Click);
      // 
      // logRtb
      // 
      this.logRtb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.logRtb.BackColor = System.Drawing.Color.Black;
      this.logRtb.DetectUrls = false;
      this.logRtb.Font = new System.Drawing.Font("Consolas", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.logRtb.ForeColor = System.Drawing.Color.LimeGreen;
      this.logRtb.HideSelection = false;
      this.logRtb.Location = new System.Drawing.Point(12, 41);
      this.logRtb.Name = "logRtb";
      this.logRtb.ReadOnly = true;
      this.logRtb.ScrollPos = new System.Drawing.Point(0, 0);
      this.logRtb.Size = new System.Drawing.Size(768, 485);
      this.logRtb.TabIndex = 3;
      this.logRtb.Text = "";
      // 
      // cbAddLengthAndCRC
      // 
      this.cbAddLengthAndCRC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cbAddLengthAndCRC.AutoSize = true;
      this.cbAddLengthAndCRC.Location = new System.Drawing.Point(657, 538);
      this.cbAddLengthAndCRC.Name = "cbAddLengthAndCRC";
      this.cbAddLengthAndCRC.Size = new System.Drawing.Size(123, 17);
      this.cbAddLengthAndCRC.TabIndex = 6;
      this.cbAddLengthAndCRC.Text = "Add length and CRC";
      this.cbAddLengthAndCRC.UseVisualStyleBackColor = true;
      // 
      // RawCommunicationForm
      // 
      this.AcceptButton = this.sendBtn;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Tomato;
      this.ClientSize = new System.Drawing.Size(792, 569);
      this.Controls.Add(this.cbAddLengthAndCRC);
      this.Controls.Add(this.clearBtn);
      this.Controls.Add(this.streamLbl);
      this.Controls.Add(this.streamBtn);
      this.Controls.Add(this.sendBtn);
      this.Controls.Add(this.sendTb);
      this.Controls.Add(this.logRtb);
      this.Name = "RawCommunicationForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Raw Communication";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RawCommunicationForm_FormClosing);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
