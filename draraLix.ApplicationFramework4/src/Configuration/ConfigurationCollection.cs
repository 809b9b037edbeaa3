/*
 * Loads and saves the three framework.config files behind the configuration levels. Global lives
 * under the common application data folder, Anonymous under the user's application data folder,
 * and Authenticated beside it with a file name that carries the logged-on user's authentication
 * type and name. LoadAll first fixes the base path, then fills one slot per level, filling the
 * Authenticated slot only while a user is logged on. LoadAuthenticated fills that slot later, and
 * SaveAll writes every loaded slot back. Each file is opened as a mapped exe configuration, so the
 * level files stay separate from the application's own config file.
 */
using System;
using System.Configuration;
using System.IO;

using draraLix.ApplicationFramework4.Configuration;
using draraLix.ApplicationFramework4.Security.Principal;

namespace draraLix.ApplicationFramework4.Configuration
{
    public sealed class ConfigurationCollection
    {
        private const string _configFileName = "framework.config";

        private IAppFramework _appFramework;
        private string _configBasePath;

        /// <summary>
        /// Slots 0, 1 and 2 hold Global, Anonymous and Authenticated as LoadAll fills them. The
        /// indexer casts the level to int, so those enum values must convert to 0, 1 and 2.
        /// </summary>
        System.Configuration.Configuration[] _configurations = new System.Configuration.Configuration[3];

        public System.Configuration.Configuration this[ConfigurationLevel level]
        {
            get
            {
                return _configurations[(int)level];
            }
        }

        internal string ConfigBasePath
        {
            get { return _configBasePath; }
            set { _configBasePath = value; }
        }

        /// <summary>
        /// Read only by LoadAll, and only while ConfigBasePath is still null; changing it after the
        /// base path is fixed has no effect.
        /// </summary>
        internal bool UseApplicationVersion
        {
            get;
            set;
        }

        internal ConfigurationCollection(IAppFramework appFramework)
        {
            _appFramework = appFramework;
        }

        internal void LoadAll()
        {
            // A base path set beforehand is kept. Otherwise it is computed once: company "C", name
            // "A" and version "1.0" give "C\A\1.0", while an empty version gives "C\A".
            if (_configBasePath == null)
            {
                if (UseApplicationVersion && !String.IsNullOrEmpty(_appFramework.ApplicationVersion))
                {
                    _configBasePath = Path.Combine(_appFramework.CompanyName, _appFramework.ApplicationName, _appFramework.ApplicationVersion);
                }
                else
                {
                    _configBasePath = Path.Combine(_appFramework.CompanyName, _appFramework.ApplicationName);
                }
            }

            _configurations[0] = LoadGlobalConfiguration();
            _configurations[1] = LoadLocalConfiguration();

            

            // With nobody logged on, the Authenticated slot is left untouched, which after a first
            // load means null.
            if (_appFramework.UserManager.CurrentUser != null)
            {
                _configurations[2] = LoadLocalConfiguration(_appFramework.UserManager.CurrentUser);
            }
        }

        /// <summary>
        /// Loads the authenticated level of the user now logged on; false while LoadAll has not
        /// run yet, which loads it then.
        /// </summary>
        internal bool LoadAuthenticated()
        {
            if (_configurations[0] == null)
            {
                return false;
            }
            // If nobody is logged on here, GetConfigurationFilePath throws ArgumentException.
            _configurations[2] = LoadLocalConfiguration(_appFramework.UserManager.CurrentUser);
            return true;
        }

        private System.Configuration.Configuration LoadLocalConfiguration(IFrameworkPrincipal currentUser)
        {
            var tFilePath = GetConfigurationFilePath(ConfigurationLevel.Authenticated, _configFileName, currentUser);
            var tConfiguration = LoadConfiguration(tFilePath);

            return tConfiguration;
        }

        private System.Configuration.Configuration LoadLocalConfiguration()
        {
            var tFilePath = GetConfigurationFilePath(ConfigurationLevel.Anonymous, _configFileName, null);
            var tConfiguration = LoadConfiguration(tFilePath);

            return tConfiguration;
        }

        private System.Configuration.Configuration LoadGlobalConfiguration()
        {
            var tFilePath = GetConfigurationFilePath(ConfigurationLevel.Global, _configFileName, null);
            var tConfiguration = LoadConfiguration(tFilePath);   

            return tConfiguration;
        }

        private static System.Configuration.Configuration LoadConfiguration(string fullPath)
        {
            System.Configuration.Configuration tConfiguration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap(){ExeConfigFilename = fullPath}, ConfigurationUserLevel.None);

            return tConfiguration;
        }

        internal string GetConfigurationFilePath(ConfigurationLevel level, string fileName, IFrameworkPrincipal principal)
        {
            switch (level)
            {
                case ConfigurationLevel.Global:
                {
                    // Path.Combine throws while the base path is still null, as happens before
                    // LoadAll when no ConfigBasePath was set. A rooted base path replaces the
                    // special folder.
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _configBasePath, fileName);                                        
                }
                case ConfigurationLevel.Anonymous:
                {
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _configBasePath, fileName);                    
                }
                case ConfigurationLevel.Authenticated:
                {
                    // A null principal falls back to the current user; with neither available,
                    // ArgumentException is thrown.
                    if (principal == null)
                    {
                        principal = _appFramework.UserManager.CurrentUser;

                        if (principal == null)
                        {
                            throw new ArgumentException("principal");
                        }
                    }

                    // For "framework.config", authentication type "Windows" and name "user1", this
                    // yields "framework.Windows_user1..config", because GetExtension keeps the
                    // leading dot.
                    var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                    var extension = Path.GetExtension(fileName);

                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _configBasePath, 
                        string.Format("{0}.{1}_{2}.{3}", fileNameWithoutExtension, 
                            principal.Identity.AuthenticationType, principal.Identity.Name, extension));
                }
                default:
                {
                    throw new ArgumentException("level");
                }
            }
        }

        internal void SaveAll()
        {
            // The Global and Anonymous slots must already be loaded, or this throws
            // NullReferenceException. Authenticated is saved only when present.
            _configurations[0].Save();
            _configurations[1].Save();

            if (_configurations[2] != null)
            {
                _configurations[2].Save();
            }
        }
    }
}
