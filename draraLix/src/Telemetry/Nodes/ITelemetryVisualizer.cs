namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Marks an object that presents a telemetry node.
  /// </summary>
  public interface ITelemetryVisualizer
  {
  }
}
