using System;
using System.Xml;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Represents time instant.
  /// </summary>
  public class DateTimeNode : ScalarNode<DateTime>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DateTimeNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    public DateTimeNode(string title) : base(title, null) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DateTimeNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    public DateTimeNode(string title, string key) : base(title, key) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DateTimeNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    /// <param name="initialValue">The initial value.</param>
    public DateTimeNode(string title, string key, DateTime initialValue) : base(title, key, initialValue) { }

    /// <summary>
    /// Sets specified date-time to be the value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Set(DateTime value)
    {
      // Stored as given, without changing its Kind; the XML writer converts to UTC when writing.
      ValueInternal = value;
    }

    /// <summary>
    /// Sets the current time to be the value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetNow(DateTime value)
    {
      // Uses UTC, so the value needs no conversion when it is written.
      ValueInternal = DateTime.UtcNow;
    }

    /// <summary>
    /// Gets XML schema type of text content of XML element representing this instance.
    /// </summary>
    /// <returns>XSD type name (multi-namespace NMTOKEN).</returns>
    protected override string GetXsdType()
    {
      return "dateTime";
    }

    /// <summary>
    /// Writes text content of XML element (value of the node).
    /// </summary>
    /// <param name="writer">The writer.</param>
    protected override void WriteXmlValueText(XmlWriter writer)
    {
      // Utc mode converts Local values to UTC and treats Unspecified values as already UTC. The
      // text therefore always ends in Z.
      writer.WriteValue(XmlConvert.ToString(ValueInternal, XmlDateTimeSerializationMode.Utc));
    }
  }
}
