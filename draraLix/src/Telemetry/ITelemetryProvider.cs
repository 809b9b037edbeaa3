using draraLix.Telemetry.Nodes;

namespace draraLix.Telemetry
{
  /// <summary>
  /// An object that supplies a telemetry node (see <see cref="TelemetryManager.AppendProvider"/>).
  /// </summary>
  public interface ITelemetryProvider
  {
    /// <summary>
    /// Gets the telemetry node of the provider, or null when it has none.
    /// </summary>
    ITelemetryNode TelemetryNode { get; }
  }
}
