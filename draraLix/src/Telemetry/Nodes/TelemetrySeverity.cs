namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Severity of a telemetry node; stored as a byte.
  /// </summary>
  public enum TelemetrySeverity : byte
  {
    OK = 0,
    Information = 1,
    Warning = 2,
    Error = 3
  }
}
