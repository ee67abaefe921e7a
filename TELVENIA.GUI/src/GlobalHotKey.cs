using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TELVENIA.GUI {
    /// <summary>
    /// A key combination that works system-wide (Windows RegisterHotKey): KeyPressed is raised
    /// whenever it is pressed, in any program. Where the system has no RegisterHotKey (Mono on
    /// Linux), RegisterHotKey throws like a taken combination does, and nothing is raised.
    /// </summary>
    public class GlobalHotKey {
        [Flags]
        public enum Modifiers : uint {
            Alt = 1,
            Control = 2,
            Shift = 4,
            Win = 8
        }

        public class EventArgs : System.EventArgs {
            public Modifiers Modifier { get; private set; }
            public Keys Key { get; private set; }

            public EventArgs(Modifiers modifier, Keys key) {
                Modifier = modifier;
                Key = key;
            }
        }

        public event EventHandler<EventArgs> KeyPressed;

        const int WM_HOTKEY = 0x0312;

        readonly HotKeyWindow _window;
        int _currentId;

        public GlobalHotKey() {
            _window = new HotKeyWindow(this);
        }

        /// <summary>
        /// Registers the combination. Throws when it cannot be registered, e.g. because another
        /// program holds it.
        /// </summary>
        public void RegisterHotKey(Modifiers modifier, Keys key) {
            _currentId++;
            if (!RegisterHotKey(_window.Handle, _currentId, (uint) modifier, (uint) key)) {
                throw new InvalidOperationException("The hot key could not be registered.");
            }
        }

        [DllImport("user32.dll")]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        /// <summary>
        /// The hidden window that receives the WM_HOTKEY messages.
        /// </summary>
        class HotKeyWindow : NativeWindow {
            readonly GlobalHotKey _owner;

            public HotKeyWindow(GlobalHotKey owner) {
                _owner = owner;
                CreateHandle(new CreateParams { Caption = string.Empty });
            }

            protected override void WndProc(ref Message m) {
                base.WndProc(ref m);
                if (m.Msg == WM_HOTKEY && _owner.KeyPressed != null) {
                    // LParam: the modifiers in the low word, the virtual key in the high word.
                    long lParam = m.LParam.ToInt64();
                    _owner.KeyPressed(_owner, new EventArgs((Modifiers) (lParam & 0xFFFF), (Keys) ((lParam >> 16) & 0xFFFF)));
                }
            }
        }
    }
}
