using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace draraLix.Collections.ObjectModel
{
    /// <summary>
    /// Base class for a generic dictionary whose changes go through overridable hooks
    /// (<see cref="AddItem"/>, <see cref="RemoveItem"/>, <see cref="ClearItems"/>, <see cref="SetItem"/>
    /// and <see cref="GetItem"/>), as <see cref="System.Collections.ObjectModel.Collection{T}"/> does for lists.
    /// </summary>
    [Serializable, ComVisible(false), DebuggerDisplay("Count = {Count}")]
    public class DictionaryBase<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _dictionary;

        public DictionaryBase()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        public DictionaryBase(IDictionary<TKey, TValue> dictionary)
        {
            _dictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        public DictionaryBase(IEqualityComparer<TKey> comparer)
        {
            _dictionary = new Dictionary<TKey, TValue>(comparer);
        }

        public DictionaryBase(int capacity)
        {
            _dictionary = new Dictionary<TKey, TValue>(capacity);
        }

        public DictionaryBase(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
        {
            _dictionary = new Dictionary<TKey, TValue>(dictionary, comparer);
        }

        public DictionaryBase(int capacity, IEqualityComparer<TKey> comparer)
        {
            _dictionary = new Dictionary<TKey, TValue>(capacity, comparer);
        }

        /// <summary>
        /// Gets the dictionary that holds the items; changing it directly bypasses the hooks.
        /// </summary>
        protected Dictionary<TKey, TValue> Dictionary
        {
            get { return _dictionary; }
        }

        protected virtual void AddItem(TKey key, TValue value)
        {
            _dictionary.Add(key, value);
        }

        protected virtual bool RemoveItem(TKey key)
        {
            return _dictionary.Remove(key);
        }

        protected virtual void ClearItems()
        {
            _dictionary.Clear();
        }

        protected virtual void SetItem(TKey key, TValue value)
        {
            _dictionary[key] = value;
        }

        /// <summary>
        /// Throws <see cref="KeyNotFoundException"/> for a missing key, as <see cref="Dictionary{TKey, TValue}"/> does.
        /// </summary>
        protected virtual TValue GetItem(TKey key)
        {
            return _dictionary[key];
        }

        /// <summary>
        /// Gets the value through <see cref="GetItem"/>. Setting a new key goes through <see cref="AddItem"/>,
        /// an existing one through <see cref="SetItem"/>.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return GetItem(key); }
            set
            {
                if (_dictionary.ContainsKey(key))
                    SetItem(key, value);
                else
                    AddItem(key, value);
            }
        }

        public void Add(TKey key, TValue value)
        {
            AddItem(key, value);
        }

        public bool Remove(TKey key)
        {
            return RemoveItem(key);
        }

        public void Clear()
        {
            ClearItems();
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public ICollection<TKey> Keys
        {
            get { return _dictionary.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return _dictionary.Values; }
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            AddItem(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item) && RemoveItem(item.Key);
        }
    }
}
