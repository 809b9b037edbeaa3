using System;

namespace draraLix.IO.Queues
{
    /// <summary>
    /// Represents an IOQueue which can be serialized.
    /// </summary>
    /// <typeparam name="T">The type of item contained in the queue.</typeparam>
    public abstract class IOSerializingQueue<T> : IOQueue<T>
    {
        /// <summary>
        /// Gets the serializer used to serialize and deserialize 
        /// the items contained in the queue.
        /// </summary>
        protected IOSerializer Serializer { get; private set; }

        /// <summary>
        /// Initializes a new instance of the SerializingQueue class using
        /// the default serializer.
        /// </summary>
        protected IOSerializingQueue()
        {
            // The default serializer is built for T alone. The extraTypes overload adds further
            // types it should take into account.
            this.Serializer = new LegacyXmlSerializer(typeof(T));
        }

        /// <summary>
        /// Initializes a new instance of the SerializingQueue class using a
        /// specified array of Types for the serializer to take into account
        /// when serialization occurs.
        /// </summary>
        protected IOSerializingQueue(Type[] extraTypes)
        {
            this.Serializer = new LegacyXmlSerializer(typeof(T), extraTypes);
        }

        /// <summary>
        /// Initializes a new instance of the IOSerializingQueue class using
        /// a specified IOSerializer.
        /// </summary>
        /// <param name="serializer">The serializer to be used.</param>
        protected IOSerializingQueue(IOSerializer serializer)
        {
            // The given serializer is stored as is, with no null check. Serializer has a private
            // setter, so only these constructors assign it.
            this.Serializer = serializer;
        }
    }
}
