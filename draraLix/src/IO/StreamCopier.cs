/*
 * Copies one stream to another in chunks through a single buffer that the copier owns, raising an
 * event after each read and after each write. A handler can stop the copy by setting Cancel, and
 * the token is checked before each read and again between each read and its write. Copy returns
 * true only when the source reports its end. Copies running at the same time on one instance would
 * share the buffer.
 */
namespace draraLix.IO
{
    using System;
    using System.IO;
    using System.Threading;

    public class BytesTransferredEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// Delta is the size of the current chunk and total is the running sum. For a 10000-byte
        /// source read through a 4096-byte buffer the totals are 4096, 8192 and 10000, with deltas
        /// 4096, 4096 and 1808.
        /// </summary>
        public long BytesTransferredDelta { get; internal set; }
        public long BytesTransferredTotal { get; internal set; }
        public Stream Stream { get; internal set; }

        internal BytesTransferredEventArgs()
            : base()
        { }
    }

    public class StreamCopier
    {
        private const int _defaultBufferSize = 0x1000; // 4 KB
        private byte[] _buffer;

        public StreamCopier(int bufferSize)
        {
            // A size of zero makes every Read ask for 0 bytes, which returns 0, so Copy reports
            // success without copying anything.
            _buffer = new byte[bufferSize];
        }

        public StreamCopier() :
            this(_defaultBufferSize) { }

        public event EventHandler<BytesTransferredEventArgs> SourceBytesRead;

        public event EventHandler<BytesTransferredEventArgs> DestinationBytesWritten;

        public bool Copy(Stream source, Stream destination, CancellationToken cancellationToken)
        {
            int bytesRead;
            long bytesCopiedSoFar = 0;
            // Handlers are captured once, so subscriptions changed during a copy take effect only
            // on the next call.
            EventHandler<BytesTransferredEventArgs> sourceHandler = SourceBytesRead;
            EventHandler<BytesTransferredEventArgs> destinationHandler = DestinationBytesWritten;
            BytesTransferredEventArgs eventArgs = null;
            if ((sourceHandler != null) || (destinationHandler != null))
            {
                // One event args object is reused for every event, and its fields are overwritten
                // before each call.
                eventArgs = new BytesTransferredEventArgs();
            }
            while (cancellationToken.IsCancellationRequested == false)
            {
                bytesRead = source.Read(_buffer, 0, _buffer.Length);
                // A read of 0 bytes marks the end of the source, the only path that returns true.
                if (bytesRead == 0)
                    return true;

                bytesCopiedSoFar += bytesRead;

                if (sourceHandler != null)
                {
                    eventArgs.Stream = source;
                    eventArgs.BytesTransferredDelta = bytesRead;
                    eventArgs.BytesTransferredTotal = bytesCopiedSoFar;
                    sourceHandler(this, eventArgs);
                    if (eventArgs.Cancel)
                        return false;
                }

                // A cancellation noticed here drops the chunk that was just read, so it is never
                // written.
                if (cancellationToken.IsCancellationRequested)
                    return false;

                destination.Write(_buffer, 0, bytesRead);

                if (destinationHandler != null)
                {
                    eventArgs.Stream = destination;
                    eventArgs.BytesTransferredDelta = bytesRead;
                    eventArgs.BytesTransferredTotal = bytesCopiedSoFar;
                    destinationHandler(this, eventArgs);
                    if (eventArgs.Cancel)
                        break;
                }
            }
            return false;
        }

        public bool Copy(Stream source, Stream destination)
        {
            return Copy(source, destination, CancellationToken.None);
        }
    }
}
