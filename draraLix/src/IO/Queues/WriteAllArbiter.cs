/*
 * Sends every item to all sub queues by returning the sequence given at construction, whatever the
 * item.
 */
namespace draraLix.IO.Queues
{
    using System.Collections.Generic;

    public class WriteAllArbiter<T> : IMultiQueueWriteArbiter<T>
    {
        private IEnumerable<IOQueue<T>> _queues;

        public WriteAllArbiter(IEnumerable<IOQueue<T>> queues)
        {
            _queues = queues;
        }

        public IEnumerable<IOQueue<T>> GetQueuesForEnqueue(T item)
        {
            return _queues;
        }
    }
}
