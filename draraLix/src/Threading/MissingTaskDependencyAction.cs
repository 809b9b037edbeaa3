namespace draraLix.Threading
{
	/// <summary>
	/// What <see cref="TaskQueue.Start"/> does when a <see cref="TaskDependency.DependsOn"/> names no task of the queue.
	/// </summary>
	public enum MissingTaskDependencyAction
	{
		/// <summary>Start throws <see cref="System.InvalidOperationException"/>; the default, as dependencies are required.</summary>
		Fail,
		/// <summary>The dependency is dropped and the task runs without it.</summary>
		Ignore
	}
}
