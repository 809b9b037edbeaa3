/*
 * Reads from the sub queues in their listed order and returns the first node any of them yields,
 * so earlier queues are drained before later ones are served.
 */
namespace draraLix.IO.Queues
{
    using System.Collections.Generic;

    public class ReadFirstArbiter<T> : IMultiQueueReadArbiter<T>
    {
        private IEnumerable<IOQueue<T>> _queues;

        public ReadFirstArbiter(IEnumerable<IOQueue<T>> queues)
        {
            _queues = queues;
        }

        public bool TryDequeue(out IOQueueNode<T> node, bool remove)
        {
            bool found;
            foreach (IOQueue<T> queue in _queues)
            {
                found = false;
                if (remove == true)
                {
                    found = queue.TryDequeue(out node);
                }
                else
                {
                    found = queue.TryPeek(out node);
                }
                if (found == true)
                {
                    return true;
                }
            }
            // No sub queues, or all of them empty, yields false.
            node = null;
            return false;
        }
    }
}
