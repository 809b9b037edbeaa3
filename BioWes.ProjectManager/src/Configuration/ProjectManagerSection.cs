using System.Configuration;
using draraLix.Configuration;

namespace BioWes.ProjectManager.Configuration
{
    /// <summary>
    /// Represents a configuration section.
    /// </summary>
    internal class ProjectManagerSection : ConfigurationSection
    {
        /// <summary>
        /// The parameters.
        /// </summary>
        [ConfigurationProperty(null, IsDefaultCollection = true)]
        private ParameterConfigurationCollection Parameters
        {
            // Reads the unnamed default collection, so parameter elements sit directly inside the
            // section.
            get { return (ParameterConfigurationCollection)base[""]; }
        }

        /// <summary>
        /// The database name.
        /// </summary>
        [ConfigurationProperty("database", IsRequired = true)]
        public string DatabaseName
        {
            // Marked required, so configuration loading fails when the database attribute is
            // missing.
            get { return (string)base["database"]; }
        }

        /// <summary>
        /// Gets the section.
        /// </summary>
        public static ProjectManagerSection GetSection() { return ConfigurationManager.GetSection("projectManager") as ProjectManagerSection; }
    }
}
