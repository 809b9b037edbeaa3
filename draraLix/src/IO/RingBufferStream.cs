/*
 * Adapts a byte ring buffer to a Stream. Writes enqueue bytes and reads dequeue them in first in,
 * first out order, so each byte can be read once. Length is the number of bytes currently held,
 * and Position, Seek and SetLength are not supported.
 */
namespace draraLix.IO
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using draraLix.Collections;

    public class RingBufferStream : System.IO.Stream
    {
        private RingBuffer<byte> _buffer;

        public RingBufferStream(int bufferCapacity)
        {
            _buffer = new RingBuffer<byte>(bufferCapacity);
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int Capacity
        {
            get { return _buffer.Capacity; }
            // The capacity change is delegated to the ring buffer.
            set { _buffer.Capacity = value; }
        }

        public override long Length
        {
            get { return _buffer.Count; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public byte[] GetBuffer()
        {
            return _buffer.GetBuffer();
        }

        public byte[] ToArray()
        {
            return _buffer.ToArray();
        }

        public override void Flush()
        {
            //No buffers to flush since you're accessing the ring buffer directly.
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _buffer.Enqueue(buffer, offset, count);
        }

        public override void WriteByte(byte value)
        {
            _buffer.Enqueue(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _buffer.Dequeue(buffer, offset, count);
        }

        /// <summary>
        /// Returns the next byte, or -1 when no byte is left, as every stream does at its end.
        /// </summary>
        public override int ReadByte()
        {
            // Count is checked first, so Dequeue is never called on an empty buffer.
            return _buffer.Count == 0 ? -1 : _buffer.Dequeue();
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
