using System.Threading.Tasks;

namespace draraLix.Threading
{
    /// <summary>
    /// Represents a <see cref="BaseTaskQueueTask"/> object that uses the <see cref="System.Threading.Tasks.Task"/> class
    /// and its dependency resolution mechanism.
    /// </summary>
	public class TaskQueueTask : BaseTaskQueueTask
	{
	}
}
