/*
 * Exception for telemetry errors; both constructors hand their arguments unchanged to Exception.
 */
using System;

namespace draraLix.Telemetry
{
  public class TelemetryException : Exception
  {
    public TelemetryException(string message)
      : base(message)
    {
    }

    public TelemetryException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
