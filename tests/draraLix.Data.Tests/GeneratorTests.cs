using System;
using System.Data.Common;
using draraLix.Data.Common;
using draraLix.Data.Common.Generators;
using Xunit;

namespace draraLix.Tests
{
    [Collection("SqlServer")]
    public class GeneratorTests
    {
        readonly DatabaseSetup _ids;

        public GeneratorTests(SqlServerStandIn server)
        {
            _ids = Aliases.Ensure(server, "Ids", "draraLix/sql/Generators.sql");
        }

        void Start(string name, long value)
        {
            using (DbCommand insert = _ids.Factory.CreateCommand())
            {
                insert.CommandText = "INSERT INTO GENERATORS (GEN_NAME, GEN_VALUE) VALUES (@name, @value)";
                insert.AddParameter("@name", name);
                insert.AddParameter("@value", value);
                _ids.ExecuteNonQuery(insert);
            }
        }

        [Fact]
        public void GenIdHandsOutTheNextValueOnSqlServer()
        {
            Start("GEN_USERS_ID", 41);
            var generator = new PatriotGenerator(_ids);
            Assert.Equal(42, Convert.ToInt32(generator.Generate("GEN_USERS_ID")));
            using (DbConnection connection = _ids.OpenConnection())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                Assert.Equal(43, Convert.ToInt32(generator.Generate("GEN_USERS_ID", transaction)));
                transaction.Commit();
            }
            Assert.Equal(43L, _ids.ExecuteScalar("SELECT GEN_VALUE FROM GENERATORS WHERE GEN_NAME='GEN_USERS_ID'"));
            Assert.IsType<DBNull>(generator.Generate("GEN_NONE"));
            Assert.Throws<ArgumentNullException>(() => generator.Generate(null));
        }

        [Fact]
        public void MissingGeneratorIsMadeInsideTheCallersTransactionAndGoesWithItsRollback()
        {
            var generator = new PatriotGenerator(_ids, true);
            // Another generator's setting leaves this one's alone.
            new PatriotGenerator(_ids, false);
            try
            {
                using (DbConnection connection = _ids.OpenConnection())
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    Assert.Equal(1, Convert.ToInt32(generator.Generate("GEN_SAMPLES_ID", transaction)));
                    transaction.Rollback();
                }
                Assert.Equal(0, _ids.Count("GENERATORS WHERE GEN_NAME='GEN_SAMPLES_ID'"));
                Assert.Equal(1, Convert.ToInt32(generator.Generate("GEN_SAMPLES_ID")));
                Assert.Equal(2, Convert.ToInt32(generator.Generate("GEN_SAMPLES_ID")));
            }
            finally { new PatriotGenerator(_ids, false); }
        }
    }
}
