/*
 * Adapts a logon Task to the IAsyncResult pattern: the wait handle and completion status come from
 * the Task, while the caller's state and callback are held here. Completed records whether the
 * work finished synchronously and then invokes the callback with this object. Task must be
 * assigned before the wait or completion members are read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using draraLix.ApplicationFramework4.Security.Principal;

namespace draraLix.ApplicationFramework4.Security.Users
{
    /// <summary>
    /// A wrapper for the task used to logon the user. 
    /// </summary>
    public sealed class AsyncLogonState : IAsyncResult, System.IDisposable
    {
        private object _state;
        private AsyncCallback _callback;
        private bool _completedSynchronously;

        public Task<IFrameworkPrincipal> Task { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public AsyncLogonState(AsyncCallback callback, object state)
        {
            _callback = callback;
            _state = state;
        }

        public object AsyncState { get { return _state; } }

        public WaitHandle AsyncWaitHandle { get { return ((IAsyncResult)Task).AsyncWaitHandle; } }

        public bool CompletedSynchronously { get { return _completedSynchronously; } }

        public bool IsCompleted { get {return Task.IsCompleted; } }

        public void Completed(bool completedSynchronously)
        {
            _completedSynchronously = completedSynchronously;
            if (_callback != null) _callback(this);
        }

        /// <summary>
        /// After Dispose, Task is null, so IsCompleted and AsyncWaitHandle can no longer be read.
        /// </summary>
        public void Dispose()
        {
            if (Task != null)
            {
                Task.Dispose();
                Task = null;
            }
        }
    }
}
