using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace draraLix.Collections.ObjectModel
{
    /// <summary>
    /// An dictionary type that exposes an indexer just like <see cref="Dictionary&lt;TKey, TValue&gt;"/>
    /// </summary>
    [Serializable, ComVisible(false), DebuggerDisplay("Count = {Count}")]
    public class ObservableDictionary<TKey, TValue> : DictionaryBase<TKey, TValue>, INotifyCollectionChanged
    {
        /// <summary>
        /// Create <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> instance.
        /// </summary>
        public ObservableDictionary()
        {
        }
        
        /// <summary>
        /// Create <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> instance.
        /// </summary>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Create <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> instance.
        /// </summary>
        public ObservableDictionary(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }

        /// <summary>
        /// Create <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> instance.
        /// </summary>
        public ObservableDictionary(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Create <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> instance.
        /// </summary>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
            : base(dictionary, comparer)
        {
        }

        /// <summary>
        /// Create <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> instance.
        /// </summary>
        public ObservableDictionary(int capacity, IEqualityComparer<TKey> comparer)
            : base(capacity, comparer)
        {
        }

        /// <summary>
        /// Adds given key and value.
        /// </summary>
        protected override void AddItem(TKey key, TValue value)
        {
            // The base call runs first, so an add that the base rejects, such as a duplicate key,
            // throws before any event is raised.
            base.AddItem(key, value);
            KeyValuePair<TKey, TValue> entry = new KeyValuePair<TKey, TValue>(key, value);
            // The changed item is the whole key and value pair, so listeners see both.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, entry));
        }

        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            // Clearing reports Reset without the removed entries, so listeners must reread the
            // whole dictionary.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes given item from the dictionary.
        /// </summary>
        protected override bool RemoveItem(TKey key)
        {
            // The old value is read before removal so the event can carry it; reading it by key
            // throws if the key is absent, before the base removal runs.
            KeyValuePair<TKey, TValue> entry = new KeyValuePair<TKey, TValue>(key, this[key]);
            bool removed = base.RemoveItem(key);
            // The Remove event is raised only when the base actually removed the key.
            if (removed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, entry));
            }

            return removed;
        }

        /// <summary>
        /// Sets given item to the dictionary.
        /// </summary>
        protected override void SetItem(TKey key, TValue value)
        {
            // The old value is read before the base overwrites it, so the Replace event can carry
            // both the old and the new pair.
            KeyValuePair<TKey, TValue> oldEntry = new KeyValuePair<TKey, TValue>(key, this[key]);
            KeyValuePair<TKey, TValue> newEntry = new KeyValuePair<TKey, TValue>(key, value);

            base.SetItem(key, value);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newEntry, oldEntry));
        }

        #region INotifyCollectionChanged Members

        /// <summary>
        /// Occurs when the collection changes, either by adding or removing an item.
        /// </summary>
        /// <remarks>
        /// see <see cref="INotifyCollectionChanged"/>
        /// </remarks>
        public event NotifyCollectionChangedEventHandler CollectionChanged = null;

        /// <summary>
        /// Raises <see cref="CollectionChanged"/>
        /// </summary>
        /// <param name="e"><see cref="NotifyCollectionChangedEventArgs"/></param>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null) CollectionChanged(this, e);
        }
        #endregion
    }

}
