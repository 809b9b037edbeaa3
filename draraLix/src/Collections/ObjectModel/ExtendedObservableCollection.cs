/*
 * Wraps a List<T> so that each way of changing it (add, insert, remove, clear, set by index and
 * the IList variants) passes through one private helper. Each helper first raises a cancellable
 * "adding" or "removing" event, stops if a handler set Cancel, and otherwise changes the list and
 * then raises the matching "added" or "removed" event plus ListChanged. BeginInit and EndInit
 * toggle a shared flag that silences every event, so changes made in between go through
 * unannounced. The two event-argument classes below carry the affected item, and the cancellable
 * one adds the Cancel flag that handlers set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace draraLix.Collections.ObjectModel
{
    public class ExtendedObservableCollection<T> : IList<T>, ISupportInitialize, IList, IBindingList
    {
        /// <summary>
        /// Backing store for all reads and writes; every read member delegates here directly.
        /// </summary>
        List<T> _innerList;
        /// <summary>
        /// While true, the four On* methods return at once, so no handler runs and no veto can
        /// happen because Cancel stays false.
        /// </summary>
        bool _suppressEvents;
        /// <summary>
        /// Captured before the element leaves the list, because afterwards its former position can
        /// no longer be looked up; OnItemRemoved reports it in ListChanged.
        /// </summary>
        int _lastRemovedIndex;
        
        /// <summary>
        /// Handlers veto an addition by setting Cancel on the arguments; the callers check it after
        /// this event returns.
        /// </summary>
        internal event EventHandler<GenericObjectCancelEventArgs<T>> ItemAdding = null;
        protected void OnItemAdding(T item, GenericObjectCancelEventArgs<T> args)
        {
            if(_suppressEvents) return;
            if (ItemAdding != null) ItemAdding(this, args);
        }

        public event EventHandler<GenericObjectEventArgs<T>> ItemAdded = null;
        /// <summary>
        /// Called after the list has changed, so IndexOf finds the item already in place.
        /// </summary>
        protected void OnItemAdded(T item)
        {
            if (_suppressEvents) return;
            if (ItemAdded != null) ItemAdded(this, new GenericObjectEventArgs<T>(item));
            if (!ReferenceEquals(ListChanged, null) ) ListChanged(this, new ListChangedEventArgs( ListChangedType.ItemAdded, IndexOf(item) ) );
        }

        internal event EventHandler<GenericObjectCancelEventArgs<T>> ItemRemoving = null;
        /// <summary>
        /// Raised while the item is still in the list; setting Cancel leaves the list untouched.
        /// </summary>
        protected void OnItemRemoving(T item, GenericObjectCancelEventArgs<T> args)
        {
            if (_suppressEvents) return;
            if (ItemRemoving != null) ItemRemoving(this, args);
        }

        public event EventHandler<GenericObjectEventArgs<T>> ItemRemoved = null; 
        protected void OnItemRemoved(T item)
        {
            if (_suppressEvents) return;
            if (ItemRemoved != null) ItemRemoved(this, new GenericObjectEventArgs<T>(item));
            // The reported index is the position the item was last removed from.
            if (!ReferenceEquals(ListChanged, null)) ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, _lastRemovedIndex));
        }


        public ExtendedObservableCollection()
        {
            _innerList = new List<T>();
            _suppressEvents = false;
        }

        private void MyInsert(int index, T item)
        {
            GenericObjectCancelEventArgs<T> args = new GenericObjectCancelEventArgs<T>(item);
            OnItemAdding(item, args);
            if(args.Cancel) return;

            _innerList.Insert(index, item);
            OnItemAdded( item );
        }

        private void MyAdd(T item)
        {
            GenericObjectCancelEventArgs<T> args = new GenericObjectCancelEventArgs<T>(item);
            OnItemAdding(item, args);
            if (args.Cancel) return;

            _innerList.Add(item);
            OnItemAdded(item);
        }

        /// <summary>
        /// The bounds check runs before the removing event, so handlers only ever see a valid index
        /// and an invalid one throws without raising any event.
        /// </summary>
        private void MyRemoveAt(int index)
        {
            T item;
            if (index >= 0 && index < _innerList.Count)
            {
                item = _innerList[index];
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
            GenericObjectCancelEventArgs<T> args = new GenericObjectCancelEventArgs<T>(item);
            OnItemRemoving(item, args);
            if (args.Cancel) return;
            // Recorded only after the veto has passed, so a cancelled removal leaves the previous
            // index in place.
            _lastRemovedIndex = index;
            _innerList.RemoveAt(index);
            OnItemRemoved(item);
        }

        /// <summary>
        /// Returns false both when a handler cancels and when the item is not present; in the
        /// second case no removed event is raised.
        /// </summary>
        private bool MyRemove(T item)
        {
            GenericObjectCancelEventArgs<T> args = new GenericObjectCancelEventArgs<T>(item);
            OnItemRemoving(item, args);
            if (args.Cancel) return false;

            _lastRemovedIndex = _innerList.IndexOf(item);
            bool result = _innerList.Remove(item);
            if (result) OnItemRemoved(item);
            return result;
        }

        /// <summary>
        /// Example with [a, b, c] where b's removal is vetoed: index 0 removes a, leaving [b, c],
        /// and the shrunken count keeps index at 0; removing b is cancelled, the count is
        /// unchanged, so index becomes 1; c is removed, leaving [b], and the loop ends because
        /// Count 1 is not greater than 1.
        /// </summary>
        private void MyClear()
        {
            // Removing one item at a time lets each removal be vetoed; an item whose removal is
            // cancelled is skipped and stays in the list.
            int index = 0;
            while(_innerList.Count > index)
            {
                int count = _innerList.Count;
                MyRemoveAt(index);
                if (_innerList.Count >= count) index++;
            }
        }

        /// <summary>
        /// Both vetoes are checked before anything changes; if the adding veto fires, handlers have
        /// already seen the removing event but the list keeps the old element.
        /// </summary>
        private void MySet(int index, T item)
        {
            T oldItem = _innerList[index];
            GenericObjectCancelEventArgs<T> removing = new GenericObjectCancelEventArgs<T>(oldItem);
            OnItemRemoving(oldItem, removing);
            if (removing.Cancel) return;
            GenericObjectCancelEventArgs<T> adding = new GenericObjectCancelEventArgs<T>(item);
            OnItemAdding(item, adding);
            if (adding.Cancel) return;

            // Replacement happens in place, so Count stays the same; listeners then get an
            // ItemDeleted and an ItemAdded at this same index.
            _innerList[index] = item;
            _lastRemovedIndex = index;
            OnItemRemoved(oldItem);
            OnItemAdded(item);
        }
        #region IList<T> Members

        public int IndexOf(T item)
        {
            return _innerList.IndexOf( item );
        }

        public void Insert(int index, T item)
        {
            MyInsert(index, item);
        }

        public void RemoveAt(int index)
        {
            MyRemoveAt(index);
        }

        public T this[int index]
        {
            get
            {
                return _innerList[index];
            }
            set
            {
                // Setting by index replaces the existing element; Count stays the same.
                MySet(index, value);
            }
        }

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            MyAdd(item);
        }

        public void Clear()
        {
            MyClear();
        }

        public bool Contains(T item)
        {
            return _innerList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _innerList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return _innerList.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            return MyRemove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Example: with 3 elements, a successful add makes Count 4 and returns 3, the new
        /// element's index.
        /// </summary>
        int IList.Add(object value)
        {
            // This path goes through the same veto and events as Add; -1 is returned when the
            // addition is cancelled.
            int count = _innerList.Count;
            // The cast throws InvalidCastException when value is not a T, before any event is
            // raised.
            MyAdd((T)value);
            return _innerList.Count > count ? _innerList.Count - 1 : -1;
        }

        bool IList.Contains(object value)
        {
            return (_innerList as IList).Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return (_innerList as IList).IndexOf( value );
        }

        void IList.Insert(int index, object value)
        {
            T item = (T)value;
            MyInsert(index, item);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// A null value is ignored without raising events.
        /// </summary>
        void IList.Remove(object value)
        {
            T item = (T)value;
            if(item != null) MyRemove( item );
        }

        void IList.RemoveAt(int index)
        {
            MyRemoveAt( index );
        }

        /// <summary>
        /// The setter uses MySet, so it has the same replace-in-place behaviour and vetoes as the
        /// typed indexer.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return _innerList[index];
            }
            set
            {
                T item = (T)value;
                MySet(index, item);
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            (_innerList as ICollection).CopyTo( array, index);
        }

        public bool IsSynchronized
        {
            get { return (_innerList as ICollection).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return (_innerList as ICollection).SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        #endregion

        #region ISupportInitialize Members

        /// <summary>
        /// Events stay suppressed until EndInit; the flag is a single boolean, so nested Begin/End
        /// pairs do not count up.
        /// </summary>
        public void BeginInit()
        {
            _suppressEvents = true;
        }

        public void EndInit()
        {
            _suppressEvents = false;
        }

        #endregion

        #region IBindingList Members

        public void AddIndex(PropertyDescriptor property)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on T; the item goes
        /// through Add, so if a handler vetoes it, the new object is returned but is not in the
        /// list.
        /// </summary>
        public object AddNew()
        {
            T newItem = (T)Activator.CreateInstance(typeof(T));
            this.Add(newItem);
            return newItem;
        }

        public bool AllowEdit
        {
            get { return true; }
        }

        public bool AllowNew
        {
            get { return true; }
        }

        public bool AllowRemove
        {
            get { return true; }
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotImplementedException();
        }

        public int Find(PropertyDescriptor property, object key)
        {
            throw new NotImplementedException();
        }

        public bool IsSorted
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Raised from OnItemAdded and OnItemRemoved, carrying ItemAdded or ItemDeleted with the
        /// element's index.
        /// </summary>
        public event ListChangedEventHandler ListChanged = null;

        public void RemoveIndex(PropertyDescriptor property)
        {
            throw new NotImplementedException();
        }

        public void RemoveSort()
        {
            throw new NotImplementedException();
        }

        public ListSortDirection SortDirection
        {
            get { throw new NotImplementedException(); }
        }

        public PropertyDescriptor SortProperty
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// True because additions and removals that are not suppressed raise ListChanged.
        /// </summary>
        public bool SupportsChangeNotification
        {
            get { return true; }
        }

        public bool SupportsSearching
        {
            get { return false; }
        }

        public bool SupportsSorting
        {
            get { return false; }
        }
        #endregion
    }

    /// <summary>
    /// Supplies generic data for an event.
    /// </summary>
    public class GenericObjectEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The object that triggered eventing.
        /// </summary>
        public T Subject { get; protected set; }

        /// <summary>
        /// Creates <see cref="GenericObjectEventArgs{T}"/> instance.
        /// </summary>
        public GenericObjectEventArgs(T subject)
        {
            // Subject has a protected setter, so once constructed only this class and derived ones
            // can change it.
            Subject = subject;
        }
    }

    /// <summary>
    /// Supplies generic data for a cancelable event.
    /// </summary>
    public class GenericObjectCancelEventArgs<T> : GenericObjectEventArgs<T>
    {
        /// <summary>
        /// Specifies whether the event is to be canceled in eventhandlers,
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Creates <see cref="GenericObjectCancelEventArgs{T}"/> instance.
        /// </summary>
        public GenericObjectCancelEventArgs(T subject) : base(subject) 
        { 
        }

    }

}
