using System;
using System.IO;
using System.Threading;

namespace draraLix.ApplicationFramework4 {
    /// <summary>
    /// A <b>mutex</b> implementation of the <see cref="IAppInstanceLockout"/> interface.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This type uses the operating system mutex synchronization primitives to implement
    /// application instance lockout function.
    /// </para>
    /// <para>
    /// Mutex synchronization primitive is handy because it is automatically released
    /// if the application that created it crashed or exited prematurely.
    /// </para>
    /// </remarks>
    public class MutexAppInstanceLockout : IAppInstanceLockout, IDisposable {
        private Mutex _mutex;
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        private FileStream _lockFile;

        /// <summary>
        /// Creates a new instance of the <see cref="MutexAppInstanceLockout"/> class.
        /// </summary>
        /// <param name="appFramework">The application framework instance.</param>
        public MutexAppInstanceLockout(IAppFramework appFramework)
          : this(GetLockName(appFramework)) {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MutexAppInstanceLockout"/> class.
        /// </summary>
        /// <param name="lockName">The lock name.</param>
        public MutexAppInstanceLockout(string lockName) {
            // Passing true asks for initial ownership, but the constructor form used here does not
            // report whether ownership was actually granted, so the constructor makes no
            // first-instance decision.
            _mutex = new Mutex(true, lockName);
            // Mono shares a named mutex only inside one process, so there a lock on a file of the
            // same name in the temporary folder tells instances in other processes.
            if (IsMono) {
                _lockFile = new FileStream(Path.Combine(Path.GetTempPath(), lockName), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                try {
                    _lockFile.Lock(0, 1);
                } catch (IOException) {
                    _lockFile.Dispose();
                    _lockFile = null;
                }
            }
        }

        /// <summary>
        /// Builds the mutex name from the application name, so every copy of the same application
        /// contends for one lock. Example: "Foo" becomes "Foo-AppInstanceLockoutMutex".
        /// </summary>
        private static string GetLockName(IAppFramework appFramework) {
            if (appFramework == null) {
                throw new ArgumentNullException("appFramework");
            }
            if (String.IsNullOrEmpty(appFramework.ApplicationName)) {
                throw new ArgumentException();
            }
            return appFramework.ApplicationName + "-AppInstanceLockoutMutex";
        }

        /// <summary>
        /// Returns a boolean value indicating whether this instance of the application
        /// is the first to start.
        /// </summary>
        public bool IsFirstInstance {
            get {
                // A zero timeout polls without blocking. The creating thread already owns the
                // mutex and gets true. Mutex is re-entrant, so each call from the owning thread
                // takes ownership once more.
                return (!IsMono || _lockFile != null) && _mutex.WaitOne(0);
            }
        }

        /// <summary>
        /// The handlers are discarded, so subscribers are never notified.
        /// </summary>
        public event EventHandler AnotherInstanceStarted {
            add { }
            remove { }
        }

        /// <summary>
        /// Nothing is released here, so the mutex handle stays open until the object is collected.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        /// Releases all resources held by the instance of this class.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
