using System;

namespace draraLix.Configuration {
    /// <summary>
    /// Options of <see cref="ConfigurationHelper.ReflectionConfigure"/>.
    /// </summary>
    [Flags]
    public enum ReflectionConfigurationOptions {
        None = 0,
        /// <summary>Non-public properties are set too.</summary>
        NonPublic = 1,
        /// <summary>Property names are matched ignoring case.</summary>
        IgnoreCase = 2,
        /// <summary>A parameter with no matching property is logged and skipped.</summary>
        IgnoreMissingProperites = 4,
        /// <summary>A value that cannot be converted or set is logged and skipped.</summary>
        IgnoreSetterExceptions = 8
    }
}
