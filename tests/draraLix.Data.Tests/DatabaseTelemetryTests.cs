using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using draraLix.Data.Common;
using draraLix.Data.Telemetry;
using draraLix.Telemetry;
using draraLix.Telemetry.Nodes;
using Xunit;

namespace draraLix.Tests
{
    static class TelemetryRun
    {
        /// <summary>
        /// Runs a manager configured from the section with a small tree until its server has saved
        /// two snapshots; returns the first one as LoadTelemetry reads it back.
        /// </summary>
        public static DataTable TwoSnapshots(string sectionName, DatabaseSetup setup)
        {
            var manager = new TelemetryManager();
            manager.Configure((draraLix.Telemetry.Configuration.TelemetryManagerSection)System.Configuration.ConfigurationManager.GetSection(sectionName));
            var lab = new StringNode("Lab", "lab", "bench 4");
            lab.Children.Add(new Int32Node("Samples", "samples", 12));
            manager.AppendNode(lab);

            using (DbCommand old = setup.Factory.CreateCommand())
            {
                old.CommandText = "INSERT INTO TLMTR_NODE (ID_TREE, NODE_VALUE, NODE_SAVED, NODE_SEVERITY) VALUES (1, 'old', @saved, 0)";
                old.AddParameter("@saved", DateTime.Now.AddDays(-40));
                setup.ExecuteNonQuery(old);
            }
            var reader = new TelemetryServerDatabase(setup);
            manager.StartServers();
            try
            {
                var watch = Stopwatch.StartNew();
                while (reader.LoadTelemetry(2).Rows.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(20))
                    Thread.Sleep(100);
            }
            finally { manager.StopServers(); }
            Assert.Equal(3, reader.LoadTelemetry(2).Rows.Count);
            Assert.Empty(reader.LoadTelemetry(DateTime.Now.AddDays(-41), DateTime.Now.AddDays(-39)).Rows);
            Assert.NotEmpty(reader.LoadTelemetry(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)).Rows);

            DataTable first = reader.LoadTelemetry(1);
            Assert.Equal(3, first.Rows.Count);
            Assert.Equal(new object[] { DBNull.Value, "lab", "samples" }, Column(first, "NODE_KEY"));
            Assert.Equal(new object[] { "", "bench 4", "12" }, Column(first, "NODE_VALUE"));
            Assert.Equal(Convert.ToInt32(first.Rows[0]["ID_NODE"]), Convert.ToInt32(first.Rows[1]["ID_PARENT"]));
            Assert.Equal(Convert.ToInt32(first.Rows[1]["ID_NODE"]), Convert.ToInt32(first.Rows[2]["ID_PARENT"]));
            return first;
        }

        static object[] Column(DataTable table, string name)
        {
            var values = new object[table.Rows.Count];
            for (int i = 0; i < values.Length; i++) values[i] = table.Rows[i][name];
            return values;
        }
    }

    [Collection("SqlServer")]
    public class DatabaseTelemetryTests
    {
        readonly SqlServerStandIn _server;
        public DatabaseTelemetryTests(SqlServerStandIn server) { _server = server; }

        [Fact]
        public void ServerMakesItsDatabaseSavesOnItsPeriodDropsOldSnapshotsAndReadsThemBack()
        {
            DatabaseSetup setup = Aliases.Point("Telemetry", _server.DataSource);
            Assert.False(setup.DatabaseCreator.DatabaseExists());
            TelemetryRun.TwoSnapshots("telemetry", setup);
            Assert.True(setup.TableExists("TLMTR_NODE"));
            Assert.Throws<TelemetryException>(() => new TelemetryServerDatabase(Aliases.Ensure(_server, "Work")).LoadTelemetry(1));
        }

        /// <summary>Takes a snapshot on demand, as the manager's trigger does.</summary>
        class SnapshotServer : DatabaseTelemetryServer
        {
            public SnapshotServer(TelemetryManager manager) : base(manager) { }
            public void Snapshot() => OnSnapshot();
        }

        [Fact]
        public void ASnapshotBeforeConfigureDoesNotStopLaterSaves()
        {
            DatabaseSetup setup = Aliases.Point("Snapshots", _server.DataSource);
            var manager = new TelemetryManager();
            manager.AppendNode(new StringNode("Lab", "lab", "bench 4"));
            using (var server = new SnapshotServer(manager))
            {
                server.Snapshot();
                server.Configure(new System.Collections.Generic.Dictionary<string, object> { { "Database", "Snapshots" }, { "SavePeriod", "60" }, { "MaxAgeOfData", "30" } });
                server.Snapshot();
            }
            Assert.NotEmpty(new TelemetryServerDatabase(setup).LoadTelemetry(1).Rows);
        }
    }
}
