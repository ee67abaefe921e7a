using System;
using System.Linq;
using System.Windows.Forms;

using QuaraTro.Utilities.Shared;

namespace QuaraTro.Controls
{
  /// <summary>
  /// Class displaying progress on two Windows Forms controls: a label and a progress bar.
  /// </summary>
  public class ControlProgressReceiver : IProgressReceiver, IInvokeHandler
  {
    private Label mLabel;
    private ProgressBar mProgressBar;
    private string mMessage = string.Empty;
    private bool mShowPercentage;
    private int mMin;
    private int mMax;
    private int mValue;
    private readonly object mLock = new object();

    /// <summary>
    /// Initializes a new instance of <see cref="ControlProgressReceiver"/> class.
    /// </summary>
    /// <param name="a_label">Label to receive the progress messages.</param>
    /// <param name="a_progress_bar">Progress bar to receive the progress values.</param>
    /// <param name="a_show_percentage">Specifies whether the percentage will be displayed in the label.</param>
    public ControlProgressReceiver(
        Label a_label,
        ProgressBar a_progress_bar,
        bool a_show_percentage)
    {
      if (a_label == null)
        throw new ArgumentNullException("a_label");
      if (a_progress_bar == null)
        throw new ArgumentNullException("a_progress_bar");

      mLabel = a_label;
      mProgressBar = a_progress_bar;
      mShowPercentage = a_show_percentage;
      // Clear sets the range to 0..100, so the bar is valid before ProgressInit is called.
      Clear();
    }

    /// <summary>
    /// Clears the progress.
    /// </summary>
    public void Clear()
    {
      mMessage = string.Empty;
      lock (mLock) {
        mMin = 0;
        mMax = 100;
        mValue = 0;
      }
      UpdateStatusLabel();
      UpdateProgressBar();
    }

    #region Helper methods

    private void UpdateStatusLabel() {
      // Off the UI thread the update is queued and this call returns at once; the queued run reads
      // the fields as they are then, not as they were when queued.
      if (mLabel.InvokeRequired) {
        mLabel.BeginInvoke(new MethodInvoker(UpdateStatusLabel));
        return;
      }

      if (mShowPercentage) {
        // The percentage is rounded up: min 0, max 3, value 1 gives 33.3, shown as 34%. A min
        // equal to max divides by zero.
        int min, max, value;
        lock (mLock) { min = mMin; max = mMax; value = mValue; }
        int progress = (int)Math.Ceiling(100.0 * (value - min) / (max - min));
        if (string.IsNullOrEmpty(mMessage))
          mLabel.Text = string.Format("{0}%", progress);
        else
          mLabel.Text = string.Format("{0}% - {1}", progress, mMessage);
      } else {
        mLabel.Text = mMessage;
      }
    }

    private void UpdateProgressBar() {
      if (mProgressBar.InvokeRequired) {
        mProgressBar.BeginInvoke(new MethodInvoker(UpdateProgressBar));
        return;
      }

      // Minimum and Maximum are set before Value so Value is checked against the new range; a
      // value outside it makes the bar throw.
      int min, max, value;
      lock (mLock) { min = mMin; max = mMax; value = mValue; }
      mProgressBar.Minimum = min;
      mProgressBar.Maximum = max;
      mProgressBar.Value = value;
    }
    #endregion

    #region IProgressReceiver implementation

    /// <summary>
    /// Initializes progress with specified minimum and maximum values.
    /// <seealso cref="IProgressReceiver.ProgressInit(int, int)"/>.
    /// </summary>
    public void ProgressInit(int min, int max) {
      lock (mLock) {
        mMin = min;
        mMax = max;
        // Starting at the minimum shows 0% for the new range.
        mValue = min;
      }

      UpdateStatusLabel();
      UpdateProgressBar();
    }

