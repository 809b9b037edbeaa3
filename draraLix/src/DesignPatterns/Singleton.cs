using System;

namespace draraLix.DesignPatterns
{
    /// <summary>
    /// A simple generic class that wraps a class into Singleton content.
    /// The creation of the instance is threadsafe.
    /// The use of this class is simple:
    /// Singleton&lt;AnyClass&gt;.Instance
    /// </summary>
    public sealed class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// The instance is created on first access through Lazy&lt;T&gt;. With the default
        /// thread-safety mode, only one T is ever constructed, even under concurrent first calls.
        /// </summary>
        static public T Instance { get { return lazy.Value; } }
        /// <summary>
        /// Reading this never creates the instance.
        /// </summary>
        static public bool HasInstance { get { return lazy.IsValueCreated; } }
        static readonly Lazy<T> lazy = new Lazy<T>(() => new T());

        /// <summary>
        /// The private constructor prevents Singleton&lt;T&gt; itself from being created.
        /// </summary>
        Singleton()
        {
        }
    }
}
