using System;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Contains a number of telemetry nodes.
  /// </summary>
  public class TelemetryNodeCollection : System.Collections.ObjectModel.Collection<ITelemetryNode>
  {
    /// <summary>
    /// Node which owns this <see cref="TelemetryNodeCollection"/>.
    /// </summary>
    private ITelemetryNode _owner;

    /// <summary>
    /// Initializes a new instance of the <see cref="TelemetryNodeCollection"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    public TelemetryNodeCollection(ITelemetryNode owner)
    {
      // The owner becomes the Parent of every node inserted, so a node belongs to one collection
      // at a time.
      _owner = owner;
    }

    /// <summary>
    /// Checks that specified node key is not already used in the collection.
    /// </summary>
    /// <param name="item">The item.</param>
    private void CheckKeyExists(ITelemetryNode item)
    {
      // Null and empty keys are never checked, so any number of keyless nodes may share a
      // collection.
      string key = item.Key;
      if (string.IsNullOrEmpty(key))
        return;
      foreach (ITelemetryNode node in this)
      {
        if (string.IsNullOrEmpty(node.Key))
          continue;
        // Ordinal, case-sensitive comparison: "A" and "a" are different keys.
        if (node.Key.Equals(key))
          throw new ArgumentException(Resources.Messages.TelemetryNodeCollection_KeyAlreadyInCollection, "item");
      }
    }

    /// <summary>
    /// Inserts item at specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item.</param>
    /// <exception cref="T:System.ArgumentNullException">item is <c>null</c>.</exception>
    /// <exception cref="T:System.ArgumentException"><see cref="Parent"/> property is already set on the item.</exception>
    protected override void InsertItem(int index, ITelemetryNode item)
    {
      if (item == null)
        throw new ArgumentNullException("item");
      // A node that already has a parent must be removed from its collection first; removal resets
      // its parent to null.
      if (item.Parent != null)
        throw new ArgumentException(Resources.Messages.TelemetryNodeCollection_NodeAlreadyInCollection, "item");
      lock (this)
      {
        CheckKeyExists(item);
        // The cast happens before the list changes, so a node lacking ITelemetryNodeCollectionItem
        // throws InvalidCastException and leaves the collection untouched.
        var nodeHackInterface = (ITelemetryNodeCollectionItem)item;
        base.InsertItem(index, item);
        // Parent is set only after the insert has succeeded.
        nodeHackInterface.SetParent(_owner);
      }
    }

    /// <summary>
    /// Replaces item at specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The new value for the item.</param>
    /// <exception cref="T:System.ArgumentNullException">item is <c>null</c>.</exception>
    /// <exception cref="T:System.ArgumentException"><see cref="Parent"/> property is already set on the item.</exception>
    protected override void SetItem(int index, ITelemetryNode item)
    {
      if (item == null)
        throw new ArgumentNullException("item");
      if (item.Parent != null)
        throw new ArgumentException(Resources.Messages.TelemetryNodeCollection_NodeAlreadyInCollection, "item");
      lock (this)
      {
        // The check also sees the node being replaced, so replacing a node with another that has
        // the same key throws.
        CheckKeyExists(item);
        var nodeHackInterface = (ITelemetryNodeCollectionItem)item;
        var oldNodeHackInterface = (ITelemetryNodeCollectionItem)this[index];
        base.SetItem(index, item);
        oldNodeHackInterface.SetParent(null);
        nodeHackInterface.SetParent(_owner);
      }
    }

    /// <summary>
    /// Removes the item at specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    protected override void RemoveItem(int index)
    {
      lock (this)
      {
        ITelemetryNode treeNode = this[index];
        var nodeHackInterface = (ITelemetryNodeCollectionItem)treeNode;
        base.RemoveItem(index);
        // Clearing the parent lets the removed node be added to another collection.
        nodeHackInterface.SetParent(null);
      }
    }
  }
}
