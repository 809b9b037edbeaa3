using System;
using System.Data.Common;
using draraLix.Data.Common;
using log4net;

namespace draraLix.ApplicationFramework4.Patriot
{
    /// <summary>
    /// Provides information on databases attached to the application.<br/>
    /// <b>This internal class is for core use only.</b>
    /// </summary>
    internal class DatabaseInfo
    {
        /// <summary>
        /// Gets the alias that locates a database's connection details within the 
        /// databaseAliases section of the AppFrameworkConfig.xml file.
        /// </summary>
        /// <value>The alias to the database configuration.</value>
        internal virtual string Alias { get; set; }

        /// <summary>
        /// Gets the name of the server where the database is located.
        /// </summary>
        /// <value>The server name.</value>
        internal virtual string Server { get; set; }

        /// <summary>
        /// Gets the path of the database.
        /// </summary>
        /// <value>The database path.</value>
        internal virtual string Path { get; set; }

        /// <summary>
        /// Gets the user name of the user descriptor.
        /// </summary>
        /// <value>The user name of the user descriptor.</value>
        internal virtual string User { get; set; }

        /// <summary>
        /// Gets the password of the user descriptor.
        /// </summary>
        /// <value>The password of the user descriptor.</value>
        internal virtual string Password { get; set; }

        /// <summary>
        /// Gets a database character set.
        /// </summary>
        /// <value>The character set associated with the database.</value>
        internal virtual string Charset { get; set; }

        /// <summary>
        /// Gets a database type defined by a DatabaseType enum member.
        /// </summary>
        /// <value>The database type.</value>
        internal virtual short Type { get; set; }
        
        /// <summary>
        /// Compare the attributes of two objects for equality.
        /// </summary>
        /// <param name="a">left hand side operand</param>
        /// <param name="b">right hand side operand</param>
        /// <returns></returns>
        public static bool operator == (DatabaseInfo a, DatabaseInfo b)
        {
            // The same reference, or both null, counts as equal.
            if (ReferenceEquals(a, b)) return true;
            // The object casts call reference equality, so this operator does not recurse into
            // itself.
            if ((object)a == null || (object)b == null) return false;
            if (a.Type != b.Type) return false;
            if (a.Alias != b.Alias) return false;
            // Server and charset are compared ignoring case; alias, path, user and password must
            // match exactly.
            if (String.Compare(a.Server, b.Server, true) != 0) return false;
            if (a.Path != b.Path) return false;
            if (a.User != b.User) return false;
            if (a.Password != b.Password) return false;
            if (String.Compare(a.Charset, b.Charset, true) != 0) return false;
            return true;
        }

        public static bool operator != (DatabaseInfo a, DatabaseInfo b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
        public override int GetHashCode()
        {
            // Only the alias feeds the hash, which keeps equal objects hashing equally, since
            // equality requires matching aliases; a null alias throws here.
            return Alias.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            DatabaseInfo other = obj as DatabaseInfo;
            // The object cast avoids the overloaded operator and tests only the reference.
            if ((object)other == null) return false;

            return this == other;
        }
    }
}
