/*
 * Logs a user on against a database: credentials from the view model's Name and Password are
 * checked on a background task by BioWesAuthenticationProvider, and the outcome is reported
 * through OnLogonFinished. Both Logon overloads lead to BeginLogon, which marks the logon in
 * progress and calls DoLogon to wrap the credentials in an AsyncLogonState and start the task.
 * EndLogon, reached either directly or through LogonCallback, reads the task result via
 * DoEndLogon, which also disposes the state. It then turns a principal, a null or an exception
 * into Success or Error, and a set Cancelled flag adds a further Cancelled report.
 */
using System;
using System.Threading.Tasks;
using BioWes.DataLayer.Resources;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Security.Principal;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.Data.Common;

namespace BioWes.DataLayer.Client.Authentication
{
    /// <summary>
    /// Report View model pro logon.
    /// </summary>
    internal class CentralStorageLogonViewModel : LogonFormViewModel
    {
        private DatabaseSetup _database;
        private BioWesAuthenticationProvider _authenticationProvider;

        #region Construction and Destruction

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="database"><see cref="DatabaseSetup"/>, nad kterou se autentizuje.</param>
        public CentralStorageLogonViewModel(DatabaseSetup database) : base(null)
        {
            _database = database;
            _authenticationProvider = new BioWesAuthenticationProvider(database);
        }

        #endregion

        #region Methods

        private void BeginLogon()
        {
            LogonInProgress = true;
            Cancelled = false;

            // EndLogon is called here only when the state reports synchronous completion;
            // otherwise it runs later from LogonCallback on the continuation's thread.
            IAsyncResult result = DoLogon(Name, Password, LogonCallback, this);
            if (result.CompletedSynchronously)
            {
                EndLogon(result);
            }
        }

        private IAsyncResult DoLogon(string userName, string password, AsyncCallback callback,
            object asyncState)
        {
            // These argument checks throw to the caller of Logon rather than going through
            // OnLogonFinished, and LogonInProgress has already been set to true by then.
            if (userName == null)
                throw new ArgumentNullException("userName");

            if (password == null)
                throw new ArgumentNullException("password");

            AsyncLogonState owAsyncResult = new AsyncLogonState(callback, asyncState);
            owAsyncResult.UserName = userName;
            owAsyncResult.Password = password;
            owAsyncResult.Task = Task.Factory.StartNew(() => AsyncLogon(owAsyncResult));

            // The continuation marks the state completed once the authentication task ends,
            // whether the task succeeded or threw.
            if (callback != null)
                owAsyncResult.Task.ContinueWith(t => AsyncLogonComplete(owAsyncResult));

            return owAsyncResult;
        }

        private IFrameworkPrincipal AsyncLogon(AsyncLogonState state)
        {
            var principal = _authenticationProvider.AuthenticateUser(state.UserName, state.Password);
            return principal;
        }

        private static void AsyncLogonComplete(AsyncLogonState state)
        {
            state.Completed(false);
        }

        // Do not throw exception on fail.
        private void EndLogon(IAsyncResult result)
        {
            LogonInProgress = false;

            try
            {
                // Task.Result blocks until authentication ends; an exception thrown by the
                // provider surfaces here wrapped by the task, and the catch below reports it as
                // Error with the wrapper's message.
                IFrameworkPrincipal userPrincipal = DoEndLogon(result);
                if (userPrincipal != null)
                {
                    // Uspesne prihlaseni.
                    OnLogonFinished(LogonResult.Success, userPrincipal, String.Empty);
                }
                else
                {
                    // Chybne prihlaseni.
                    OnLogonFinished(LogonResult.Error, null, Messages.CentralStorageLogonViewModel_WrongUserNameOrPassword);
                }
            }
            catch (Exception ex)
            {
                // Selhani prihlaseni.
                OnLogonFinished(LogonResult.Error, null, ex.Message);
            }

            // Cancelled is checked after the result has already been reported, so a cancelled
            // logon produces two OnLogonFinished calls: first the result, then Cancelled.
            if (Cancelled)
            {
                // Bylo stornovano pouzivatelem.
                OnLogonFinished(LogonResult.Cancelled, null, String.Empty);
            }
        }

        private IFrameworkPrincipal DoEndLogon(IAsyncResult result)
        {
            // The cast holds only for the AsyncLogonState created by DoLogon; that state is
            // disposed right after its result is read and must not be used again.
            AsyncLogonState owAsyncResult = (AsyncLogonState)result;
            IFrameworkPrincipal ret = owAsyncResult.Task.Result;
            owAsyncResult.Dispose();

            return ret;
        }

        private void LogonCallback(IAsyncResult result)
        {
            EndLogon(result);
        }

        #endregion

        #region LogonFormViewModel overrides

        /// <summary>
        /// Overwrites.
        /// </summary>
        public override bool AllowAutoLogon
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites - Can be called only from Form.
        /// </summary>
        public override void Logon()
        {
            BeginLogon();
        }

        /// <summary>
        /// Overwrites.
        /// </summary>
        /// <param name="userName">Uziv. jmeno.</param>
        /// <param name="password">Heslo.</param>
        public override void Logon(string userName, string password)
        {
            Name = userName;
            Password = password;
            Logon();
        }

        #endregion
    }
}
