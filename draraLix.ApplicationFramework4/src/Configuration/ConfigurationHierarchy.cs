using draraLix.ApplicationFramework4.Security.Principal;
using draraLix.ApplicationFramework4.Resources;
using draraLix.Data.Common;
using log4net.Plugin;

namespace draraLix.ApplicationFramework4.Configuration
{
  /// <summary>
  /// Specifies the persistence namspace where to save or load a particular configuration
  /// setting from.
  /// </summary>
  public enum ConfigurationPersistence
  {
    /// <summary>
    /// Specifies the global persistence namespace. This namespace is independent from
    /// any given user session.
    /// </summary>
    Global = 0,

    /// <summary>
    /// Specifies the anonymous persistence namespace, which is only valid if no user is logged in.
    /// </summary>
    Anonymous = 1,

    /// <summary>
    /// Specifies the authenticated persistence namespace for the principal that is currently logged on.
    /// </summary>
    Authenticated = 2,

    /// <summary>
    /// Specifies the default persistence namespace which depends on the current logon state.
    /// </summary>
    Default = -1,

    /// <summary>
    /// Specifies that the setting should only be temporarily saved scoped to the life time
    /// of the explorer instance. Therefore, no persistence is performed.
    /// </summary>
    None = -2
  }

  /// <summary>
  /// Specifies the hierarchy configuration level of a particular configuration setting
  /// in the hierarchy. If a portal server is connected, all levels other than
  /// <see cref="Global"/> are defined per user, which means, the configuration system
  /// is completely indepentend of other users connected to the same portal server.
  /// </summary>
  public enum ConfigurationLevel
  {
    /// <summary>
    /// Specifies the global level of the configuration hierarchy.
    /// </summary>
    Global = 0,

    /// <summary>
    /// Specifies the anonymous level of the configuration hierarchy.
    /// </summary>
    Anonymous = 1,

    /// <summary>
    /// Specifies the authenticated level of the configuration hierarchy for the
    /// user that is currently connected.
    /// </summary>
    Authenticated = 2
  }
}
