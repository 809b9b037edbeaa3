using System;
using System.Data;
using System.Data.Common;
using draraLix.Data.Common;
using draraLix.Data.Common.Generators;
using Xunit;

namespace draraLix.Tests
{
    /// <summary>The "Firebird" alias (type Interbase) on Debian's Firebird 3 server, in the database .ci/run creates.</summary>
    public class InterbaseTests
    {
        [Fact]
        public void SetupRunsQueriesOnFirebirdLoadedByName()
        {
            DatabaseSetup firebird = DatabaseSetupListSection.GetSection(true).Databases["Firebird"];
            Assert.Equal("FirebirdSql.Data.FirebirdClient.FirebirdClientFactory", firebird.Factory.GetType().FullName);
            foreach (string table in new[] { "SAMPLES", "GENERATORS" })
                if (firebird.TableExists(table)) firebird.ExecuteNonQuery("DROP TABLE " + table);
            firebird.ExecuteNonQuery("CREATE TABLE SAMPLES (ID integer NOT NULL PRIMARY KEY, NAME varchar(50) NOT NULL)");
            firebird.ExecuteNonQuery("CREATE TRIGGER SAMPLES_BI FOR SAMPLES BEFORE INSERT AS BEGIN NEW.NAME = UPPER(NEW.NAME); END");
            firebird.ExecuteNonQuery("CREATE TABLE GENERATORS (GEN_NAME varchar(50) NOT NULL PRIMARY KEY, GEN_VALUE bigint NOT NULL)");
            Assert.True(firebird.TableExists("samples"));
            Assert.False(firebird.TableExists("nope"));
            Assert.True(firebird.TriggerExists("samples_bi"));

            firebird.ExecuteNonQuery("INSERT INTO GENERATORS (GEN_NAME, GEN_VALUE) VALUES ('GEN_SAMPLES_ID', 0)");
            var generator = new PatriotGenerator(firebird);
            foreach (string name in new[] { "leaf", "root" })
                using (DbCommand insert = firebird.Factory.CreateCommand())
                {
                    insert.CommandText = "INSERT INTO SAMPLES (ID, NAME) VALUES (@id, @name)";
                    insert.AddParameter("@id", Convert.ToInt32(generator.Generate("GEN_SAMPLES_ID")));
                    insert.AddParameter("@name", name);
                    Assert.Equal(1, firebird.ExecuteNonQuery(insert, true));
                }
            DataTable rows = firebird.FillDataTable("SELECT ID, NAME FROM SAMPLES ORDER BY ID");
            Assert.Equal(new object[] { 1, "LEAF" }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { 2, "ROOT" }, rows.Rows[1].ItemArray);
        }
    }
}
