/*
 * Modules keyed by their Name.
 */
using System.Collections.ObjectModel;

namespace draraLix.ApplicationFramework4.Modules
{
    public class ModuleCollection : KeyedCollection<string, IModule>
    {
        internal ModuleCollection()
        {
        }

        /// <summary>
        /// A linear scan that compares names with ==, returning the index of the first match or -1
        /// when none matches.
        /// </summary>
        internal int GetItemIndexUnsafe(string key)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].Name == key) return i;
            }

            return -1;
        }

        protected override string GetKeyForItem(IModule item)
        {
            return item.Name;
        }
    }
}
