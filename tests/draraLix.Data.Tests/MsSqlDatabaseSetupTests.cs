using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using draraLix.Data.Common;
using Xunit;

namespace draraLix.Tests
{
    [Collection("SqlServer")]
    public class MsSqlDatabaseSetupTests
    {
        readonly SqlServerStandIn _server;
        public MsSqlDatabaseSetupTests(SqlServerStandIn server) { _server = server; }

        [Fact]
        public void SetupCreatesQueriesBacksUpRestoresAndDropsItsDatabase()
        {
            DatabaseSetup lab = Aliases.Point("Lab", _server.DataSource);
            IDatabaseCreator creator = lab.DatabaseCreator;
            Assert.False(creator.DatabaseExists());
            creator.CreateDatabase();
            Assert.True(creator.DatabaseExists());

            lab.ExecuteNonQuery("CREATE TABLE SAMPLES (ID int IDENTITY(1,1) PRIMARY KEY, NAME nvarchar(50) NOT NULL, WEIGHT float NULL)");
            using (DbCommand insert = lab.Factory.CreateCommand())
            {
                insert.CommandText = "INSERT SAMPLES (NAME, WEIGHT) VALUES (@name, 1.5)";
                insert.AddParameter("@name", "leaf");
                Assert.Equal(1, lab.ExecuteNonQuery(insert, true));
            }
            Assert.Equal(1, lab.ExecuteScalar("SELECT COUNT(*) FROM SAMPLES"));
            Assert.Equal(2, lab.ExecuteScalar("INSERT SAMPLES (NAME) VALUES ('root'); SELECT COUNT(*) FROM SAMPLES", true));

            var set = new DataSet();
            Assert.Equal(2, lab.ExecuteQuery("SELECT ID, NAME, WEIGHT FROM SAMPLES ORDER BY ID", set));
            Assert.Equal("leaf", set.Tables[0].Rows[0]["NAME"]);
            Assert.Equal(1.5, set.Tables[0].Rows[0]["WEIGHT"]);
            using (DbCommand select = lab.Factory.CreateCommand())
            {
                select.CommandText = "SELECT NAME FROM SAMPLES WHERE WEIGHT IS NULL";
                Assert.Equal("root", lab.FillDataSet(select).Tables[0].Rows[0][0]);
            }
            DataTable table = lab.FillDataTable("SELECT TOP 1 ID FROM SAMPLES ORDER BY ID DESC", true);
            Assert.Equal(2, table.Rows[0][0]);
            Assert.Equal(typeof(int), table.Columns[0].DataType);

            lab.ExecuteNonQuery("CREATE PROCEDURE SAMPLE_COUNT AS SELECT COUNT(*) FROM SAMPLES");
            Assert.True(lab.TableExists("SAMPLES"));
            Assert.False(lab.TableExists("SAMPLE_COUNT"));
            Assert.True(lab.StoredProcedureExists("SAMPLE_COUNT"));
            Assert.False(lab.StoredProcedureExists("SAMPLES"));
            Assert.False(lab.TriggerExists("TR_SAMPLES"));

            string file = Path.Combine(_server.DataDirectory, "lab.bak");
            lab.DatabaseBackupCreator.BackupDatabase(new DatabaseBackupOptions(file));
            lab.ExecuteNonQuery("DELETE SAMPLES");
            lab.DatabaseBackupCreator.RestoreDatabase(new DatabaseRestoreOptions(file));
            Assert.Equal(2, lab.ExecuteScalar("SELECT COUNT(*) FROM SAMPLES"));

            lab.DropDatabase();
            Assert.False(creator.DatabaseExists());

            // A database whose name is part of the server name is made and dropped on that server.
            DatabaseSetup local = Aliases.Point("Local on localhost", "localhost," + _server.Port);
            local.DatabaseCreator.CreateDatabase();
            Assert.True(local.DatabaseCreator.DatabaseExists());
            local.DropDatabase();
            Assert.False(local.DatabaseCreator.DatabaseExists());
        }
    }

    [Collection("SqlServer")]
    public class MsSqlSetupFaultTests
    {
        const string Bad = "INSERT INTO TUBES (LABEL) VALUES ('kept?'); INSERT INTO TUBES (LABEL) VALUES (NULL)";
        readonly SqlServerStandIn _server;
        readonly DatabaseSetup _work;

        public MsSqlSetupFaultTests(SqlServerStandIn server)
        {
            _server = server;
            _work = Aliases.Ensure(server, "Work");
            _work.ExecuteNonQuery("IF NOT EXISTS (SELECT 1 FROM sysobjects WHERE name='TUBES') CREATE TABLE TUBES (ID int IDENTITY(1,1) PRIMARY KEY, LABEL nvarchar(20) NOT NULL)");
        }

        DbCommand Command(string sql)
        {
            DbCommand command = _work.Factory.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        [Fact]
        public void FailedBatchIsRolledBackInsideATransactionAndHalfKeptWithoutOne()
        {
            _work.ExecuteNonQuery("DELETE FROM TUBES");
            Assert.Throws<SqlException>(() => _work.ExecuteNonQuery(Command(Bad), true));
            Assert.Throws<SqlException>(() => _work.ExecuteScalar(Bad + "; SELECT 1", true));
            Assert.Throws<SqlException>(() => _work.FillDataTable("INSERT INTO TUBES (LABEL) VALUES ('kept?'); SELECT * FROM NO_TABLE", true));
            Assert.Equal(0, _work.Count("TUBES"));
            Assert.Throws<SqlException>(() => _work.ExecuteNonQuery(Command(Bad), false));
            Assert.Equal(1, _work.Count("TUBES"));
        }

        [Fact]
        public void BackupFailuresAreReportedAndRestoreTakesTheDatabaseFromPooledConnections()
        {
            string file = Path.Combine(_server.DataDirectory, "work.bak");
            var missing = DatabaseSetup.FromString("Server=" + _server.DataSource + ";Database=NoSuchDb;User ID=sa;Password=x;ConnectRetryCount=0");
            Assert.IsType<SqlException>(Assert.Throws<DatabaseBackupException>(() => missing.DatabaseBackupCreator.BackupDatabase(new DatabaseBackupOptions(file))).InnerException);
            Assert.Throws<DatabaseBackupException>(() => _work.DatabaseBackupCreator.RestoreDatabase(new DatabaseRestoreOptions(file)));

            _work.ExecuteNonQuery("INSERT INTO TUBES (LABEL) VALUES ('backed up')");
            int count = _work.Count("TUBES");
            _work.DatabaseBackupCreator.BackupDatabase(new DatabaseBackupOptions(file));
            // Two connections open at once stay in the pool, both on this database.
            using (_work.OpenConnection())
            using (_work.OpenConnection()) { }
            _work.ExecuteNonQuery("DELETE FROM TUBES");
            _work.DatabaseBackupCreator.RestoreDatabase(new DatabaseRestoreOptions(file));
            Assert.Equal(count, _work.Count("TUBES"));
        }
    }
}
