using System;
using System.Collections.Generic;
using System.Configuration;
using draraLix.Configuration;
using draraLix.Data.Common;
using draraLix.IO.Queues;
using Xunit;

namespace draraLix.Tests
{
    public class Order
    {
        public string Sample;
        public int Tubes;
    }

    [Collection("SqlServer")]
    public class DatabaseQueueTests
    {
        readonly DatabaseSetup _setup;

        public DatabaseQueueTests(SqlServerStandIn server)
        {
            _setup = Aliases.Ensure(server, "Queue", "draraLix/sql/DatabaseQueue.sql");
        }

        static Dictionary<string, object> Parameters(string table = "QUEUE_ITEMS") => new Dictionary<string, object>
        {
            { "Database", "Queue" }, { "TableName", table },
            { "CountProcedureName", "QUEUE_COUNT" }, { "RemoveProcedureName", "QUEUE_REMOVE" }, { "PurgeProcedureName", "QUEUE_PURGE" },
            { "EnqueueProcedureName", "QUEUE_ENQUEUE" }, { "DequeueProcedureName", "QUEUE_DEQUEUE" },
        };

        static DatabaseQueue<Order> Configured(Dictionary<string, object> parameters)
        {
            var queue = new DatabaseQueue<Order>();
            ConfigurationHelper.Configure(queue, parameters);
            return queue;
        }

        [Fact]
        public void QueueKeepsItsItemsInTheDatabaseThroughItsProcedures()
        {
            DatabaseQueue<Order> queue = Configured(Parameters());
            queue.Purge();
            queue.Enqueue(new Order { Sample = "leaf", Tubes = 2 });
            IOQueueNode<Order> second = queue.Enqueue(new Order { Sample = "root", Tubes = 5 });
            queue.Enqueue(new Order { Sample = "stem", Tubes = 1 });
            Assert.Equal(3, queue.Count);
            Assert.Equal(3, _setup.Count("QUEUE_ITEMS"));

            Assert.Equal("leaf", queue.Peek().Value.Sample);
            Assert.Equal(3, queue.Count);
            IOQueueNode<Order> first = queue.Dequeue();
            Assert.Equal(2, first.Value.Tubes);
            Assert.True(queue.Remove(second));
            Assert.False(queue.Remove(second));
            Assert.Equal("stem", queue.Peek().Value.Sample);
            Assert.Equal(1, queue.Purge());
            Assert.Equal(0, queue.Count);
            Assert.False(queue.TryDequeue(out _));
            Assert.False(queue.TryPeek(out _));
        }
    
        [Fact]
        public void ConfigurationNeedsAKnownDatabaseEveryProcedureAndATable()
        {
            Assert.Throws<InvalidOperationException>(() => new DatabaseQueue<Order>().Count);
            var parameters = Parameters();
            parameters["Database"] = "Nowhere";
            Assert.Throws<ConfigurationErrorsException>(() => Configured(parameters));
            parameters = Parameters();
            parameters.Remove("PurgeProcedureName");
            Assert.Throws<ConfigurationErrorsException>(() => Configured(parameters));
            Assert.Throws<ConfigurationErrorsException>(() => Configured(Parameters(" ")));
            Assert.Throws<System.Data.SqlClient.SqlException>(() => Configured(Parameters("NO_TABLE")).Count);
        }
    }
}
