/*
 * Wraps a List<ValueTemplate> and sends every change (generic and non-generic Add, Insert, indexer
 * set, Remove, RemoveAt and Clear) through the private My* methods. Those methods keep names
 * unique, raise internal cancelable Adding/Removing events before the change, and raise public
 * Added/Removed events plus ItemModified after it. Each stored item gets this collection's
 * communicator through SetCommunicator. The collection also subscribes to each stored item's
 * Changing and Modified events, so renames are checked for duplicates and child edits bubble up.
 * Reads such as Count, IndexOf, Contains and enumeration go straight to the inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Represents a strongly typed collection of ValueTemplate objects.
    /// </summary>
    public class ValueTemplateCollection : IList<ValueTemplate>, IList, ICommunicatorOwner
    {
        #region Fields

        /// <summary>
        /// Backing store in insertion order; the My* methods keep item names unique in it, compared
        /// with ContainsKey.
        /// </summary>
        private List<ValueTemplate> _innerList;
        /// <summary>
        /// Handed to every item that is added, inserted or set, so the item can resolve its
        /// ValueType through it.
        /// </summary>
        private DatabaseCommunicator _communicator;

        #endregion

        #region Events

        /// <summary>
        /// Raised after the duplicate-name check but before the list changes; a handler that sets
        /// Cancel stops the add without an exception.
        /// </summary>
        internal event EventHandler<ValueTemplateCancelEventArgs> ValueTemplateAdding;

        /// <summary>
        /// The same args instance goes to every handler, so the caller sees a Cancel set by any of
        /// them once this returns.
        /// </summary>
        private void InvokeValueTemplateAdding(ValueTemplate valueTemplate, ValueTemplateCancelEventArgs args)
        {
            if (ValueTemplateAdding != null)
            {
                ValueTemplateAdding(this, args);
            }
        }

        /// <summary>
        /// Is signalized, when a ValueTemplate was added.
        /// </summary>
        public event EventHandler<ValueTemplateEventArgs> ValueTemplateAdded;

        private void InvokeValueTemplateAdded(ValueTemplate valueTemplate)
        {
            if (ValueTemplateAdded != null)
            {
                ValueTemplateAdded(this, new ValueTemplateEventArgs(valueTemplate));
            }
        }

        /// <summary>
        /// Raised before an item leaves the list; setting Cancel keeps the item in place.
        /// </summary>
        internal event EventHandler<ValueTemplateCancelEventArgs> ValueTemplateRemoving;

        private void InvokeValueTemplateRemoving(ValueTemplate valueTemplate, ValueTemplateCancelEventArgs args)
        {
            if (ValueTemplateRemoving != null)
            {
                ValueTemplateRemoving(this, args);
            }
        }

        /// <summary>
        /// Is signalized, when a ValueTemplate was removed.
        /// </summary>
        public event EventHandler<ValueTemplateEventArgs> ValueTemplateRemoved;

        private void InvokeValueTemplateRemoved(ValueTemplate valueTemplate)
        {
            if (ValueTemplateRemoved != null)
            {
                ValueTemplateRemoved(this, new ValueTemplateEventArgs(valueTemplate));
            }
        }

        /// <summary>
        /// Raised after every completed add, insert, replace or remove, and whenever a stored item
        /// raises Modified.
        /// </summary>
        internal event EventHandler ItemModified;

        private void InvokeModified()
        {
            if (ItemModified != null)
            {
                ItemModified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Carries a child's Changing args onward with the property name prefixed; a handler can
        /// veto or throw on the child's change here.
        /// </summary>
        internal event EventHandler<PropertyChangeCancelEventArgs> ItemChanging;

        private void InvokeItemChanging(PropertyChangeCancelEventArgs args)
        {
            if (ItemChanging != null)
            {
                ItemChanging(this, args);
            }
        }

        #endregion

        #region Contructors

        /// <summary>
        /// Starts empty; items receive the communicator passed here only when they are added.
        /// </summary>
        internal ValueTemplateCollection(DatabaseCommunicator communicator)
        {
            _communicator = communicator;
            _innerList = new List<ValueTemplate>();
        }

        #endregion

        #region IList<ValueTemplate> Members

        /// <summary>
        /// Determines the index of a specific item in the System.Collections.Generic.IList{BioWes.DataLayer.Client.ValueTemplate}.
        /// </summary>
        public int IndexOf(ValueTemplate item)
        {
            return _innerList.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the System.Collections.Generic.IList{BioWes.DataLayer.Client.ValueTemplate} at the specified index.
        /// </summary>
        public void Insert(int index, ValueTemplate item)
        {
            MyInsert(index, item);
        }

        /// <summary>
        /// Removes the System.Collections.Generic.IList{BioWes.DataLayer.Client.ValueTemplate} item at the specified index.
        /// </summary>
        public void RemoveAt(int index)
        {
            MyRemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public ValueTemplate this[int index]
        {
            get
            {
                // The getter reads the list directly and raises no events; an invalid index throws
                // from the inner List.
                return _innerList[index];
            }
            set
            {
                MySet(index, value);
            }
        }

        #endregion

        #region ICollection<ValueTemplate> Members

        /// <summary>
        /// Adds an item to the System.Collections.Generic.ICollection{BioWes.DataLayer.Client.ValueTemplate}.
        /// </summary>
        public void Add(ValueTemplate item)
        {
            MyAdd(item);
        }

        /// <summary>
        /// Removes all items from the System.Collections.Generic.ICollection{BioWes.DataLayer.Client.ValueTemplate}.
        /// </summary>
        public void Clear()
        {
            // Clear goes through MyClear, so each item's removal can be vetoed on its own.
            MyClear();
        }

        /// <summary>
        /// Determines whether the System.Collections.Generic.ICollection{BioWes.DataLayer.Client.ValueTemplate} contains a specific value.
        /// </summary>
        public bool Contains(ValueTemplate item)
        {
            // Matches by List.Contains equality on the item, not by name, so a different object
            // with the same name is not found.
            return _innerList.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the System.Collections.Generic.ICollection{BioWes.DataLayer.Client.ValueTemplate} to an System.Array, starting at a particular System.Array index.
        /// </summary>
        public void CopyTo(ValueTemplate[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the System.Collections.Generic.ICollection{BioWes.DataLayer.Client.ValueTemplate}.
        /// </summary>
        public int Count
        {
            get { return _innerList.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the System.Collections.Generic.ICollection{BioWes.DataLayer.Client.ValueTemplate} is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the System.Collections.Generic.ICollection{BioWes.DataLayer.Client.ValueTemplate}.
        /// </summary>
        public bool Remove(ValueTemplate item)
        {
            return MyRemove(item);
        }

        #endregion

        #region IEnumerable<ValueTemplate> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<ValueTemplate> GetEnumerator()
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

        #region ICollection<ValueTemplate> Explicit interface definitions

        /// <summary>
        /// These explicit implementations behave exactly like the public members above and route
        /// through the same My* methods.
        /// </summary>
        void ICollection<ValueTemplate>.Add(ValueTemplate item)
        {
            MyAdd(item);
        }

        void ICollection<ValueTemplate>.Clear()
        {
            MyClear();
        }

        bool ICollection<ValueTemplate>.Contains(ValueTemplate item)
        {
            return _innerList.Contains(item);
        }

        void ICollection<ValueTemplate>.CopyTo(ValueTemplate[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        int ICollection<ValueTemplate>.Count
        {
            get { return _innerList.Count; }
        }

        bool ICollection<ValueTemplate>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<ValueTemplate>.Remove(ValueTemplate item)
        {
            return MyRemove(item);
        }

        IEnumerator<ValueTemplate> IEnumerable<ValueTemplate>.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Null and objects of other types fail the cast and throw ArgumentException. If a handler
        /// cancels the add, the item is not in the list and the returned index is -1.
        /// </summary>
        public int Add(object value)
        {
            ValueTemplate valueTemplate = value as ValueTemplate;
            if (valueTemplate == null)
            {
                throw new ArgumentException(Resources.Messages.ValueTemplateCollection_CannotInsertWrongTypedObject);
            }
            MyAdd(valueTemplate);
            return _innerList.IndexOf(valueTemplate);
        }

        public bool Contains(object value)
        {
            // Any object may be passed; a null or a value of another type simply yields false or
            // -1.
            return ((IList)_innerList).Contains(value);
        }

        public int IndexOf(object value)
        {
            return ((IList)_innerList).IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            ValueTemplate valueTemplate = value as ValueTemplate;
            if (valueTemplate == null)
            {
                throw new ArgumentException(Resources.Messages.ValueTemplateCollection_CannotInsertWrongTypedObject);
            }
            MyInsert(index, valueTemplate);
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Unlike Add and Insert, a null or wrongly typed value is ignored here instead of
        /// throwing.
        /// </summary>
        public void Remove(object value)
        {
            ValueTemplate valueTemplate = value as ValueTemplate;
            if (valueTemplate != null)
            {
                MyRemove(valueTemplate);
            }
        }

        object IList.this[int index]
        {
            get
            {
                return _innerList[index];
            }
            set
            {
                ValueTemplate valueTemplate = value as ValueTemplate;
                if (valueTemplate == null)
                {
                    throw new ArgumentException(Resources.Messages.ValueTemplateCollection_CannotInsertWrongTypedObject);
                }
                MySet(index, valueTemplate);
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Copies through the inner list, so the target array's element type must accept
        /// ValueTemplate.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)_innerList).CopyTo(array, index);
        }

        /// <summary>
        /// Reports the inner list's own values; this class adds no locking of its own.
        /// </summary>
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

        DatabaseCommunicator ICommunicatorOwner.Communicator
        {
            get { return _communicator; }
        }

        #region Methods - private

        /// <summary>
        /// Linear scan with string ==, so the comparison is case-sensitive; "Temp" and "temp" count
        /// as different keys.
        /// </summary>
        private bool ContainsKey(string valueTemplaceName)
        {
            foreach (ValueTemplate valueTemplate in _innerList)
            {
                if (valueTemplate.Name == valueTemplaceName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The duplicate check throws before Adding is raised, so handlers never see a rejected
        /// name. Subscription happens only after the insert, so later renames of this item are
        /// checked against its siblings.
        /// </summary>
        private void MyInsert(int index, ValueTemplate item)
        {
            if (ContainsKey(item.Name))
                throw new DuplicateValueTemplateKeyException();

            ValueTemplateCancelEventArgs eventArgs = new ValueTemplateCancelEventArgs(item);
            InvokeValueTemplateAdding(item, eventArgs);
            if (eventArgs.Cancel) return;

            _innerList.Insert(index, item);
            // For an item built from a Meaning only, this looks up a matching ValueType through
            // the communicator.
            item.SetCommunicator(_communicator);
            item.Changing += new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            item.Modified += new EventHandler(Child_Modified);

            InvokeValueTemplateAdded(item);
            InvokeModified();
        }

        /// <summary>
        /// Same sequence as MyInsert, but the item is appended at the end of the list.
        /// </summary>
        private void MyAdd(ValueTemplate item)
        {
            if (ContainsKey(item.Name))
                throw new DuplicateValueTemplateKeyException();

            ValueTemplateCancelEventArgs eventArgs = new ValueTemplateCancelEventArgs(item);
            InvokeValueTemplateAdding(item, eventArgs);
            if (eventArgs.Cancel) return;

            _innerList.Add(item);
            item.SetCommunicator(_communicator);
            item.Changing += new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            item.Modified += new EventHandler(Child_Modified);

            InvokeValueTemplateAdded(item);
            InvokeModified();
        }

        /// <summary>
        /// The duplicate check skips the item being replaced. With names A and B at 0 and 1,
        /// setting index 0 to a new A passes, but setting index 0 to a new B throws.
        /// </summary>
        private void MySet(int index, ValueTemplate item)
        {
            ValueTemplate oldItem = _innerList[index];
            foreach (ValueTemplate valueTemplate in _innerList)
            {
                if (valueTemplate != oldItem && valueTemplate.Name == item.Name)
                    throw new DuplicateValueTemplateKeyException();
            }

            // Both vetoes are checked before anything changes. If Removing passes but Adding is
            // cancelled, the list stays as it was, although Removing handlers have already run.
            ValueTemplateCancelEventArgs removeArgs = new ValueTemplateCancelEventArgs(oldItem);
            InvokeValueTemplateRemoving(oldItem, removeArgs);
            if (removeArgs.Cancel) return;
            ValueTemplateCancelEventArgs addArgs = new ValueTemplateCancelEventArgs(item);
            InvokeValueTemplateAdding(item, addArgs);
            if (addArgs.Cancel) return;

            _innerList[index] = item;
            // Unsubscribing with a fresh delegate works because delegate equality compares the
            // target and the method, and this instance and handler are the same as when
            // subscribed.
            oldItem.Changing -= new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            oldItem.Modified -= new EventHandler(Child_Modified);
            item.SetCommunicator(_communicator);
            item.Changing += new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            item.Modified += new EventHandler(Child_Modified);

            // Order: Removed for the old item, Added for the new one, then a single ItemModified
            // for the replacement.
            InvokeValueTemplateRemoved(oldItem);
            InvokeValueTemplateAdded(item);
            InvokeModified();
        }

        /// <summary>
        /// An out-of-range index returns quietly instead of throwing, and no events are raised for
        /// it.
        /// </summary>
        private void MyRemoveAt(int index)
        {
            ValueTemplate valueTemplate = null;
            if (index >= 0 && index < _innerList.Count)
                valueTemplate = _innerList[index];
            else
                return;

            ValueTemplateCancelEventArgs eventArgs = new ValueTemplateCancelEventArgs(valueTemplate);
            InvokeValueTemplateRemoving(valueTemplate, eventArgs);
            if (eventArgs.Cancel) return;

            _innerList.RemoveAt(index);
            // Detaching means later edits to the removed item no longer reach this collection or
            // run its duplicate-name check.
            valueTemplate.Changing -= new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            valueTemplate.Modified -= new EventHandler(Child_Modified);

            InvokeValueTemplateRemoved(valueTemplate);
            InvokeModified();
        }

        /// <summary>
        /// Removing is raised even for an item that is not in the list. The result is false when a
        /// handler cancels or the item is absent, and only an actual removal raises Removed and
        /// ItemModified.
        /// </summary>
        private bool MyRemove(ValueTemplate item)
        {
            ValueTemplateCancelEventArgs eventArgs = new ValueTemplateCancelEventArgs(item);
            InvokeValueTemplateRemoving(item, eventArgs);
            if (eventArgs.Cancel)
                return false;

            bool success = _innerList.Remove(item);
            if (success)
            {
                item.Changing -= new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
                item.Modified -= new EventHandler(Child_Modified);
                InvokeValueTemplateRemoved(item);
                InvokeModified();
            }
            return success;
        }

        private void MyClear()
        {
            // Items are removed one at a time so each raises its own events. Items whose removal
            // a handler cancels are skipped and stay in the list.
            int index = 0;
            // The index advances only when the count is unchanged, that is, when a removal was
            // vetoed. With A, B, C and B vetoed: A goes and the index stays 0, B stays and the
            // index becomes 1, C goes and the list ends as [B].
            while (_innerList.Count > index)
            {
                int count = _innerList.Count;
                MyRemoveAt(index);
                if (_innerList.Count == count) index++;
            }
        }

        #endregion

        #region Child item events

        /// <summary>
        /// Any child modification is reported as a modification of the whole collection.
        /// </summary>
        private void Child_Modified(object sender, EventArgs e)
        {
            InvokeModified();
        }

        private void Child_Changing(object sender, PropertyChangeCancelEventArgs e)
        {
            // Only renames are checked against the names already in the collection; the new name
            // comes as the original object.
            if (e.PropertyName == "ValueTemplate.Name")
            {
                ValueTemplate item = sender as ValueTemplate;
                if (item != null)
                {
                    // The guard against the item's own current name matters because the child
                    // raises Changing before it compares old and new values. Setting "A" to "A"
                    // must not match itself and throw.
                    if ((string)e.OriginalObject != item.Name && ContainsKey((string)e.OriginalObject))
                        throw new DuplicateValueTemplateKeyException();
                }
            }
            // The args object is changed in place, so "ValueTemplate.Name" becomes
            // "ValueTemplateCollection.ValueTemplate.Name" for every later reader of the same
            // instance.
            e.PropertyName = "ValueTemplateCollection." + e.PropertyName;
            InvokeItemChanging(e);
        }

        #endregion

        #region Object - Methods

        /// <summary>
        /// Readible string representation of this ValueTemplateCollection.
        /// </summary>
        public override string ToString()
        {
            // For three items this yields "Count: 3".
            return String.Format("Count: {0}", Count);
        }

        #endregion
    }
}
