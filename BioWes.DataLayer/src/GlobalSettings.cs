/*
 * Holds shared separator constants and a single, lazily created instance that carries no state of
 * its own. The "|" and "=" values are the same separators the file managers split their
 * configurations on.
 */
namespace BioWes.DataLayer
{
    internal class GlobalSettings
    {
        static GlobalSettings _instance;

        #region Identity constants

        /// <summary>
        /// Separates entries in a keyword list.
        /// </summary>
        public const string KeywordsSeparator = ",";
        public const string FileManagerConfigurationSeparator = "|";
        public const string FileManagerConfigurationKeyValueSeparator = "=";

        #endregion

        #region Singleton

        /// <summary>
        /// The instance is created on the first access and returned on every later one.
        /// </summary>
        public static GlobalSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GlobalSettings();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private constructor.
        /// </summary>
        private GlobalSettings()
        {
        }

        #endregion
    }
}
