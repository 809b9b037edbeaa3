using System;
using System.Collections.Concurrent;
using System.Threading;
using draraLix.ComponentModel;
using draraLix.Threading;
using Xunit;

namespace draraLix.Tests
{
    public class TaskQueueTests
    {
        class IdTask : TaskQueueTask, IUniqueId
        {
            public object UniqueId { get; set; }
        }

        readonly ConcurrentQueue<string> _done = new ConcurrentQueue<string>();
        readonly CountdownEvent _finished = new CountdownEvent(3);

        TaskQueueTask Task(string name, params object[] dependsOn)
        {
            var task = new IdTask { Name = name, UniqueId = name };
            task.Action = () => { Thread.Sleep(name == "load" ? 50 : 0); _done.Enqueue(name); _finished.Signal(); };
            foreach (object d in dependsOn)
                task.Dependencies.Add(new TaskDependency { DependsOn = d });
            return task;
        }

        [Fact]
        public void TasksRunAfterTheirDependencies()
        {
            var queue = new TaskQueue("startup");
            TaskQueueTask load = Task("load");
            TaskQueueTask report = Task("report", load, new Job { Id = "index" });
            queue.Add(report);
            queue.Add(Task("index", load));
            queue.Add(load);
            queue.Start();
            Assert.True(_finished.Wait(5000));
            Assert.Equal(new[] { "load", "index", "report" }, _done);
            Assert.True(queue.IsReadOnly);
            Assert.Throws<InvalidOperationException>(() => queue.Add(Task("late")));
        }

        [Fact]
        public void MissingDependencyFailsUnlessIgnored()
        {
            var queue = new TaskQueue();
            TaskQueueTask orphan = Task("orphan", Task("not queued"));
            queue.Add(orphan);
            Assert.Throws<InvalidOperationException>(() => queue.Start());
            Assert.False(queue.IsReadOnly);

            var dependency = orphan.Dependencies[0];
            dependency.MissingTaskDependencyAction = MissingTaskDependencyAction.Ignore;
            orphan.Dependencies[0] = dependency;
            queue.Start();
            _finished.Signal(2);
            Assert.True(_finished.Wait(5000));
            Assert.Equal(new[] { "orphan" }, _done);
        }

        [Fact]
        public void QueueRulesOnMembershipIdentifiersAndDisposal()
        {
            var first = new TaskQueue();
            TaskQueueTask task = Task("a");
            first.Add(task);
            Assert.Throws<ArgumentException>(() => first.Add(task));
            Assert.Throws<ArgumentException>(() => new TaskQueue().Add(task));
            first.Add(Task("b", "a"));
            Assert.Throws<NotSupportedException>(() => first.Start());

            var disposed = new TaskQueue();
            disposed.Dispose();
            Assert.Throws<ObjectDisposedException>(() => disposed.Start());
        }

        [Fact]
        public void RunningTaskCanBeDisposed()
        {
            var release = new ManualResetEventSlim();
            TaskQueueTask task = Task("slow");
            task.Action = () => release.Wait(5000);
            var queue = new TaskQueue();
            queue.Add(task);
            queue.Start();
            task.Dispose();
            release.Set();
        }
    }
}
