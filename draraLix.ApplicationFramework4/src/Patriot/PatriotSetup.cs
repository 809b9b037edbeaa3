namespace draraLix.ApplicationFramework4.Patriot
{
	using System;
	using System.Collections.Generic;
	using System.Data.Common;
	using draraLix.ApplicationFramework4.Configuration;
	using draraLix.ApplicationFramework4.Resources;
	using draraLix.Data;
	using draraLix.Data.Common;
	using draraLix.Data.Provider;
	using draraLix.Security.Cryptography;
	using log4net;

	/// <summary>
	/// Singleton using an extensible <see cref="PatriotDataLayer"/>.
	/// </summary>
	public class PatriotSetup
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(PatriotSetup));

		#region Properties

		/// <summary>
		/// Moderate lightweight singleton <see cref="PatriotSetup"/>.
		/// </summary>
		public static PatriotSetup Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Whether a <see cref="PatriotSetup"/> has already been created;
		/// </summary>
		public static bool HasInstance
		{
			get
			{
				return (_instance != null);
			}
		}

		/// <summary>
		/// Gets the database Patriot is connected to.
		/// </summary>
		public DatabaseSetup
		Database
		{
			get
			{
				DatabaseSetup dbSetup;
				_databaseList.TryGetValue(DatabaseAlias, out dbSetup);
				return dbSetup;
			}
		}

		internal IList
		<PatriotModuleInfo>
		Modules
		{
			get
			{
				return _modules;
			}
		}
		#endregion Properties

		public PatriotSetup(DatabaseSetupList databaseList)
		{
			_databaseList = databaseList;
			_modules = new List
			<PatriotModuleInfo>();
			_userTypes = new Dictionary
			<string, IList
			<UserType>>();
		}

		internal static void
		CreateInstance(DatabaseSetupList databaseList)
		{
			System.Threading.Interlocked.CompareExchange(ref
			_instance, new
			PatriotSetup
			(databaseList), null);
		}

		/// <summary>
		/// Represents the Key name used in Config file.
		/// </summary>
		public const string
		DefaultDatabaseAlias = "DB_PATRIOT";

		/// <summary>
		/// Gets the Key name used in Config file.
		/// <para/>This value is cached from the <see cref="AppFrameworkSectionGroup"/> instance after application startup.
		/// <para/>Accessing it before hand will return the default value.
		/// </summary>
		public static string DatabaseAlias
		{
            get
            {
                if (_dbAlias == null)
                {
                    var sectionGroup = AppFrameworkSectionGroup.GetGroup();
                    if (sectionGroup != null && sectionGroup.PatriotSection != null)
                    {
                        _dbAlias = sectionGroup.PatriotSection.Database;
                    }

                    if (_dbAlias == null)
                    {
                        // if it's still null take the default value
                        _dbAlias = DefaultDatabaseAlias;
                    }
                }

                return _dbAlias;
            }
            set
            {
                _dbAlias = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="HashAlgorithmType"/> used to hash passwords.
        /// </summary>
		public static HashAlgorithmType PasswordHashAlgorithm
		{
			//we set the default value to Sha1 currently
			get { return HashAlgorithmType.SHA1; }
		}

		/// <summary>
		/// Convenience method
		/// </summary>
		public static CryptographicHash CreatePasswordHash()
		{
			var hash = new CryptographicHash(PasswordHashAlgorithm);
			return hash;
		}

		#region Fields
		private static string _dbAlias = null;

		private static PatriotSetup _instance = null;

		private DatabaseSetupList _databaseList;
		private List
		<PatriotModuleInfo>
		_modules;
		private Dictionary
		<string, IList
		<UserType>>
		_userTypes;

		#endregion Fields

		#region Methods
		public void Initialize()
		{
			var sectionGroup = AppFrameworkSectionGroup.GetGroup();
			var patriotSection = sectionGroup.PatriotSection;
			bool loadUTsForDeniedMods = (patriotSection == null || patriotSection.LoadUserTypesForDeniedModules);
			var dataLayer = new PatriotDataLayer(_databaseList[DatabaseAlias]);
			var modules = dataLayer.LoadModules();
			_modules.Capacity =  modules.Count;
			foreach (var module in modules)
			{
				RemapModule(module); //We're allowing modules to specify hosts, these may not be correct at configuration time
				_modules.Add(module);
				if (!module.IsAllowed)
				{
					_log.InfoFormat(Messages.Patriot_ModuleNotAllowed, module.Name);
				}
				if (module.IsAllowed || loadUTsForDeniedMods)
				{
					if (!string.IsNullOrEmpty(module.DatabaseInfo.Server)
						&& !string.IsNullOrEmpty(module.DatabaseInfo.User)
						&& !string.IsNullOrEmpty(module.DatabaseInfo.Path))
					{
						LoadModuleAuth(module);
					}
				}
			}
		}

		private void RemapModule(PatriotModuleInfo module)
		{
			var appFrameworkSection = AppFrameworkSectionGroup.GetGroup();
			if (appFrameworkSection == null)
				return; //may be in the Designer

			var patriotSection = appFrameworkSection.PatriotSection;
			if (patriotSection == null)
				return; //nothing to remap

			//remap module rules
			module.IsAllowed = patriotSection.ModuleRules.IsModuleAllowed(module.Name);
			//remap hosts
			string currentServer = module.DatabaseInfo.Server;
			module.DatabaseInfo.Server = patriotSection.DatabaseHosts.Replace(module.DatabaseInfo.Server);
			if (!currentServer.Equals(module.DatabaseInfo.Server))
			{
				_log.InfoFormat(Messages.Patriot_DatabaseRemapped
					, module.DatabaseInfo.Alias, module.Name, currentServer, module.DatabaseInfo.Server);
			}

			InsertModuleDatabase(module);
		}

		/// <summary>
		/// pupulates the <see cref="PatriotModuleInfo.DatabaseSetup"/> with the respective value from the database dictionary; 
		/// if no database dictionary containig the alias specified by the module could be found. 
		/// The method will actually insert it into the <see cref="_databaseList"/>. 
		/// </summary>
		/// <param name="module">the modulestructure we want to process</param>
		/// <exception cref="ArgumentException">Raised if any of the required arguments are missing in the config</exception>
		private void InsertModuleDatabase(PatriotModuleInfo module)
		{
			var moduleDatabaseInfo = module.DatabaseInfo;
			if (string.IsNullOrEmpty(moduleDatabaseInfo.Alias))
				throw new ArgumentException(
					string.Format(Messages.PatriotModule_InvalidDatabaseSettings, module.Name), "MODULE_DB_ID");

			// if the alias is the local one, just return
			if (moduleDatabaseInfo.Alias == ".")
				return;

			if (_databaseList.ContainsKey(moduleDatabaseInfo.Alias) == false)
			{
				var databaseSetup = CreateDatabaseSetup(moduleDatabaseInfo);
				_databaseList.Add(databaseSetup);
			}
			else //we already have a definition for the database referred to by the module, the actual setting are overridden by the datalayer
			{
				//So check if they are equal -> internal consistency
				DatabaseInfo definition = null;
				foreach (var testmodule in _modules)
				{
					if (testmodule.DatabaseInfo.Alias == moduleDatabaseInfo.Alias)
					{
						definition = testmodule.DatabaseInfo;
						break;
					}
				}

				if (definition != null)
				{
					if (moduleDatabaseInfo.Equals(definition) == false)
						_log.WarnFormat(Messages.PatriotModule_DatabaseSettingConflict, moduleDatabaseInfo.Alias, module.Name);
				}
			}
			module.DatabaseSetup = _databaseList[moduleDatabaseInfo.Alias];
		}

		/// <summary>
		/// Creates a new <see cref="DatabaseSetup"/> instance based on the provided 
		/// </summary>
		/// <param name="dbInfo">All settings related to building the new DatabaseSetup.</param>
		private static DatabaseSetup CreateDatabaseSetup(DatabaseInfo dbInfo)
		{
			DatabaseType databaseType = DatabaseType.Undefined;
			switch (dbInfo.Type)
			{
				case DatabaseProviderType.MySql:
					databaseType = DatabaseType.MySql;
				break;
				case DatabaseProviderType.SqlServer:
				case DatabaseProviderType.MsSqlCe:
					databaseType = DatabaseType.MsSql;
				break;
				default:
					throw new ArgumentOutOfRangeException(Messages.PatriotModule_InvalidDatabaseType);
			}
			var result = new DatabaseSetup(dbInfo.Alias, databaseType);
			try
			{
				result["Data Source"] = dbInfo.Server;
				result["User ID"] = dbInfo.User;
				result["Password"] = dbInfo.Password;
				result["Charset"] = dbInfo.Charset;
				result["Database"] = dbInfo.Path;
				return result;
			}
			catch
			{
				result.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Gets the efective database name of a given module.
		/// </summary>
		/// <param name="module"></param>
		internal static string GetModuleDatabaseName(PatriotModuleInfo module)
		{
			if (module == null)
				return DatabaseAlias;

			return module.DatabaseInfo.Alias;
		}

		/// <summary>
		/// Loads the authorizations of a module a.k.a. usertypes and form access.
		/// </summary>
		private void LoadModuleAuth(PatriotModuleInfo module)
		{
			var moduleDatabaseName = GetModuleDatabaseName(module);
			var database = _databaseList[moduleDatabaseName == "." ? DatabaseAlias : moduleDatabaseName];
			var dataLayer = new PatriotDataLayer(database);

			using (var conn = dataLayer.OpenConnection())
			{
				if (_userTypes.ContainsKey(moduleDatabaseName) == false)
				{
					_userTypes[moduleDatabaseName] = dataLayer.LoadUserTypes(conn);
				}
				if (module != null)
				{
					module.FormAccessForUserTypes = dataLayer.LoadUserTypeAccessToForms(conn, module.Name);
					module.FormAccessForUsers = dataLayer.LoadUserAccessToForms(conn, module.Name);
				}
			}

			if (module != null)
				module.UserTypes = _userTypes[module.DatabaseInfo.Alias];
		}

		internal IList
		<UserType>
		GetUserTypesForModule(PatriotModuleInfo module)
		{
			string moduleDatabaseName = GetModuleDatabaseName(module);
			return _userTypes[moduleDatabaseName];
		}

		internal PatriotModuleInfo
		FindModuleById(int moduleId)
		{
			return _modules.Find(m => m.Id == moduleId);
		}

		internal IList
		<UserType>
		GetUserTypesForModule(int moduleId)
		{
			var module = FindModuleById(moduleId);
			return GetUserTypesForModule(module);
		}

		internal PatriotModuleInfo
		FindModuleByName(string moduleName)
		{
			return _modules.Find(m => m.Name == moduleName);
		}

		/// <summary>
		/// Gets all <see cref="UserType" />'s for a given module.
		/// </summary>
		/// <param name="moduleName">Case sensitive module name.</param>
		/// <returns>A read only list of <see cref="UserType"/>.</returns>
		internal IList
		<UserType>
		GetUserTypesForModule(string moduleName)
		{
			var module = FindModuleByName(moduleName);
			return GetUserTypesForModule(module);
		}

		/// <exception cref="ArgumentException"></exception>
		public IList
		<UserType>
		GetModuleUserTypes(string module)
		{
			var moduleInfo = FindModuleByName(module);
			if (moduleInfo == null)
			{
				throw new ArgumentException(string.Format(Messages.ModuleManager_ModuleNotFound, module));
			}

			return _userTypes[moduleInfo.DatabaseInfo.Alias];
		}
		#endregion Methods
	}
}
