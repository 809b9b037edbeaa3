using System;
using System.Configuration;
using System.Data.SqlClient;
using draraLix.Data.Common;
using Xunit;

namespace draraLix.Tests
{
    public class DatabaseSetupTests : IDisposable
    {
        readonly TempDir _dir = new TempDir();
        public void Dispose() => _dir.Dispose();

        [Fact]
        public void DatabaseListFromAppConfigGivesMsSqlConnectionStrings()
        {
            DatabaseSetup main = DatabaseSetupListSection.GetSection(true).Databases["Main"];
            Assert.Equal("Main", main.Name);
            Assert.Equal(DatabaseType.MsSql, main.DatabaseType);
            Assert.Equal("BioWes", main.DatabaseName);
            var cs = new SqlConnectionStringBuilder(main.CreateConnection().ConnectionString);
            Assert.Equal("127.0.0.1,14330", cs.DataSource);
            Assert.Equal("BioWes", cs.InitialCatalog);
            Assert.False(cs.IntegratedSecurity);
            Assert.Equal("secret", cs.Password);
            Assert.IsType<SqlConnection>(main.CreateConnection());
            Assert.NotNull(main.DatabaseCreator);

            string logged = main.ToString();
            Assert.StartsWith("DatabaseType=MsSql;", logged);
            Assert.Contains("Password=***", logged);
            Assert.DoesNotContain("secret", logged);
            Assert.Null(DatabaseSetupListSection.GetSection(true).Databases["Other"]);
            Assert.Throws<ConfigurationErrorsException>(() => DatabaseSetupListSection.GetSection("noSuchList", true));
        }

        [Fact]
        public void SetupStringsRoundTripAndNameTheirType()
        {
            DatabaseSetup main = DatabaseSetupListSection.GetSection().Databases["Main"];
            DatabaseSetup copy = DatabaseSetup.FromString(main.ToString(DatabaseSetupStringFormat.Default), "Copy", DatabaseType.Default);
            Assert.Equal(main.ConnectionString.ConnectionString, copy.ConnectionString.ConnectionString);
            Assert.Equal("Copy", copy.Name);

            DatabaseSetup plain = DatabaseSetup.FromString("Server=db;Database=Patriot");
            Assert.Equal(DatabaseType.MsSql, plain.DatabaseType);
            Assert.Equal("Patriot", plain.DatabaseName);
            Assert.Equal("Other", plain.Clone("Other").DatabaseName);
            Assert.Equal("db", DatabaseSetup.FromString(" databasetype = MsSql ; Server=db").ConnectionString["Data Source"]);

            Assert.Throws<FormatException>(() => DatabaseSetup.FromString("Server=db", "x", DatabaseType.Default));
            Assert.Throws<FormatException>(() => DatabaseSetup.FromString("DatabaseType=;Server=db"));
            Assert.Throws<FormatException>(() => DatabaseSetup.FromString("DatabaseType=Access;Server=db"));
            Assert.Throws<TypeLoadException>(() => DatabaseSetup.FromString("DatabaseType=Oracle;Server=db"));
            Assert.Equal("Server=db;Pwd=***;password=***", DatabaseSetup.ObfuscateConnectionString("Server=db;Pwd=x;password=a=b"));
        }

        /// <summary>A builder named by its type, as a "Custom" setup is.</summary>
        public class CustomBuilder : IDatabaseSetupBuilder
        {
            readonly SqlConnectionStringBuilder _cs = new SqlConnectionStringBuilder();
            public DatabaseType Type => DatabaseType.Custom;
            public System.Data.Common.DbProviderFactory Factory => SqlClientFactory.Instance;
            public System.Data.Common.DbConnectionStringBuilder ConnectionStringBuilder => _cs;
            public void SetProperty(string name, object value) { _cs[name] = value; }
            public object GetProperty(string name) => _cs[name];
            public System.Data.Common.DbCommand CreateTableExistsCommand(string tableName) { throw new NotSupportedException(); }
            public System.Data.Common.DbCommand CreateTriggerExistsCommand(string triggerName) { throw new NotSupportedException(); }
            public System.Data.Common.DbCommand CreateStoredProcedureExistsCommand(string procedureName) { throw new NotSupportedException(); }
            public void DropDatabase() { throw new NotSupportedException(); }
        }

        [Fact]
        public void CustomSetupClonesAndSecretsInQuotedValuesAreHidden()
        {
            DatabaseSetup custom = DatabaseSetup.FromString("DatabaseType=" + typeof(CustomBuilder).AssemblyQualifiedName + ";Server=db;Password=x");
            var copy = (DatabaseSetup)custom.Clone();
            Assert.Equal(DatabaseType.Custom, copy.DatabaseType);
            Assert.Equal("db", copy["Server"]);

            Assert.Equal("Server=db;Password=***;Database=Lab", DatabaseSetup.ObfuscateConnectionString("Server=db;Password=\"a;b\";Database=Lab"));
        }

        [Fact]
        public void ProviderLoadedByNameIsNeededOnlyForItsConnectionString()
        {
            var setup = new DatabaseSetup("local", DatabaseType.SQLite);
            Assert.Equal(DatabaseType.SQLite, setup.DatabaseType);
            Assert.Contains("System.Data.SQLite", Assert.ThrowsAny<Exception>(() => setup.ConnectionString).Message);
        }

        [Fact]
        public void ProtectedPasswordsAreReadBackOnTheSameMachine()
        {
            string scrambled = DatabaseSetup.ScramblePassword("s3cr=t", PasswordFormat.Protected);
            Assert.NotEqual("s3cr=t", scrambled);
            Assert.Equal("s3cr=t", DatabaseSetup.ScramblePassword("s3cr=t", PasswordFormat.Clear));
            DatabaseSetupListSection Section(string password) => (DatabaseSetupListSection)_dir.Config("databaseList",
                "draraLix.Data.Common.DatabaseSetupListSection, draraLix",
                "<databaseList><databaseSetup name='P' type='MsSql' passwordFormat='Protected'><parameter name='Server' value='db'/>"
                + "<parameter name='Password' value='" + password + "'/></databaseSetup></databaseList>").GetSection("databaseList");

            DatabaseSetup setup = Section(scrambled).Databases["P"];
            Assert.Equal("s3cr=t", setup["Password"]);
            Assert.Equal("DatabaseType=MsSql;Data Source=db;Integrated Security=False;Password=***", setup.ToString());
            Assert.Throws<ArgumentException>(() => Section("bm90IHByb3RlY3RlZA==").Databases);
        }

        [Fact]
        public void ListKeysMustMatchSetupNames()
        {
            var list = new DatabaseSetupList();
            list.Add(new DatabaseSetup("a", DatabaseType.MsSql));
            Assert.Throws<ArgumentException>(() => list["b"] = new DatabaseSetup("a", DatabaseType.MsSql));
            Assert.Throws<ArgumentException>(() => list.Add(new DatabaseSetup("a", DatabaseType.MsSql)));
            Assert.Null(list["none"]);
        }
    }
}
