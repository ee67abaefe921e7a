using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// A RichTextBox whose scroll position can be read and set (Windows messages; where user32 is
    /// missing, as under Mono, the position is only kept and has no effect).
    /// </summary>
    public class SuperRichTextBox : RichTextBox
    {
        private const int WM_SETREDRAW = 0x000B;
        private const int EM_GETSCROLLPOS = 0x04DD;
        private const int EM_SETSCROLLPOS = 0x04DE;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref Point lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private Point mScrollPos;

        /// <summary>
        /// The position of the visible part of the text, in pixels.
        /// </summary>
        public Point ScrollPos
        {
            get
            {
                Point pos = mScrollPos;
                if (IsHandleCreated)
                    CallUser32(() => SendMessage(Handle, EM_GETSCROLLPOS, IntPtr.Zero, ref pos));
                return pos;
            }
            set
            {
                mScrollPos = value;
                if (IsHandleCreated)
                    CallUser32(() => SendMessage(Handle, EM_SETSCROLLPOS, IntPtr.Zero, ref value));
            }
        }

        /// <summary>
        /// Turns drawing off during bulk changes and on again (no effect without user32).
        /// </summary>
        internal void SetRedraw(bool redraw)
        {
            if (IsHandleCreated)
                CallUser32(() => SendMessage(Handle, WM_SETREDRAW, new IntPtr(redraw ? 1 : 0), IntPtr.Zero));
            if (redraw)
                Invalidate();
        }

        private static void CallUser32(Action call)
        {
            try
            {
                call();
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }
    }

    /// <summary>
    /// Wraps bulk appends to a SuperRichTextBox: drawing is off meanwhile; on Dispose the oldest
    /// lines beyond MaxLines are dropped when limitLines is set, and the view either follows the end
    /// of the text (autoScroll) or keeps its scroll position and selection.
    /// </summary>
    public sealed class SuperRichTextBoxSuspender : IDisposable
    {
        /// <summary>
        /// Lines kept when the line count is limited.
        /// </summary>
        public const int MaxLines = 1000;

        private readonly SuperRichTextBox mBox;
        private readonly bool mAutoScroll;
        private readonly bool mLimitLines;
        private readonly Point mScrollPos;
        private readonly int mSelectionStart;
        private readonly int mSelectionLength;

        public SuperRichTextBoxSuspender(SuperRichTextBox box, bool autoScroll, bool limitLines)
        {
            mBox = box;
            mAutoScroll = autoScroll;
            mLimitLines = limitLines;
            mScrollPos = box.ScrollPos;
            mSelectionStart = box.SelectionStart;
            mSelectionLength = box.SelectionLength;
            box.SetRedraw(false);
        }

        public void Dispose()
        {
            int removed = 0;
            int lineCount = mBox.Lines.Length;
            if (mLimitLines && lineCount > MaxLines)
            {
                removed = mBox.GetFirstCharIndexFromLine(lineCount - MaxLines);
                bool readOnly = mBox.ReadOnly;
                mBox.ReadOnly = false;
                mBox.Select(0, removed);
                mBox.SelectedText = string.Empty;
                mBox.ReadOnly = readOnly;
            }

            if (mAutoScroll)
            {
                mBox.Select(mBox.TextLength, 0);
                mBox.ScrollToCaret();
            }
            else
            {
                int start = Math.Max(0, mSelectionStart - removed);
                mBox.Select(start, Math.Max(0, mSelectionLength - Math.Max(0, removed - mSelectionStart)));
                mBox.ScrollPos = mScrollPos;
            }
            mBox.SetRedraw(true);
        }
    }
}
