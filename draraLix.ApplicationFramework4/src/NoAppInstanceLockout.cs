using System;

namespace draraLix.ApplicationFramework4 {
    /// <summary>
    /// A no-op implementation of the <see cref="IAppInstanceLockout"/> interface.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The type <see cref="NoAppInstanceLockout"/> is a no-op implementation of
    /// the application instance lockout support.
    /// </para>
    /// <para>
    /// It returns always <b>true</b> by <see cref="IsFirstInstance"/>.
    /// </para>
    /// </remarks>
    public sealed class NoAppInstanceLockout : IAppInstanceLockout {
        /// <summary>
        /// Always returns <b>true</b>.
        /// </summary>
        public bool IsFirstInstance {
            get {
                // No lock is taken, so any number of copies can run side by side.
                return true;
            }
        }

        /// <summary>
        /// Subscribing has no effect and the event never fires.
        /// </summary>
        public event EventHandler AnotherInstanceStarted {
            add { }
            remove { }
        }
    }
}
