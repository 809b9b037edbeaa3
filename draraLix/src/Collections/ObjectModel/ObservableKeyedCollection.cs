using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace draraLix.Collections.ObjectModel
{
    /// <summary>
    /// A <see cref="KeyedCollection{TKey, TItem}"/> that raises <see cref="CollectionChanged"/> on every change.
    /// </summary>
    [Serializable]
    public abstract class ObservableKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets the item with the key, or the default value (null) when no item has that key.
        /// </summary>
        public new TItem this[TKey key]
        {
            get
            {
                TItem item;
                TryGetValue(key, out item);
                return item;
            }
        }

        /// <summary>
        /// Gets the item with the key; false when no item has that key.
        /// </summary>
        public bool TryGetValue(TKey key, out TItem item)
        {
            // The lookup dictionary is created with the first item, so it is null while the
            // collection is empty.
            if (Dictionary != null)
                return Dictionary.TryGetValue(key, out item);
            foreach (TItem i in Items)
            {
                if (Comparer.Equals(GetKeyForItem(i), key))
                {
                    item = i;
                    return true;
                }
            }
            item = default(TItem);
            return false;
        }

        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void RemoveItem(int index)
        {
            TItem item = this[index];
            base.RemoveItem(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        protected override void SetItem(int index, TItem item)
        {
            TItem oldItem = this[index];
            base.SetItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Occurs when an item is added, removed or replaced, or the collection is cleared.
        /// </summary>
        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null) CollectionChanged(this, e);
        }
    }
}
