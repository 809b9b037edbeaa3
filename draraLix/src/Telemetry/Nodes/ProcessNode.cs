using System.Diagnostics;
using System.IO;
using draraLix.Resources;

namespace draraLix.Telemetry.Nodes
{
  /// <summary>
  /// Represents currently running process.
  /// </summary>
  public class ProcessNode : SimpleNode<string>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessNode"/> class.
    /// </summary>
    /// <param name="process">The process.</param>
    /// <param name="key">The key.</param>
    public ProcessNode(Process process, string key) : base(Messages.ProcessNode_Title, key, Path.GetFileName(process.MainModule.FileName))
    {
      // Process.StartTime is local time. The DateTimeNode writer converts it to UTC on output, and
      // TimeSpanSinceNode converts it on construction.
      Children.Add(new DateTimeNode(Messages.ProcessNode_StartTime, "StartTime", process.StartTime));
      Children.Add(new TimeSpanSinceNode(Messages.ProcessNode_RunningTime, "RunningTime", process.StartTime));
      // The child keys are fixed, so they never clash with each other inside this node's
      // collection.
      Children.Add(new Int32Node(Messages.ProcessNode_PID, "PID", process.Id));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessNode"/> class.
    /// </summary>
    /// <param name="process">The process.</param>
    /// <param name="key">The key.</param>
    /// <param name="dispose">if set to <c>true</c> [dispose].</param>
    private ProcessNode(Process process, string key, bool dispose) : this(process, key)
    {
      // Runs after the chained constructor has read the file name, start time and id, so the
      // Process can be released here. The flag only selects this overload.
      process.Dispose();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessNode"/> class representing currently running process.
    /// </summary>
    /// <param name="key">The key.</param>
    public ProcessNode(string key) : this(Process.GetCurrentProcess(), key, true) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessNode"/> class representing currently running process.
    /// </summary>
    public ProcessNode() : this(null) { }
  }
}
