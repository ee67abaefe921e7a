using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device;

namespace TELVENIA.GUI {
    /// <summary>
    /// Mirrors a ComponentList as sortable DisplayComponent wrappers, following the source's
    /// ListChanged events and running each change on the invoker's thread.
    /// </summary>
    class DisplayComponentList
        : SortableBindingList<DisplayComponent> {
        private readonly IInvokeHandler mInvoker;
        private readonly ComponentList mOriginalList;

        public DisplayComponentList(IInvokeHandler a_invoker, ComponentList a_original_list) {
            this.mInvoker = a_invoker;
            this.mOriginalList = a_original_list;

            // The handler is attached before the initial copy, so the source's ListChanged events
            // update the wrappers from here on.
            this.mOriginalList.ListChanged += this.mOriginalList_ListChanged;

            // initial copy
            foreach (var item in this.mOriginalList) {
                this.Add(new DisplayComponent(this.mInvoker, item, this));
            }
        }

        /// <summary>
        /// Detaches the ListChanged handler from the source list when this object is finalized.
        /// </summary>
        ~DisplayComponentList() {
            this.mOriginalList.ListChanged -= mOriginalList_ListChanged;
        }

		private void ListChanged_AddItem(DisplayComponent a_item) {
			// Off the invoker's thread, the call re-posts itself with BeginInvoke and returns at
			// once, so the add happens later on that thread.
			if (this.mInvoker.InvokeRequired) {
				this.mInvoker.BeginInvoke((Action)(() => {
					this.ListChanged_AddItem(a_item);
				}));
				return;
			}
			this.Add(a_item);
		}

		private List<DisplayComponent> ListChanged_FetchItemsToDelete() {
			if (this.mInvoker.InvokeRequired) {
			    // Synchronous Invoke is used here because the caller needs the returned list.
			    return (List<DisplayComponent>)this.mInvoker.Invoke((Func<List<DisplayComponent>>)(() => {
			        return ListChanged_FetchItemsToDelete();
			    }));
			}
			// A wrapper is stale once its OriginalComponent is gone from the source: source A,C
			// and wrappers A,B,C give B.
			return (from di in this where !this.mOriginalList.Contains(di.OriginalComponent) select di).ToList();
		}

		private void ListChanged_DeleteItems(List<DisplayComponent> a_items) {
			if (this.mInvoker.InvokeRequired) {
				this.mInvoker.BeginInvoke((Action)(() => {
					this.ListChanged_DeleteItems(a_items);
				}));
				return;
			}
			foreach (var item in a_items) {
				this.Remove(item);
			}
		}

		private void ListChanged_Reset() {
			if (this.mInvoker.InvokeRequired) {
				this.mInvoker.BeginInvoke((Action)(() => {
					this.ListChanged_Reset();
				}));
				return;
			}

            // Reset diffs both ways: stale wrappers are dropped, and source items with no wrapper
            // (matched with ==) get a new one.
            var items_to_remove = 
              (from di in this where !mOriginalList.Contains(di.OriginalComponent) select di).ToList();

			var items_to_add =
				(from oi in mOriginalList where !(from di in this where di.OriginalComponent == oi select di).Any() select oi).ToList();
			
			foreach (var item in items_to_remove) {
				this.Remove(item);
			}

			foreach (var item in items_to_add) {
				this.Add(new DisplayComponent(this.mInvoker, item, this));
			}

			// Raises a reset notification so bound controls refresh.
			this.ResetBindings();
		}

        void mOriginalList_ListChanged(object sender, ListChangedEventArgs e) {
            switch (e.ListChangedType) {
                case ListChangedType.Reset:
                    this.ListChanged_Reset();
                    break;

                case ListChangedType.ItemAdded: {
                        // NewIndex indexes the source list; the new wrapper is appended at the end
                        // of this list, not inserted at that index.
                        var orig_item = this.mOriginalList.ElementAt(e.NewIndex);
                        var originalComponent = new DisplayComponent(this.mInvoker, orig_item, this);
                        this.ListChanged_AddItem(originalComponent);
                    }
                    break;

                case ListChangedType.ItemDeleted: {
                        // The deleted index is ignored; removed items are found by membership,
                        // fetched synchronously, then removed asynchronously.
                        var removed_items = this.ListChanged_FetchItemsToDelete();
                        this.ListChanged_DeleteItems(removed_items);
                    }
                    break;
            }
        }
    }
}
