using System;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Represents time elapsed since specific instant.
  /// </summary>
  public class TimeSpanSinceNode : TimeSpanBaseNode
  {
    private DateTime _startTime;

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanSinceNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="startTime">The start time.</param>
    public TimeSpanSinceNode(string title, DateTime startTime) : base(title, null)
    {
      // Stored in UTC so the subtraction in ValueInternal compares like with like. ToUniversalTime
      // treats an Unspecified Kind as local.
      _startTime = startTime.ToUniversalTime();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSpanSinceNode"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="key">The key.</param>
    /// <param name="startTime">The start time.</param>
    public TimeSpanSinceNode(string title, string key, DateTime startTime) : base(title, key)
    {
      _startTime = startTime.ToUniversalTime();
    }

    /// <summary>
    /// Specifies start time of the span.
    /// </summary>
    public DateTime StartTime
    {
      get
      {
        return _startTime;
      }
      set
      {
        // The setter applies the same conversion, so the getter returns the UTC value rather than
        // what was assigned.
        _startTime = value.ToUniversalTime();
      }
    }

    /// <summary>
    /// Gets the instant when the value was last time changed.
    /// </summary>
    /// <value>
    /// The change time.
    /// </value>
    public override DateTime ChangeTime
    {
      // The value changes continuously, so the change time is always now.
      get	{ return DateTime.UtcNow; }
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    protected override TimeSpan ValueInternal
    {
      get
      {
        // Computed on every read; e.g. a start 90 seconds ago reads 00:01:30. A start in the
        // future gives a negative span.
        return DateTime.UtcNow - _startTime;
      }
    }
  }
}
