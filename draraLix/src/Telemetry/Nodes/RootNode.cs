/*
 * Top of the telemetry tree: the node holds the children collection, and its own metadata and
 * value are fixed (null key, "root" title, OK severity, no propagation). Refresh walks the direct
 * children, and WriteXml writes each child that can serialize itself. Both hold the collection's
 * lock while they iterate. Reading XML is not supported and throws.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Root telemetry node, owned by <see cref="TelemetryManager"/>.
  /// </summary>
  internal class RootNode : ITelemetryNode, IXmlSerializable
  {
    private DateTime _lastRefreshTime;
    private TelemetryNodeCollection _children;

    /// <summary>
    /// Initializes a new instance of the <see cref="RootNode"/> class.
    /// </summary>
    /// <param name="manager">The manager.</param>
    internal RootNode(TelemetryManager manager)
    {
      // The collection is created with this node as owner, so every child added gets this root as
      // its Parent.
      _children = new TelemetryNodeCollection(this);
    }

    public string Key
    {
      get
      {
        return null;
      }
    }

    public string Title
    {
      get
      {
        return "root";
      }
    }

    public string Description
    {
      get
      {
        return null;
      }
    }

    public string Unit
    {
      get
      {
        return null;
      }
    }

    public object Value
    {
      get
      {
        return null;
      }
    }

    public DateTime LastRefreshTime
    {
      get
      {
        return _lastRefreshTime;
      }
    }

    public DateTime ChangeTime
    {
      get
      {
        return DateTime.MinValue;
      }
    }

    public ITelemetryNode Parent
    {
      get
      {
        return null;
      }
    }

    public TelemetryNodeCollection Children
    {
      get
      {
        return _children;
      }
    }

    public TelemetrySeverity Severity
    {
      get
      {
        return TelemetrySeverity.OK;
      }
    }

    public bool Propagate
    {
      get
      {
        return false;
      }
    }

    public ITelemetryVisualizer Visualizer
    {
      get
      {
        return null;
      }
    }

    public void Refresh()
    {
      // TelemetryNodeCollection locks on itself while inserting, replacing or removing, so this
      // lock keeps the child list from changing during the loop.
      lock (_children)
      {
        foreach (ITelemetryNode node in _children)
          node.Refresh();
      }
      // Stamped only after every child refreshed without throwing; it uses local time, unlike the
      // UTC values written by the nodes.
      _lastRefreshTime = DateTime.Now;
    }

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      throw new NotSupportedException();
    }

    public void WriteXml(XmlWriter writer)
    {
      // With no children, no "root" element is written at all, so the serialized document has an
      // empty telemetry element.
      if (Children.Count > 0)
      {
        writer.WriteStartElement("root");
        lock (Children)
        {
          foreach (ITelemetryNode node in Children)
          {
            // Children that do not implement IXmlSerializable are skipped without error.
            IXmlSerializable ixs = node as IXmlSerializable;
            if (ixs != null)
              ixs.WriteXml(writer);
          }
        }
        writer.WriteEndElement();
      }
    }
  }
}
