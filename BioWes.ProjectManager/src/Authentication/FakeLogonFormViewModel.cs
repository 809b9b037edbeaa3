using System;
using System.Diagnostics;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4;

namespace BioWes.ProjectManager.Authentication
{
    /// <summary>
    /// Provides fake logon view model.
    /// In fact, no logon is required while working with the Project Manager.
    /// Hence this class implements dummy operation.
    /// </summary>
    internal class FakeLogonFormViewModel : LogonFormViewModel
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of the FakeLogonFormViewModel class.
        /// </summary>
        public FakeLogonFormViewModel()
            : base(null)
        {
        }

        #endregion

        #region Logon

        /// <summary>
        /// Begins asynchronous logon.
        /// </summary>
        private void BeginLogon()
        {
            // Sets the in-progress flag and clears cancellation before EndLogon, whose debug
            // assertions require exactly this state.
            LogonInProgress = true;
            Cancelled = false;

            // Logon completes synchronously, so OnLogonFinished fires before Logon returns.
            EndLogon();
        }

        /// <summary>
        /// Ends asynchronous logon.
        /// </summary>
        private void EndLogon()
        {
            Debug.Assert(LogonInProgress);
            Debug.Assert(!Cancelled);

            // The flag is cleared before the finished notification so handlers see logon as no
            // longer running.
            LogonInProgress = false;
            // Always reports success with an empty message, whatever name or password was given.
            OnLogonFinished(LogonResult.Success, null, String.Empty);
        }

        /// <summary>
        /// Gets the value indicating whether the auto logon feature is enabled.
        /// </summary>
        public override bool AllowAutoLogon
        {
            // Auto logon stays off, so logon only runs when Logon is called.
            get { return false; }
        }

        /// <summary>
        /// Performs login.
        /// </summary>
        public override void Logon()
        {
            BeginLogon();
        }

        /// <summary>
        /// Performs login.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The user password.</param>
        public override void Logon(string userName, string password)
        {
            // Credentials are stored but never checked.
            Name = userName;
            Password = password;

            Logon();
        }

        #endregion
    }
}
