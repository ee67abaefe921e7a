using System;

namespace TELVENIA.Device.Types
{
    /// <summary>
    /// A radio channel number. Equal numbers are equal channels (it is a dictionary key).
    /// </summary>
    [Serializable]
    public class Channel : IEquatable<Channel>
    {
        /// <summary>
        /// Stands for "any channel" (e.g. the broadcast noise of a reconstructed project).
        /// </summary>
        public static readonly Channel Invalid = new Channel(0xFF);

        private readonly byte _channel;

        public Channel(byte channel)
        {
            _channel = channel;
        }

        public static implicit operator Channel(byte channel)
        {
            return new Channel(channel);
        }

        public static implicit operator Channel(int channel)
        {
            return new Channel((byte)channel);
        }

        public static explicit operator byte(Channel channel)
        {
            return channel._channel;
        }

        public bool Equals(Channel other)
        {
            return !ReferenceEquals(other, null) && other._channel == _channel;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Channel);
        }

        public override int GetHashCode()
        {
            return _channel;
        }

        public static bool operator ==(Channel lhs, Channel rhs)
        {
            return ReferenceEquals(lhs, null) ? ReferenceEquals(rhs, null) : lhs.Equals(rhs);
        }

        public static bool operator !=(Channel lhs, Channel rhs)
        {
            return !(lhs == rhs);
        }

        public override string ToString()
        {
            return _channel.ToString();
        }
    }
}
