/*
 * Keeps the current principal and an optional authentication provider, and performs logon and
 * logoff around them. Logon runs the provider synchronously, whereas BeginLogon runs it on a task
 * and EndLogon applies the result, so the user changes on the thread that calls EndLogon. A new
 * principal goes through TrySetNewUser: first a cancellable UserLoggingOn, then logoff of the
 * current user behind a cancellable UserLoggingOff, then OnLogon and UserLoggedOn. Auto logon
 * wraps BeginLogon in AutoLoggedOn begin and end notifications and reports the outcome to the
 * AppFramework. Every event has lock-free add and remove accessors.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Resources;
using draraLix.ApplicationFramework4.Security.Principal;
using draraLix.ApplicationFramework4.Undo;
using draraLix.ApplicationFramework4.Configuration;
using draraLix.Threading;
using System.Security.Principal;
using draraLix.ApplicationFramework4.Security;

namespace draraLix.ApplicationFramework4.Security.Users
{
    /// <summary>
    /// Provides access to the client framework security features.
    /// </summary>
    public class UserManager
    {
        /// <summary>
        /// Null until RegisterAuthenticationProvider is called; while it is null, Logon and
        /// BeginLogon throw NotSupportedException.
        /// </summary>
        private IAuthenticationProvider _authenticationProvider;
        /// <summary>
        /// Used on logoff to clear auto-logon credentials, and at the end of auto logon to report
        /// success or failure.
        /// </summary>
        private AppFramework _appFramework;

        /// <summary>
        /// Backing delegate for UserLoggingOn; it is null while no handlers are subscribed.
        /// </summary>
        EventHandler<UserChangingEventArgs> _userLoggingOn;
        /// <summary>
        /// Raised when a user is about to logon on. The logon can be cancelled
        /// by setting the event argument's (<see cref="UserChangingEventArgs"/>) Cancel property to
        /// <see langword="true"/>.
        /// </summary>
        public event EventHandler<UserChangingEventArgs> UserLoggingOn
        {
            // Lock-free add: read the field, build a combined delegate, and install it with
            // CompareExchange only if the field still holds the value that was read. If another
            // thread changed the field in the meantime, CompareExchange returns that newer value
            // and the loop retries from it, so no concurrent subscription is lost. The same
            // pattern backs every event accessor in this class.
            add
            {
                EventHandler<UserChangingEventArgs> savedHandler;
                EventHandler<UserChangingEventArgs> currentHandler;

                currentHandler = this._userLoggingOn;
                do
                {
                    savedHandler = currentHandler;
                    // Delegates are immutable: Combine returns a new instance (or value itself
                    // when savedHandler is null) and leaves savedHandler untouched, which is what
                    // makes the retry possible.
                    EventHandler<UserChangingEventArgs> newHandler = (EventHandler<UserChangingEventArgs>)Delegate.Combine(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggingOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }

            // Mirror of add. Remove drops the last matching handler; removing the only handler
            // yields null, and removing a handler that is not subscribed leaves the list as it
            // was.
            remove
            {
                EventHandler<UserChangingEventArgs> savedHandler;
                EventHandler<UserChangingEventArgs> currentHandler;

                currentHandler = this._userLoggingOn;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<UserChangingEventArgs> newHandler = (EventHandler<UserChangingEventArgs>)Delegate.Remove(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggingOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }
        }

        /// <summary>
        /// Backing delegate for UserLoggingOff, guarded by the same lock-free accessors.
        /// </summary>
        EventHandler<UserChangingEventArgs> _userLoggingOff;
        /// <summary>
        /// Raised when a user is about to logoff. The logoff can be cancelled
        /// by setting the event argument's (<see cref="UserChangingEventArgs"/>) Cancel property to
        /// <see langword="true"/>.
        /// </summary>
        public event EventHandler<UserChangingEventArgs> UserLoggingOff
        {
            add
            {
                EventHandler<UserChangingEventArgs> savedHandler;
                EventHandler<UserChangingEventArgs> currentHandler;

                currentHandler = this._userLoggingOff;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<UserChangingEventArgs> newHandler = (EventHandler<UserChangingEventArgs>)Delegate.Combine(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggingOff, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }

            remove
            {
                EventHandler<UserChangingEventArgs> savedHandler;
                EventHandler<UserChangingEventArgs> currentHandler;

                currentHandler = this._userLoggingOff;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<UserChangingEventArgs> newHandler = (EventHandler<UserChangingEventArgs>)Delegate.Remove(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggingOff, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }
        }

        EventHandler<UserEventArgs> _userLoggedOn;
        /// <summary>
        /// Raised after a user has logged on.
        /// </summary>
        public event EventHandler<UserEventArgs> UserLoggedOn
        {
            add
            {
                EventHandler<UserEventArgs> savedHandler;
                EventHandler<UserEventArgs> currentHandler;

                currentHandler = this._userLoggedOn;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<UserEventArgs> newHandler = (EventHandler<UserEventArgs>)Delegate.Combine(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggedOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }

            remove
            {
                EventHandler<UserEventArgs> savedHandler;
                EventHandler<UserEventArgs> currentHandler;

                currentHandler = this._userLoggedOn;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<UserEventArgs> newHandler = (EventHandler<UserEventArgs>)Delegate.Remove(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggedOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }
        }

        EventHandler<UserEventArgs> _userLoggedOff;
        /// <summary>
        /// Raised after a user has logged off.
        /// </summary>
        public event EventHandler<UserEventArgs> UserLoggedOff
        {
            add
            {
                EventHandler<UserEventArgs> savedHandler;
                EventHandler<UserEventArgs> currentHandler;

                currentHandler = this._userLoggedOff;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<UserEventArgs> newHandler = (EventHandler<UserEventArgs>)Delegate.Combine(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggedOff, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }

            remove
            {
                EventHandler<UserEventArgs> savedHandler;
                EventHandler<UserEventArgs> currentHandler;

                currentHandler = this._userLoggedOff;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<UserEventArgs> newHandler = (EventHandler<UserEventArgs>)Delegate.Remove(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._userLoggedOff, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }
        }

        /// <summary>
        /// Raised with EventArgs.Empty whenever the provider returns no principal.
        /// </summary>
        EventHandler _unsuccessfulLogOn;
        /// <summary>
        /// Raised after an unsuccessful logon.
        /// </summary>
        public event EventHandler UnsuccessfulLogOn
        {
            add
            {
                EventHandler savedHandler;
                EventHandler currentHandler;

                currentHandler = this._unsuccessfulLogOn;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._unsuccessfulLogOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }

            remove
            {
                EventHandler savedHandler;
                EventHandler currentHandler;

                currentHandler = this._unsuccessfulLogOn;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._unsuccessfulLogOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }
        }

        /// <summary>
        /// A single event covers the whole auto-logon operation; handlers tell the begin step from
        /// the end steps by the state in AutoLogonEventArgs.
        /// </summary>
        EventHandler<AutoLogonEventArgs> _autoLoggedOn;
        /// <summary>
        /// Raised when an automatic logon has been executed.
        /// </summary>
        public event EventHandler<AutoLogonEventArgs> AutoLoggedOn
        {
            add
            {
                EventHandler<AutoLogonEventArgs> savedHandler;
                EventHandler<AutoLogonEventArgs> currentHandler;

                currentHandler = this._autoLoggedOn;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<AutoLogonEventArgs> newHandler = (EventHandler<AutoLogonEventArgs>)Delegate.Combine(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._autoLoggedOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }

            remove
            {
                EventHandler<AutoLogonEventArgs> savedHandler;
                EventHandler<AutoLogonEventArgs> currentHandler;

                currentHandler = this._autoLoggedOn;
                do
                {
                    savedHandler = currentHandler;
                    EventHandler<AutoLogonEventArgs> newHandler = (EventHandler<AutoLogonEventArgs>)Delegate.Remove(savedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this._autoLoggedOn, newHandler, savedHandler);

                } while (savedHandler != currentHandler);
            }
        }

        /// <summary>
        /// Gets the current user's <see cref="IFrameworkPrincipal"/>.
        /// </summary>
        /// <value>The user's principal.</value>
        public IFrameworkPrincipal CurrentUser
        {
            // Null while nobody is logged on, including right after a logoff has cleared it.
            get { return this._currentPrincipal; }
        }

        /// <summary>
        /// Synchronously logs on as a user. Logon must be supported
        /// by the application using SecurityScheme.Patriot
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <exception cref="ArgumentNullException">
        /// <i>userName</i> is <see langword="null"/>, or
        /// <i>password</i> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <i>userName</i> is empty.
        /// </exception>
        public void Logon(string userName, string password)
        {
            // Without a provider this throws NotSupportedException before the arguments are even
            // checked.
            CheckAuthenticationRequired();
            ValidateLogonParams(userName, password);

            // A null principal means the credentials were rejected and raises UnsuccessfulLogOn. A
            // non-null principal must still pass the UserLoggingOn handlers, and because
            // TrySetNewUser's result is dropped, a cancelled logon returns normally.
            IFrameworkPrincipal principal = this._authenticationProvider.AuthenticateUser(userName, password);
            if (principal != null)
                this.TrySetNewUser(principal);
            else
                this.OnUnsuccessfulLogOn();
        }

        /// <summary>
        /// Asynchronously logs on as a user. Logon must be supported
        /// by the application using SecurityScheme.Patriot
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="callback">The optional callback method.</param>
        /// <param name="asyncState">The optional async state object.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that represents the
        /// asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">
        /// <i>userName</i> is <see langword="null"/>, or
        /// <i>password</i> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <i>userName</i> is empty.
        /// </exception>
        /// <remarks>The asynchronous logon may invoke the authentication provider
        /// on a background thread. It is up to the application to ensure the
        /// authentication provider's implementation is safe in this case.</remarks>
        public IAsyncResult BeginLogon(string userName, string password, AsyncCallback callback, object asyncState)
        {
            CheckAuthenticationRequired();
            ValidateLogonParams(userName, password);

            // The state object is the IAsyncResult handed back to the caller; it carries the
            // callback, the caller's state and the credentials into the task.
            AsyncLogonState state = new AsyncLogonState(callback, asyncState);
            state.UserName = userName;
            state.Password = password;
            // Only authentication runs on the task. The principal is applied in EndLogon, not
            // here, so CurrentUser and the logon events change on the thread that calls EndLogon.
            state.Task = Task.Factory.StartNew(() => this.AsyncLogon(state));
            // ContinueWith without options runs after the task ends in any way, so
            // AsyncLogonComplete runs even when the provider throws.
            if (callback != null)
                state.Task.ContinueWith(t => AsyncLogonComplete(state));

            return state;
        }

        /// <summary>
        /// Waits for the pending asynchronous logon to complete.
        /// </summary>
        /// <param name="result">The <see cref="IAsyncResult"/> object returned by
        /// <see cref="BeginLogon"/>.</param>
        public IFrameworkPrincipal EndLogon(IAsyncResult result)
        {
            // Throws InvalidCastException if given an IAsyncResult that BeginLogon did not
            // produce.
            AsyncLogonState state = (AsyncLogonState)result;
            try
            {
                // Result blocks until authentication finishes; a provider exception arrives
                // wrapped in an AggregateException.
                IFrameworkPrincipal principal = state.Task.Result;
                if (principal != null)
                    this.TrySetNewUser(principal);
                else
                    this.OnUnsuccessfulLogOn();

                return principal;
            }
            catch (AggregateException ex)
            {
                // Unwraps the exception so callers see the provider's own exception type, as they
                // do with the synchronous Logon.
                throw ex.InnerException;
            }
            finally
            {
                // Runs on success, rejection and exception alike.
                state.Dispose();
            }
        }

        /// <summary>
        /// Body of the background task; it reads the provider field and touches no other
        /// UserManager state.
        /// </summary>
        private IFrameworkPrincipal AsyncLogon(AsyncLogonState state)
        {
            return this._authenticationProvider.AuthenticateUser(state.UserName, state.Password);
        }

        /// <summary>
        /// Continuation body, run after the authentication task ends in any state; it calls
        /// Completed(false) on the state.
        /// </summary>
        static void AsyncLogonComplete(AsyncLogonState state)
        {
            state.Completed(false);
        }

        /// <summary>
        /// Logs off the current user.
        /// </summary>
        public void Logoff()
        {
            // There is no provider check here: logoff works even when authentication is not
            // required, and it does nothing when no user is logged on.
            this.LogoffCurrentUser();
        }

        /// <summary>
        /// Gets a value indicating whether authentication is required
        /// by the application.
        /// </summary>
        public bool IsAuthenticationRequired
        {
            // True exactly when a provider is registered; IsAuthenticationProviderInstalled
            // returns the same value.
            get { return this._authenticationProvider != null; }
        }

        /// <summary>
        /// Within this class only AutoLogonAsync reads it, and it returns early when the value is
        /// Disabled.
        /// </summary>
        public AutoLogonOption AutoLogonOption
        {
            get;
            set;
        }

        /// <summary>
        /// No provider is set here, so authentication stays unavailable until
        /// RegisterAuthenticationProvider is called.
        /// </summary>
        public UserManager(AppFramework appFramework)
        {
            this._appFramework = appFramework;
        }

        private void CheckAuthenticationRequired()
        {
            if (!this.IsAuthenticationRequired)
                throw new NotSupportedException(Messages.UserManager_AuthenticationNA);
        }

        /// <summary>
        /// Null checks come before the empty check, so (null, null) reports userName and an empty
        /// name with a non-null password raises ArgumentException; an empty password passes.
        /// </summary>
        private static void ValidateLogonParams(string userName, string password)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (password == null)
                throw new ArgumentNullException("password");
            if (userName.Length == 0)
                throw new ArgumentException(Messages.UserManager_NameEmpty);
        }

        /// <summary>
        /// Returns false only when a UserLoggingOn handler cancels, in which case the current user
        /// stays logged on untouched. With a null principal it only logs off the current user and
        /// returns true.
        /// </summary>
        private bool TrySetNewUser(IFrameworkPrincipal principal)
        {
            if (principal != null)
            {
                UserChangingEventArgs args = new UserChangingEventArgs(principal);
                // Raised synchronously so that args.Cancel can be read on the next line.
                this.OnUserLoggingOn(args);
                if (args.Cancel == true)
                    return false;
            }

            // The old user is logged off before OnLogon runs on the new principal.
            this.LogoffCurrentUser();

            if (principal != null)
            {
                // OnLogon runs before the principal becomes CurrentUser, and UserLoggedOn is
                // raised only after it is set.
                principal.OnLogon();
                this._currentPrincipal = principal;
                this.OnUserLoggedOn(new UserEventArgs(principal));
            }

            return true;
        }

        /// <summary>
        /// Does nothing when there is no current user; a UserLoggingOff handler can also cancel,
        /// leaving the user logged on.
        /// </summary>
        private void LogoffCurrentUser()
        {
            if (this._currentPrincipal == null)
                return;

            UserChangingEventArgs args = new UserChangingEventArgs(this._currentPrincipal);
            this.OnUserLoggingOff(args);
            if (args.Cancel == true)
                return;

            // Any failure while clearing saved credentials is swallowed so that it cannot block
            // the logoff.
            try
            {
                this._appFramework.ConfigurationManager.ClearAutoLogonCredentials();
            }
            catch
            {
            }
            // OnLogoff runs while the principal is still CurrentUser. The field is then cleared
            // before UserLoggedOff, so handlers see CurrentUser as null and find the former
            // principal in the event args.
            this._currentPrincipal.OnLogoff();
            IFrameworkPrincipal principal = this._currentPrincipal;
            this._currentPrincipal = null;
            this.OnUserLoggedOff(new UserEventArgs(principal));
        }

        /// <summary>
        /// Raises the <see cref="UserLoggedOff"/> event.
        /// </summary>
        /// <param name="args">Arguments of the event being raised.</param>
        protected virtual void OnUserLoggedOff(UserEventArgs args)
        {
            // Copying the field first means the null check and the call use the same delegate,
            // even if another thread unsubscribes in between.
            EventHandler<UserEventArgs> temp = _userLoggedOff;
            if (temp != null)
                temp.SynchronizedBeginInvoke(this, args);
        }

        /// <summary>
        /// Raises the <see cref="UserLoggedOn"/> event.
        /// </summary>
        /// <param name="args">Arguments of the event being raised.</param>
        protected virtual void OnUserLoggedOn(UserEventArgs args)
        {
            // Same snapshot pattern. Notification events use SynchronizedBeginInvoke, while the
            // cancellable events use SynchronizedInvoke because their callers read Cancel right
            // after raising them.
            EventHandler<UserEventArgs> temp = _userLoggedOn;
            if (temp != null)
                temp.SynchronizedBeginInvoke(this, args);
        }

        /// <summary>
        /// Raises the <see cref="UnsuccessfulLogOn"/> event.
        /// </summary>
        protected virtual void OnUnsuccessfulLogOn()
        {
            EventHandler temp = _unsuccessfulLogOn;
            if (temp != null)
                temp.SynchronizedBeginInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="UserLoggingOn"/> event.
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected void OnUserLoggingOn(UserChangingEventArgs e)
        {
            // TrySetNewUser reads Cancel as soon as this returns, so handlers must have set any
            // cancellation on the args by then.
            if (this._userLoggingOn != null)
                this._userLoggingOn.SynchronizedInvoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="UserLoggingOff"/> event.
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected void OnUserLoggingOff(UserChangingEventArgs e)
        {
            // LogoffCurrentUser reads Cancel as soon as this returns.
            if (this._userLoggingOff != null)
                this._userLoggingOff.SynchronizedInvoke(this, e);
        }

        public void RegisterAuthenticationProvider(IAuthenticationProvider authenticationProvider)
        {
            // Replaces any earlier provider; passing null makes authentication unavailable again.
            this._authenticationProvider = authenticationProvider;
        }

        /// <summary>
        /// Gets a value indicating whether an authentication provider was
        /// installed by the application.
        /// </summary>
        public bool IsAuthenticationProviderInstalled
        {
            get { return this._authenticationProvider != null; }
        }

        /// <summary>
        /// Internal entry point for auto logon. It returns at once when AutoLogonOption is
        /// Disabled, without any AutoLoggedOn notification.
        /// </summary>
        internal void AutoLogonAsync(string userName, string password)
        {
            if (this.AutoLogonOption == AutoLogonOption.Disabled)
                return;
            // The context from the begin handlers goes in as the async state, and
            // AutoLogonCompletedCallback passes result.AsyncState on as the end context.
            object context = this.OnAutoLogonBegin();
            try
            {
                // Exceptions thrown before the task starts, such as NotSupportedException or
                // argument errors, land in the catch; later failures reach the callback instead.
                this.BeginLogon(userName, password, AutoLogonCompletedCallback, context);
            }
            catch
            {
                // Reports failure to handlers and to the AppFramework before rethrowing, so the
                // begin notification is matched by an end one.
                this.OnAutoLogonEnd(false, context);
                throw;
            }
        }

        /// <summary>
        /// The logged-on principal, or null; it is set only by TrySetNewUser and cleared only by
        /// LogoffCurrentUser.
        /// </summary>
        IFrameworkPrincipal _currentPrincipal;

        /// <summary>
        /// Calls handlers directly on the current thread, unlike the other events. Whatever Context
        /// they leave on the args becomes the operation's context, which is null when there are no
        /// handlers.
        /// </summary>
        private object OnAutoLogonBegin()
        {
            object context = null;
            EventHandler<AutoLogonEventArgs> handler = this._autoLoggedOn;
            if (handler != null)
            {
                AutoLogonEventArgs args = new AutoLogonEventArgs(AutoLogonOperationState.Begin);
                handler(this, args);
                context = args.Context;
            }
            return context;
        }

        private void OnAutoLogonEnd(bool succeeded, object context)
        {
            EventHandler<AutoLogonEventArgs> handler = this._autoLoggedOn;
            if (handler != null)
            {
                // Handlers see EndSucceeded or EndFailed, together with the context from the begin
                // step.
                AutoLogonEventArgs args = new AutoLogonEventArgs(succeeded ? AutoLogonOperationState.EndSucceeded : AutoLogonOperationState.EndFailed);
                args.Context = context;
                handler(this, args);
            }
            // The AppFramework is told the outcome whether or not any handler is subscribed.
            if (succeeded)
                this._appFramework.UserManager_AutoLogonSucceeded();
            else
                this._appFramework.UserManager_AutoLogonFailed();
        }

        /// <summary>
        /// Runs on the continuation thread, so EndLogon applies the new user and raises its events
        /// there.
        /// </summary>
        private void AutoLogonCompletedCallback(IAsyncResult result)
        {
            bool succeeded = true;
            try
            {
                // Success means only that the provider returned a principal; any exception from
                // EndLogon counts as failure, and the initial true is overwritten on both paths.
                succeeded = this.EndLogon(result) != null;
            }
            catch
            {
                succeeded = false;
            }
            this.OnAutoLogonEnd(succeeded, result.AsyncState);
        }

        public AppFrameworkSecurityContext CreateSecurityContext()
        {
            // Captures the current principal, which is null when nobody is logged on.
            return new AppFrameworkSecurityContext(this._currentPrincipal);
        }
    }
}
