namespace draraLix.ApplicationFramework4.Configuration
{
  /// <summary>
  /// Specifies whether a module load rule denies or allows loading a module.
  /// </summary>
  public enum PatriotModuleLoadRuleAction
  {
    /// <summary>
    /// Deny is 0, so a default or unset value denies loading.
    /// </summary>
    Deny = 0,

    Allow = 1
  }
}
