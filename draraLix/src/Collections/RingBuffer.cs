using System;
using draraLix.Resources;

namespace draraLix.Collections
{
    /// <summary>
    /// Fixed-capacity first-in first-out buffer that wraps around its array.
    /// </summary>
    public class RingBuffer<T>
    {
        private T[] _buffer;
        private int _head;
        private int _count;

        public RingBuffer(int capacity)
        {
            if (capacity < 0) throw new ArgumentOutOfRangeException("capacity", Messages.Argument_RequiredNonNegative);
            _buffer = new T[capacity];
        }

        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Gets or sets the capacity; it must not be set below <see cref="Count"/>.
        /// </summary>
        public int Capacity
        {
            get { return _buffer.Length; }
            set
            {
                if (value < _count) throw new ArgumentOutOfRangeException("value", Messages.RingBuffer_CapacityGeSize);
                if (value == _buffer.Length) return;
                T[] buffer = new T[value];
                CopyItems(buffer, 0, _count);
                _buffer = buffer;
                _head = 0;
            }
        }

        public void Enqueue(T item)
        {
            if (_count == _buffer.Length) throw new InvalidOperationException(Messages.RingBuffer_Full);
            _buffer[(_head + _count) % _buffer.Length] = item;
            _count++;
        }

        /// <summary>
        /// Adds count items; throws when they do not all fit.
        /// </summary>
        public void Enqueue(T[] items, int offset, int count)
        {
            CheckArray(items, offset, count);
            if (count > _buffer.Length - _count) throw new InvalidOperationException(Messages.RingBuffer_Full);
            if (count == 0) return;
            int tail = (_head + _count) % _buffer.Length;
            int first = System.Math.Min(count, _buffer.Length - tail);
            Array.Copy(items, offset, _buffer, tail, first);
            Array.Copy(items, offset + first, _buffer, 0, count - first);
            _count += count;
        }

        public T Dequeue()
        {
            if (_count == 0) throw new InvalidOperationException(Messages.RingBuffer_Empty);
            T item = _buffer[_head];
            _buffer[_head] = default(T);
            _head = (_head + 1) % _buffer.Length;
            _count--;
            return item;
        }

        /// <summary>
        /// Takes up to count items and returns how many were taken.
        /// </summary>
        public int Dequeue(T[] items, int offset, int count)
        {
            CheckArray(items, offset, count);
            int n = System.Math.Min(count, _count);
            if (n == 0) return 0;
            CopyItems(items, offset, n);
            int first = System.Math.Min(n, _buffer.Length - _head);
            Array.Clear(_buffer, _head, first);
            Array.Clear(_buffer, 0, n - first);
            _head = (_head + n) % _buffer.Length;
            _count -= n;
            return n;
        }

        /// <summary>
        /// Returns the internal array; items start at an arbitrary index and wrap around.
        /// </summary>
        public T[] GetBuffer()
        {
            return _buffer;
        }

        /// <summary>
        /// Returns the items in queue order.
        /// </summary>
        public T[] ToArray()
        {
            T[] items = new T[_count];
            CopyItems(items, 0, _count);
            return items;
        }

        private void CopyItems(T[] destination, int offset, int count)
        {
            if (count == 0) return;
            int first = System.Math.Min(count, _buffer.Length - _head);
            Array.Copy(_buffer, _head, destination, offset, first);
            Array.Copy(_buffer, 0, destination, offset + first, count - first);
        }

        private static void CheckArray(T[] items, int offset, int count)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (offset < 0) throw new ArgumentOutOfRangeException("offset", Messages.Argument_RequiredNonNegative);
            if (count < 0) throw new ArgumentOutOfRangeException("count", Messages.Argument_RequiredNonNegative);
            if (items.Length - offset < count) throw new ArgumentException(Messages.Array_TooShort);
        }
    }
}
