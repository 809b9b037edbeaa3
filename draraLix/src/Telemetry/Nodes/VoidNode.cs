namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Represents node which has no value.
  /// </summary>
  public class VoidNode : BaseNode
  {
    private string _title;

    public override string Title
    {
      get
      {
        return _title;
      }
    }

    /// <summary>
    /// Always null, which matches IsValueNull below; the node carries only a title and a key.
    /// </summary>
    public override object Value
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VoidNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    public VoidNode(string title, string key) : base(key)
    {
      _title = title;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VoidNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    public VoidNode(string title) : this(title, null) { }

    /// <summary>
    /// Determines whether value is null or represents a null (non-existing) value.
    /// </summary>
    /// <returns><see langword="true"/> if this value is null; </returns>
    protected override bool IsValueNull()
    {
      // Fixed at true because Value never holds anything.
      return true;
    }

    /// <summary>
    /// Gets XML schema type of text content of XML element representing this instance.
    /// </summary>
    /// <returns>XSD type name (multi-namespace NMTOKEN).</returns>
    protected override string GetXsdType()
    {
      // The XSD type is fixed to string; the node type comes from BaseNode, since it is not
      // overridden here.
      return "string";
    }
  }
}
