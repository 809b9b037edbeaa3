namespace draraLix.IO.Queues
{
    using System.Collections.Generic;

    /// <summary>
    /// Picks the sub queues of a <see cref="MultiQueue{T}"/> that an item is written to.
    /// </summary>
    public interface IMultiQueueWriteArbiter<T>
    {
        IEnumerable<IOQueue<T>> GetQueuesForEnqueue(T item);
    }
}
