using System;
using System.Data;
using System.Data.Common;
using System.IO;
using draraLix.Data.Common;
using draraLix.Data.Common.Generators;
using Xunit;

namespace draraLix.Tests
{
    /// <summary>The "Local" alias (type SQLite) on a new file with the SQLite schema that ships with draraLix.</summary>
    public sealed class LocalSQLiteFile : IDisposable
    {
        public readonly string File = Path.Combine(Path.GetTempPath(), "draralix-" + Guid.NewGuid().ToString("N") + ".db");
        public readonly DatabaseSetup Setup;

        public LocalSQLiteFile()
        {
            Setup = Aliases.Point("Local", File);
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "draraLix"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            Setup.ExecuteNonQuery(System.IO.File.ReadAllText(Path.Combine(root, "draraLix", "sql", "SQLite.sql")));
        }

        public void Dispose() => System.IO.File.Delete(File);
    }

    public class SQLiteTests : IClassFixture<LocalSQLiteFile>
    {
        readonly DatabaseSetup _local;
        public SQLiteTests(LocalSQLiteFile file) { _local = file.Setup; }

        [Fact]
        public void SetupRunsQueriesOnSQLiteLoadedByName()
        {
            Assert.Equal("System.Data.SQLite.SQLiteFactory", _local.Factory.GetType().FullName);
            _local.ExecuteNonQuery("CREATE TABLE SAMPLES (ID integer PRIMARY KEY, NAME nvarchar(50) NOT NULL)");
            using (DbCommand insert = _local.Factory.CreateCommand())
            {
                insert.CommandText = "INSERT INTO SAMPLES (NAME) VALUES (@name)";
                insert.AddParameter("@name", "leaf");
                Assert.Equal(1, _local.ExecuteNonQuery(insert, true));
            }
            Assert.Equal(2L, _local.ExecuteScalar("INSERT INTO SAMPLES (NAME) VALUES ('root'); SELECT COUNT(*) FROM SAMPLES", true));
            var set = new DataSet();
            Assert.Equal(2, _local.ExecuteQuery("SELECT NAME FROM SAMPLES ORDER BY ID", set));
            Assert.Equal("root", set.Tables[0].Rows[1][0]);
            Assert.Equal("leaf", _local.FillDataTable("SELECT NAME FROM SAMPLES WHERE ID=1", true).Rows[0][0]);

            Assert.True(_local.TableExists("samples"));
            Assert.False(_local.TableExists("NONE"));
            Assert.Throws<NotSupportedException>(() => _local.TriggerExists("TR_SAMPLES"));
            Assert.Throws<NotSupportedException>(() => _local.StoredProcedureExists("GEN_ID"));
            Assert.Throws<NotSupportedException>(() => _local.DatabaseCreator.DatabaseExists());
            Assert.Null(_local.DatabaseBackupCreator);
        }

        [Fact]
        public void GeneratorCountsInTheGeneratorsTable()
        {
            _local.ExecuteNonQuery("INSERT INTO GENERATORS (GEN_NAME, GEN_VALUE) VALUES ('GEN_USERS_ID', 41)");
            var generator = new PatriotGenerator(_local);
            Assert.Equal(42, Convert.ToInt32(generator.Generate("GEN_USERS_ID")));
            using (DbConnection connection = _local.OpenConnection())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                Assert.Equal(43, Convert.ToInt32(generator.Generate("GEN_USERS_ID", transaction)));
                transaction.Rollback();
            }
            Assert.Equal(43, Convert.ToInt32(generator.Generate("GEN_USERS_ID")));
            Assert.Null(generator.Generate("GEN_NONE"));
        }
    }
}
