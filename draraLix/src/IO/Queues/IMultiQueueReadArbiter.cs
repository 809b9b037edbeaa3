namespace draraLix.IO.Queues
{
    /// <summary>
    /// Picks the sub queue of a <see cref="MultiQueue{T}"/> that the next item is read from.
    /// </summary>
    public interface IMultiQueueReadArbiter<T>
    {
        /// <summary>
        /// Takes (remove true) or peeks (remove false) the next item of the chosen sub queue.
        /// </summary>
        /// <returns>false when no sub queue has an item.</returns>
        bool TryDequeue(out IOQueueNode<T> node, bool remove);
    }
}
