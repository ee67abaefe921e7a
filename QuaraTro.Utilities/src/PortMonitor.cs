using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuaraTro.Utilities
{
	/// <summary>
	/// A class that enables programs to receive a notification when ports
	/// change on the local computer (insert or remove port).
	/// </summary>
	public class PortMonitor : NativeWindow
	{
		// Port change event handler delegate.
		public delegate void PortChangeHandler(PortMonitor pmon);

		// Port change event handlers.
		public event PortChangeHandler PortChanged
		{
			add
			{
				// Lock-free add: retry until no other thread has swapped the handler list between
				// the read and the exchange, so no subscriber is lost.
				PortChangeHandler _hndler = portChangedHandlers;
				PortChangeHandler _previous;

				do
				{
					_previous = _hndler;
					// Delegate.Combine builds a new delegate, so readers holding the old list are
					// never affected by this change.
					PortChangeHandler _new = (PortChangeHandler)Delegate.
						Combine(_previous, value);
					_hndler = System.Threading.Interlocked.
						CompareExchange<PortChangeHandler>
						(ref portChangedHandlers, _new, _previous);
				} while (_hndler != _previous);

			}
			remove
			{

				// Same retry loop as add; removing a handler that was never added leaves the list
				// unchanged.
				PortChangeHandler _hndler = portChangedHandlers;
				PortChangeHandler _previous;

				do
				{
					_previous = _hndler;
					PortChangeHandler _new = (PortChangeHandler)Delegate.
						Remove(_previous, value);
					_hndler = System.Threading.Interlocked.
						CompareExchange<PortChangeHandler>(ref portChangedHandlers,
						_new, _previous);
				} while (_hndler != _previous);
			}
		}

		// Holder for the port event handler (delegate).
		private PortChangeHandler portChangedHandlers = delegate(PortMonitor pmon) { };

		// System device event constants.
		private const int WM_DEVICECHANGE = 0x0219;

		// Device event type notifications.
		private enum DeviceEvent
		{
			/// <summary>
			/// Only arrival and completed removal are acted on; other WM_DEVICECHANGE codes carry
			/// no header in LParam worth reading here.
			/// </summary>
			Arrival = 0x8000,
			RemoveComplete = 0x8004
		}

		// Device type notifications.
		private enum DeviceType
		{
			Port = 0x00000003
		}

		/// <summary>
		/// Structure to store the size of a structure and
		/// the type of device that changed.
		/// </summary>
		private struct BroadcastHeader
		{
			/// <summary>
			/// Layout must match the start of the system broadcast header: a size field followed by
			/// the device type.
			/// </summary>
			public int Size;
			public DeviceType Type;
		}

		/// <summary>
		/// Provides port monitoring and disposal of resources.
		/// </summary>
		/// <param name="handle">A handle to pass to the NativeWindow.</param>
		public PortMonitor(IntPtr handle)
			: base()
		{
			// Bind control to the handle created in the parent.
			this.AssignHandle(handle);
		}

		/// <summary>
		/// Called when receiving a message.
		/// </summary>
		/// <param name="m">The message received.</param>
		protected override void WndProc(ref Message m)
		{
			// Every message, handled or not, still reaches base.WndProc below.
			if (m.Msg == WM_DEVICECHANGE)
			{
				// Parse to get an event type.
				DeviceEvent _device = (DeviceEvent)m.WParam.ToInt32();

				// Parse to get structure with info.
				BroadcastHeader _info = new BroadcastHeader();
				// These defaults are overwritten before use; the header is only read for the two
				// handled events.
				_info.Size = 0;
				_info.Type = DeviceType.Port;
				// Get info from the pointer.

				if ((_device == DeviceEvent.Arrival) ||
				(_device == DeviceEvent.RemoveComplete))
				{
					// LParam is read only for arrival and removal, where it points at a broadcast
					// header.
					_info = (BroadcastHeader)Marshal.
					PtrToStructure(m.LParam, typeof(BroadcastHeader));
					// See if the type of device that changed is a port.
					if (_info.Type == DeviceType.Port)
					{
						// Received a change event; notify anyone.
						this.RaisePortChanged();
					}
				}
			}

			// Allow the NativeWindow that we overrode the WndProc on
			// to process the event; otherwise, this event is 'eaten'.
			base.WndProc(ref m);
		}

		/// <summary>
		/// Raises the event that any subscribers
		/// are waiting for when a port changes.
		/// </summary>
		private void RaisePortChanged()
		{
			// Never null because the field starts as an empty delegate, so no null check is needed
			// before raising.
			portChangedHandlers(this);
		}
	}
}
