/*
 * Represents one Patriot user whose fields a data layer fills through the internal Load* methods
 * and callers read through properties. Public setters and the administrative methods demand the
 * "User Manager" role; reads and ChangePassword do not. Persistence builds a PatriotDataLayer over
 * the bound DatabaseSetup, and Save and SavePrivate throw NotSupportedException when none is
 * bound. Module rights come from the user's ModuleAccess entries: the stored role number for a
 * module id is mapped to a UserType taken from PatriotSetup.Instance. The password is held only as
 * a hash made by PatriotSetup.CreatePasswordHash.
 */
namespace draraLix.ApplicationFramework4.Patriot
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security;
	using System.Security.Permissions;
	using System.Security.Principal;
	using draraLix.ApplicationFramework4.Resources;
	using draraLix.ApplicationFramework4.Security.Principal;
	using draraLix.ComponentModel;
	using draraLix.Data.Common;
	using draraLix.Security.Cryptography;

	/// <summary>
	/// An instance of this class represents a patriot user.
	/// </summary>
	public class
	PatriotIdentity
		: IFrameworkIdentity
		, IIdentity
		, IFormattable
		, IUniqueId
	{

		private const string AuthenticationTypeName = "Patriot";

		/// <summary>
		/// Null for identities built by the userId-only or userName-only constructors, so OnLogon,
		/// Save and a successful ChangePassword on those throw NotSupportedException.
		/// </summary>
		private DatabaseSetup _databaseSetup;

		/// <summary>
		/// Gets the <see cref="DatabaseSetup"/> to which this instance is bound.
		/// </summary>
		protected internal DatabaseSetup DatabaseSetup
		{
			get { return _databaseSetup; }
		}

		#region Id
		private int _id;

		/// <summary>
		/// user id in the Patriot user table.
		/// </summary>
		public int Id
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// Load* methods write the backing field directly and skip the User Manager demand that the
		/// public setters carry. Id has no public setter, so after construction this is the only
		/// way to change it.
		/// </summary>
		internal void
		LoadId(int id)
		{
			_id = id;
		}
		#endregion Id

		#region Password
		private CryptographicHash _password;

		/// <summary>
		/// The hash of the user's password.
		/// </summary>
		public CryptographicHash
		Password
		{
			get
			{
				return _password;
			}
		}

		internal void
		LoadPassword(CryptographicHash hash)
		{
			_password = hash;
		}
		#endregion Password

		#region Email
		private string _email;

		/// <summary>
		/// Email address of the Patriot user.
		/// </summary>
		public
		string
		Email
		{
			get
			{
				return _email;
			}
			// The PrincipalPermission demand checks the current thread principal for the "User
			// Manager" role on every set and throws SecurityException if the role is missing. The
			// getter has no demand.
			[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
			set
			{
				_email = value;
			}
		}

		internal
		void
		LoadEmail(string s)
		{
			_email = s;
		}
		#endregion Email

		#region PhoneNo
		private string _phoneNo;

		/// <summary>
		/// PhoneNumber of the Patriot user.
		/// </summary>
		public
		string
		PhoneNo
		{
			get
			{
				return _phoneNo;
			}
			[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
			set
			{
				_phoneNo = value;
			}
		}

		internal
		void
		LoadPhoneNo(string s)
		{
			_phoneNo = s;
		}
		#endregion PhoneNo

		#region CellPhoneNo
		private string _cellPhoneNo;

		/// <summary>
		/// CellPhoneNumber of the Patriot user.
		/// </summary>
		public
		string
		CellPhoneNo
		{
			get
			{
				return _cellPhoneNo;
			}
			[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
			set
			{
				_cellPhoneNo = value;
			}
		}

		internal
		void
		LoadCellPhoneNo(string s)
		{
			_cellPhoneNo = s;
		}
		#endregion CellPhoneNo

		#region Blocked
		private bool _blocked;

		/// <summary>
		/// Gets or sets a value indicating whether this user is blocked.
		/// </summary>
		public
		bool
		Blocked
		{
			get
			{
				return _blocked;
			}
			[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
			set
			{
				_blocked = value;
			}
		}

		internal
		void
		LoadBlocked(bool b)
		{
			_blocked = b;
		}
		#endregion Blocked

		#region LastLogonDate
		private DateTime _lastLogonDate;

		/// <summary>
		/// Gets when the user logged last time.
		/// </summary>
		public
		DateTime
		LastLogonDate
		{
			get
			{
				return _lastLogonDate;
			}
		}
		
		internal void
		LoadLastLogonDate(DateTime d)
		{
			_lastLogonDate = d;
		}
		#endregion LastLogonDate

		#region LastLogonAddress
		private string _lastLogonAddress;

		/// <summary>
		/// Gets the last ip address the user logged from.
		/// </summary>
		public
		string
		LastLogonAddress
		{
			get
			{
				return _lastLogonAddress;
			}
		}

		internal
		void
		LoadLastLogonAddress(string s)
		{
			_lastLogonAddress = s;
		}
		#endregion LastLogonAddress

		#region ModuleAccess
		/// <summary>
		/// The database-bound constructors start this as an empty list. Nothing in this class adds
		/// to it; SetModuleAccess writes only to the database.
		/// </summary>
		private IList
		<ModuleAccess>
		_moduleAccess;

		/// <summary>
		/// Gets all modules this user has access too.
		/// </summary>
		internal IList
		<ModuleAccess>
		ModuleAccess
		{
			get
			{
				return _moduleAccess;
			}
		}

		/// <summary>
		/// Gets the user role based by a given module.
		/// </summary>
		/// <param name="moduleId">Internal(Patriot database) module identifier.</param>
		internal int GetRoleForModule(int moduleId)
		{
			// Linear scan in which the first entry with a matching ModuleId wins, so if one module
			// has duplicate entries the earliest one decides. For example, a user with entries for
			// modules 3 and 7 who is asked about module 5 gets 0.
			foreach (var moduleAccess in _moduleAccess)
			{
				if (moduleAccess.ModuleId == moduleId)
					return moduleAccess.UserType;
			}
			// GetModuleAccessCore then looks up this 0 among the module's UserTypes, and it
			// returns null if no UserType has Id 0.
			return 0; //Roles.None
		}
		#endregion ModuleAccess

		#region FirstName
		private string _firstName;
		/// <summary>
		/// Gets the user's first name.
		/// </summary>
		public virtual string FirstName
		{
			get
			{
				return _firstName;
			}
			[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
			set
			{
				_firstName = value;
			}
		}

		internal
		void
		LoadFirstName(string s)
		{
			_firstName = s;
		}
		#endregion FirstName

		#region LastName
		private string _lastName;

		/// <summary>
		/// Gets the user's last name.
		/// </summary>
		public virtual string LastName
		{
			get
			{
				return _lastName;
			}
			[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
			set
			{
				_lastName = value;
			}
		}

		internal
		void
		LoadLastName(string s)
		{
			_lastName = s;
		}
		#endregion LastName

		#region InsertDate
		private DateTime _insertDate;
		/// <summary>
		/// Get the date the users permission was inserted into Patriot.
		/// </summary>
		public virtual DateTime InsertDate
		{
			get
			{
				return _insertDate;
			}
			[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
			set
			{
				_insertDate = value;
			}
		}

		internal void
		LoadInsertDate(DateTime d)
		{
			_insertDate = d;
		}
		#endregion InsertDate

		#region AuthenticationType
		/// <summary>
		/// Gets the type of authentication used.
		/// </summary>
		public
		string AuthenticationType { get { return AuthenticationTypeName; } }
		#endregion AuthenticationType

		#region IsAuthenticated
		/// <summary>
		/// Gets whether or not this user is authenticated.
		/// </summary>
		public
		bool IsAuthenticated { get { return true; } }
		#endregion IsAuthenticated

		#region Username/Name
		private string _name;
		/// <summary>
		/// Gets the name of the current user.
		/// </summary>
		public
		string Name { get { return _name; } }

		internal void LoadName(string s)
		{
			_name = s;
		}
		#endregion Username/Name

		#region Event - On

		internal
		void
		OnLogon()
		{
			// Local time, as the constructors use for the insert date. SavePrivate persists it
			// without the role demand, so an ordinary user's logon still updates their own record.
			_lastLogonDate = DateTime.Now;
			SavePrivate();
		}
		#endregion Event - On

		#region Event - Off

		internal
		void
		OnLogoff()
		{
		}
		#endregion Event - Off

		#region Save / Update

		/// <summary>
		/// Same body as Save but without the User Manager demand, which lets OnLogon and
		/// ChangePassword persist a user's own record.
		/// </summary>
		private void SavePrivate()
		{
			if (_databaseSetup == null)
				throw new NotSupportedException();

			var dataLayer = new PatriotDataLayer(_databaseSetup);
			dataLayer.SaveUserInfo(this);
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
		public void Save()
		{
			if (_databaseSetup == null)
				throw new NotSupportedException();

			var dataLayer = new PatriotDataLayer(_databaseSetup);
			dataLayer.SaveUserInfo(this);
		}
		#endregion Save / Update

		#region Additional functionality
		[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
		public void AssignName(string name)
		{
			// The name can be set only once, so identities constructed with a user name or given
			// one by LoadName reject the call. This check runs before argument validation, so a
			// second call with a blank name still reports "already assigned".
			if (_name != null)
				throw new InvalidOperationException(Messages.PatriotIdentity_NameAlreadyAssigned);

			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentException(Messages.UserManager_NameEmpty);
			_name = name;
		}
		
		/// <summary>
		/// Each call builds a new hash object with PatriotSetup.PasswordHashAlgorithm and replaces
		/// the stored reference rather than mutating the old hash.
		/// </summary>
		private void SetPassword(string password)
		{
			var hash = PatriotSetup.CreatePasswordHash();
			hash.ComputeHash(password);
			_password = hash;
		}

		/// <summary>
		/// Changes the password after verifying the current one.
		/// </summary>
		/// <param name="oldPassword"></param>
		/// <param name="newPassword"></param>
		public void ChangePassword(string oldPassword, string newPassword)
		{
			// Hashes the supplied old password the same way and compares it with the stored hash
			// through Equals. On a mismatch it throws SecurityException and nothing changes. On a
			// match the new hash is set and saved at once.
			var hash = PatriotSetup.CreatePasswordHash();
			hash.ComputeHash(oldPassword);

			if (hash.Equals(_password))
			{
				SetPassword(newPassword);
				SavePrivate();
			}
			else
			{
				throw new SecurityException(Messages.PatriotIdentity_PasswordMismatchException);
			}
		}

		/// <summary>
		/// Every user is able to change his own password, administrators can force password changes.
		/// </summary>
		/// <param name="newPassword"></param>
		[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
		public void ForcePassword(string newPassword)
		{
			// Changes only the in-memory hash. Unlike ChangePassword, nothing reaches the database
			// until Save is called.
			SetPassword(newPassword);
		}

		private void SetModuleAccessCore(PatriotModuleInfo module, UserType userType)
		{
			// Builds one access row from this user's Id, the module Id and the UserType Id
			// narrowed to short, then saves it straight away. The cached ModuleAccess list is not
			// touched, so GetModuleAccess on this instance keeps reflecting the entries loaded
			// earlier.
			var newModuleAccess = new ModuleAccess();
			newModuleAccess.UserType = (short)userType.Id;
			newModuleAccess.ModuleId = module.Id;
			newModuleAccess.UserId = _id;

			var dataLayer = new PatriotDataLayer(_databaseSetup);
			dataLayer.SaveModuleAccess(newModuleAccess);
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
		public void SetModuleAccess(string module, UserType userType)
		{
			// The lookup is an exact, case-sensitive name match over PatriotSetup's module list.
			// An unknown name throws ArgumentException before anything is written.
			var moduleInfo = PatriotSetup.Instance.FindModuleByName(module);
			if (moduleInfo == null)
			{
				throw new ArgumentException(string.Format(Messages.ModuleManager_ModuleNotFound, module));
			}
			SetModuleAccessCore(moduleInfo, userType);
		}

		[PrincipalPermission(SecurityAction.Demand, Role = "User Manager")]
		public void SetModuleAccess(int moduleId, UserType userType)
		{
			var module = PatriotSetup.Instance.FindModuleById(moduleId);
			if (module == null)
			{
				throw new ArgumentException(string.Format(Messages.ModuleManager_ModuleNotFound, moduleId));
			}
			SetModuleAccessCore(module, userType);
		}

		private UserType GetModuleAccessCore(PatriotModuleInfo module)
		{
			// Example: a stored role of 2 for module 4 selects the UserType with Id 2 from the
			// user types of the module's database, and FirstOrDefault gives null if there is none.
			// GetUserTypesForModule indexes a dictionary by database alias, so it throws
			// KeyNotFoundException if that alias's user types were never loaded.
			var roleInModule = GetRoleForModule(module.Id);
			return
				PatriotSetup.Instance.GetUserTypesForModule(module)
					.Where(ut => ut.Id == roleInModule)
					.FirstOrDefault();
		}

		public UserType GetModuleAccess(string module)
		{
			var moduleInfo = PatriotSetup.Instance.FindModuleByName(module);
			if (moduleInfo == null)
			{
				throw new ArgumentException(string.Format(Messages.ModuleManager_ModuleNotFound, module));
			}

			return GetModuleAccessCore(moduleInfo);
		}

		public UserType GetModuleAccess(int moduleId)
		{
			var module = PatriotSetup.Instance.FindModuleById(moduleId);
			if (module == null)
			{
				throw new ArgumentException(string.Format(Messages.ModuleManager_ModuleNotFound, moduleId));
			}

			return GetModuleAccessCore(module);
		}
		#endregion Additional functionality

		#region Construction
		#region Creation of the user
		/// <summary>
		/// Constructor for a new user. The insert and last-logon dates both start at the same
		/// "now", the access list starts empty and the password is hashed immediately. Id stays 0
		/// until LoadId sets it.
		/// </summary>
		internal PatriotIdentity(DatabaseSetup database, string userName, string password)
		{
			_databaseSetup = database;
			_name = userName;

			_insertDate = DateTime.Now;
			_lastLogonDate = _insertDate;
			_moduleAccess = new List
			<ModuleAccess>();

			//insert password
			SetPassword(password);
		}
		#endregion Creation of the user

		#region Usage of attributes
		internal PatriotIdentity(DatabaseSetup database)
		{
			_databaseSetup = database;

			_insertDate = DateTime.Now;
			_lastLogonDate = _insertDate;
			_moduleAccess = new List
			<ModuleAccess>();
		}
		#endregion Usage of attributes

		#region Construction from userid
		/// <summary>
		/// Sets only the Id, leaving the database, the access list, the dates and the password at
		/// their defaults.
		/// </summary>
		internal PatriotIdentity(int userId)
		{
			_id = userId;
		}
		#endregion Construction from userid

		#region Construction from username
		internal PatriotIdentity(string userName)
		{
			_name = userName;
		}
		#endregion Construction from username

		#region Internal Construction
		internal PatriotIdentity(DatabaseSetup database, int userId)
		{
			_databaseSetup = database;
			
			_id = userId;
			_moduleAccess = new List
			<ModuleAccess>();
		}
		#endregion Internal Construction
		#endregion Construction

		public override string ToString()
		{
			// Falls back to the numeric Id when no name is set, so an unnamed user with Id 42
			// prints "42".
			return _name ?? _id.ToString();
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			string result = null;
			// A null format behaves like ToString(). formatProvider is never used, and format
			// letters are matched case-insensitively, so "fl" equals "FL".
			if (format == null)
			{
				result = _name ?? _id.ToString();
			}
			else
			{
				switch (format.ToUpperInvariant())
				{
					case "N":
						result = _name;
						break;
					case "F":
						result = _firstName;
						break;
					case "L":
						result = _lastName;
						break;
					// Produces "First Last". The space is added only when both parts are present:
					// first "Ann" with last null gives "Ann", and first null with last "Lee" gives
					// "Lee".
					case "FL":
						result = _firstName ?? String.Empty;
						if (string.IsNullOrEmpty(_lastName) == false)
						{
							if (String.Empty.Equals(result) == false)
								result += " ";
							result += _lastName;
						}
						break;
					// Produces "Last, First", for example "Lee, Ann". The comma is added only when
					// both parts exist, so first "Ann" alone gives "Ann".
					case "FA":
						result = _lastName ?? string.Empty;
						if (string.IsNullOrEmpty(_firstName) == false)
						{
							if (String.Empty.Equals(result) == false)
								result += ", ";
							result += _firstName;
						}
						break;
					default:
						throw new FormatException(string.Format(Messages.PatriotIdentity_InvalidFormatString
							, format));
				}
			}
			// N, F and L can yield null, which becomes an empty string here. Only the null format
			// falls back to the Id.
			return result ?? string.Empty;
		}

		/// <summary>
		/// Boxes the int Id, so every identity that has not yet been given an Id reports the same
		/// value, 0.
		/// </summary>
		public object UniqueId
		{
			get { return _id; }
		}
	}
}
