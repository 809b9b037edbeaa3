using System;
using System.Xml;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Provides infrastructure for node containing time span.
  /// </summary>
  public abstract class TimeSpanBaseNode : ScalarNode<TimeSpan>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanBaseNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    public TimeSpanBaseNode(string title) : base(title, null) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanBaseNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    public TimeSpanBaseNode(string title, string key) : base(title, key) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanBaseNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    /// <param name="initialValue">The initial value.</param>
    public TimeSpanBaseNode(string title, string key, TimeSpan initialValue) : base(title, key, initialValue) { }

    /// <summary>
    /// Gets the type of this node used in telemetry document formats.
    /// </summary>
    /// <returns>The node type as one of standard node types (TimeSpan, Int32, Float, etc.)</returns>
    protected override string GetNodeType()
    {
      // Same node and XSD types as StopwatchNode, so both kinds of span look alike in the XML.
      return "TimeSpan";
    }

    /// <summary>
    /// Gets XML schema type of text content of XML element representing this instance.
    /// </summary>
    /// <returns>XSD type name (multi-namespace NMTOKEN).</returns>
    protected override string GetXsdType()
    {
      return "duration";
    }

    /// <summary>
    /// Writes text content of XML element (value of the node).
    /// </summary>
    /// <param name="writer">The writer.</param>
    protected override void WriteXmlValueText(XmlWriter writer)
    {
      // Reads ValueInternal rather than a stored field, so derived nodes such as TimeSpanSinceNode
      // can compute the value at write time. For example, 90 minutes is written as PT1H30M.
      writer.WriteValue(XmlConvert.ToString(ValueInternal));
    }
  }
}
