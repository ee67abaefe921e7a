/*
 * Runs a noise scan over the four channels of a chosen channel group on a background thread and
 * shows one row per channel plus a summary row. The scan button starts a worker recorded in
 * mScanThread. The worker sends every control update to the UI thread with Invoke and checks
 * ScanStopped between steps, so abort, closing the form or a newer scan makes it return quietly.
 * Each channel is measured mMeasurementsPerChannel times and keeps its highest reading. Each
 * channel then gets an icon, and the summary row shows the maximum. A failed request ends the scan
 * with an error box and re-enables the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuaraTro.Utilities;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Properties;
using TELVENIA.GUI.States;
using TELVENIA.GUI.States.Manager;
using System.Threading;
using QuaraTro.Controls;



namespace TELVENIA.GUI.Forms
{
  public class ChannelGroupScanForm : Form
  {
    #region Constructor
    public ChannelGroupScanForm(StateManagerCentral stateManager)
    {
      InitializeComponent();
      Icon = QuaraTro.Product.Global.Get().Icon;

      mStateManager = stateManager;
      // With these defaults a scan makes 40 successful measurements, each asking the device to
      // measure for 3 seconds.
      mMeasurementsPerChannel = 10;
      mScanDurationInSeconds = 3;
    }
    #endregion

    /// <summary>
    /// Passing true gives the idle state: scan allowed, abort disabled, progress hidden. Passing
    /// false gives the running state. It touches controls, so it must run on the UI thread.
    /// </summary>
    private void SetScanEnabled(bool enabled)
    {
      scanButton.Enabled = enabled;
      abortButton.Enabled = !enabled;
      progressBar.Visible = !enabled;
      worstNoiseLevelCaptionLabel.Visible = enabled;
    }

    /// <summary>
    /// True when the scan was aborted or a newer scan has replaced the calling worker.
    /// </summary>
    private bool ScanStopped()
    {
      return mAbortScan || mScanThread != Thread.CurrentThread;
    }

    /// <summary>
    /// Runs on the worker thread started by scanButton_Click.
    /// </summary>
    private void ChannelScan()
    {
      try
      {
          // One handler serves every request of this scan.
          var commandRetryHandler = new RetryHandlerLimited(3, 3000);
          // Each channel's highest reading starts at -128, so the first reading received replaces
          // it.
          int[] noise = new int[] { -128, -128, -128, -128 };
          // Indexes 0 to 3 are the channel rows and index 4 is the summary row.
          Label[] nlLabel = new Label[] { noiseLevel1Label, noiseLevel2Label, noiseLevel3Label, noiseLevel4Label, noiseLevelLabel };
          Label[] nlValue = new Label[] { noiseLevel1Value, noiseLevel2Value, noiseLevel3Value, noiseLevel4Value, noiseLevelValue };
          PictureBox[] nlIcon = new PictureBox[] { noiseLevel1Icon, noiseLevel2Icon, noiseLevel3Icon, noiseLevel4Icon, noiseLevelIcon };
          bool red = false;
          bool yellow = false;

          if (ScanStopped())
          {
            return;
          }

          Invoke(new MethodInvoker(() =>
          {
            progressBar.Value = 0;
            // One progress step per successful measurement, for example 4 × 10 = 40.
            progressBar.Maximum = 4 * mMeasurementsPerChannel;
            SetScanEnabled(false);
            for (int i = 0; i < 5; i++)
            {
              nlLabel[i].Text = "";
              nlValue[i].Text = "";
              nlIcon[i].Image = null;
            }
          }));

          ChannelGroup chgrp = new ChannelGroup();

          if (ScanStopped())
          {
              return;
          }

          Invoke(new MethodInvoker(() =>
            {
              // Takes the text after the first '#' in the selected entry as the group number, so
              // an entry ending in "#3" gives 3. It is read through Invoke because the combo box
              // belongs to the UI thread.
              chgrp.CastedValue = Convert.ToByte(channelGroupSelector.SelectedItem.ToString().Split('#')[1]);
            }));

          for (int i = 0; (i < 4); i++)
          {
            if (ScanStopped())
            {
              return;
            }

            // The delegate captures the loop variable i. That is correct only because Invoke runs
            // it before the loop moves on.
            MethodInvoker label = () => { nlLabel[i].Text = (i + 1).ToString(); };

            Invoke(label);

            bool error = false;

            // k advances only after a successful response, so a retried attempt does not count
            // toward the total.
            for (int k = 0; (k < mMeasurementsPerChannel); )
            {
              NoiseLevel request = new NoiseLevel((LogId)LogId.Center, chgrp.Channels[i], mScanDurationInSeconds);
              NoiseLevel response;

              try
              {
                // The wait is one second longer than the measurement, so 3 s gives 4000 ms.
                response = mStateManager.CommunicationManager.SendAndReceive<NoiseLevel>(request, (mScanDurationInSeconds + 1) * 1000, commandRetryHandler);
              }
              catch (TimeoutException)
              {
                // When the scan was stopped, the failure is dropped without a message.
                if (ScanStopped())
                {
                  return;
                }

                ShowError(Strings.ErrorTimeout);
                Invoke(new MethodInvoker(() => { SetScanEnabled(true); }));
                return;
              }
              catch (AckCodeException)
              {
                // A first AckCodeException repeats the same measurement. A second one in a row
                // ends the scan, and a success in between resets error.
                if (error)
                {
                  if (ScanStopped())
                  {
                    return;
                  }

                  ShowError(Strings.ErrorChannelGroupScanAck);
                  Invoke(new MethodInvoker(() => { SetScanEnabled(true); }));
                  return;
                }
                error = true;
                request = null;
                continue;
              }
              catch (Exception e)
              {
                if (ScanStopped())
                {
                  return;
                }

                ShowError(e.ToString());
                Invoke(new MethodInvoker(() => { SetScanEnabled(true); }));
                return;
              }

              error = false;

              // The channel keeps the highest (noisiest) of its readings.
              if ((int)response.FieldNoiseValue > noise[i])
              {
                noise[i] = (int)response.FieldNoiseValue;
              }

              k++;

              if (ScanStopped())
              {
                return;
              }

              // Shows progress such as "3 / 10" until the final value replaces it.
              MethodInvoker progress = delegate() { progressBar.Value += 1; nlValue[i].Text = k.ToString() + " / " + mMeasurementsPerChannel.ToString(); };

              Invoke(progress);

              // Pauses between measurements on the same channel.
              Thread.Sleep(500);
            }

            if (ScanStopped())
            {
              return;
            }

            MethodInvoker noiseV = delegate() { nlValue[i].Text = noise[i].ToString() + " dBm"; };

            Invoke(noiseV);
          }

          if (ScanStopped())
          {
            return;
          }

          Invoke(new MethodInvoker(() => { nlLabel[4].Text = "~"; }));
          // The highest of the four channel values becomes the summary value.
          int maximum = -128;
          for (int k = 0; k < 4; k++)
          {
              if (noise[k] > maximum)
              {
                  maximum = noise[k];
              }
          }
          // Because minimum starts at 0, it ends as the lowest reading below zero, or 0 if none is
          // below zero.
          int minimum = 0;
          for (int k = 0; k < 4; k++)
          {
              if (noise[k] < minimum)
              {
                  minimum = noise[k];
              }
          }

          for (int k = 0; k < 4; k++)
          {
            if (ScanStopped())
            {
              return;
            }

            MethodInvoker label = delegate()
            {
              // Above -100 dBm the icon is low. Otherwise a reading more than 10 above minimum is
              // mid, and the rest are high. For -95, -105, -115 and -120, minimum is -120, so the
              // icons are low, mid, high, high.
              if (noise[k] > -100)
              {
                red = true;
                nlIcon[k].Image = Resources.SignalIconLow;
              }
              else
              {
                if ((noise[k] - minimum > 10))
                {
                  yellow = true;
                  nlIcon[k].Image = Resources.SignalIconMid;
                }
                else
                {
                  nlIcon[k].Image = Resources.SignalIconHigh;
                }
              }
            };

            Invoke(label);
          }

          if (ScanStopped())
          {
            return;
          }

          Invoke(new MethodInvoker(() =>
          {
            nlValue[4].Text = maximum.ToString() + " dBm";

            // Summary icon: low if any channel was low, else mid if any was mid, else high. The
            // example above gives low.
            if (red)
            {
              nlIcon[4].Image = Resources.SignalIconLow;
            }
            else
            {
              if (yellow)
              {
              nlIcon[4].Image = Resources.SignalIconMid;
              }
              else
              {
              nlIcon[4].Image = Resources.SignalIconHigh;
              }
            }
            }));

        }
      finally
      {
        // Only the current, unaborted worker restores the idle state. Abort already restored it
        // itself, and a newer scan now owns the controls.
        if (!ScanStopped())
        {
          Invoke(new MethodInvoker(() => { SetScanEnabled(true); }));
        }
      }
    }

    /// <summary>
    /// Uses BeginInvoke from the worker, so the worker does not wait for the dialog to be closed.
    /// </summary>
    private void ShowError(string message)
    {
      if (InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(() => { ShowError(message); }));
        return;
      }

      MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    #region Event Handlers
    /// <summary>
    /// Fills entries for groups 0 to 9 and selects the first, so channelGroupSelector always has a
    /// selection when a scan starts.
    /// </summary>
    private void ChannelScan_Load(object sender, EventArgs e)
    {
      for (int count = 0, end = 9; count <= end; count++)
      {
        channelGroupSelector.Items.Add(string.Format(Strings.ChannelGroup, count));
      }
      channelGroupSelector.SelectedIndex = 0;

      mAbortScan = false;
    }

    /// <summary>
    /// Each click starts a fresh worker. Storing it in mScanThread makes any earlier worker see
    /// ScanStopped as true and stop.
    /// </summary>
    private void scanButton_Click(object sender, EventArgs e)
    {
      mAbortScan = false;

      Thread thread = new Thread(ChannelScan)
        {
          Name = "channel group scan"
        };

      // As a background thread it does not keep the process alive after the forms close.
      thread.IsBackground = true;
      mScanThread = thread;
      thread.Start();
    }


    /// <summary>
    /// The worker notices the flag at its next check and skips all further UI calls.
    /// </summary>
    private void ChannelGroupScanForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        mAbortScan = true;
    }
    #endregion

    private void closeButton_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// The idle state is restored at once. A worker still waiting in SendAndReceive returns at its
    /// next check.
    /// </summary>
    private void abortButton_Click(object sender, EventArgs e)
    {
      mAbortScan = true;
      SetScanEnabled(true);
    }

    #region Windows Forms Designer generated code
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

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelGroupScanForm));
      this.channelGroupSelector = new System.Windows.Forms.ComboBox();
      this.scanButton = new System.Windows.Forms.Button();
      this.noiseLevel1Value = new System.Windows.Forms.Label();
      this.noiseLevel1Icon = new System.Windows.Forms.PictureBox();
      this.noiseLevel2Icon = new System.Windows.Forms.PictureBox();
      this.noiseLevel3Icon = new System.Windows.Forms.PictureBox();
      this.noiseLevel4Icon = new System.Windows.Forms.PictureBox();
      this.noiseLevelIcon = new System.Windows.Forms.PictureBox();
      this.noiseLevel2Value = new System.Windows.Forms.Label();
      this.noiseLevel3Value = new System.Windows.Forms.Label();
      this.noiseLevel4Value = new System.Windows.Forms.Label();
      this.noiseLevelValue = new System.Windows.Forms.Label();
      this.noiseLevel1Label = new System.Windows.Forms.Label();
      this.noiseLevel2Label = new System.Windows.Forms.Label();
      this.noiseLevel3Label = new System.Windows.Forms.Label();
      this.noiseLevel4Label = new System.Windows.Forms.Label();
      this.noiseLevelCaptionLabel = new System.Windows.Forms.Label();
      this.channelCaptionLabel = new System.Windows.Forms.Label();
      this.worstNoiseLevelCaptionLabel = new System.Windows.Forms.Label();
      this.closeButton = new System.Windows.Forms.Button();
      this.abortButton = new System.Windows.Forms.Button();
      this.noiseLevelLabel = new System.Windows.Forms.Label();
      this.progressBar = new System.Windows.Forms.ProgressBar();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel1Icon)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel2Icon)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel3Icon)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel4Icon)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevelIcon)).BeginInit();
      this.SuspendLayout();
      // 
      // channelGroupSelector
      // 
      resources.ApplyResources(this.channelGroupSelector, "channelGroupSelector");
      this.channelGroupSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.channelGroupSelector.FormattingEnabled = true;
      this.channelGroupSelector.Name = "channelGroupSelector";
      // 
      // scanButton
      // 
      resources.ApplyResources(this.scanButton, "scanButton");
      this.scanButton.Name = "scanButton";
      this.scanButton.UseVisualStyleBackColor = true;
      this.scanButton.Click += new System.EventHandler(this.scanButton_Click);
      // 
      // noiseLevel1Value
      // 
      resources.ApplyResources(this.noiseLevel1Value, "noiseLevel1Value");
      this.noiseLevel1Value.Name = "noiseLevel1Value";
      // 
      // noiseLevel1Icon
      // 
      resources.ApplyResources(this.noiseLevel1Icon, "noiseLevel1Icon");
      this.noiseLevel1Icon.Name = "noiseLevel1Icon";
      this.noiseLevel1Icon.TabStop = false;
      // 
      // noiseLevel2Icon
      // 
      resources.ApplyResources(this.noiseLevel2Icon, "noiseLevel2Icon");
      this.noiseLevel2Icon.Name = "noiseLevel2Icon";
      this.noiseLevel2Icon.TabStop = false;
      // 
      // noiseLevel3Icon
      // 
      resources.ApplyResources(this.noiseLevel3Icon, "noiseLevel3Icon");
      this.noiseLevel3Icon.Name = "noiseLevel3Icon";
      this.noiseLevel3Icon.TabStop = false;
      // 
      // noiseLevel4Icon
      // 
      resources.ApplyResources(this.noiseLevel4Icon, "noiseLevel4Icon");
      this.noiseLevel4Icon.Name = "noiseLevel4Icon";
      this.noiseLevel4Icon.TabStop = false;
      // 
      // noiseLevelIcon
      // 
      resources.ApplyResources(this.noiseLevelIcon, "noiseLevelIcon");
      this.noiseLevelIcon.Name = "noiseLevelIcon";
      this.noiseLevelIcon.TabStop = false;
      // 
      // noiseLevel2Value
      // 
      resources.ApplyResources(this.noiseLevel2Value, "noiseLevel2Value");
      this.noiseLevel2Value.Name = "noiseLevel2Value";
      // 
      // noiseLevel3Value
      // 
      resources.ApplyResources(this.noiseLevel3Value, "noiseLevel3Value");
      this.noiseLevel3Value.Name = "noiseLevel3Value";
      // 
      // noiseLevel4Value
      // 
      resources.ApplyResources(this.noiseLevel4Value, "noiseLevel4Value");
      this.noiseLevel4Value.Name = "noiseLevel4Value";
      // 
      // noiseLevelValue
      // 
      resources.ApplyResources(this.noiseLevelValue, "noiseLevelValue");
      this.noiseLevelValue.Name = "noiseLevelValue";
      // 
      // noiseLevel1Label
      // 
      resources.ApplyResources(this.noiseLevel1Label, "noiseLevel1Label");
      this.noiseLevel1Label.Name = "noiseLevel1Label";
      // 
      // noiseLevel2Label
      // 
      resources.ApplyResources(this.noiseLevel2Label, "noiseLevel2Label");
      this.noiseLevel2Label.Name = "noiseLevel2Label";
      // 
      // noiseLevel3Label
      // 
      resources.ApplyResources(this.noiseLevel3Label, "noiseLevel3Label");
      this.noiseLevel3Label.Name = "noiseLevel3Label";
      // 
      // noiseLevel4Label
      // 
      resources.ApplyResources(this.noiseLevel4Label, "noiseLevel4Label");
      this.noiseLevel4Label.Name = "noiseLevel4Label";
      // 
      // noiseLevelCaptionLabel
      // 
      resources.ApplyResources(this.noiseLevelCaptionLabel, "noiseLevelCaptionLabel");
      this.noiseLevelCaptionLabel.Name = "noiseLevelCaptionLabel";
      // 
      // channelCaptionLabel
      // 
      resources.ApplyResources(this.channelCaptionLabel, "channelCaptionLabel");
      this.channelCaptionLabel.Name = "channelCaptionLabel";
      // 
      // worstNoiseLevelCaptionLabel
      // 
      resources.ApplyResources(this.worstNoiseLevelCaptionLabel, "worstNoiseLevelCaptionLabel");
      this.worstNoiseLevelCaptionLabel.Name = "worstNoiseLevelCaptionLabel";
      // 
      // closeButton
      // 
      resources.ApplyResources(this.closeButton, "closeButton");
      this.closeButton.Name = "closeButton";
      this.closeButton.UseVisualStyleBackColor = true;
      this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
      // 
      // abortButton
      // 
      resources.ApplyResources(this.abortButton, "abortButton");
      this.abortButton.Name = "abortButton";
      this.abortButton.UseVisualStyleBackColor = true;
      this.abortButton.Click += new System.EventHandler(this.abortButton_Click);
      // 
      // noiseLevelLabel
      // 
      resources.ApplyResources(this.noiseLevelLabel, "noiseLevelLabel");
      this.noiseLevelLabel.Name = "noiseLevelLabel";
      // 
      // progressBar
      // 
      resources.ApplyResources(this.progressBar, "progressBar");
      this.progressBar.Name = "progressBar";
      // 
      // ChannelGroupScanForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.progressBar);
      this.Controls.Add(this.abortButton);
      this.Controls.Add(this.closeButton);
      this.Controls.Add(this.worstNoiseLevelCaptionLabel);
      this.Controls.Add(this.channelCaptionLabel);
      this.Controls.Add(this.noiseLevelCaptionLabel);
      this.Controls.Add(this.noiseLevel4Label);
      this.Controls.Add(this.noiseLevelLabel);
      this.Controls.Add(this.noiseLevel3Label);
      this.Controls.Add(this.noiseLevel2Label);
      this.Controls.Add(this.noiseLevel1Label);
      this.Controls.Add(this.noiseLevelValue);
      this.Controls.Add(this.noiseLevel4Value);
      this.Controls.Add(this.noiseLevel3Value);
      this.Controls.Add(this.noiseLevel2Value);
      this.Controls.Add(this.noiseLevelIcon);
      this.Controls.Add(this.noiseLevel4Icon);
      this.Controls.Add(this.noiseLevel3Icon);
      this.Controls.Add(this.noiseLevel2Icon);
      this.Controls.Add(this.noiseLevel1Icon);
      this.Controls.Add(this.noiseLevel1Value);
      this.Controls.Add(this.scanButton);
      this.Controls.Add(this.channelGroupSelector);
      this.MaximizeBox = false;
      this.Name = "ChannelGroupScanForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChannelGroupScanForm_FormClosing);
      this.Load += new System.EventHandler(this.ChannelScan_Load);
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel1Icon)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel2Icon)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel3Icon)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevel4Icon)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.noiseLevelIcon)).EndInit();
      this.ResumeLayout(false);

    }

    private IContainer components;
    private ComboBox channelGroupSelector;
    private Button scanButton;
    private Label noiseLevel1Value;
    private PictureBox noiseLevel1Icon;
    private PictureBox noiseLevel2Icon;
    private PictureBox noiseLevel3Icon;
    private PictureBox noiseLevel4Icon;
    private PictureBox noiseLevelIcon;
    private Label noiseLevel2Value;
    private Label noiseLevel3Value;
    private Label noiseLevel4Value;
    private Label noiseLevelValue;
    private Label noiseLevel1Label;
    private Label noiseLevel2Label;
    private Label noiseLevel3Label;
    private Label noiseLevel4Label;
    private Label noiseLevelCaptionLabel;
    private Label channelCaptionLabel;
    private Label worstNoiseLevelCaptionLabel;
    private Button closeButton;
    private StateManagerCentral mStateManager;
    private Button abortButton;
    /// <summary>
    /// Written on the UI thread and read by the worker through ScanStopped.
    /// </summary>
    private bool mAbortScan;
    /// <summary>
    /// Identifies the one worker allowed to update the form. It is replaced on every scan start.
    /// </summary>
    private volatile Thread mScanThread;
    private int mMeasurementsPerChannel;
    /// <summary>
    /// Measurement time sent with each request. The reply timeout adds one second to it.
    /// </summary>
    private byte mScanDurationInSeconds;
    private Label noiseLevelLabel;
    private ProgressBar progressBar;
    #endregion
  }
}
