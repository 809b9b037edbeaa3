using System;
using System.Configuration;
using System.IO;
using System.Linq;
using draraLix.ComponentModel;
using draraLix.IO;
using Path = System.IO.Path;
using draraLix.IO.Queues;
using Xunit;

namespace draraLix.Tests
{
    public class Job : IUniqueId
    {
        public string Name;
        public string Id;
        object IUniqueId.UniqueId => Id;
    }

    public class QueueTests : IDisposable
    {
        readonly TempDir _dir = new TempDir();
        public void Dispose() => _dir.Dispose();

        MultiQueue<Job> Configured(string arbiters)
        {
            var section = (QueueTestSection)_dir.Config("queueTest", "draraLix.Tests.QueueTestSection, draraLix.Tests",
                "<queueTest><queues name='Jobs'>" + arbiters
                + "<queue name='A' type='draraLix.IO.Queues.FileQueue`1, draraLix'><parameter name='Directory' value='" + _dir["a"] + "'/>"
                + "<parameter name='FilePrefix' value='job-'/></queue>"
                + "<queue type='draraLix.IO.Queues.FileQueue`1, draraLix'><parameter name='Directory' value='" + _dir["b"] + "'/></queue>"
                + "</queues></queueTest>").GetSection("queueTest");
            return new MultiQueue<Job>(section.Queues);
        }

        static FileQueue<Job> Files(string directory) => new FileQueue<Job>(directory, FileInfoComparer.LastWriteTimeAscending, new LegacyXmlSerializer(typeof(Job)), null, null);

        [Fact]
        public void ConfiguredMultiQueueWritesToAllAndReadsRoundRobin()
        {
            MultiQueue<Job> queue = Configured("<readArbiter type='RoundRobinRead'/><writeArbiter type='WriteAll'/>");
            Assert.Equal("Jobs", queue.Name);
            queue.Enqueue(new Job { Name = "first", Id = "1" });
            File.SetLastWriteTimeUtc(Directory.GetFiles(_dir["a"]).Single(), DateTime.UtcNow.AddMinutes(-1));
            File.SetLastWriteTimeUtc(Directory.GetFiles(_dir["b"]).Single(), DateTime.UtcNow.AddMinutes(-1));
            queue.Enqueue(new Job { Name = "second", Id = "2" });
            Assert.Equal(4, queue.Count);
            Assert.All(Directory.GetFiles(_dir["a"]), f => Assert.StartsWith("job-", Path.GetFileName(f)));

            // The item and how many files each sub queue keeps after the read.
            var read = Enumerable.Range(0, 4).Select(_ => queue.Dequeue().Value.Name + " "
                + Directory.GetFiles(_dir["a"]).Length + Directory.GetFiles(_dir["b"]).Length).ToArray();
            Assert.Equal(new[] { "first 12", "first 11", "second 01", "second 00" }, read);
            Assert.False(queue.TryPeek(out _));
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
        }

        [Fact]
        public void DefaultArbitersReadFirstQueueFirstAndRemoveTakesTheItemFromEverySubQueue()
        {
            MultiQueue<Job> queue = Configured("");
            IOQueueNode<Job> node = queue.Enqueue(new Job { Name = "x", Id = "x" });
            Assert.Equal(2, queue.Count);
            Assert.True(queue.Remove(node));
            Assert.Equal(0, queue.Count);

            FileQueue<Job> b = Files(_dir["b"]);
            b.Enqueue(new Job { Name = "only in b", Id = "b" });
            Assert.Equal("only in b", queue.Peek().Value.Name);
            queue.Enqueue(new Job { Name = "in both", Id = "c" });
            Assert.Equal("in both", queue.Dequeue().Value.Name);
            Assert.Equal(2, queue.Purge());
            Assert.Equal(0, b.Count);
        }

        [Fact]
        public void ArbiterTypesAreCheckedWhenConfigured()
        {
            var unknown = Assert.Throws<ConfigurationErrorsException>(() => Configured("<readArbiter type='Fastest'/>"));
            Assert.Contains("FastestArbiter`1", unknown.Message);
            Assert.Throws<ConfigurationErrorsException>(() => Configured("<readArbiter type='WriteAllArbiter'/>"));
        }

        [Fact]
        public void UnnamedQueuesAreAllConfigured()
        {
            var section = (QueueTestSection)_dir.Config("queueTest", "draraLix.Tests.QueueTestSection, draraLix.Tests",
                "<queueTest><queues>"
                + "<queue type='draraLix.IO.Queues.FileQueue`1, draraLix'><parameter name='Directory' value='" + _dir["a"] + "'/></queue>"
                + "<queue type='draraLix.IO.Queues.FileQueue`1, draraLix'><parameter name='Directory' value='" + _dir["b"] + "'/></queue>"
                + "</queues></queueTest>").GetSection("queueTest");
            var queue = new MultiQueue<Job>(section.Queues);
            queue.Enqueue(new Job { Name = "x", Id = "x" });
            Assert.Equal(2, queue.Count);
        }

        class FailingSerializer : LegacyXmlSerializer
        {
            public FailingSerializer() : base(typeof(Job)) { }
            public override void Serialize(Stream stream, object o)
            {
                stream.WriteByte((byte)'<');
                throw new IOException("disk full");
            }
        }

        [Fact]
        public void FailedEnqueueLeavesNoFileBehind()
        {
            var queue = new FileQueue<Job>(_dir["q"], FileInfoComparer.LastWriteTimeAscending, new FailingSerializer(), null, null);
            Assert.Throws<IOException>(() => queue.Enqueue(new Job { Name = "x", Id = "x" }));
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void FileQueueKeepsOneFilePerItemOldestFirst()
        {
            FileQueue<Job> queue = Files(_dir["q"]);
            IOQueueNode<Job> newer = queue.Enqueue(new Job { Name = "newer", Id = "n1" });
            queue.Enqueue(new Job { Name = "older", Id = "o1" });
            File.SetLastWriteTimeUtc(_dir["q/o1.xml"], DateTime.UtcNow.AddHours(-1));
            File.WriteAllText(_dir["q/other.txt"], "not an item");

            Assert.Throws<IOException>(() => queue.Enqueue(new Job { Id = "n1" }));
            Assert.Equal("older", queue.Peek().Value.Name);
            Assert.Equal(2, queue.Count);
            Assert.Throws<ArgumentException>(() => Files(_dir["q"]).Remove(newer));
            Assert.True(queue.Remove(newer));
            Assert.Equal("older", queue.Dequeue().Value.Name);
            Assert.False(queue.TryDequeue(out _));
            Assert.True(File.Exists(_dir["q/other.txt"]));
        }
    }
}
