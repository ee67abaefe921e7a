/*
 * Exposes a slice of an array as a sequence without copying it. The constructor checks the bounds
 * once, and enumeration reads the live array, so later writes to it show through. ToNewArray takes
 * a snapshot copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// A window of count elements of an array, starting at offset.
    /// </summary>
    public class ArrayView<T> : IEnumerable<T>
    {
        private readonly T[] _array;
        private readonly int _offset;
        private readonly int _count;

        public ArrayView(T[] array, int offset, int count)
        {
            // For an array of length 10, offset 8 with count 2 passes and count 3 throws; a count
            // of 0 gives an empty view.
            if (offset < 0 || count < 0 || offset + count > array.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            _array = array;
            _offset = offset;
            _count = count;
        }

        /// <summary>
        /// Copies the window into a new array.
        /// </summary>
        public T[] ToNewArray()
        {
            var copy = new T[_count];
            Array.Copy(_array, _offset, copy, 0, _count);
            return copy;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _count; i++)
            {
                yield return _array[_offset + i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
