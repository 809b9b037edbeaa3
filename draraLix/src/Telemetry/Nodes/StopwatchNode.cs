using System;
using System.Diagnostics;
using System.Xml;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Represents time elapsed between two points in time, stored in most accurate form available.
  /// </summary>
  public class StopwatchNode : BaseNode
  {
    private string _title;

    public override string Title
    {
      get
      {
        return _title;
      }
    }

    public override object Value
    {
      get
      {
        // Holds the span of the last completed Start/Stop pair. Before the first Stop it is
        // TimeSpan.MinValue, which IsValueNull treats as no value.
        return _lastSpan;
      }
    }

    /// <summary>
    /// Hi-res stopwatch object
    /// </summary>
    private Stopwatch _watch = new Stopwatch();

    /// <summary>
    /// Last measured span
    /// </summary>
    private TimeSpan _lastSpan = TimeSpan.MinValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="StopwatchNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    public StopwatchNode(string title, string key) : base(key)
    {
      _title = title;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StopwatchNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    public StopwatchNode(string title) : this(title, null) { }

    /// <summary>
    /// Resets timing and restarts the clocks.
    /// </summary>
    public void Start()
    {
      // Restart zeroes the elapsed time, so each Start begins a fresh measurement rather than
      // adding to the previous one.
      _watch.Restart();
    }

    /// <summary>
    /// <para>Stops the clocks and sets timing.</para>
    /// <para>This method produces undefined result if there was no matching <see cref="Start"/>() call before it.</para>
    /// </summary>
    public void Stop()
    {
      // A Stop without a running watch is ignored, keeping the previous span and change time.
      if (_watch.IsRunning)
      {
        _watch.Stop();
        // Elapsed is read after stopping, so the stored span matches the stopped watch.
        _lastSpan = _watch.Elapsed;
        SetChangeTime();
      }
    }

    /// <summary>
    /// Determines whether value is null or represents a null (non-existing) value.
    /// </summary>
    /// <returns><see langword="true"/> if this value is null; </returns>
    protected override bool IsValueNull()
    {
      // MinValue is the sentinel for "never measured", since a measured span is never negative.
      return _lastSpan == TimeSpan.MinValue;
    }

    /// <summary>
    /// Gets the type of this node used in telemetry document formats.
    /// </summary>
    /// <returns>The node type as one of standard node types (TimeSpan, Int32, Float, etc.)</returns>
    protected override string GetNodeType()
    {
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
      // XmlConvert writes an xs:duration, e.g. 1.5 seconds as PT1.5S, matching GetXsdType.
      writer.WriteValue(XmlConvert.ToString(_lastSpan));
    }
  }
}
