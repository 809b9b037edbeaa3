using System;
using System.Threading.Tasks;

namespace draraLix.Threading
{
	/// <summary>
	/// Represents the dependencies needed to support a task in a <see cref="BaseTaskQueueTask"/>.
	/// </summary>
	public struct TaskDependency
	{
		/// <summary>
		/// A task that the <see cref="Task"/> is dependent upon for completion.  Dependencies are always required.
		/// </summary>
		public object DependsOn;
		
		/// <summary>
		/// The action to take if an invalid task is specified in the <see cref="DependsOn"/> field.
		/// </summary>
		public MissingTaskDependencyAction MissingTaskDependencyAction;

		/// <summary>
		/// The <see cref="BaseTaskQueueTask"/> associated with the <see cref="DependsOn"/> field.
		/// </summary>
		public BaseTaskQueueTask Task {get; set;}

		/// <summary>
		/// TaskQueue sets this when resolving DependsOn; it stays null when no queued task matches.
		/// </summary>
		internal void SetTask(BaseTaskQueueTask task)
		{
			this.Task = task;
		}
	}

    /// <summary>
    /// Represents a list of <see cref="TaskDependency" /> objects.
    /// </summary>
    public sealed class TaskDependencyCollection : System.Collections.ObjectModel.Collection<TaskDependency>
    { }

	/// <summary>
	/// Provides a base from which the <see cref="TaskQueueTask"/> class is derived.
	/// </summary>
	/// <remarks>
	/// This class is allows for hierarchical and sequential task chaining in the <see cref="TaskQueue"/> class, while
	/// allowing for a replaceable synchronization mechanism (which may or may not be based on the <see cref="System.Threading.Tasks.Task">System.Threading.Tasks.Task</see> class.
	/// </remarks>
    public abstract class BaseTaskQueueTask : IDisposable
    {
		/// <summary>
		/// Gets a reference to the <see cref="TaskQueue"/> that is the owner of this task.
		/// </summary>
		public TaskQueue Queue { get; internal set; }

		/// <summary>
		/// Gets a reference to the <see cref="System.Threading.Tasks.Task">Task</see> used to implement this task.
		/// </summary>
		/// <remarks>
		/// This property is <c>null</c> until the method <see cref="TaskQueue.Start"/> is called.
		/// </remarks>
		internal Task Worker { get; set; }

		/// <summary>
		/// Gets a reference to the dependencies of the current task.
		/// </summary>
		public TaskDependencyCollection Dependencies
		{
			get { return _dependencies; }
		}
		private readonly TaskDependencyCollection _dependencies = new TaskDependencyCollection();

		/// <summary>
		/// Gets or sets the work the task does when the queue runs it.
		/// </summary>
		public Action Action { get; set; }

		/// <summary>
		/// Gets or sets the name of the <see cref="BaseTaskQueueTask">BaseTaskQueueTask</see> object.
		/// </summary>
		public string Name { get; set; }

		internal void ExecuteCore()
		{
			if (Action != null) Action();
		}

		/// <summary>
		/// Releases all or part of the resources used by this <see cref="BaseTaskQueueTask"/> object.
		/// </summary>
		/// <param name="disposing">
		/// If <c>true</c>, dispose the underlying worker task, if any.  If <c>false</c>,
		/// do not do anything.
		/// </param>
		protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Worker exists only after TaskQueue.Start builds it. Task.Dispose throws if the
                // task has not reached a final state, so dispose only after it has finished.
                if (Worker != null && this.Worker.IsCompleted) this.Worker.Dispose();
            }
		}

		/// <summary>
		/// Releases all the resources used by this <see cref="BaseTaskQueueTask">BaseTaskQueueTask</see> object.
		/// </summary>
		/// <seealso cref="Dispose(bool)"/>
		public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
