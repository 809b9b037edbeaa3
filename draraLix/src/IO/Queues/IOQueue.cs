using System;
using System.Linq;
using System.Linq.Expressions;

namespace draraLix.IO.Queues
{
    /// <summary>
    /// Represents the abstract class which all queues must inherit from.
    /// </summary>
    /// <typeparam name="T">The type of item contained in the queue.</typeparam>
    public abstract class IOQueue<T>
    {
        /// <summary>
        /// Gets the number of items contained in the queue.
        /// </summary>
        public abstract Int32 Count { get; }

        /// <summary>
        /// Gets or sets the custom name of the queue.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Attempts to remove a specified item from the queue.
        /// </summary>
        /// <param name="node">The node that contains the item to be removed.</param>
        /// <returns>true if item was successfully removed; false if the item was not found in the queue.</returns>
        public abstract Boolean Remove(IOQueueNode<T> node);

        /// <summary>
        /// Removes all items from the queue.
        /// </summary>
        /// <returns>The number of items purged from the queue.</returns>
        public abstract Int32 Purge();

        /// <summary>
        /// Implementations return the node created for the item, and that node is what Remove later
        /// takes to identify the item.
        /// </summary>
        protected abstract IOQueueNode<T> EnqueueItem(T item);
        /// <summary>
        /// Dequeue, TryDequeue, Peek and TryPeek all go through this method. When remove is true
        /// the head is taken off; when false it stays in place. A false result means no node can be
        /// returned, and the Try methods pass it on unchanged.
        /// </summary>
        protected abstract Boolean DequeueItem(out IOQueueNode<T> node, Boolean remove);


        /// <summary>
        /// Adds an item to the queue.
        /// </summary>
        /// <param name="item">The item to be enqueued.</param>
        public IOQueueNode<T> Enqueue(T item)
        {
            return EnqueueItem(item);
        }

        /// <summary>
        /// Removes and returns the next item in the queue.
        /// </summary>
        /// <returns>The IOQueueNode corresponding to the item.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown if the queue is empty.</exception>
        public IOQueueNode<T> Dequeue()
        {
            return DequeueOrPeek(true);
        }

        /// <summary>
        /// Attempts to remove and return the next item in the queue.
        /// </summary>
        /// <param name="node">The node that will contain the item.</param>
        /// <returns>An indication of success or failure.</returns>
        /// <remarks>This method does not throw exceptions.</remarks>
        public Boolean TryDequeue(out IOQueueNode<T> node)
        {
            return DequeueItem(out node, true);
        }

        /// <summary>
        /// Returns the next item in the queue, does not actually remove it.
        /// </summary>
        /// <returns>The next item in the queue</returns>
        /// <exception cref="System.InvalidOperationException">Thrown if the queue is empty.</exception>
        public IOQueueNode<T> Peek()
        {
            return DequeueOrPeek(false);
        }

        /// <summary>
        /// Attempts to view the next item in the queue.
        /// </summary>
        /// <param name="node">The node that will contain the item.</param>
        /// <returns>An indication of success or failure.</returns>
        /// <remarks>This method does not throw exceptions.</remarks>
        public Boolean TryPeek(out IOQueueNode<T> node)
        {
            return DequeueItem(out node, false);
        }


        /// <summary>
        /// Turns a false result from DequeueItem into InvalidOperationException, so Dequeue and
        /// Peek throw on an empty queue where the Try methods return false.
        /// </summary>
        private IOQueueNode<T> DequeueOrPeek(Boolean remove)
        {
            IOQueueNode<T> node;

            if (!DequeueItem(out node, remove))
            {
                throw new InvalidOperationException();
            }

            return node;
        }

        /// <summary>
        /// Validates that a node has an assigned parent which is this queue.
        /// </summary>
        /// <param name="node">The node to validate.</param>
        protected void CheckNodeParentQueue(IOQueueNode<T> node)
        {
            // The null test comes first because reading node.Queue on null would throw
            // NullReferenceException instead of ArgumentNullException.
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            else if (node.Queue != this)
            {
                // A node whose Queue is any other instance is rejected, even one of the same type.
                throw new ArgumentException("node");
            }
        }

        public override String ToString()
        {
            // With no Name set, this falls back to Object.ToString, which gives the type name.
            return this.Name ?? base.ToString();
        }
    }
}
