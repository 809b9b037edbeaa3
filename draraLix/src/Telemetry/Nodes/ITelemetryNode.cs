using System;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// A node of the telemetry tree: a keyed, titled value with its children.
  /// </summary>
  public interface ITelemetryNode
  {
    /// <summary>
    /// Gets the optional key that identifies the node among its siblings.
    /// </summary>
    string Key { get; }

    /// <summary>
    /// Gets the title of the node.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Gets the description of the node.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Gets the unit of the value.
    /// </summary>
    string Unit { get; }

    /// <summary>
    /// Gets the value of the node.
    /// </summary>
    object Value { get; }

    /// <summary>
    /// Gets the latest time when the value was refreshed.
    /// </summary>
    DateTime LastRefreshTime { get; }

    /// <summary>
    /// Gets the latest time when the value changed.
    /// </summary>
    DateTime ChangeTime { get; }

    /// <summary>
    /// Gets the parent node, or null when the node is in no collection.
    /// </summary>
    ITelemetryNode Parent { get; }

    /// <summary>
    /// Gets the child nodes.
    /// </summary>
    TelemetryNodeCollection Children { get; }

    /// <summary>
    /// Gets the severity of the node.
    /// </summary>
    TelemetrySeverity Severity { get; }

    /// <summary>
    /// Gets whether subchildren should be monitored.
    /// </summary>
    bool Propagate { get; }

    /// <summary>
    /// Gets the visualizer of the node.
    /// </summary>
    ITelemetryVisualizer Visualizer { get; }

    /// <summary>
    /// Refreshes the value from its source.
    /// </summary>
    void Refresh();
  }
}
