/*
 * Pairs a dequeued or enqueued value with the queue that produced it, so that queue can later
 * remove that exact entry.
 */
namespace draraLix.IO.Queues
{
    public abstract class IOQueueNode<T>
    {
        public IOQueue<T> Queue { get; private set; }
        public T Value { get; private set; }

        protected IOQueueNode(IOQueue<T> parentQueue, T item)
        {
            Queue = parentQueue;
            Value = item;
        }

        protected IOQueueNode(IOQueue<T> parentQueue)
            : this(parentQueue, default(T))
        {
        }
    }
}
