using System.Collections.Generic;

namespace draraLix.Collections.Generic
{
    /// <summary>
    /// Extension methods for the <see cref="IList{T}"/> interface.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Adds all the elements of the specified collection to the end of the <see cref="List{T}"/>.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {
            // A List<T> takes its own AddRange, which can grow capacity once; any other IList<T>
            // gets one Add per element, so its own add logic and events run for each.
            if (list is List<T>) ((List<T>)list).AddRange(collection);
            else
            {
                foreach (T item in collection) list.Add(item);
            }
        }
    }
}
