using System.Configuration;

namespace draraLix.ApplicationFramework4.Configuration
{
    /// <summary>
    /// The "security" group from the executable's configuration: the "authentication" section
    /// that names the authentication provider, and the "users" section of the simple provider.
    /// Cached after the first successful lookup, like <see cref="AppFrameworkSectionGroup"/>.
    /// </summary>
    public class SecuritySectionGroup : ConfigurationSectionGroup
    {
        private static SecuritySectionGroup _cachedGroup;

        /// <summary>
        /// Returns null when the configuration has no "security" group.
        /// </summary>
        public static SecuritySectionGroup GetGroup()
        {
            if (_cachedGroup == null)
            {
                _cachedGroup = AppFrameworkSectionGroup.OpenConfiguration().GetSectionGroup("security") as SecuritySectionGroup;
            }

            return _cachedGroup;
        }

        [ConfigurationProperty("authentication")]
        public AuthenticationSection AuthenticationSection
        {
            get
            {
                return (AuthenticationSection)Sections["authentication"];
            }
        }
    }
}
