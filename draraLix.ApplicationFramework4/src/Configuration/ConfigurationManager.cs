/*
 * Public face of the framework configuration. It owns a ConfigurationCollection and raises
 * LoadingConfiguration for each loaded level after LoadAll, and SavingConfiguration for each level
 * before SaveAll writes the files. It also loads the Authenticated level whenever a user logs on
 * after the initial load. GetConfiguration and MatchesPersistenceLevel turn a
 * ConfigurationPersistence value into a ConfigurationLevel. Auto logon credentials are serialized,
 * encrypted with Windows DPAPI for the current user using the application name as entropy, and
 * kept as a binary value in the current user's registry under Software plus the configuration base
 * path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using draraLix.ApplicationFramework4.Security.Users;
using log4net;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Configuration
{
    public sealed class ConfigurationManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(ConfigurationManager));



        private const string AutoLogonRegValueName = "AutoLogon";

        private IAppFramework _appFramework;
        private ConfigurationCollection _configurations;
        /// <summary>
        /// Exposed as the live list, so callers add or remove pages directly; nothing in this class
        /// reads it.
        /// </summary>
        private List<IConfigurationPage> _configurationPages = new List<IConfigurationPage>();

        /// <summary>
        /// Forwarded to the collection. Set it before LoadAll, which computes it only when null;
        /// the registry path is built from it too.
        /// </summary>
        public string ConfigBasePath
        {
            get
            {
                return _configurations.ConfigBasePath;
            }
            set
            {
                _configurations.ConfigBasePath = value;
            }
        }

        public bool UseApplicationVersion
        {
            get
            {
                return _configurations.UseApplicationVersion;
            }
            set
            {
                _configurations.UseApplicationVersion = value;
            }
        }

        public ConfigurationCollection Configurations
        {
            get { return _configurations; }
        }

        public List<IConfigurationPage> ConfigurationPages
        {
            get
            {
                return _configurationPages;
            }
        }

        public ConfigurationManager(IAppFramework appFramework)
        {
            _appFramework = appFramework;
            _configurations = new ConfigurationCollection(appFramework);
            // Users log on after LoadAll, so their level is loaded when they do.
            appFramework.UserManager.UserLoggedOn += (sender, e) =>
            {
                // Returns false before LoadAll, in which case no event fires now; LoadAll raises
                // the Authenticated event itself later.
                if (_configurations.LoadAuthenticated())
                {
                    OnLoadingConfiguration(ConfigurationLevel.Authenticated);
                }
            };
        }

        internal void LoadAll()
        {
            _configurations.LoadAll();
            // Levels run from Global to Authenticated. The Authenticated event is skipped when no
            // user was logged on, because its slot is null.
            OnLoadingConfiguration(ConfigurationLevel.Global);
            OnLoadingConfiguration(ConfigurationLevel.Anonymous);
            OnLoadingConfiguration(ConfigurationLevel.Authenticated);
        }

        internal void SaveAll()
        {
            // Handlers run in reverse order before any file is written, so the values they store
            // are part of the save.
            OnSavingConfiguration(ConfigurationLevel.Authenticated);
            OnSavingConfiguration(ConfigurationLevel.Anonymous);
            OnSavingConfiguration(ConfigurationLevel.Global);
            _configurations.SaveAll();
        }

        public System.Configuration.Configuration GetConfiguration(ConfigurationPersistence persistence, ConfigurationLevel defaultLevel)
        {
            if (persistence == ConfigurationPersistence.None)
            {
                return null;
            }

            // Default is replaced by defaultLevel, and any other value is cast by number to a
            // level, so ConfigurationPersistence members must share their numeric values with
            // ConfigurationLevel. For example, Default with defaultLevel Anonymous returns the
            // Anonymous configuration, while None returns null.
            ConfigurationLevel level = (ConfigurationLevel)((persistence == ConfigurationPersistence.Default) ? (ConfigurationPersistence)defaultLevel : persistence);
            return _configurations[level];
        }

        public static bool MatchesPersistenceLevel(ConfigurationLevel levelToMatchAgainst, ConfigurationPersistence persistence, ConfigurationLevel defaultLevel)
        {
            if (persistence == ConfigurationPersistence.None)
            {
                return false;
            }

            ConfigurationLevel level = (ConfigurationLevel)((persistence == ConfigurationPersistence.Default) ? (ConfigurationPersistence)defaultLevel : persistence);
            return (level == levelToMatchAgainst);
        }

        public string GetConfigurationFilePath(ConfigurationLevel level, string fileName)
        {
            // The directory is created if missing, so the caller can write the file straight away.
            // The Authenticated level throws ArgumentException while nobody is logged on.
            var path = _configurations.GetConfigurationFilePath(level, fileName, null);
            var directory = Path.GetDirectoryName(path);
            Directory.CreateDirectory(directory);
            return path;
        }

        private string GetAppRegPath()
        {
            // While ConfigBasePath is null, the concatenation yields just "Software\".
            var path = "Software\\" + ConfigBasePath;
            return path;
        }

        private byte[] GetProtectionEntropy()
        {
            // Use the name of the app as the protection entropy data for this application
            // This will make it difficult for other random apps to retrieve the stored
            // credentials.  Of course, someone could str the exe to find it, too...
            byte[] entropy = Encoding.UTF8.GetBytes(_appFramework.ApplicationName);
            // Changing ApplicationName makes previously stored credentials undecryptable, since
            // Unprotect needs the same entropy.
            return entropy;
        }

        internal UserCredentials GetAutoLogonCredentials()
        {
            using (var appKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GetAppRegPath()))
            {
                // The value is looked up by name first, so a missing key or value returns the
                // default credentials instead of throwing. A value of any non-binary kind is
                // ignored the same way.
                if (appKey != null && Array.IndexOf(appKey.GetValueNames(), AutoLogonRegValueName) >= 0)
                {
                    var valueKind = appKey.GetValueKind(AutoLogonRegValueName);
                    if (valueKind == Microsoft.Win32.RegistryValueKind.Binary)
                    {
                        var protectedData = (byte[])appKey.GetValue(AutoLogonRegValueName);
                        // Only the same Windows user can decrypt. A failure throws
                        // CryptographicException, which is not caught here.
                        var data = ProtectedData.Unprotect(protectedData, GetProtectionEntropy(), DataProtectionScope.CurrentUser);
                        return UserCredentials.Deserialize(data);
                    }
                }
            }
            return default(UserCredentials);
        }

        public void SaveAutoLogonCredentials(string userName, string password)
        {
            try
            {
                var credentials = new UserCredentials(userName, password);
                var bytes = credentials.Serialize();
                var protectedData = ProtectedData.Protect(bytes, GetProtectionEntropy(), DataProtectionScope.CurrentUser);
                // CreateSubKey opens the key writable, creating it first if needed; any failure is
                // logged and rethrown.
                using (var appKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(GetAppRegPath()))
                {
                    appKey.SetValue(AutoLogonRegValueName, protectedData, Microsoft.Win32.RegistryValueKind.Binary);
                }
            }
            catch (Exception ex)
            {
                _log.Error(Messages.ConfigurationManager_SaveAutoLogonCredentialsFailed, ex);
                throw;
            }
        }

        public void ClearAutoLogonCredentials()
        {
            using (var appKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GetAppRegPath(), true))
            {
                if (appKey != null)
                {
                    // The key is opened writable. A missing key or value is not an error, since
                    // DeleteValue is told not to throw.
                    appKey.DeleteValue(AutoLogonRegValueName, false);
                }
            }
        }

        public event EventHandler<ConfigurationEventArgs> LoadingConfiguration;

        private void OnLoadingConfiguration(ConfigurationLevel level)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            EventHandler<ConfigurationEventArgs> LoadingConfigurationHandler = LoadingConfiguration;
            if (LoadingConfigurationHandler != null)
            {
                System.Configuration.Configuration config = _configurations[level];
                if (config != null)
                {
                    LoadingConfigurationHandler(this, new ConfigurationEventArgs(config, level));
                }
            }
        }

        public event EventHandler<ConfigurationEventArgs> SavingConfiguration;

        private void OnSavingConfiguration(ConfigurationLevel level)
        {
            EventHandler<ConfigurationEventArgs> SavingConfigurationHandler = SavingConfiguration;
            if (SavingConfigurationHandler != null)
            {
                System.Configuration.Configuration config = _configurations[level];
                if (config != null)
                {
                    SavingConfigurationHandler(this, new ConfigurationEventArgs(config, level));
                }
            }
        }
    }
}
