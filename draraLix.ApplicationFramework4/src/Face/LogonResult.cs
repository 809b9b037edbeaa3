namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// The result of a logon attempt made through the UI.
  /// </summary>
  public enum LogonResult
  {
    /// <summary>
    /// Specifies that the logon was successful.
    /// </summary>
    Success,

    /// <summary>
    /// Specifies that the logon was cancelled by the user.
    /// </summary>
    Cancelled,

    /// <summary>
    /// Specifies that an error occured
    /// </summary>
    Error
  }
}
