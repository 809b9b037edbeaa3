/*
 * Presents several sub queues as one queue. A write arbiter picks the sub queues each enqueued
 * item goes to, and a read arbiter picks the sub queue to dequeue from or peek at. Returned nodes
 * wrap the sub queue nodes, so Remove can reach back into each sub queue. Sub queues come either
 * from a given list or from a configuration collection; in the second case their types are created
 * by reflection, named and configured, and then the arbiters are resolved by type name, defaulting
 * to read-first and write-all.
 */
namespace draraLix.IO.Queues
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;

    using draraLix.Configuration;
    using draraLix.IO.Queues.Configuration;

    using log4net;

    public class MultiQueue<T> : IOQueue<T>
    {
        private static readonly ILog _log = LogManager.GetLogger("draraLix.IO.Queues.MultiQueue");

        private IMultiQueueReadArbiter<T> _readArbiter;
        private IMultiQueueWriteArbiter<T> _writeArbiter;
        private IEnumerable<IOQueue<T>> _queues;

        /// <summary>
        /// Holds the sub queue nodes behind one multi queue node: one per target queue after an
        /// enqueue, exactly one after a dequeue.
        /// </summary>
        private class MultiQueueNode : IOQueueNode<T>
        {
            public readonly IList<IOQueueNode<T>> InnerNodes;

            public MultiQueueNode(MultiQueue<T> parentQueue, IList<IOQueueNode<T>> innerNodes, T item)
                : base(parentQueue, item)
            {
                InnerNodes = innerNodes;
            }

            public MultiQueueNode(MultiQueue<T> parentQueue, IOQueueNode<T> innerNode, T item)
                : base(parentQueue, item)
            {
                InnerNodes = new List<IOQueueNode<T>>(1);
                InnerNodes.Add(innerNode);
            }
        }

        public MultiQueue(IEnumerable<IOQueue<T>> queues, IMultiQueueReadArbiter<T> readArbiter, IMultiQueueWriteArbiter<T> writeArbiter)
        {
            _queues = queues;
            _readArbiter = readArbiter;
            _writeArbiter = writeArbiter;
        }

        public MultiQueue(IOQueueElementCollection queues)
        {
            // Sub queues must exist before the arbiters are built, because every arbiter receives
            // _queues in its constructor.
            InitializeSubQueues(queues);
            InitializeArbiters(queues);
        }

        private void InitializeSubQueues(IOQueueElementCollection queues)
        {
            // An empty name is turned into null, which the loop below uses to mean no parent
            // prefix.
            string queueName = queues.QueueName;
            if (!string.IsNullOrEmpty(queueName))
                Name = queueName;
            else
                queueName = null;

            List<IOQueue<T>> subQueues = new List<IOQueue<T>>(queues.Count);
            int queueNum = 0;
            foreach (IOQueueElement qe in queues)
            {
                IOQueue<T> subQueue = CreateQueue(qe.QueueType);
                // Numbering starts at 1. For example, an unnamed second element under queue
                // "Orders" becomes "Orders SubQueue2", and under no name it becomes "SubQueue2".
                queueNum++;
                if (!string.IsNullOrEmpty(qe.QueueName))
                {
                    if (queueName == null)
                        subQueue.Name = qe.QueueName;
                    else
                        subQueue.Name = queueName + ' ' + qe.QueueName;
                }
                else
                {
                    if (queueName == null)
                        subQueue.Name = string.Format(CultureInfo.InvariantCulture, "SubQueue{0}", queueNum);
                    else
                        subQueue.Name = string.Format(CultureInfo.InvariantCulture, "{1} SubQueue{0}", queueNum, queueName);
                }
                ConfigurationHelper.Configure(subQueue, qe.Parameters, _log);
                subQueues.Add(subQueue);
            }
            _queues = subQueues;
        }

        private IOQueue<T> CreateQueue(string typeName)
        {
            // An unknown type name throws here. A generic definition such as FileQueue`1 is closed
            // over T, and the type needs a public parameterless constructor.
            Type t = Type.GetType(typeName, true);
            if (t.IsGenericTypeDefinition)
            {
                t = t.MakeGenericType(new Type[] { typeof(T) });
            }
            IOQueue<T> queue = (IOQueue<T>)Activator.CreateInstance(t);
            return queue;
        }

        private void InitializeArbiters(IOQueueElementCollection queues)
        {
            if (queues.ReadArbiter != null && !string.IsNullOrWhiteSpace(queues.ReadArbiter.ArbiterType))
            {
                object readArbiter = CreateArbiter(queues.ReadArbiter.ArbiterType);
                try
                {
                    // An object that lacks the arbiter interface is reported as a configuration
                    // error instead of an InvalidCastException.
                    _readArbiter = (IMultiQueueReadArbiter<T>)readArbiter;
                }
                catch (InvalidCastException)
                {
                    throw new System.Configuration.ConfigurationErrorsException(
                        string.Format(CultureInfo.CurrentCulture, Resources.Messages.MultiQueue_ArbiterNoInterface,
                            "IMultiQueueReadArbiter"));
                }
                ConfigurationHelper.Configure(_readArbiter, queues.ReadArbiter.Parameters, _log);
            }
            if (queues.WriteArbiter != null && !string.IsNullOrWhiteSpace(queues.WriteArbiter.ArbiterType))
            {
                object writeArbiter = CreateArbiter(queues.WriteArbiter.ArbiterType);
                try
                {
                    _writeArbiter = (IMultiQueueWriteArbiter<T>)writeArbiter;
                }
                catch (InvalidCastException)
                {
                    throw new System.Configuration.ConfigurationErrorsException(
                        string.Format(CultureInfo.CurrentCulture, Resources.Messages.MultiQueue_ArbiterNoInterface,
                            "IMultiQueueWriteArbiter"));
                }
                ConfigurationHelper.Configure(_writeArbiter, queues.WriteArbiter.Parameters, _log);
            }
            // Defaults apply when no arbiter type is configured: read from the first sub queue
            // that has an item, and write to all of them.
            if (_readArbiter == null)
            {
                _readArbiter = new ReadFirstArbiter<T>(_queues);
            }
            if (_writeArbiter == null)
            {
                _writeArbiter = new WriteAllArbiter<T>(_queues);
            }
        }

        private object CreateArbiter(string typeName)
        {
            Type t = Type.GetType(typeName, false);
            if (t == null && !typeName.Contains("."))
            {
                // A short name is expanded within this namespace and assembly. For example,
                // "RoundRobinRead" becomes "draraLix.IO.Queues.RoundRobinReadArbiter`1,
                // <assembly>". A name that already ends in "Arbiter" gets no second suffix,
                // because the null adds nothing.
                typeName = typeof(MultiQueue<>).Namespace + "." + typeName + (typeName.EndsWith("Arbiter") ? null : "Arbiter")
                    + "`1, " + typeof(MultiQueue<>).Assembly.FullName;
                t = Type.GetType(typeName);
            }
            if (t == null)
            {
                throw new System.Configuration.ConfigurationErrorsException(
                    string.Format(CultureInfo.CurrentCulture, Resources.Messages.MultiQueue_ArbiterUnkType, typeName));
            }
            if (t.IsGenericTypeDefinition)
            {
                t = t.MakeGenericType(new Type[] { typeof(T) });
            }
            // Arbiters are built through a constructor that takes the sub queue sequence as its
            // only argument.
            object arbiter = Activator.CreateInstance(t, _queues);
            return arbiter;
        }

        /// <summary>
        /// Sum of the sub queue counts; an item written to several sub queues counts once in each.
        /// </summary>
        public override int Count
        {
            get { return _queues.Sum(q => q.Count); }
        }

        public override int Purge()
        {
            return _queues.Sum(q => q.Purge());
        }

        public override bool Remove(IOQueueNode<T> node)
        {
            CheckNodeParentQueue(node);

            MultiQueueNode queueNode = (MultiQueueNode)node;
            bool removedAtLeastOne = false;
            for (int i = 0; i < queueNode.InnerNodes.Count; i++)
            {
                IOQueueNode<T> subQueueNode = queueNode.InnerNodes[i];
                // Every inner node is removed, so an item written to several sub queues leaves all
                // of them.
                removedAtLeastOne = subQueueNode.Queue.Remove(subQueueNode) || removedAtLeastOne;
            }
            // Returns true when at least one sub queue removed its node.
            return removedAtLeastOne;
        }

        protected override IOQueueNode<T> EnqueueItem(T item)
        {
            // If an enqueue into one sub queue throws, the queues before it in the sequence keep
            // the item. If the arbiter returns no queues, the node has no inner nodes and a later
            // Remove returns false.
            IEnumerable<IOQueue<T>> queuesForEnqueue = _writeArbiter.GetQueuesForEnqueue(item);
            List<IOQueueNode<T>> innerNodes = new List<IOQueueNode<T>>();
            foreach (var queue in queuesForEnqueue)
            {
                innerNodes.Add(queue.Enqueue(item));
            }
            return new MultiQueueNode(this, innerNodes, item);
        }

        protected override bool DequeueItem(out IOQueueNode<T> node, bool remove)
        {
            IOQueueNode<T> innerNode;
            if (_readArbiter.TryDequeue(out innerNode, remove))
            {
                // The node wraps only the sub queue node that was read, so removing it leaves
                // copies the write arbiter placed in other sub queues.
                node = new MultiQueueNode(this, innerNode, innerNode.Value);
                return true;
            }
            node = null;
            return false;
        }
    }
}
