using System;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Modules;
using draraLix.Data.Common;
using draraLix.Tests;
using Xunit;

namespace Patriot.Tests
{
    [CollectionDefinition("Patriot")]
    public class PatriotCollection : ICollectionFixture<PatriotProgram> { }

    /// <summary>
    /// The program with Patriot switched on, started once for all tests (the framework keeps one
    /// Patriot setup per process): the Patriot, chip-card and Stock databases on the SQL Server
    /// stand-in, the Lab module's database on MariaDB (127.0.0.1:3306, user and database made by
    /// .ci/run), then AppFramework.Initialize as the start program calls it.
    /// </summary>
    public sealed class PatriotProgram : IDisposable
    {
        public const string MariaDbUser = "patriot", MariaDbPassword = "patriot", MariaDbName = "PATRIOT_MODULE";
        const string Scripts = "draraLix.ApplicationFramework4/sql/";

        public SqlServerStandIn Server { get; } = new SqlServerStandIn();
        public AppFramework App { get; }
        public DatabaseSetup Patriot { get; }
        public DatabaseSetup Access { get; }
        public DatabaseSetup Stock { get; }
        public DatabaseSetup Lab { get; }

        public PatriotProgram()
        {
            try
            {
                Patriot = Point("DB_PATRIOT");
                Access = Point("DB_ACCESS");
                Server.CreateDatabase("PATRIOT", "draraLix/sql/Generators.sql", Scripts + "Patriot.sql", Scripts + "PatriotModule.sql");
                Server.CreateDatabase("PATRIOT_ACCESS", Scripts + "ChipCards.sql");
                Server.CreateDatabase("STOCK", Scripts + "PatriotModule.sql");
                Stock = Patriot.Clone("STOCK");
                Lab = CreateMariaDbModuleDatabase();
                Seed();
                App = Start();
            }
            catch
            {
                Server.Dispose();
                throw;
            }
        }

        DatabaseSetup Point(string alias)
        {
            DatabaseSetup setup = DatabaseSetupListSection.GetSection().Databases[alias];
            setup["Data Source"] = Server.DataSource;
            return setup;
        }

        /// <summary>The Lab module's database on MariaDB, made anew from the module script; no MariaDB fails here.</summary>
        DatabaseSetup CreateMariaDbModuleDatabase()
        {
            var lab = new DatabaseSetup("Lab", DatabaseType.MySql);
            lab["Data Source"] = "127.0.0.1";
            lab["User ID"] = MariaDbUser;
            lab["Password"] = MariaDbPassword;
            string script = File.ReadAllText(Path.Combine(Server.RepositoryRoot, Scripts + "PatriotModule.MySql.sql"));
            lab.ExecuteNonQuery("DROP DATABASE IF EXISTS " + MariaDbName + "; CREATE DATABASE " + MariaDbName + "; USE " + MariaDbName + ";\n" + script);
            lab["Database"] = MariaDbName;
            return lab;
        }

        public const int Anna = 2, Bob = 3, Carl = 4, Dora = 5, Eve = 6;

        void Seed()
        {
            string[] names = { null, null, "anna", "bob", "carl", "dora", "eve" };
            for (int id = Anna; id <= Eve; id++)
                Sql(Patriot, "INSERT INTO USERS (ID_USER, USER_NAME, USER_FIRST_NAME, USER_SURNAME, USER_PASSWORD, USER_BLOCKED, USER_LAST_LOGIN, USER_INSERT_DATE) VALUES (@p0, @p1, @p2, NULL, @p3, @p4, @p5, @p5)",
                    id, names[id], names[id].ToUpperInvariant(), Sha1Hex(names[id] == "anna" ? "secret" : names[id]), (short)(id == Bob ? 1 : 0), new DateTime(2020, 1, 1));
            Sql(Patriot, "UPDATE GENERATORS SET GEN_VALUE = 10 WHERE GEN_NAME = @p0", "GEN_USERS_ID");

            // Stock: SQL Server, started at once; Reports: the Patriot database itself ("."); Lab: MariaDB;
            // Archive: shares Stock's database, with a start mode nobody knows; Legacy: denied by the rules.
            string sqlHost = "sqlhost," + Server.Port;
            Module(1, "Stock", "Patriot.Tests.StockModule", "DB_STOCK", sqlHost, "STOCK", "sa", "x", 4);
            Module(2, "Reports", "Patriot.Tests.ReportsModule", ".", sqlHost, "PATRIOT", "sa", "x", 4);
            Module(3, "Lab", "Patriot.Tests.LabModule", "DB_LAB", "mariadb", MariaDbName, MariaDbUser, MariaDbPassword, 3);
            Module(4, "Archive", "Patriot.Tests.ReportsModule", "DB_STOCK", sqlHost, "STOCK", "sa", "x", 4);
            Module(5, "Legacy", "Patriot.Tests.ReportsModule", "DB_LEGACY", sqlHost, "LEGACY", "sa", "x", 4);
            Sql(Patriot, "INSERT INTO MODULE_RULES (ID_MODULE, ID_RULE_KEY, KEY_VALUE) VALUES (@p0, 1, @p1)", (short)1, "StartImmediately");
            Sql(Patriot, "INSERT INTO MODULE_RULES (ID_MODULE, ID_RULE_KEY, KEY_VALUE) VALUES (@p0, 1, @p1)", (short)4, "Sometimes");

            // Anna is a clerk in Stock and an analyst in Lab; Carl is Stock's manager.
            Grant(Anna, 1, 1); Grant(Anna, 3, 7); Grant(Carl, 1, 2);

            UserTypes(Stock, 1, "Clerk", 2, "Manager");
            UserTypes(Lab, 7, "Analyst", 8, "Head");
            UserTypes(Patriot, 5, "Reader");
            foreach (string form in new[] { "StockList", "PriceList" })
                Sql(Stock, "INSERT INTO GUI_FORMS (ID_GUI_FORM, GUI_FORM_MODULE_CONST) VALUES (@p0, @p1)", form, "Stock");
            // Clerks read and write the stock list but only read prices; Anna herself may not write the stock list.
            FormAccess(1, "StockList", 1, 1, 1); FormAccess(1, "PriceList", 1, 0, 1); FormAccess(2, "PriceList", 1, 1, 1);
            Sql(Stock, "INSERT INTO ACCESS_USERS_TO_FORMS (ID_PATRIOT_USER, ID_GUI_FORM, CANT_READ, CANT_WRITE, HIDE_IN_MENU) VALUES (@p0, @p1, 0, 1, 0)", Anna, "StockList");

            // Chip cards as the transforms store them: Zware of 01 12 34 56 78 (Anna), Nibble of
            // 0A 0B 0C 0D (Carl), two codes kept as typed, Nibble of C0 FF EE (a person without a user).
            Chip("84C2A6E1", Anna); Chip("050D030B", Carl); Chip("ABC", Anna); Chip("XY12", Carl); Chip("30FF77", 99);
        }

