/*
 * Rotates reads across the sub queues with one enumerator that persists between calls, so each
 * call starts at the queue after the last one tried. A call tries at most as many queues as were
 * counted at construction.
 */
namespace draraLix.IO.Queues
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RoundRobinReadArbiter<T> : IMultiQueueReadArbiter<T>, IDisposable
    {
        private int _queueCount;
        private IEnumerator<IOQueue<T>> _queueEnumerator;

        public RoundRobinReadArbiter(IEnumerable<IOQueue<T>> queues)
        {
            _queueCount = queues.Count();
            _queueEnumerator = queues.GetEnumerator();
        }

        #region IArbiter<T> Members

        public bool TryDequeue(out IOQueueNode<T> node, bool remove)
        {
            // With three queues, if the last call ended on queue 2, this call tries 3, then 1,
            // then 2, and returns false if none of them has an item.
            int tryCount = _queueCount;
            bool hasNode = false;
            node = null;
            while (tryCount > 0 && hasNode == false)
            {
                tryCount--;
                if (_queueEnumerator.MoveNext() == false)
                {
                    // Reaching the end of the sequence wraps back to the first queue.
                    _queueEnumerator.Reset();
                    if (_queueEnumerator.MoveNext() == false)
                    {
                        //no queues in enumeration, shouldn't happen because we compute queueCount in constructor.
                        break;
                    }
                }
                if (remove == true)
                {
                    hasNode = _queueEnumerator.Current.TryDequeue(out node);
                }
                else
                {
                    hasNode = _queueEnumerator.Current.TryPeek(out node);
                }
            }
            return hasNode;
        }
        #endregion
        void IDisposable.Dispose()
        {
            _queueEnumerator.Dispose();
        }
    }
}
