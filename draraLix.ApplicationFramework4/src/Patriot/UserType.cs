using System;

namespace draraLix.ApplicationFramework4.Patriot
{
    /// <summary>
    /// Represents the attributes of a user group.
    /// </summary>
    /// <remarks>
    /// This class is immutable.
    /// </remarks>
    public struct UserType
    {
        private int _id;
        private string _name;

        /// <summary>
        /// Id (Key) of the user type.
        /// </summary>
        public int Id { get { return _id; } }

        /// <summary>
        /// Name of the user type.
        /// </summary>
        public string Name { get { return _name; } }

        internal UserType(int id, string name) 
        {
            _id = id;
            _name = name;
        }

        /// <summary>
        /// Gets the string representation of the user type.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A default instance has a null name, so an empty string is returned instead.
            return _name ?? String.Empty;
        }
    }
}
