/*
 * Keeps an ordered list of Protocol objects and sends every change (add, insert, set, remove,
 * clear) through private helpers. Each helper first raises a cancellable adding or removing event,
 * then changes the inner list, then raises an added or removed event followed by ItemModified.
 * Reads such as the indexer getter, Contains, IndexOf, enumeration and CopyTo go straight to the
 * inner List. While a protocol is held, the collection listens to its Modified event, so a change
 * inside any member also raises ItemModified. The DatabaseCommunicator is taken in the constructor
 * and is only handed back through ICommunicatorOwner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BioWes.DataLayer.Client;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Both the generic and the non-generic list interfaces are implemented. The object-typed
    /// overloads turn values into Protocol, and Add, Insert and the setter throw ArgumentException
    /// for any other type.
    /// </summary>
    public class ProtocolCollection : IList<Protocol>, IList, ICommunicatorOwner
    {
        #region Membervariables

        private List<Protocol> _innerList;
        private DatabaseCommunicator _communicator;

        #endregion

        #region Events

        /// <summary>
        /// This event is internal, so only code in the same assembly can veto a change. A handler
        /// vetoes by setting Cancel on the shared args, and the caller reads that flag once all
        /// handlers have returned.
        /// </summary>
        internal event EventHandler<ProtocolCancelEventArgs> ProtocolAdding;
        protected void OnProtocolAdding(Protocol protocol, ProtocolCancelEventArgs args)
        {
            // The delegate is copied into a local so that a handler removed between the null check
            // and the call cannot cause a null invocation.
            var deleg = ProtocolAdding;
            if (deleg != null)
                deleg(this, args);
        }

        public event EventHandler<ProtocolEventArgs> ProtocolAdded;
        protected void OnProtocolAdded(Protocol protocol)
        {
            var deleg = ProtocolAdded;
            if (deleg != null)
                deleg(this, new ProtocolEventArgs(protocol));
        }

        internal event EventHandler<ProtocolCancelEventArgs> ProtocolRemoving;
        protected void OnProtocolRemoving(Protocol protocol, ProtocolCancelEventArgs args)
        {
            var deleg = ProtocolRemoving;
            if (deleg != null)
                deleg(this, args);
        }

        public event EventHandler<ProtocolEventArgs> ProtocolRemoved;
        protected void OnProtocolRemoved(Protocol protocol)
        {
            var deleg = ProtocolRemoved;
            if (deleg != null)
                deleg(this, new ProtocolEventArgs(protocol));
        }

        /// <summary>
        /// Raised after every completed mutation and whenever a held protocol raises Modified. It
        /// carries no information about which item changed.
        /// </summary>
        internal event EventHandler ItemModified;
        /// <summary>
        ///     Informs other objects that this list was modified.
        /// </summary>
        protected void OnModified()
        {
            var deleg = ItemModified;
            if (deleg != null)
                deleg(this, EventArgs.Empty);
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The communicator is stored as given, without a null check.
        /// </summary>
        internal ProtocolCollection(DatabaseCommunicator communicator)
        {
            _communicator = communicator;
            _innerList = new List<Protocol>();
        }

        #endregion

        #region IList<Protocol> Members
        
        #region Methods

        public int IndexOf(Protocol item)
        {
            return _innerList.IndexOf(item);
        }

        /// <summary>
        /// The index is only checked by the inner list's Insert, and that happens after
        /// ProtocolAdding has already been raised.
        /// </summary>
        public void Insert(int index, Protocol item)
        {
            MyInsert(index, item);
        }

        /// <summary>
        /// An index outside 0..Count-1 returns quietly without raising events, whereas
        /// List.RemoveAt would throw.
        /// </summary>
        public void RemoveAt(int index)
        {
            MyRemoveAt(index);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigning through the setter replaces an item in one step, so both the old and the new
        /// item can veto it.
        /// </summary>
        public Protocol this[int index]
        {
            get { return _innerList[index]; }
            set { MySet(index, value); }
        }


        #endregion

        #endregion
        
        #region ICollection<Protocol> Members

        #region Methods

        /// <summary>
        /// Duplicates are not rejected. Adding the same protocol twice subscribes Child_Modified
        /// twice, so one change to it raises ItemModified twice.
        /// </summary>
        public void Add(Protocol item)
        {
            MyAdd(item);
        }

        public void Clear()
        {
            MyClear();
        }

        public bool Contains(Protocol item)
        {
            return _innerList.Contains(item);
        }

        public void CopyTo(Protocol[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        #endregion
        #region Properties

        public int Count
        {
            get { return _innerList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        public bool Remove(Protocol item)
        {
            return MyRemove(item);
        }

        #endregion

        #region IEnumerable<Protocol> Members

        public IEnumerator<Protocol> GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        #endregion

        #region ICollection<Protocol> Members

        void ICollection<Protocol>.Add(Protocol item)
        {
            MyAdd(item);
        }

        void ICollection<Protocol>.Clear()
        {
            MyClear();
        }

        bool ICollection<Protocol>.Contains(Protocol item)
        {
            return _innerList.Contains(item);
        }

        void ICollection<Protocol>.CopyTo(Protocol[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        int ICollection<Protocol>.Count
        {
            get { return _innerList.Count; }
        }

        bool ICollection<Protocol>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<Protocol>.Remove(Protocol item)
        {
            return MyRemove(item);
        }

        #endregion

        #region IEnumerable<Protocol> Members

        IEnumerator<Protocol> IEnumerable<Protocol>.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Returns the index of the new item, or -1 when a handler cancelled. For example, with
        /// Count 3 a completed add makes Count 4, which is greater than 3, so the result is 3.
        /// </summary>
        public int Add(object value)
        {
            var protocol = value as Protocol;
            if (protocol == null)
                throw new ArgumentException(BioWes.DataLayer.Resources.Messages.ProtocolCollection_CannotInsertWrongTypedObject);
            int count = _innerList.Count;
            MyAdd(protocol);
            return _innerList.Count > count ? count : -1;
        }

        /// <summary>
        /// Values that are not Protocols are simply not found, and no exception is thrown.
        /// </summary>
        public bool Contains(object value)
        {
            return ((IList)_innerList).Contains(value);
        }

        public int IndexOf(object value)
        {
            return ((IList)_innerList).IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            var protocol = value as Protocol;
            if (protocol == null)
                throw new ArgumentException(BioWes.DataLayer.Resources.Messages.ProtocolCollection_CannotInsertWrongTypedObject);
            MyInsert(index, protocol);
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Values that are not Protocols are ignored silently, unlike Add and Insert, which throw.
        /// </summary>
        public void Remove(object value)
        {
            var protocol = value as Protocol;
            if (protocol != null)
                MyRemove(protocol);
        }

        object IList.this[int index]
        {
            get { return _innerList[index]; }
            set
            {
                var protocol = value as Protocol;
                if (protocol == null)
                    throw new ArgumentException(BioWes.DataLayer.Resources.Messages.ProtocolCollection_CannotInsertWrongTypedObject);
                MySet(index, protocol);
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// This public CopyTo and the explicit ICollection.CopyTo below both hand the work to the
        /// inner list.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)_innerList).CopyTo(array, index);
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)_innerList).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)_innerList).SyncRoot; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_innerList).CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return _innerList.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)_innerList).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)_innerList).SyncRoot; }
        }

        #endregion

        #region ICommunicatorOwner Members

        /// <summary>
        /// Explicit implementation, so the communicator can only be reached through an
        /// ICommunicatorOwner reference.
        /// </summary>
        DatabaseCommunicator ICommunicatorOwner.Communicator
        {
            get { return _communicator; }
        }

        #endregion

        #region myMethodsForBuildingsIntoMethods

        /// <summary>
        /// Order of steps: veto check, insert, subscribe, ProtocolAdded, ItemModified. The item is
        /// already in the list and wired when Added handlers run.
        /// </summary>
        private void MyInsert(int index, Protocol item)
        {
            // throw the vent ProtocolAdding wherein the changing of this collection
            // can bei cancelled
            ProtocolCancelEventArgs e = new ProtocolCancelEventArgs(item);
            OnProtocolAdding(item, e);
            if (e.Cancel)
                return;
            // insert the item
            _innerList.Insert(index, item);
            item.Modified += new EventHandler(Child_Modified);
            // throw the event ProtocolAdded
            OnProtocolAdded(item);
            OnModified();
        }

        private void MyAdd(Protocol item)
        {
            // throw the vent ProtocolAdding wherein the changing of this collection
            // can bei cancelled
            ProtocolCancelEventArgs e = new ProtocolCancelEventArgs(item);
            OnProtocolAdding(item, e);
            if (e.Cancel)
                return;
            // insert the item
            _innerList.Add(item);
            item.Modified += new EventHandler(Child_Modified);
            // throw the event ProtocolAdded
            OnProtocolAdded(item);
            OnModified();
        }

        /// <summary>
        /// Both the removing veto for the old item and the adding veto for the new one must pass
        /// before anything changes. Either cancel leaves the slot untouched, but the removing
        /// handlers may already have run.
        /// </summary>
        private void MySet(int index, Protocol item)
        {
            Protocol old = _innerList[index];
            var removeArgs = new ProtocolCancelEventArgs(old);
            OnProtocolRemoving(old, removeArgs);
            if (removeArgs.Cancel)
                return;
            var addArgs = new ProtocolCancelEventArgs(item);
            OnProtocolAdding(item, addArgs);
            if (addArgs.Cancel)
                return;
            _innerList[index] = item;
            // Removing a freshly created delegate works because delegates with the same target and
            // method compare equal.
            old.Modified -= new EventHandler(Child_Modified);
            item.Modified += new EventHandler(Child_Modified);
            OnProtocolRemoved(old);
            OnProtocolAdded(item);
            OnModified();
        }

        /// <summary>
        /// Out-of-range indexes are caught here so that no events are raised for them.
        /// </summary>
        private void MyRemoveAt(int index)
        {
            Protocol item = null;
            if (index >= 0 && index < _innerList.Count)
                item = _innerList[index];
            else
                return;
            // throw the vent ProtocolRemoving wherein the changing of this collection
            // can be cancelled
            var args = new ProtocolCancelEventArgs(item);
            OnProtocolRemoving(item, args);
            if (args.Cancel)
                return;
            // remove the item
            _innerList.RemoveAt(index);
            item.Modified -= new EventHandler(Child_Modified);
            // throw the event ProtocolRemoved
            OnProtocolRemoved(item);
            OnModified();
        }

        /// <summary>
        /// ProtocolRemoving is raised even when the item is not in the list. ProtocolRemoved and
        /// ItemModified follow only if List.Remove removed the first occurrence.
        /// </summary>
        private bool MyRemove(Protocol item)
        {
            // throw the vent ProtocolRemoving wherein the changing of this collection
            // can be cancelled
            ProtocolCancelEventArgs args = new ProtocolCancelEventArgs(item);
            OnProtocolRemoving(item, args);
            if (args.Cancel)
                return false;
            // remove the item
            bool result = _innerList.Remove(item);
            if (result)
            {
                item.Modified -= new EventHandler(Child_Modified);
                // throw the event ProtocolRemoved
                OnProtocolRemoved(item);
                OnModified();
            }
            return result;
        }

        /// <summary>
        /// Items are removed one at a time so that each raises its own events, which is why
        /// _innerList.Clear is not used. If a removal is cancelled the count stays the same, so i
        /// moves past that item. For example, with [A,B,C] and B vetoed: A is removed, B stays and
        /// i becomes 1, then C is removed, leaving [B].
        /// </summary>
        private void MyClear()
        {
            int i = 0;
            while (i < _innerList.Count)
            {
                int before = _innerList.Count;
                MyRemoveAt(i);
                if (_innerList.Count == before)
                    i++;
            }
        }


        /// <summary>
        /// Forwards a change in any held protocol as this collection's ItemModified and discards
        /// the sender.
        /// </summary>
        private void Child_Modified(object sender, EventArgs e)
        {
            OnModified();
        } 
        #endregion

        /// <summary>
        /// With three items this produces "Count: 3".
        /// </summary>
        public override string ToString()
        {
            return String.Format("Count: {0}", this.Count);
        }
    }
}
