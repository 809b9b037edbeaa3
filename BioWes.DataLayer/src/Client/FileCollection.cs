using System;
using System.Collections.Generic;
using System.Collections;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// An observable collection of <see cref="File"/> objects.
    /// </summary>
	public class FileCollection : IList<File>, IList, ICommunicatorOwner
	{
		#region Variables

		List<File> _innerList;
        DatabaseCommunicator _communicator;

		#endregion

		#region Events - raising

        /// <summary>
        /// Raised before insertion; a handler that sets Cancel leaves the list untouched and raises
        /// no further events.
        /// </summary>
        internal event EventHandler<FileCancelEventArgs> FileAdding;
        /// <summary>
        /// Raises the <see cref="FileAdding"/> event.
        /// </summary>
        /// <param name="file">An instance of <see cref="File"/></param>
        /// <param name="args">An instance of <see cref="FileCancelEventArgs"/> </param>
        protected void OnFileAdding(File file, FileCancelEventArgs args)
        {
            if (FileAdding != null)
                FileAdding(this, args);
        }

        /// <summary>
        /// Adding a new <see cref="File"/> has completed.
        /// </summary>
        public event EventHandler<FileEventArgs> FileAdded;
        /// <summary>
        /// Raises the <see cref="FileAdded"/> event.
        /// </summary>
        /// <param name="file">An instance of <see cref="File"/></param>
        protected void OnFileAdded(File file)
        {
            if (FileAdded != null)
                FileAdded(this, new FileEventArgs(file));
        }

        /// <summary>
        /// Raised before removal; cancelling keeps the file in the list and still subscribed to its
        /// change events.
        /// </summary>
        internal event EventHandler<FileCancelEventArgs> FileRemoving;
        /// <summary>
        /// Raises the <see cref="FileRemoving"/> event.
        /// </summary>
        /// <param name="file">An instance of <see cref="File"/></param>
        /// <param name="args">An instance of <see cref="FileCancelEventArgs"/> </param>
        protected void OnFileRemoving(File file, FileCancelEventArgs args)
        {
            if (FileRemoving != null)
                FileRemoving(this, args);
        }

        /// <summary>
        /// Removing a <see cref="File"/> has completed.
        /// </summary>
        public event EventHandler<FileEventArgs> FileRemoved;
        /// <summary>
        /// Raises the <see cref="FileRemoved"/> event.
        /// </summary>
        /// <param name="file">An instance of <see cref="File"/></param>
        protected void OnFileRemoved(File file)
        {
            if (FileRemoved != null)
                FileRemoved(this, new FileEventArgs(file));
        }

        /// <summary>
        /// Raised after every successful add or remove and whenever a contained file reports a
        /// modification, so owners can mark themselves dirty.
        /// </summary>
        internal event EventHandler ItemModified;
        /// <summary>
        /// Raises the <see cref="ItemModified"/> event.
        /// </summary>
        protected void OnModified()
        {
            if (ItemModified != null)
                ItemModified(this, EventArgs.Empty);
        }

        internal event EventHandler<PropertyChangeCancelEventArgs> ItemChanging;
        /// <summary>
        /// Raises the <see cref="ItemChanging"/> event.
        /// </summary>
        protected void OnItemChanging(PropertyChangeCancelEventArgs args)
        {
            if (ItemChanging != null)
                ItemChanging(this, args);
        }

        #endregion

        #region Events - subscribing

		void Child_Modified(object sender, EventArgs e)
		{
			OnModified();
		}

        /// <summary>
        /// Prefixes the property name so that owners see where the change came from. The same args
        /// object is passed upward, so a cancel set by an owner reaches the file that raised it.
        /// </summary>
        void Child_Changing(object sender, PropertyChangeCancelEventArgs e)
        {
            // A file reached through nested collections gains one prefix per level, for example
            // "FileCollection.FileCollection.Name".
            e.PropertyName = "FileCollection." + e.PropertyName;
            OnItemChanging(e);
        }

        #endregion

        internal FileCollection(DatabaseCommunicator communicator)
        {
            _communicator = communicator;
            _innerList = new List<File>();
        }

        #region IList<File> Members

        /// <summary>
        /// Returns the index in the list of the object.
        /// </summary>
        /// <param name="item">The object whose index we want to find.</param>
        /// <returns>Index of object, or -1 if not in list.</returns>
        public int IndexOf(File item)
        {
            return _innerList.IndexOf(item);
        }

        /// <summary>
        /// Inserts an object at the specified position in the list.
        /// </summary>
        /// <param name="index">The position to insert the object.</param>
        /// <param name="item">The object to insert.</param>
        public void Insert(int index, File item)
        {
            MyInsert(index, item);
        }

        /// <summary>
        /// Removes the object at the specified position in the list.
        /// </summary>
        /// <param name="index">The position of the object to be removed.</param>
        public void RemoveAt(int index)
        {
            MyRemoveAt(index);
        }

        /// <summary>
        /// Retrieves or stores the object at the specified position in the list.
        /// </summary>
        /// <param name="index">The position of the object to retrieve or store.</param>
        /// <value>The object at the specified index.</value>
        public File this[int index]
        {
            get
            {
                return _innerList[index];
            }
            set
            {
                MySet(index, value);
            }
        }

        #endregion

        #region ICollection<File> Members

        /// <summary>
        /// Adds an object to the end of the list.
        /// </summary>
        /// <param name="item">The object to be added to the end of the list.</param>
        public void Add(File item)
        {
            MyAdd(item);
        }

        /// <summary>
        /// Clears current list.
        /// </summary>
        public void Clear()
        {
            MyClear();
        }

        /// <summary>
        /// Checks if a specified object is in the list.
        /// </summary>
        /// <param name="item">The object to check for in the list.</param>
        /// <returns>True if the object is in the list, otherwise false.</returns>
        public bool Contains(File item)
        {
            return _innerList.Contains(item);
        }

        /// <summary>
        /// Copies the contens of the list, starting at a specified index,
        /// to an array.
        /// </summary>
        /// <param name="array">Array that will receive the copy.</param>
        /// <param name="arrayIndex">Index of the target array to start copying.</param>
        public void CopyTo(File[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of objects in the list.
        /// </summary>
        /// <value>The number of <see cref="File"/> objects in the list.</value>
        public int Count
        {
            get { return _innerList.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the list is a read-only list.
        /// </summary>
        /// <value>True if the list is read-only, otherwise false.</value>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the specified object from the list.
        /// </summary>
        /// <param name="item">The object to remove.</param>
        /// <returns>True if the object was removed, otherwise false.</returns>
        public bool Remove(File item)
        {
            return MyRemove(item);
        }

        /// <summary>
        /// Gets an <see cref="Enumerator&lt;T&gt;"/> object for iterating through the collection.
        /// </summary>
        /// <returns>An IEnumerator object.</returns>
        public IEnumerator<File> GetEnumerator()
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

        #region ICollection<File> Members

        void ICollection<File>.Add(File item)
        {
            MyAdd(item);
        }

        void ICollection<File>.Clear()
        {
            MyClear();
        }

        bool ICollection<File>.Contains(File item)
        {
            return _innerList.Contains(item);
        }

        void ICollection<File>.CopyTo(File[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        int ICollection<File>.Count
        {
            get { return _innerList.Count; }
        }

        bool ICollection<File>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<File>.Remove(File item)
        {
            return MyRemove(item);
        }

        #endregion

        #region IEnumerable<File> Members

        IEnumerator<File> IEnumerable<File>.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }


        #endregion

        #region IList Members

        /// <summary>
        /// Adds an object to the end of the list.
        /// </summary>
        /// <param name="value">The object to be added to the end of the list.</param>
        public int Add(object value)
        {
            File item = value as File;
            if (item == null)
                throw new ArgumentException(Resources.Messages.FileCollection_CannotInsertWrongTypedObject);
            int count = _innerList.Count;
            MyAdd(item);
            return _innerList.Count > count ? count : -1;
        }

        /// <summary>
        /// Checks if a specified object is in the collection.
        /// </summary>
        /// <param name="value">The object to check for in the collection.</param>
        /// <returns>True if the object is in the collection, otherwise false.</returns>
        public bool Contains(object value)
        {
            return ((IList)_innerList).Contains(value);
        }

        /// <summary>
        /// Returns the index in the list of the object.
        /// </summary>
        /// <param name="value">The object whose index we want to find.</param>
        /// <returns>Index of object, or -1 if not in list.</returns>
        public int IndexOf(object value)
        {
            return ((IList)_innerList).IndexOf(value);
        }

        /// <summary>
        /// Inserts an object at the specified position in the list.
        /// </summary>
        /// <param name="index">The position to insert the object.</param>
        /// <param name="value">The object to insert.</param>
        public void Insert(int index, object value)
        {
            File item = value as File;
            if (item == null)
                throw new ArgumentException(Resources.Messages.FileCollection_CannotInsertWrongTypedObject);
            // A null or non-File value is rejected before any event is raised.
            MyInsert(index, item);
        }

        /// <summary>
        /// Returns always false.
        /// </summary>
        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the specified object from the list.
        /// </summary>
        /// <param name="value">The object to remove.</param>
        public void Remove(object value)
        {
            File item = value as File;
            // Values that are null or not a File are ignored silently instead of raising an error.
            if (item != null)
                MyRemove(item);
        }

        /// <summary>
        /// Retrieves or stores the object at the specified position in the list.
        /// </summary>
        /// <param name="index">The position of the object to retrieve or store.</param>
        /// <value>The object at the specified index.</value>
        object IList.this[int index]
        {
            get
            {
                return _innerList[index];
            }
            set
            {
                File item = value as File;
                if (item == null)
                    throw new ArgumentException(Resources.Messages.FileCollection_CannotInsertWrongTypedObject);
                MySet(index, item);
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Copies the contens of the list, starting at a specified index,
        /// to an array.
        /// </summary>
        /// <param name="array">Array that will receive the copy.</param>
        /// <param name="index">Index of the target array to start copying.</param>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)_innerList).CopyTo(array, index);
        }

        /// <summary>
        /// Gets a value indicating whether the list is syncronized between threads.
        /// </summary>
        /// <value>True if the list is syncronized, otherwise false.</value>
        public bool IsSynchronized
        {
            get { return ((ICollection)_innerList).IsSynchronized; }
        }

        /// <summary>
        /// Returns the object to use for synchronization.
        /// </summary>
        /// <value>An object to use for synchronization.</value>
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

		#region Type-specific performers and notifiers

        /// <summary>
        /// Order matters: the adding event can cancel first; then the file is stored, given this
        /// collection's communicator and subscribed, and only then are the added and modified
        /// events raised. Handlers therefore see the file already in the list.
        /// </summary>
        void MyInsert(int index, File item)
        {
            FileCancelEventArgs args = new FileCancelEventArgs(item);
            OnFileAdding(item, args);
            if (args.Cancel)
                return;
            // An index outside 0..Count raises ArgumentOutOfRangeException after FileAdding has
            // already fired.
            _innerList.Insert(index, item);
            item.SetCommunicator(_communicator);
            // Adding the same file twice subscribes these handlers twice, so each of its changes
            // is reported twice.
            item.Changing += new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            item.Modified += new EventHandler(Child_Modified);
            OnFileAdded(item);
            OnModified();
        }

        void MyAdd(File item)
        {
            FileCancelEventArgs args = new FileCancelEventArgs(item);
            OnFileAdding(item, args);
            if (args.Cancel)
                return;
            _innerList.Add(item);
            item.SetCommunicator(_communicator);
            item.Changing += new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            item.Modified += new EventHandler(Child_Modified);
            OnFileAdded(item);
            OnModified();
        }

        void MySet(int index, File item)
        {
            File old = _innerList[index];
            FileCancelEventArgs removeArgs = new FileCancelEventArgs(old);
            OnFileRemoving(old, removeArgs);
            if (removeArgs.Cancel)
                return;
            FileCancelEventArgs addArgs = new FileCancelEventArgs(item);
            OnFileAdding(item, addArgs);
            if (addArgs.Cancel)
                return;
            _innerList[index] = item;
            old.Changing -= new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            old.Modified -= new EventHandler(Child_Modified);
            item.SetCommunicator(_communicator);
            item.Changing += new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            item.Modified += new EventHandler(Child_Modified);
            OnFileRemoved(old);
            OnFileAdded(item);
            OnModified();
        }

        /// <summary>
        /// An index out of range returns quietly without raising any event, unlike List.RemoveAt.
        /// </summary>
        void MyRemoveAt(int index)
        {
            File item = null;
            if (index >= 0 && index < _innerList.Count)
                item = _innerList[index];
            else
                return;
            FileCancelEventArgs args = new FileCancelEventArgs(item);
            OnFileRemoving(item, args);
            if (args.Cancel)
                return;
            _innerList.RemoveAt(index);
            // Unsubscribing with a new delegate instance works because delegates that target the
            // same method and object compare equal.
            item.Changing -= new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
            item.Modified -= new EventHandler(Child_Modified);
            OnFileRemoved(item);
            OnModified();
        }

        /// <summary>
        /// FileRemoving fires even when the item is not in the list; if it is missing the method
        /// returns false and raises no later events.
        /// </summary>
        bool MyRemove(File item)
        {
            FileCancelEventArgs args = new FileCancelEventArgs(item);
            OnFileRemoving(item, args);
            if (args.Cancel)
                return false;
            bool retVal = _innerList.Remove(item);
            if (retVal)
            {
                item.Changing -= new EventHandler<PropertyChangeCancelEventArgs>(Child_Changing);
                item.Modified -= new EventHandler(Child_Modified);
                OnFileRemoved(item);
                OnModified();
            }
            return retVal;
        }

        void MyClear()
        {
            // Removes the items one at a time so each raises its own events. An item whose removal
            // a FileRemoving handler cancels stays in the list and is skipped.
            int index = 0;
            while (index < _innerList.Count)
            {
                int count = _innerList.Count;
                MyRemoveAt(index);
                if (_innerList.Count == count)
                    index++;
            }
        }

		#endregion

        /// <summary>
        /// A string representation of this instance.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Count: {0}", Count);
        }
	}
}
