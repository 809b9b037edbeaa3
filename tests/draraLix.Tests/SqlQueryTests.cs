using System;
using System.Data;
using System.Data.Common;
using draraLix.Data.Common;
using Xunit;

namespace draraLix.Tests
{
    public class SqlQueryTests
    {
        const string Select = "SELECT * FROM USERS WHERE ID=${id:Int32} AND NAME=${name}";

        class Values : IQueryParameterValueProvider
        {
            public bool TryGetParameterValue(QueryParameter parameter, out object value)
            {
                value = parameter.ParameterName == "id" ? (object)9 : null;
                return parameter.ParameterName == "id";
            }
        }

        [Fact]
        public void QueryIsParsedExpandedAndLogged()
        {
            var query = new SqlQuery("Main#Text#" + Select);
            Assert.Same(DatabaseSetupListSection.GetSection().Databases["Main"], query.Database);
            Assert.Equal(CommandType.Text, query.CommandType);
            Assert.Equal("SELECT * FROM USERS WHERE ID=@id AND NAME=@name", query.CommandText);
            Assert.Equal(DbType.Int32, query.Parameters["id"].DbType);

            query.Parameters["id"].Value = 5;
            query.Parameters["name"].Value = "O'Brien";
            Assert.Equal("SELECT * FROM USERS WHERE ID=@id AND NAME=@name (@id=5, @name='O''Brien')", query.ToLogString());
            Assert.Equal("Main##SELECT * FROM USERS WHERE ID=${id:Int32} AND NAME=${name:String}", query.Query);
            Assert.Equal("SELECT * FROM USERS WHERE ID=5 AND NAME='O''Brien'",
                query.ToString(new SqlQueryFormatOptions { CommandText = CommandTextFormatOption.InlineParameters }));

            DbCommand command = query.CreateCommand();
            Assert.Equal(query.CommandText, command.CommandText);
            Assert.Equal(2, command.Parameters.Count);
            Assert.Equal(DbType.Int32, command.Parameters[0].DbType);
            Assert.Equal("O'Brien", command.Parameters[1].Value);
        }

        [Fact]
        public void DelimiterDatabaseAndTypePartsAreOptional()
        {
            var procedure = new SqlQuery(@"\|Main|storedprocedure|GEN_ID ${GenName:String} ${GenValue:Int64:Output}");
            Assert.Equal(CommandType.StoredProcedure, procedure.CommandType);
            Assert.Equal('|', procedure.QueryPartDelimiter);
            Assert.Equal(ParameterDirection.Output, procedure.Parameters["GenValue"].Direction);
            Assert.Equal("Main|StoredProcedure|GEN_ID ${GenName:String} ${GenValue:Int64:Output}", procedure.Query);

            var inline = new SqlQuery("DatabaseType=MsSql;Server=db;Database=Lab##SELECT 1");
            Assert.Equal("Lab", inline.Database.DatabaseName);
            Assert.Equal(CommandType.Text, inline.CommandType);
            var insert = new SqlQuery("INSERT INTO T (A, B) VALUES (${a:Int32}, ${b}); SELECT @@IDENTITY", new QueryParameter("b", "x"));
            insert.Parameters["a"].Value = 1;
            Assert.Equal("INSERT INTO T (A, B) VALUES (${a:Int32}, ${b:String}); SELECT @@IDENTITY", new SqlQuery(insert.Query).Query);
            Assert.Equal("INSERT INTO T (A, B) VALUES (1, 'x'); SELECT @@IDENTITY",
                insert.ToString(new SqlQueryFormatOptions { Parameters = QueryParametersFormatOption.Inline }));
            var bare = new SqlQuery("SELECT 2", new QueryParameter("x", 1));
            Assert.Null(bare.Database);
            Assert.Equal("@x=1", bare.ToString(SqlQuery.LogFormatOptions).Substring("SELECT 2 (".Length).TrimEnd(')'));

            Assert.Throws<FormatException>(() => new SqlQuery("a#b#c#d"));
            Assert.Throws<FormatException>(() => new SqlQuery("Main#Query#SELECT 1"));
            Assert.Throws<FormatException>(() => new SqlQuery("Nowhere#Text#SELECT 1"));
            Assert.Throws<FormatException>(() => new SqlQuery("SELECT ${x:Number}"));
            Assert.Throws<FormatException>(() => new SqlQuery("SELECT ${x:Int32:Sideways}"));
            Assert.Throws<InvalidOperationException>(() => bare.CreateCommand());
        }

        class Nulls : IQueryParameterValueProvider
        {
            public bool TryGetParameterValue(QueryParameter parameter, out object value)
            {
                value = null;
                return true;
            }
        }

        [Fact]
        public void QueryFromASetupOrReassignedKeepsItsPartsAndNullValuesGoAsDBNull()
        {
            var built = new SqlQuery(DatabaseSetupListSection.GetSection().Databases["Main"]) { CommandText = "SELECT 1" };
            Assert.Equal("Main##SELECT 1", built.Query);

            var procedure = new SqlQuery(@"\|Main|storedprocedure|GEN_ID");
            procedure.Query = procedure.Query;
            Assert.Equal(CommandType.StoredProcedure, procedure.CommandType);
            Assert.Equal("GEN_ID", procedure.CommandText);

            var typed = new SqlQuery("Main##SELECT ${id:Int32}");
            typed.Parameters.ProvideValues(new Nulls(), ProvideValueBehavior.IfNecessary);
            Assert.Equal(DBNull.Value, typed.CreateCommand().Parameters[0].Value);
        }

        [Fact]
        public void ParametersMustHaveValuesAndProvidersFillThem()
        {
            var query = new SqlQuery("Main##" + Select + " ${total:Int32:Output}", new QueryParameter("name", "Ann"));
            Assert.Throws<InvalidOperationException>(() => query.CreateCommand());

            query.Parameters.ProvideValues(new Values(), ProvideValueBehavior.IfNecessary);
            Assert.Equal(9, query.Parameters["id"].Value);
            Assert.Equal("Ann", query.Parameters["name"].Value);
            Assert.Equal(3, query.CreateCommand().Parameters.Count);
            query.Parameters["id"].Value = 1;
            query.Parameters.ProvideValues(new Values(), ProvideValueBehavior.IfNecessary);
            Assert.Equal(1, query.Parameters["id"].Value);
            query.Parameters.ProvideValues(new Values(), ProvideValueBehavior.Force);
            Assert.Equal(9, query.Parameters["id"].Value);
            query.Parameters.ProvideValues(new Values(), ProvideValueBehavior.Reset);
            Assert.Null(query.Parameters["name"].Value);
            Assert.Throws<InvalidOperationException>(() => query.CreateCommand());

            var log = new SqlQuery("SELECT ${text}").ToString(SqlQuery.LogFormatOptions);
            Assert.Equal("SELECT @text (@text=NULL)", log);
            var longValue = new SqlQuery("SELECT 1", new QueryParameter("text", new string('x', 30)));
            Assert.EndsWith("(@text='" + new string('x', 20) + "...')", longValue.ToLogString());
        }
    }
}
