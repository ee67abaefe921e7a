using System;
using System.ComponentModel;
using QuaraTro.Utilities;

namespace TELVENIA.Device
{
    /// <summary>
    /// The signal measurements of a device: the current set, which the central's values refer to,
    /// and the list of stored measurement runs, which the current set heads (the signal table
    /// offers the list and keeps its first entry).
    /// </summary>
    [Serializable]
    public class SignalStore : INotifyPropertyChanged
    {
        private SignalStoreItem _current;
        private readonly SerializableBindingList<SignalStoreItem> _itemList = new SerializableBindingList<SignalStoreItem>();

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public SignalStore()
        {
            _current = new SignalStoreItem(Strings.SSICurrent, false);
            _itemList.Add(_current);
        }

        public SignalStoreItem Current
        {
            get { return _current; }
        }

        public BindingList<SignalStoreItem> ItemList
        {
            get { return _itemList; }
        }

        /// <summary>
        /// Starts a new measurement run on the device's channels, components and parents.
        /// </summary>
        public SignalStoreItem AddItem(string name, Base device)
        {
            var item = new SignalStoreItem(name, device);
            Add(item);
            return item;
        }

        public void Add(SignalStoreItem item)
        {
            _itemList.Add(item);
            RaisePropertyChanged("ItemList");
        }

        public void Remove(SignalStoreItem item)
        {
            _itemList.Remove(item);
            RaisePropertyChanged("ItemList");
        }

        /// <summary>
        /// Takes the values of a run over into the current set.
        /// </summary>
        public void RefreshCurrent(SignalStoreItem item)
        {
            _current.CopyValuesFrom(item, item.Components, item.Parents);
            RaisePropertyChanged("Current");
        }

        public void Clear()
        {
            _itemList.Clear();
            _current = new SignalStoreItem(Strings.SSICurrent, false);
            _itemList.Add(_current);
            RaisePropertyChanged("ItemList");
            RaisePropertyChanged("Current");
        }

        protected void RaisePropertyChanged(string info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(info));
        }
    }
}
