using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Threading;

namespace QuaraTro.Utilities
{
	/// <summary>
	/// Wrapps BindingList objects so that they can be safely used from within a background thread.
	/// </summary>
	/// <remarks>
	/// This class wrapps a BindingList and its synchonization context so that
	/// the list is only updated within the thread that owns the list
	/// and can thus update the GUI within events like ListChanged. 
	/// Normally it is not possible to update a list within such an
	/// event, when the list has been changed or updated from a background thread.
	/// This is because the background thread is the one executing
	/// the events and the list is still locked by the .NET framework due
	/// to it being updated.
	/// 
	/// This wrapper solve this issue by invoking actions on the list within
	/// the same thread that owns the list via the standard SynchronizationContext.
	/// </remarks>
	public class ThreadedBindingListWrapper : IBindingList
	{
		/// <summary>
		/// A parameterless delegate type, so the wrapped handler can be passed to the invoker as a
		/// plain Delegate.
		/// </summary>
		public delegate void MethodInvoker();
		public delegate IAsyncResult BeginInvokeDelegate(Delegate method);

		private IBindingList mBaseList;
		private BeginInvokeDelegate mInvoker;


		#region Invokers
		/// <summary>
		/// Result returned when the method ran on the calling thread; it is already complete and
		/// has no wait handle or state.
		/// </summary>
		class AsyncResult : IAsyncResult
		{
			#region IAsyncResult Members

			public object AsyncState
			{
				get { return null; }
			}

			public System.Threading.WaitHandle AsyncWaitHandle
			{
				get { return null; }
			}

			public bool CompletedSynchronously
			{
				get { return true; }
			}

			public bool IsCompleted
			{
				get { return true; }
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// Constructs a ThreadedBindingListWrapper using the controls invoker for inter thread message synchonization.
		/// </summary>
		/// <param name="a_base_list">The IBindingList to wrapps</param>
		/// <param name="a_invoker">An invoker for inter thread synchonization</param>
		public ThreadedBindingListWrapper(IBindingList a_base_list, BeginInvokeDelegate a_invoker)
		{
			// Both arguments are required, so mInvoker is never null after construction.
			if (a_base_list == null)
			{
				throw new ArgumentException("a_base_list must not be null.");
			}

			if (a_invoker == null)
			{
				throw new ArgumentException("a_invoker must not be null.");
			}

			mInvoker = a_invoker;
			mBaseList = a_base_list;
			// The subscription is never removed, so the base list keeps this wrapper alive for as
			// long as the list lives.
			mBaseList.ListChanged += new ListChangedEventHandler(mBaseList_ListChanged);
		}

		/// <summary>
		/// Invokers the delegate by using the synchonization context.
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		private IAsyncResult BeginInvoke(Delegate method)
		{
			// The constructor rejects a null invoker, so this branch only runs if mInvoker is
			// cleared later.
			if (mInvoker != null)
			{
				return mInvoker(method);
			}
			else
			{
				method.DynamicInvoke();
				return new AsyncResult();
			}
		}

		/// <summary>
		/// Preforms the actual inter thread synchonization when notifying of change to the underlying list.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mBaseList_ListChanged(object sender, ListChangedEventArgs e)
		{
			// When there are no subscribers, nothing is marshalled to the owning thread.
			if (this.ListChanged == null)
				return;
				 
			// The handler may run later on the owning thread, so the list may have changed since
			// the event was raised.
			BeginInvoke(new MethodInvoker(
				delegate()
				{
					// Skips events whose index now lies past the end of the list, such as after
					// items were removed before the handler ran. An index equal to Count only
					// passes for deletions.
					if(e.NewIndex > mBaseList.Count || (e.NewIndex == mBaseList.Count && e.ListChangedType != ListChangedType.ItemDeleted))
						return;
					
					// Raised with this wrapper as sender, so subscribers see the wrapper and not
					// the inner list.
					this.ListChanged(this, e);
				})
			);
		}


		#region IBindingList Members

		/// <summary>
		/// All members below forward directly to the inner list on the calling thread. Only
		/// ListChanged is marshalled.
		/// </summary>
		public void AddIndex(PropertyDescriptor property)
		{
			mBaseList.AddIndex(property);
		}

		public object AddNew()
		{
			return mBaseList.AddNew();
		}

		public bool AllowEdit
		{
			get { return mBaseList.AllowEdit; }
		}

		public bool AllowNew
		{
			get { return mBaseList.AllowNew; }
		}

		public bool AllowRemove
		{
			get { return mBaseList.AllowRemove; }
		}

		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			mBaseList.ApplySort(property, direction);
		}

		public int Find(PropertyDescriptor property, object key)
		{
			return mBaseList.Find(property, key);
		}

		public bool IsSorted
		{
			get { return mBaseList.IsSorted; }
		}

		public event ListChangedEventHandler ListChanged;

		public void RemoveIndex(PropertyDescriptor property)
		{
			mBaseList.RemoveIndex(property);
		}

		public void RemoveSort()
		{
			mBaseList.RemoveSort();
		}

		public ListSortDirection SortDirection
		{
			get { return mBaseList.SortDirection; }
		}

		public PropertyDescriptor SortProperty
		{
			get { return mBaseList.SortProperty; }
		}

		public bool SupportsChangeNotification
		{
			get { return mBaseList.SupportsChangeNotification; }
		}

		public bool SupportsSearching
		{
			get { return mBaseList.SupportsSearching; }
		}

		public bool SupportsSorting
		{
			get { return mBaseList.SupportsSorting; }
		}



		#endregion

		#region IList Members

		public int Add(object value)
		{
			return mBaseList.Add(value);
		}

		public void Clear()
		{
			mBaseList.Clear();
		}

		public bool Contains(object value)
		{
			return mBaseList.Contains(value);
		}

		public int IndexOf(object value)
		{
			return mBaseList.IndexOf(value);
		}

		public void Insert(int index, object value)
		{
			mBaseList.Insert(index, value);
		}

		public bool IsFixedSize
		{
			get { return mBaseList.IsFixedSize; }
		}

		public bool IsReadOnly
		{
			get { return mBaseList.IsReadOnly; }
		}

		public void Remove(object value)
		{
			mBaseList.Remove(value);
		}

		public void RemoveAt(int index)
		{
			mBaseList.RemoveAt(index);
		}

		public object this[int index]
		{
			get
			{
				// Read on the calling thread without synchronization, like the other forwarded
				// members.
				var res = mBaseList[index];
				return res;
			}
			set { mBaseList[index] = value; }
		}

		#endregion

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
			mBaseList.CopyTo(array, index);
		}

		public int Count
		{
			get { return mBaseList.Count; }
		}

		public bool IsSynchronized
		{
			get { return mBaseList.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return mBaseList.SyncRoot; }
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return mBaseList.GetEnumerator();
		}

		#endregion
	}
}
