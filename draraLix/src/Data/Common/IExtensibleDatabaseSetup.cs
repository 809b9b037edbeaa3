using System.Collections.Generic;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Marks the database setup as extensible by exposing an extension data common across all connection instances.
    /// </summary>
    public interface IExtensibleDatabaseSetup
    {
        /// <summary>
        /// Gets the dictionary of extension data that is common across all connections for this setup.
        /// Use with care because multiple connections share the same data.
        /// </summary>
        IDictionary<object, object> ExtensionData { get; }
    }

}