    /// <summary>
    /// Marks the current scope as finished.
    /// <seealso cref="IProgressReceiver.ProgressFinished(bool)"/>.
    /// </summary>
    public void ProgressFinished(bool success) {
      // The bar is filled whatever the success flag says.
      lock (mLock) { mValue = mMax; }

      UpdateStatusLabel();
      UpdateProgressBar();
    }

    /// <summary>
    /// Marks the current scope as finished.
    /// <seealso cref="IProgressReceiver.ProgressFinished(bool, Exception)"/>.
    /// </summary>
    public void ProgressFinished(bool success, Exception ex) {
      // The exception is ignored; only the finished state is shown.
      ProgressFinished(success);
    }

    /// <summary>
    /// Indicates progress change.
    /// <seealso cref="IProgressReceiver.ProgressChanged(int)"/>.
    /// </summary>
    public void ProgressChanged(int value) {
      // The value is stored unchecked, so the bar throws if it lies outside the current range.
      lock (mLock) { mValue = value; }

      UpdateStatusLabel();
      UpdateProgressBar();
    }

    /// <summary>
    /// Logs the progress message.
    /// <seealso cref="IProgressReceiver.ProgressMessageLogged(string)"/>.
    /// </summary>
    public void ProgressMessageLogged(string message) {
      mMessage = message;

      // Only the label is refreshed, as the message does not affect the bar.
      UpdateStatusLabel();
    }

    /// <summary>
    /// Indicates an error.
    /// <seealso cref="IProgressReceiver.ShowError(string)"/>.
    /// </summary>
    public void ShowError(string message) {
      mMessage = message;

      UpdateStatusLabel();
    }

    /// <summary>
    /// Gets the current progress value.
    /// <seealso cref="IProgressReceiver.CurrentProgress"/>.
    /// </summary>
    public int CurrentProgress {
      get {
        return mValue;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the operation should be aborted.
    /// This implementation always returns <c>false</c>.
    /// <seealso cref="IProgressReceiver.AbortOperation"/>.
    /// </summary>
    public bool AbortOperation {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the operation can be aborted.
    /// <seealso cref="IProgressReceiver.CanAbort"/>.
    /// </summary>
    public bool CanAbort { get; set; }
    #endregion

    #region IInvokeHandler members

    /// <summary>
    /// Returns a value indicating whether an invocation is necessary or the current thread
    /// is the UI thread and invocation wouldn't fail.
    /// </summary>
    public bool InvokeRequired {
      // The label stands for both controls, so they are assumed to share one UI thread.
      get { return mLabel.InvokeRequired; }
    }

    /// <summary>
    /// Invokes the method from the UI thread, because it's forbidden to use Windows Forms methods
    /// from other threads than the UI thread.
    /// See <see cref="Control.Invoke(Delegate)"/> for details.
    /// </summary>
    public object Invoke(Delegate method) {
      // Invoke blocks until the UI thread runs the method and throws if the label has no handle
      // yet.
      return mLabel.Invoke(method);
    }

    /// <summary>
    /// Invokes the method from the UI thread, because it's forbidden to use Windows Forms methods
    /// from other threads than the UI thread.
    /// See <see cref="Control.Invoke(Delegate, object[])"/> for details.
    /// </summary>
    public object Invoke(Delegate method, params object[] args) {
      return mLabel.Invoke(method, args);
    }

    /// <summary>
    /// Begins invoking <paramref name="method"/> on the UI thread.
    /// See <see cref="Control.BeginInvoke(Delegate)"/> for details.
    /// </summary>
    public IAsyncResult BeginInvoke(Delegate method) {
      return mLabel.BeginInvoke(method);
    }

    /// <summary>
    /// Begins invoking <paramref name="method"/> on the UI thread.
    /// See <see cref="Control.BeginInvoke(Delegate, object[])"/> for details.
    /// </summary>
    public IAsyncResult BeginInvoke(Delegate method, params object[] args) {
      return mLabel.BeginInvoke(method, args);
    }

    #endregion
  }
}
