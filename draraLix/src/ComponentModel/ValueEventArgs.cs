using System;

namespace draraLix.ComponentModel
{
    /// <summary>
    /// Contains value information.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class ValueEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The value.
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Creates <see cref="ValueEventArgs{T}"/> instance.
        /// </summary>
        /// <param name="value">The value</param>
        public ValueEventArgs(T value)
        {
            // The value is set only here and cannot change afterwards.
            Value = value;
        }
    }
}
