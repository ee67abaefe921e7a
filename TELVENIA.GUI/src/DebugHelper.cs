using System;
using System.Runtime.InteropServices;

namespace TELVENIA.GUI {
    /// <summary>
    /// The Windows calls that write a minidump of this process (Program.WriteMiniDump). They exist
    /// only on Windows: nothing calls them at start, so the program starts under Mono.
    /// </summary>
    static class DebugHelper {
        public enum MiniDumpType : uint {
            ProcessThreadData = 0x00000100
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MiniDumpExceptionInformation {
            public uint ThreadId;
            public IntPtr ExceptioonPointers;
            [MarshalAs(UnmanagedType.Bool)]
            public bool ClientPointers;
        }

        [DllImport("dbghelp.dll", SetLastError = true)]
        public static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, uint dumpType,
            ref MiniDumpExceptionInformation exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentProcessId();
    }
}
