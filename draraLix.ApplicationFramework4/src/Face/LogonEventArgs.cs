/*
 * Result data for a logon attempt: the outcome, a principal and an error message.
 * LogonFormViewModel passes an empty message on success and on cancellation.
 */
namespace draraLix.ApplicationFramework4.Face
{
        public class LogonEventArgs : System.EventArgs
        {
		public LogonResult LogonResult { get; private set; }

		public draraLix.ApplicationFramework4.Security.Principal.IFrameworkPrincipal NewUser { get; private set; }

		public string ErrorMessage { get; private set; }

		public LogonEventArgs(LogonResult result, draraLix.ApplicationFramework4.Security.Principal.IFrameworkPrincipal user, string errorMessage)
		{
			this.LogonResult = result;
			this.NewUser = user;
			this.ErrorMessage = errorMessage;
		}
        }
}
