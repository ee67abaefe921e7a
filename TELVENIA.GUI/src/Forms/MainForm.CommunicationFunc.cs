/*
 * Part of the main form that holds fixed colours and lets other code run delegates on the form's
 * UI thread through the explicit IInvokeHandler members, which pass each call to the form's own
 * Control.Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.OEM;
using QuaraTro.Product;
using QuaraTro.Properties;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using Timer = System.Timers.Timer;



namespace TELVENIA.GUI.Forms
{
    public partial class MainForm : Form, IInvokeHandler
    {

        /// <summary>
        /// Fixed opaque background colours, one per status kind.
        /// </summary>
        private static readonly Color AlarmColor        = Color.FromArgb(255, 180, 180);
        private static readonly Color FaultColor        = Color.FromArgb(255, 255, 128);
        private static readonly Color WarningColor      = Color.FromArgb(192, 224, 255);
        private static readonly Color InfoColor         = Color.FromArgb(100, 200, 70);
        private static readonly Color ShutdownColor     = Color.FromArgb(192, 192, 192);
        private static readonly Color BatteryEmptyColor = Color.FromArgb(180, 220, 255);

        /// <summary>
        /// A grey back and text colour pair for disabled controls.
        /// </summary>
        private static readonly Color DisabledBackColor = Color.FromArgb(223, 223, 223);
        private static readonly Color DisabledTextColor = Color.FromArgb(95, 95, 95);

        #region IInvokeHandler Members

        /// <summary>
        /// Blocks until the delegate has run on the thread that owns the form's handle, then
        /// returns the delegate's result.
        /// </summary>
        Object IInvokeHandler.Invoke(Delegate a)
        {
            return Invoke(a);
        }

        /// <summary>
        /// Queues the delegate on the UI thread and returns at once; the result comes from
        /// EndInvoke.
        /// </summary>
        IAsyncResult IInvokeHandler.BeginInvoke(Delegate a)
        {
            return BeginInvoke(a);
        }

        #endregion

        /// <summary>
        /// A parameterless void delegate type, which can be passed to Invoke or BeginInvoke above.
        /// </summary>
        private delegate void CommunicationFunc();
   }
   
}
