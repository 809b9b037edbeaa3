using System;
using System.ComponentModel;

namespace draraLix.ApplicationFramework4.Security.Users {
    #region EventArgs

    /// <summary>
    /// Provides data for the event that signals a change of the active user account and whether subscribers may cancel it.
    /// </summary>
    public class UserChangingEventArgs : CancelEventArgs {

        /// <summary>
        /// Constructs an initialized instance of the <see cref="UserChangingEventArgs"/> class.
        /// </summary>
        /// <param name="user">
        /// The new user account to change to.
        /// </param>
        public UserChangingEventArgs(Principal.IFrameworkPrincipal user) {
            // Cancel comes from CancelEventArgs and starts as false. A subscriber sets it to true
            // to veto the change to this user.
            User = user;
        }

        /// <summary>
        /// Gets the new user account to change to.
        /// </summary>
        /// <value>The "to" user.</value>
        public Principal.IFrameworkPrincipal User {
            // The setter is protected, so only derived argument types can replace the target user
            // after construction.
            get;
            protected set;
        }
    }

    /// <summary>
    /// Provides data for the UserActivated and UserLoggedOff events of the <see cref="IUserManager"/> implementations.
    /// </summary>
    public class UserEventArgs : EventArgs {

        /// <summary>
        /// Assigned only in the constructor. It is null when no user was active before the switch.
        /// </summary>
        private Principal.IFrameworkPrincipal _user ;

        /// <summary>
        /// Gets the user that has been switched away from. May be null.
        /// </summary>
        /// <value>The "from" user.</value>
        public Principal.IFrameworkPrincipal User {
            get { return _user; }
        }

        /// <summary>
        /// Constructs an initialized instance of the <see cref="UserEventArgs"/> class.
        /// </summary>
        /// <param name="user">
        /// The user that has been switched away from.
        /// </param>
        public UserEventArgs(Principal.IFrameworkPrincipal user) {
            _user = user;
        }
    }

    #endregion
}
