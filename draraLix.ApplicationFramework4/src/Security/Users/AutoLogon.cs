using System;

namespace draraLix.ApplicationFramework4.Security.Users {
    /// <summary>
    /// Specifies the states an auto logon operation can have.
    /// </summary>
    public enum AutoLogonOperationState {
        Begin,
        NoCredentials,
        Failed,
        Successful,
        EndFailed = Failed,
        EndSucceeded = Successful
    }

    #region EventArgs

    /// <summary>
    /// Provides data for the OnAutoLogon events of the <see cref="IUserManager"/> implementations.
    /// </summary>
    public class AutoLogonEventArgs : EventArgs {

        /// <summary>
        /// Constructs an initialized instance of the <see cref="AutoLogonEventArgs"/> class.
        /// </summary>
        /// <param name="state">The state of the auto logon operation.</param>
        public AutoLogonEventArgs(AutoLogonOperationState state) {
            // State has a private setter, so this constructor is the only place the state is
            // assigned.
            State = state;
        }

        /// <summary>
        /// Gets or sets an object that describes the context of an auto logon operation.
        /// </summary>
        public object Context {
            // Not set by the constructor, so Context is null until a caller assigns it.
            get;
            set;
        }

        /// <summary>
        /// Gets the state of the auto logon operation.
        /// </summary>
        /// <value>The current auto logon state.</value>
        public AutoLogonOperationState State {
            get;
            private set;
        }
    }

    #endregion
}
