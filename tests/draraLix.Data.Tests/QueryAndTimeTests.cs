using System;
using System.Data.Common;
using draraLix.ComponentModel;
using draraLix.Data.Common;
using Xunit;

namespace draraLix.Tests
{
    [Collection("SqlServer")]
    public class SqlQueryExecutionTests
    {
        const string Table = "CREATE TABLE SAMPLES (ID int IDENTITY(1,1) PRIMARY KEY, NAME nvarchar(50) NULL, WEIGHT float NULL)";
        readonly DatabaseSetup _work;

        public SqlQueryExecutionTests(SqlServerStandIn server)
        {
            _work = Aliases.Ensure(server, "Work");
            if (!_work.TableExists("SAMPLES"))
                _work.ExecuteNonQuery(Table);
        }

        [Fact]
        public void QueryWithAliasRunsItsParametersAndRefusesToRunWithoutThem()
        {
            var insert = new SqlQuery("Work##INSERT INTO SAMPLES (NAME, WEIGHT) VALUES (${name}, ${weight:Double}); SELECT @@IDENTITY",
                new QueryParameter("name", "leaf"));
            int before = _work.Count("SAMPLES");
            Assert.Throws<InvalidOperationException>(() => insert.ExecuteScalar());
            Assert.Equal(before, _work.Count("SAMPLES"));

            insert.Parameters["weight"].Value = 2.5;
            object id = insert.ExecuteScalar();
            var select = new SqlQuery("Work##SELECT NAME, WEIGHT FROM SAMPLES WHERE ID=${id:Int32}");
            select.Parameters["id"].Value = Convert.ToInt32(id);
            using (DbDataReader reader = select.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("leaf", reader.GetString(0));
                Assert.Equal(2.5, reader.GetDouble(1));
            }
            var count = new SqlQuery("SELECT COUNT(*) FROM SAMPLES WHERE NAME=${name}", new QueryParameter("name", "leaf"));
            Assert.Equal(_work.Count("SAMPLES WHERE NAME='leaf'"), _work.ExecuteScalar(count));
        }
    }

    [Collection("SqlServer")]
    public class DatabaseTimeProviderTests
    {
        readonly DatabaseSetup _work;
        public DatabaseTimeProviderTests(SqlServerStandIn server) { _work = Aliases.Ensure(server, "Work"); }

        [Fact]
        public void ServerTimeIsReadAndTheLocalClockAnswersWhenTheServerIsDown()
        {
            TimeProvider.Set(new DatabaseTimeProvider(_work, DatabaseTimeProviderFallback.RaiseException));
            try
            {
                DateTimeOffset utc = TimeProvider.Current.UtcNow, local = TimeProvider.Current.Now;
                Assert.Equal(TimeSpan.Zero, utc.Offset);
                Assert.InRange(utc, DateTimeOffset.UtcNow.AddSeconds(-5), DateTimeOffset.UtcNow.AddSeconds(5));
                Assert.Equal(DateTimeOffset.Now.Offset, local.Offset);
                Assert.InRange(local, DateTimeOffset.Now.AddSeconds(-5), DateTimeOffset.Now.AddSeconds(5));
            }
            finally { TimeProvider.Reset(); }

            DatabaseSetup down = DatabaseSetup.FromString("Server=127.0.0.1," + ClosedPort() + ";Database=Work;User ID=sa;Password=x;Connect Timeout=3");
            var fallback = new DatabaseTimeProvider(down, DatabaseTimeProviderFallback.UseDefault);
            Assert.InRange(fallback.UtcNow, DateTimeOffset.UtcNow.AddSeconds(-5), DateTimeOffset.UtcNow.AddSeconds(5));
            Assert.Equal(DateTimeOffset.Now.Offset, fallback.Now.Offset);
            Assert.Throws<System.Data.SqlClient.SqlException>(() => new DatabaseTimeProvider(down, DatabaseTimeProviderFallback.RaiseException).UtcNow);
            Assert.Throws<NotSupportedException>(() => new DatabaseTimeProvider(new DatabaseSetup("x", DatabaseType.SQLite), DatabaseTimeProviderFallback.UseDefault));
        }

        static int ClosedPort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
