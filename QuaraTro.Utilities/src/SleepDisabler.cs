using System;
using System.Runtime.InteropServices;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// Keeps Windows from going to sleep while a long operation runs on the creating thread.
    /// Where the Windows call is not there (Mono), it does nothing.
    /// </summary>
    public class SleepDisabler
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        public SleepDisabler()
        {
            try
            {
                SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
            }
        }
    }
}
