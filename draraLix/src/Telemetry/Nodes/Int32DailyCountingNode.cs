/*
 * Counter node whose constructors default the initial value to zero and always pass true as the
 * base constructor's last argument.
 */
namespace draraLix.Telemetry.Nodes
{
  public class Int32DailyCountingNode : Int32NodeIntervalResetNode
  {
    public Int32DailyCountingNode(string title)
      : base(title, null, 0, true)
    {
    }

    public Int32DailyCountingNode(string title, string key)
      : base(title, key, 0, true)
    {
    }

    public Int32DailyCountingNode(string title, string key, int initialValue)
      : base(title, key, initialValue, true)
    {
    }
  }
}
