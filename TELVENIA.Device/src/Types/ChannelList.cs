/*
 * Wraps a list of Channel values, built either from an existing list or with one Channel per byte,
 * and converts back to a byte array in list order for writing.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class ChannelList
    {
        private readonly List<Channel> _chanList;

        public ChannelList(List<Channel> chanList)
        {
            _chanList = chanList;
        }

        public ChannelList(IEnumerable<byte> chanList)
        {
            // Each byte becomes one Channel, keeping the input order.
            _chanList = (from c in chanList select new Channel(c)).ToList();
        }

        public static implicit operator byte[] (ChannelList cl)
        {
            // Each Channel gives its channel number, in order.
            return cl._chanList.Select(c => (byte)c).ToArray();
        }

        public static implicit operator ChannelList(List<Channel> chanList)
        {
            return new ChannelList(chanList);
        }

        public static implicit operator ChannelList(byte[] chanList)
        {
            return new ChannelList(chanList);
        }

        public Channel this[int i]
        {
            // Reads and writes the list directly, so an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            get
            {
                return _chanList[i];
            }
            set
            {
                _chanList[i] = value;
            }
        }
    }
}
