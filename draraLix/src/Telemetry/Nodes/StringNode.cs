using System.Xml;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Represents string value.
  /// </summary>
  public class StringNode : SimpleNode<string>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="StringNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    public StringNode(string title) : base(title) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="StringNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    public StringNode(string title, string key) : base(title, key) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="StringNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    /// <param name="initialValue">The initial value.</param>
    public StringNode(string title, string key, string initialValue) : base(title, key, initialValue) { }

    /// <summary>
    /// Sets the value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Set(string value)
    {
      // Any string, including null, is stored as given.
      ValueInternal = value;
    }

    /// <summary>
    /// Gets XML schema type of text content of XML element representing this instance.
    /// </summary>
    /// <returns>XSD type name (multi-namespace NMTOKEN).</returns>
    protected override string GetXsdType()
    {
      return "string";
    }

    /// <summary>
    /// Writes text content of XML element (value of the node).
    /// </summary>
    /// <param name="writer">The writer.</param>
    protected override void WriteXmlValueText(XmlWriter writer)
    {
      // XmlWriter escapes markup characters such as < and &. With default settings, a character
      // that is invalid in XML makes the writer throw.
      writer.WriteValue(ValueInternal);
    }
  }
}
