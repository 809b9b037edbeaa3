using System.Linq;
using draraLix.ApplicationFramework4.Modules;
using draraLix.ApplicationFramework4.Patriot;
using draraLix.Data.Common;
using Xunit;

namespace Patriot.Tests
{
    /// <summary>The program starts with its modules, their databases and user types taken from the Patriot database.</summary>
    [Collection("Patriot")]
    public class StartTests
    {
        readonly PatriotProgram _program;
        public StartTests(PatriotProgram program) { _program = program; }

        [Fact]
        public void ModulesAndTheirDatabasesComeFromThePatriotDatabase()
        {
            var app = _program.App;
            var modules = app.ModuleManager.Modules.Cast<IModule>().ToDictionary(m => m.Name);

            // Legacy is denied by the patriot rules; the others are allowed by "*".
            Assert.Equal(new[] { "Archive", "Lab", "Reports", "Stock" }, modules.Keys.OrderBy(n => n));
            // Stock starts at once (its StartMode rule); the rest wait to be asked for, Archive's
            // unknown start mode included.
            Assert.IsType<StockModule>(modules["Stock"]);
            Assert.Equal(ModuleState.Configured, modules["Stock"].State);
            Assert.Equal(ModuleState.Uninitialized, modules["Lab"].State);
            Assert.Equal(ModuleState.Uninitialized, modules["Archive"].State);

            // Each module's database joins the database list, its host rewritten by the host rules.
            DatabaseSetup stock = app.DatabaseList["DB_STOCK"], lab = app.DatabaseList["DB_LAB"];
            Assert.Equal(DatabaseType.MsSql, stock.DatabaseType);
            Assert.Equal(_program.Server.DataSource, stock["Data Source"]);
            Assert.Equal("STOCK", stock.DatabaseName);
            Assert.Equal(DatabaseType.MySql, lab.DatabaseType);
            Assert.Equal("127.0.0.1", lab["Data Source"]);
            Assert.Equal(PatriotProgram.MariaDbName, lab.DatabaseName);

            // User types come from each module's own database: SQL Server, MariaDB, and the Patriot
            // database itself for the "." alias.
            var setup = PatriotSetup.Instance;
            Assert.Equal(new[] { "Clerk", "Manager" }, setup.GetModuleUserTypes("Stock").Select(t => t.Name));
            Assert.Equal(new[] { "Analyst", "Head" }, setup.GetModuleUserTypes("Lab").Select(t => t.Name));
            Assert.Equal(new[] { "Reader" }, setup.GetModuleUserTypes("Reports").Select(t => t.Name));
        }
    }
}
