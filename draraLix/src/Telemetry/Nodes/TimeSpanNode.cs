using System;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Represents elapsed time span.
  /// </summary>
  public class TimeSpanNode : TimeSpanBaseNode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    public TimeSpanNode(string title) : base(title, null) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    public TimeSpanNode(string title, string key) : base(title, key) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    /// <param name="initialValue">The initial value.</param>
    public TimeSpanNode(string title, string key, TimeSpan initialValue) : base(title, key, initialValue) { }

    /// <summary>
    /// Sets specified time span to be the value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Set(TimeSpan value)
    {
      // Replaces the value; negative spans are accepted.
      ValueInternal = value;
    }

    /// <summary>
    /// Adds specified time (<paramref name="value"/>) to the current value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void Add(TimeSpan value)
    {
      // 10 s followed by Add(5 s) gives 15 s. Going beyond TimeSpan.MaxValue or MinValue throws
      // OverflowException.
      ValueInternal += value;
    }
  }
}
