using System;
using System.Collections;
namespace draraLix.Threading
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Resources = draraLix.Resources;
	
	/// <summary>
	/// Provides a list-based facility for 
	/// queueing <see cref="BaseTaskQueueTask">BaseTaskQueueTask</see> objects for execution.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The <see cref="TaskQueue">TaskQueue</see> class allows for executing tasks as
	/// they are added to the queue.  Because tasks are based on the <see cref="Task">Task</see>-object,
	/// it supports the same delay control mechanisms as that class does.  Because
	/// the <see cref="TaskQueue"/> class is a queue-based container, tasks within the task are
	/// started in a first-in-first-out manner, without regards to their actual completion.
	/// </para>
	/// </remarks>
	public class TaskQueue : ICollection<BaseTaskQueueTask>, IDisposable
	{
		private List<BaseTaskQueueTask> _innerList;
		private string _queueName;

		private QueueState _state;
		private bool _isDisposed;

		/// <summary>
		/// Constructs a new <see cref="TaskQueue"/> object with the provided <paramref name="name">name</paramref>.
		/// </summary>
		/// <param name="name">The name of the <see cref="TaskQueue"/> object.</param>
		public TaskQueue(string name)
		{
			_queueName = name;
			_innerList = new List<BaseTaskQueueTask>();
		}

		/// <summary>
		/// Constructs a new <see cref="TaskQueue"/> object with a default value for its name.
		/// </summary>
		/// <seealso cref="TaskQueue(string)">Creating a <see cref="TaskQueue">TaskQueue</see> object with a Name property.</seealso>
		public TaskQueue() : this("Task Queue") { }

		/// <summary>
		/// Every mutation goes through this check, so the list is fixed once Start has moved the
		/// state past NotRun.
		/// </summary>
		private void CheckNotRun()
		{
			if(_state != QueueState.NotRun) throw new InvalidOperationException(Resources.Messages.TaskQueue_InvalidState);
		}

		private void CheckDisposed()
		{
			if(IsDisposed) throw new ObjectDisposedException(GetType().FullName);
		}

		/// <summary>
		/// A task may belong to only one queue, once. Remove and Clear leave Queue set on removed
		/// tasks, so they cannot be added to any queue again.
		/// </summary>
		private void ValidateTask(BaseTaskQueueTask task)
		{
			if(_innerList.Contains(task)) throw new ArgumentException(Resources.Messages.TaskQueue_TaskAlreadyInQueue);
			if(task.Queue != null) throw new ArgumentException(Resources.Messages.TaskQueue_TaskOwnerSet);
		}

		BaseTaskQueueTask FindTask(object identifyingObj)
		{
			// A dependency may name its task by reference or by IUniqueId; anything else is
			// rejected. A reference match uses Equals and never falls back to UniqueId.
			BaseTaskQueueTask bt = identifyingObj as BaseTaskQueueTask;
			draraLix.ComponentModel.IUniqueId uniqObject = identifyingObj as draraLix.ComponentModel.IUniqueId;

			if(bt == null && uniqObject == null)
				throw new NotSupportedException(Resources.Messages.TaskQueue_UnsupportedIdentifyingObject);

			// The first match in queue order wins, and tasks whose UniqueId is null never match by
			// id.
			foreach(BaseTaskQueueTask t in _innerList)
			{
				draraLix.ComponentModel.IUniqueId otherUniqueObject;
				if(bt != null)
				{
					if(!t.Equals(bt)) continue;
					return t;
				}
				else  if((otherUniqueObject = t as draraLix.ComponentModel.IUniqueId) != null && otherUniqueObject.UniqueId != null &&
						 otherUniqueObject.UniqueId.Equals(uniqObject.UniqueId)) return t;

			}

			// null tells CalculateDependencies that no queued task matched.
			return null;
		}

		void CalculateDependencies()
		{
			foreach(BaseTaskQueueTask queueTask in _innerList)
			{
				// TaskDependency is a struct, so each resolved copy is written back.
				for(int i = 0; i < queueTask.Dependencies.Count; i++)
				{
					// A missing dependency throws only for MissingTaskDependencyAction.Fail; other
					// actions leave Task null.
					TaskDependency d = queueTask.Dependencies[i];
					d.SetTask(FindTask(d.DependsOn));
					if(d.Task == null && d.MissingTaskDependencyAction == draraLix.Threading.MissingTaskDependencyAction.Fail)
						throw new InvalidOperationException();
					queueTask.Dependencies[i] = d;
				}
			}
			foreach(BaseTaskQueueTask queueTask in _innerList)
				CreateWorker(queueTask);
		}

		/// <summary>
		/// A task with no resolved dependency gets a new Task, with the task name as its state
		/// object; any other task continues after the workers of all its dependencies.
		/// </summary>
		Task CreateWorker(BaseTaskQueueTask queueTask)
		{
			if(queueTask.Worker == null)
			{
				List<Task> dependencies = new List<Task>();
				foreach(TaskDependency d in queueTask.Dependencies)
					if(d.Task != null) dependencies.Add(CreateWorker(d.Task));
				if(dependencies.Count == 0)
					queueTask.Worker = new Task(o => queueTask.ExecuteCore(), queueTask.Name);
				else
					queueTask.Worker = Task.Factory.ContinueWhenAll(dependencies.ToArray(), t => queueTask.ExecuteCore());
			}
			return queueTask.Worker;
		}

		/// <summary>
		/// Executes all the tasks contained within the current task.
		/// </summary>
		/// <remarks>
		/// Because this method relies on tasks being added in a simple first-in-first-out order, it
		/// must not be called while there are asynchronous operations which are changing the task list.
		/// Once the queue has been started, the mutation methods throw <see cref="InvalidOperationException"/>.
		/// </remarks>
		public void Start()
		{
			// The disposed check comes before the state check, so a disposed queue always reports
			// ObjectDisposedException.
			CheckDisposed();
			CheckNotRun();

			// Dependencies are resolved before the state changes, so if resolution throws, the
			// queue stays NotRun and editable.
			CalculateDependencies();
			_state = QueueState.Running;
			// Tasks are started in insertion order, which does not imply completion order; the
			// continuations start by themselves when their dependencies finish.
			foreach(BaseTaskQueueTask t in _innerList)
				if(t.Worker != null && t.Worker.Status == TaskStatus.Created) t.Worker.Start();
		}

		/// <summary>
		/// Adds a task to the end of this <see cref="TaskQueue"/>.
		/// </summary>
		/// <param name="item">The task to add.</param>
		public void Add(BaseTaskQueueTask item)
		{
            if (item == null) throw new ArgumentNullException("item");

			CheckNotRun();
            ValidateTask(item);
			_innerList.Add(item);
			// The owner is set only after validation and insertion succeed.
			item.Queue = this;
		}

		/// <summary>
		/// Removes all tasks from this <see cref="TaskQueue"/>.
		/// </summary>
		public void Clear()
		{
			CheckNotRun();

			_innerList.Clear();
		}

		/// <summary>
		/// Determines whether the given task is contained within this <see cref="TaskQueue"/>.
		/// </summary>
		/// <param name="item">The task to look for.</param>
		/// <returns><c>true</c> if the task is found; otherwise <c>false</c>.</returns>
		public bool Contains(BaseTaskQueueTask item)
		{
			return _innerList.Contains(item);
		}

		/// <summary>
		/// Copies the tasks of this <see cref="TaskQueue"/> to an array.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="arrayIndex">The index in <paramref name="array"/> at which copying begins.</param>
		public void CopyTo(BaseTaskQueueTask[] array, int arrayIndex)
		{
			_innerList.CopyTo(array,  arrayIndex);
		}

		/// <summary>
		/// Gets the number of tasks contained within this <see cref="TaskQueue"/>.
		/// </summary>
		public int Count
		{
			get { return _innerList.Count; }
		}

		/// <summary>
		/// Gets whether this <see cref="TaskQueue"/> can no longer be modified.
		/// </summary>
		public bool IsReadOnly
		{
			// This becomes true as soon as Start runs and never reverts.
			get { return _state != QueueState.NotRun; }
		}

		/// <summary>
		/// Removes the given task from this <see cref="TaskQueue"/>.
		/// </summary>
		/// <param name="item">The task to remove.</param>
		/// <returns><c>true</c> if the task was removed; otherwise <c>false</c>.</returns>
		public bool Remove(BaseTaskQueueTask item)
		{
			CheckNotRun();

			return _innerList.Remove(item);
		}

		/// <summary>
		/// Gets an enumerator that iterates over the tasks contained within this <see cref="TaskQueue"/>.
		/// </summary>
		/// <returns>A <see cref="IEnumerator{BaseTaskQueueTask}"/> for this object.</returns>
		public IEnumerator<BaseTaskQueueTask> GetEnumerator()
		{
			return ((IEnumerable<BaseTaskQueueTask>)_innerList).GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Gets whether or not this object has been disposed.
		/// </summary>
		public bool IsDisposed
		{
			get { return _isDisposed; }
		}

		#region Disposable Members
		/// <summary>
		/// Releases all or part of the resources used by this <see cref="TaskQueue"/> object.
		/// </summary>
		/// <param name="disposing">
		/// If <c>true</c>, mark this object as disposed.  If <c>false</c>,
		/// do not do anything.
		/// </param>
		/// <remarks>
		/// When this method returns after being passed <c>true</c>, this object's <see cref="IsDisposed"/> property will be <c>true</c>,
		/// and calling the <see cref="Start"/> method will cause <see cref="ObjectDisposedException">ObjectDisposedException</see> to be thrown. 
		/// </remarks>
		protected virtual void Dispose(bool disposing)
		{
			// This only marks the queue; the tasks and their workers are not disposed here.
			if(disposing)
				_isDisposed = true;
		}

		/// <summary>
		/// Releases all the resources used by this <see cref="TaskQueue">TaskQueue</see> object.
		/// </summary>
		/// <seealso cref="Dispose(bool)"/>
		public void Dispose()
		{
			Dispose(true);
		}
		#endregion Disposable Members
		private enum QueueState
		{
			NotRun,
			Running,
			Finished
		}
	}
}
