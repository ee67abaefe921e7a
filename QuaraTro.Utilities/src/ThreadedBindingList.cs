using System.ComponentModel;
using System.Threading;

namespace QuaraTro.Utilities
{
	/// <summary>
	/// A binding list which can be safely updated from a background thread
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class ThreadedBindingList<T> : BindingList<T>
	{
		/// <summary>
		/// Context coresponding to creating thread
		/// </summary>
		SynchronizationContext m_ctx = SynchronizationContext.Current;

		protected override void OnAddingNew(AddingNewEventArgs e)
		{
			//null ctx means no synchronization needed
			if (m_ctx == null)
			{
				// Without a captured context, such as on a thread with no message loop, events are
				// raised on the calling thread.
				BaseAddingNew(e);
				return;
			}

			//This will block until the action gets executed on the main thread
			m_ctx.Send((_) => BaseAddingNew(e), null);
			// Send blocks the background thread until the UI thread has run the handler, so the
			// args stay valid during handling.
			return;
		}

		protected override void OnListChanged(ListChangedEventArgs e)
		{
			//null ctx means no synchronization needed
			if (m_ctx == null)
			{
				BaseListChanged(e);
				return;
			}

			//This will block until the action gets executed on the main thread
			m_ctx.Send((_) => BaseListChanged(e), null);
		}
		/// <summary>
		/// Helpers exist so the lambdas can reach the base implementations.
		/// </summary>
		void BaseAddingNew(AddingNewEventArgs e)
		{
			base.OnAddingNew(e);
		}
		void BaseListChanged(ListChangedEventArgs e)
		{
			base.OnListChanged(e);
		}
	}
}
