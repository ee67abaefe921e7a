using System;

namespace QuaraTro.Controls
{
  /// <summary>
  /// Wrapper for console window.
  /// </summary>
  public class ConsoleWindow : System.Windows.Forms.IWin32Window
  {
    /// <summary>
    /// Gets a handle to the console window.
    /// </summary>
    public IntPtr Handle {
      get {
        // The handle is fetched on every read, so it follows the current console; it is zero when
        // the process has no console.
        return NativeMethods.GetConsoleWindow();
      }
    }

    /// <summary>
    /// Returns an instance of <see cref="ConsoleWindow"/>.
    /// </summary>
    /// <returns>Instance of <see cref="ConsoleWindow"/>.</returns>
    public static ConsoleWindow Get() {
      // Each call returns a new wrapper; the instances hold no state, so they are interchangeable.
      return new ConsoleWindow();
    }

#pragma warning disable 1591
    /// <summary>
    /// Dialogs given this object as owner are parented to the console window.
    /// </summary>
    internal static class NativeMethods
    {
      // Import Windows function to get the console window handle
      [System.Runtime.InteropServices.DllImport("kernel32.dll")]
      internal static extern IntPtr GetConsoleWindow();
    }
#pragma warning restore 1591
  }
}
