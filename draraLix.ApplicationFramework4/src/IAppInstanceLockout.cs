using System;

namespace draraLix.ApplicationFramework4
{
    /// <summary>
    /// Assures single instances of an application.
    /// </summary>
    public interface IAppInstanceLockout
    {
        /// <summary>
        /// Gets a value indicating whether this is the first instance of the application.
        /// </summary>
        bool IsFirstInstance { get;}

        /// <summary>
        /// Raised when a consecutive instance of the application attempts to start. This
        /// allows the first instance to respond by either activating its own UI window
        /// or opening a document specified by the second instance.
        /// </summary>
        event EventHandler AnotherInstanceStarted;
    }
}
