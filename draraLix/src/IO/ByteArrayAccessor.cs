using System;

namespace draraLix.IO
{
    /// <summary>
    /// Writes values into a byte array in the machine's byte order, as <see cref="System.Runtime.InteropServices.Marshal"/> reads them.
    /// </summary>
    public class ByteArrayAccessor
    {
        private readonly byte[] _bytes;

        public ByteArrayAccessor(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException("bytes");
            _bytes = bytes;
        }

        /// <summary>
        /// Writes a pointer-sized value (<see cref="IntPtr.Size"/> bytes) at the offset.
        /// </summary>
        public void Write(int offset, IntPtr value)
        {
            byte[] valueBytes = IntPtr.Size == 8 ? BitConverter.GetBytes(value.ToInt64()) : BitConverter.GetBytes(value.ToInt32());
            Buffer.BlockCopy(valueBytes, 0, _bytes, offset, valueBytes.Length);
        }
    }
}
