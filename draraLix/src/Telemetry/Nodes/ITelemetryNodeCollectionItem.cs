namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Lets <see cref="TelemetryNodeCollection"/> set the parent of the nodes it holds.
  /// </summary>
  internal interface ITelemetryNodeCollectionItem
  {
    /// <summary>
    /// Sets the parent node; null when the node leaves its collection.
    /// </summary>
    void SetParent(ITelemetryNode parent);
  }
}
