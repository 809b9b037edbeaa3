using log4net.Appender;
using log4net.Core;

namespace draraLix.Telemetry
{
  /// <summary>
  /// log4net appender, which triggers telemetry serializer when a Error or Fatal message is logged.
  /// </summary>
  public class TelemetryTriggerAppender : IAppender
  {
    private TelemetryManager _telemetryManager;
    private object _locker = new object();
    private bool _closed;

    /// <summary>
    /// Gets or sets the telemetry manager.
    /// </summary>
    /// <value>The telemetry manager.</value>
    public TelemetryManager TelemetryManager
    {
      get { return _telemetryManager; }
      // The setter locks, so a DoAppend call in progress finishes with the manager it started
      // with.
      set { lock (_locker) _telemetryManager = value; }
    }

    /// <summary>Is called when the appender is closed.</summary>
    public void Close()
    {
      // Closing cannot be undone; every later event is dropped.
      lock (_locker)
      {
        if (!_closed)
          _closed = true;
      }
    }

    /// <summary>
    /// Triggers telemetry snapshot when the logged event has level Error or higher.
    /// </summary>
    /// <param name="loggingEvent">The logging event.</param>
    public void DoAppend(LoggingEvent loggingEvent)
    {
      lock (_locker)
      {
        if (_closed)
          return;
        // Only Error and higher levels, such as Fatal, go further.
        if (loggingEvent.Level < Level.Error)
          return;
        // Without a manager the event is ignored. The trigger runs under the lock, so concurrent
        // events trigger one after another.
        if (_telemetryManager != null)
          _telemetryManager.TriggerSnapshot();
      }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }
  }
}
