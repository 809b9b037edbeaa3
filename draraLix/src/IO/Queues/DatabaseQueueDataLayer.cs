using System;
using System.Text;
using draraLix.Data.Common;
using draraLix.Data.Resources;

namespace draraLix.IO.Queues
{
    /// <summary>
    /// Represents a physical implementation layer for the database queue.
    /// </summary>
    public abstract class DatabaseQueueDataLayer
    {
        #region Private Variables

        private DatabaseSetup _database;
        /// <summary>
        /// One-way flag: set by LockChanges and never cleared.
        /// </summary>
        private bool _readOnly;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the associated database.
        /// </summary>
        /// <value>The associated database.</value>
        public DatabaseSetup Database
        {
            get { return _database; }
        }

        /// <summary>
        /// Gets a value indicating whether the object is read-only.
        /// </summary>
        protected bool IsReadOnly
        {
            get { return _readOnly; }
        }

        #endregion
        
        #region Abstract Methods

        /// <summary>
        /// Returns the number of items in the persisted queue.
        /// </summary>
        /// <returns>The number of items in the queue.</returns>
        public abstract int GetCount();

        /// <summary>
        /// Removes the item with the given identifier from the queue.
        /// 
        /// Returns a value indicating whether an item was removed from the queue.
        /// </summary>
        /// <param name="id">The identifier to remove.</param>
        /// <returns>Returns <code>true</code> if the item was removed from the queue, <code>false</code> otherwise.</returns>
        public abstract bool Remove(object id);

        /// <summary>
        /// Removes all items from the queue.
        /// 
        /// Returns the number of items removed.
        /// </summary>
        /// <returns>The number of items removed.</returns>
        public abstract int Purge();

        /// <summary>
        /// Adds the specified storage object to the end of the queue.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <returns>Identifier of added item.</returns>
        public abstract object Enqueue(object item);

        /// <summary>
        /// Gets the identifier and storage object at the beginning of the queue.
        /// Returns <code>null</code> if queue is empty.
        /// 
        /// Optionally, the item is removed from the queue.
        /// </summary>
        /// <param name="remove">Specifies whether to remove the item from the queue.</param>
        /// <param name="item">The returned storage object.</param>
        /// <returns>Identifier of added item.</returns>
        public abstract object Dequeue(bool remove, out object item);
        
        #endregion

        #region LockChanges + SetReadOnly

        /// <summary>
        /// Locks the changes.
        /// </summary>
        internal void LockChanges()
        {
            // Safe to call on every queue operation; SetReadOnly runs at most once per successful
            // lock.
            if (!_readOnly)
            {
                // Runs before the flag is set, so an override may still change state without
                // CheckReadOnly throwing. If it throws, the flag stays false and the next call
                // tries again.
                SetReadOnly();
                _readOnly = true;
            }
        }

        /// <summary>
        /// Prevents any future changes to the object and its parameters.
        /// </summary>
        protected virtual void SetReadOnly()
        {
        }

        /// <summary>
        /// Checks whether the object is read-only and raises an exception if it is.
        /// </summary>
        protected void CheckReadOnly()
        {
            // Subclasses call this from setters and other mutators so that settings stay fixed
            // once the queue has been used.
            if (_readOnly)
                throw new InvalidOperationException(Messages.Object_ReadOnly);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseQueueDataLayer"/> class.
        /// </summary>
        /// <param name="database">The associated database.</param>
        protected DatabaseQueueDataLayer(DatabaseSetup database)
        {
            _database = database;
        }

        #endregion

        #region Enqueue + Dequueue

        /// <summary>
        /// Adds the specified data bytes to the end of the queue.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <returns>Identifier of added item.</returns>
        public virtual object Enqueue(byte[] data, int index, int count)
        {
            // The default storage object is a UTF-8 string. Only byte sequences that are valid
            // UTF-8 come back unchanged; invalid ones decode to replacement characters. Subclasses
            // storing other data should override both conversions together.
            object item = ConvertToStorageType(data, index, count);
            return Enqueue(item);
        }

        /// <summary>
        /// Gets the identifier and data bytes at the beginning of the queue.
        /// Returns <code>null</code> if queue is empty.
        /// 
        /// Optionally, the item is removed from the queue.
        /// </summary>
        /// <param name="remove">Specifies whether to remove the item from the queue.</param>
        /// <param name="data">The returned data.</param>
        /// <returns>Identifier of added item.</returns>
        public virtual object Dequeue(bool remove, out byte[] data)
        {
            object item;
            object id = Dequeue(remove, out item);
            // A null id means the queue is empty; data is then null rather than an empty array.
            if (id == null)
            {
                data = null;
                return null;
            }

            data = ConvertFromStorageType(item);
            return id;
        }

        #endregion

        #region ConvertToStorageType + ConvertFromStorageType

        /// <summary>
        /// Converts the item bytes to a serialized storage object.
        /// </summary>
        protected virtual object ConvertToStorageType(byte[] data, int index, int count)
        {
            return Encoding.UTF8.GetString(data, index, count);
        }

        /// <summary>
        /// Converts the serialized storage object to a byte array.
        /// </summary>
        protected virtual byte[] ConvertFromStorageType(object item)
        {
            // A null or non-string storage object yields an empty array rather than an exception.
            var stringItem = item as string;
            if (stringItem == null)
                return new byte[0];

            return Encoding.UTF8.GetBytes(stringItem);
        }

        #endregion
    }
    
    /// <summary>
    /// Stored procedure and table names for DatabaseQueueSimpleDataLayer. Each property is filled
    /// from the configuration key with the same name.
    /// </summary>
    public class DatabaseQueueSimpleDataLayerOptions
    {
        public string CountProcedureName { get; set; }
        public string RemoveProcedureName { get; set; }
        public string PurgeProcedureName { get; set; }
        public string EnqueueProcedureName { get; set; }
        public string DequeueProcedureName { get; set; }
        public string TableName { get; set; }
    }
}
