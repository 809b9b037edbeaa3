/*
 * View model for a logon form. It exposes bindable properties that raise PropertyChanged on every
 * set. At construction it reads the default user and the user-selection setting from
 * configuration. Logon starts the user manager's Begin/End asynchronous call and reports each
 * outcome through LogonFinished. A call that completes synchronously is ended in BeginLogon and
 * one that completes asynchronously in LogonCallback, so EndLogon runs once per attempt.
 */
using System;
using System.ComponentModel;

using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Security.Principal;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.ApplicationFramework4.Configuration;

using AppResources = draraLix.ApplicationFramework4.Resources.Messages;

namespace draraLix.ApplicationFramework4.Face
{
	public class LogonFormViewModel : INotifyPropertyChanged
	{
		private IAppFramework _appFramework;

		private bool _logonInProgress;
		private bool _cancelled;

		private LogonOption _logonOption;

		private string _name;
		private string _password;
		private char _passwordChar = '•'; // aka Bullet

		private bool _autoLogonDesired;

		private string _initialErrorMessage;
		private string _caption;

		protected IAppFramework AppFramework
		{
			get { return this._appFramework; }
		}

		public bool LogonInProgress
		{
			get { return this._logonInProgress; }

			protected set
			{
				this._logonInProgress = value;
				this.OnPropertyChanged("LogonInProgress");
			}
		}

		public bool Cancelled
		{
			get { return this._cancelled; }

			protected set
			{
				this._cancelled = value;
				this.OnPropertyChanged("Cancelled");
			}
		}

		public LogonOption LogonOption
		{
			get { return this._logonOption; }

			protected set
			{
				this._logonOption = value;
				this.OnPropertyChanged("LogonOption");
			}
		}

		public string Name
		{
			get { return this._name; }

			set
			{
				this._name = value;
				this.OnPropertyChanged("Name");
			}
		}

		public string Password
		{
			get { return this._password; }

			set
			{
				this._password = value;
				this.OnPropertyChanged("Password");
			}
		}

		public bool AutoLogonDesired
		{
			get { return this._autoLogonDesired; }

			set
			{
				this._autoLogonDesired = value;
				this.OnPropertyChanged("AutoLogonDesired");
			}
		}

		public virtual bool AllowAutoLogon
		{
			get { return (this._appFramework.UserManager.AutoLogonOption != AutoLogonOption.Disabled); }
		}

		public virtual char PasswordChar
		{
			get { return this._passwordChar; }

			protected set
			{
				this._passwordChar = value;
				this.OnPropertyChanged("PasswordChar");
			}
		}

		public virtual string InitialErrorMessage
		{
			get { return this._initialErrorMessage; }

			set
			{
				this._initialErrorMessage = value;
				this.OnPropertyChanged("InitialErrorMessage");
			}
		}

		public virtual string Caption
		{
			get { return this._caption; }

			set
			{
				this._caption = value;
				this.OnPropertyChanged("Caption");
			}
		}

		public event EventHandler<LogonEventArgs> LogonFinished;


		protected virtual void OnLogonFinished(LogonResult result, IFrameworkPrincipal user, string errorMessage)
		{
			if (this.LogonFinished != null)
			{
				this.LogonFinished(this, new LogonEventArgs(result, user, errorMessage));
			}
		}

		public LogonFormViewModel(IAppFramework framework)
		{
			//Set login setting from appsettings
			this._appFramework = framework;

			DefaultUser defaultUser = null;
			// Defaults used when configuration has no logon section: selection allowed and no
			// default user.
			bool allowUserSelection = true;

			//Load configuration file
			var appFrameworkSection = AppFrameworkSectionGroup.GetGroup();
			
			//Build the loginoption
			if (appFrameworkSection.LogonFormSection != null)
			{
				allowUserSelection = appFrameworkSection.LogonFormSection.AllowUserSelection;

				defaultUser = new DefaultUser
				{
					Name = appFrameworkSection.LogonFormSection.DefaultUserName,
					Password = appFrameworkSection.LogonFormSection.DefaultUserPassword
				};
			}

			this.LogonOption = new LogonOption
			{
				DefaultUser = defaultUser,
				AllowUserSelection = allowUserSelection
			};

		}

		public virtual void Logon()
		{
			this.BeginLogon();
		}

		public virtual void Logon(string userName, string password)
		{
			this.Name = userName;
			this.Password = password;
			this.Logon();
		}

		public virtual void CancelLogon()
		{
			if (this.LogonInProgress)
			{
				// This only sets a flag; the running user-manager call is not stopped, and the
				// flag is read when the call ends.
				this.Cancelled = true;
			}
		}

		private void BeginLogon()
		{
			this.LogonInProgress = true;
			this.Cancelled = false;

			// The view model passes itself as the async state object.
			IAsyncResult asyncResult = this._appFramework.UserManager.BeginLogon(this.Name, this.Password, new AsyncCallback(this.LogonCallback), this);
			// A synchronously completed call is ended here, since the callback ends only an
			// asynchronous completion.
			if (asyncResult.CompletedSynchronously)
			{
				this.EndLogon(asyncResult);
			}
		}

		private void EndLogon(IAsyncResult result)
		{
			// Cleared before the result is read, so the form is no longer busy by the time any
			// LogonFinished handler runs.
			this.LogonInProgress = false;

			try
			{
				IFrameworkPrincipal principal = this._appFramework.UserManager.EndLogon(result);
				if (principal != null)
				{
					// On success the event carries no principal and an empty message.
					this.OnLogonFinished(LogonResult.Success, null, String.Empty);

					if (this.AutoLogonDesired)
					{
						// Credentials are stored only after a successful logon and only when the
						// user asked for automatic logon.
						this._appFramework.ConfigurationManager.SaveAutoLogonCredentials(this.Name, this.Password);
					}
				}
				else
				{
					// A null principal without an exception is reported as a wrong user name or
					// password.
					this.OnLogonFinished(LogonResult.Error, null, AppResources.LogonFormViewModel_WrongUserNameOrPassword);
				}
			}
			catch (System.Exception ex)
			{
				this.OnLogonFinished(LogonResult.Error, null, ex.Message);
			}

			// Cancellation is raised as a second LogonFinished after the success or error event,
			// so handlers can get two events for one attempt.
			if (this.Cancelled)
			{
				this.OnLogonFinished(LogonResult.Cancelled, null, String.Empty);
			}
		}

		private void LogonCallback(IAsyncResult result)
		{
			// Synchronous completions were already ended in BeginLogon.
			if (result.CompletedSynchronously)
			{
				return;
			}

			this.EndLogon(result);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			var eh = this.PropertyChanged;
			if (eh != null)
				eh(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