        void Module(short id, string name, string type, string alias, string host, string db, string user, string password, short dbType)
        {
            Sql(Patriot, "INSERT INTO MODULES (ID_MODULE, ID_MODULE_STATE, MODULE_CONST, MODULE_TITLE, MODULE_VERSION, MODULE_START_PATH, MODULE_DB_ID, MODULE_DB_MACHINE_IP, MODULE_DB_NAME, MODULE_DB_USER_NAME, MODULE_DB_USER_PASSWORD, MODULE_DB_CHARSET, MODULE_DB_TYPE) " +
                "VALUES (@p0, 1, @p1, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                id, name, "1.0", type + ", Patriot.Tests", alias, host, db, user, password, "utf8", dbType);
        }

        void Grant(int user, short module, short userType)
        {
            Sql(Patriot, "INSERT INTO MODULES_ACCESS (ID_USER, ID_MODULE, ACCESS_POSSIBLE, IS_STARTUP_MODULE, IS_MODULE_ADMIN) VALUES (@p0, @p1, @p2, 0, 0)", user, module, userType);
        }

        static void UserTypes(DatabaseSetup db, params object[] idsAndNames)
        {
            for (int i = 0; i < idsAndNames.Length; i += 2)
                Sql(db, "INSERT INTO USER_TYPES (ID_USER_TYPE, USER_TYPE_NAME) VALUES (@p0, @p1)", idsAndNames[i], idsAndNames[i + 1]);
        }

        void FormAccess(int userType, string form, short read, short write, short menu)
        {
            Sql(Stock, "INSERT INTO ACCESS_USER_TYPES_TO_FORMS (ID_USER_TYPE, ID_GUI_FORM, CAN_READ, CAN_WRITE, SHOW_IN_MENU) VALUES (@p0, @p1, @p2, @p3, @p4)", userType, form, read, write, menu);
        }

        void Chip(string code, int person)
        {
            Sql(Access, "INSERT INTO AS_CHIP_CARDS (CHIP_CODE, ID_PERSON) VALUES (@p0, @p1)", code, person);
        }

        /// <summary>Runs one statement with its values as parameters @p0, @p1, ...; returns the first value.</summary>
        public static object Sql(DatabaseSetup db, string sql, params object[] values)
        {
            using (DbConnection connection = db.OpenConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++) command.AddParameter("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        /// <summary>How Patriot stores a password: SHA-1 of its UTF-8 bytes as lower-case hex.</summary>
        public static string Sha1Hex(string password)
        {
            using (var sha1 = SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "").ToLowerInvariant();
        }

        static AppFramework Start()
        {
            EnsureEntryAssembly();
            var app = new AppFramework();
            app.Face = new TestFace();
            app.Initialize();
            return app;
        }

        /// <summary>
        /// xunit's AppDomain has no entry assembly, and the framework names the application after it:
        /// like a program started from its .exe, the domain executes a host assembly first.
        /// </summary>
        static void EnsureEntryAssembly()
        {
            if (Assembly.GetEntryAssembly() != null) return;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PatriotTestHost") { Version = new Version(1, 0) }, AssemblyBuilderAccess.Save, dir);
            asm.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyProductAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "Patriot Tests" }));
            var type = asm.DefineDynamicModule("PatriotTestHost.exe").DefineType("Program");
            type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
            asm.SetEntryPoint(type.CreateType().GetMethod("Main"));
            asm.Save("PatriotTestHost.exe");
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "PatriotTestHost.exe"));
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>The face the start program hands in; these tests open no main window.</summary>
    public class TestFace : BaseFace
    {
        public override DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton) { return DialogResult.OK; }
        public override object GetMessageBoxOwner() { return null; }
        public override void Run() { }
        public override void Exit() { }
        public override draraLix.ApplicationFramework4.Face.StatusBar StatusBar { get { return null; } }
        public override MenuBar MenuBar { get { return null; } }
        public override Ribbon Ribbon { get { return null; } }
        public override IToolBarManager ToolBarManager { get { return null; } }
        public override IFaceMetrics Metrics { get { return null; } }
        public override WindowCollection Windows { get { return null; } }
    }

    // The modules that the Patriot database names (MODULE_START_PATH).
    public class StockModule : BaseModule { }
    public class ReportsModule : BaseModule { }
    public class LabModule : BaseModule { }
}
