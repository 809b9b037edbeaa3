namespace draraLix.Reflection
{
    using System;

    /// <summary>
    /// Represents a VCS revision attribute for an assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public abstract class VcsRevisionAttribute : Attribute
    {
        /// <summary>
        /// Set only in the constructor, so the value cannot change.
        /// </summary>
        private readonly string _revision;

        /// <summary>
        /// Initializes a new instance of the <see cref="VcsRevisionAttribute"/> class.
        /// </summary>
        /// <param name="revision">Revision number</param>
        protected VcsRevisionAttribute(string revision)
        {
            _revision = revision;
        }

        /// <summary>
        /// Gets the revision number as reported by VCS.
        /// </summary>
        public string Revision
        {
            get
            {
                return _revision;
            }
        }
    }

    /// <summary>
    /// Represents a Mercurial revision attribute for an assembly.
    /// </summary>
    public sealed class HgRevisionAttribute : VcsRevisionAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HgRevisionAttribute"/> class.
        /// </summary>
        /// <param name="revision">Revision number</param>
        public HgRevisionAttribute(string revision)
            : base(revision)
        {
        }
    }
}
