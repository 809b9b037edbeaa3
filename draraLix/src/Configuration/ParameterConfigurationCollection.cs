/*
 * Exposes the "parameter" elements of a configuration section as a read-only dictionary from
 * string to object, keyed by each element's Name. The ConfigurationElementCollection overrides let
 * the configuration system create and key elements while it loads the section. The IDictionary
 * members then read those elements through BaseGet, by key or by index. Every member that would
 * change the contents throws NotSupportedException. Enumeration wraps the base enumerator so
 * callers receive name and value pairs rather than raw elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace draraLix.Configuration
{
    [ConfigurationCollection(typeof(ParameterConfigurationElement),
        AddItemName = "parameter", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ParameterConfigurationCollection : ConfigurationElementCollection, IDictionary<string, object>
    {
        #region Common Functionality

        /// <summary>
        /// Positional access returns the element itself, not its value as the string indexer does;
        /// new hides the base indexer.
        /// </summary>
        public new ParameterConfigurationElement this[int index]
        {
            get
            {
                return (ParameterConfigurationElement)BaseGet(index);
            }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "parameter";
            }
        }

        /// <summary>
        /// The configuration system calls this for each "parameter" entry it reads, then fills the
        /// returned element from that entry's attributes.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ParameterConfigurationElement();
        }

        /// <summary>
        /// The element's Name is the map key, so ContainsKey, TryGetValue and the string indexer
        /// all match on it.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ParameterConfigurationElement)element).Name;
        }

        #endregion

        #region IDictionary<string, object> Members

        public void Add(string key, object value)
        {
            throw new NotSupportedException();
        }

        public bool ContainsKey(string key)
        {
            // BaseGet(key) returns null when no element has this key, and that null becomes false
            // here.
            return (this.BaseGet(key) != null);
        }

        public ICollection<string> Keys
        {
            get
            {
                // The current keys are copied into a new list and wrapped read-only, so any change
                // made through the returned collection is rejected.
                return new List<string>(this.BaseGetAllKeys().Cast<string>()).AsReadOnly();
            }
        }

        public bool Remove(string key)
        {
            throw new NotSupportedException();
        }

        public bool TryGetValue(string key, out object value)
        {
            // A missing key yields false with value set to null instead of an exception, unlike
            // the string indexer.
            var param = (ParameterConfigurationElement)this.BaseGet(key);
            if (param == null)
            {
                value = null;
                return false;
            }
            else
            {
                value = param.Value;
                return true;
            }
        }

        public ICollection<object> Values
        {
            get
            {
                // Values are read in index order, so the i-th value lines up with the i-th element
                // from the int indexer.
                var valList = new List<object>(this.Count);
                for (int i = 0; i < this.Count; i++)
                {
                    valList.Add(((ParameterConfigurationElement)this.BaseGet(i)).Value);
                }
                return valList.AsReadOnly();
            }
        }

        public new object this[string key]
        {
            get
            {
                var param = (ParameterConfigurationElement)this.BaseGet(key);
                // Meets the IDictionary contract by throwing KeyNotFoundException for an absent
                // key.
                if (param == null)
                    throw new KeyNotFoundException();
                return param.Value;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region ICollection<KeyValuePair<string, object>> Members

        public void Add(KeyValuePair<string, object> item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports true, matching the members that throw NotSupportedException on any change.
        /// </summary>
        public new bool IsReadOnly
        {
            get 
            {
                return true;
            }
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,object>> Members

        public new IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // The base enumerator yields ParameterConfigurationElement objects, and the wrapper
            // converts each one as it is read.
            return new EnumeratorWrapper(base.GetEnumerator());
        }

        /// <summary>
        /// Because this is a struct holding a reference, a copy of the wrapper shares the same base
        /// enumerator, so advancing one copy advances the other.
        /// </summary>
        private struct EnumeratorWrapper : IEnumerator<KeyValuePair<string, object>>
        {
            private IEnumerator _baseEnumerator;

            internal EnumeratorWrapper(IEnumerator baseEnumerator)
            {
                _baseEnumerator = baseEnumerator;
            }

            public KeyValuePair<string, object> Current
            {
                get
                {
                    var item = (ParameterConfigurationElement)_baseEnumerator.Current;
                    // A new pair is built from the element's Name and Value on every read of
                    // Current.
                    return new KeyValuePair<string, object>(item.Name, item.Value);
                }
            }

            public void Dispose()
            {
            }

            object IEnumerator.Current
            {
                get
                {
                    var item = (ParameterConfigurationElement)_baseEnumerator.Current;
                    // The non-generic Current yields a DictionaryEntry that carries the same name
                    // and value.
                    return new DictionaryEntry(item.Name, item.Value);
                }
            }

            public bool MoveNext()
            {
                return _baseEnumerator.MoveNext();
            }

            public void Reset()
            {
                // Reset is passed straight through to the base enumerator.
                _baseEnumerator.Reset();
            }

        }

        #endregion
    }
}
