using System;
using System.Collections.Generic;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Modules;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>Modules from configuration, through ConfigModuleLocator and ModuleManager.</summary>
    public class ModuleTests
    {
        [Fact]
        public void ConfiguredModulesStartRunActivateAndStop()
        {
            var activated = new List<string>();
            IModule main = null;
            var fw = Program.Run(app =>
            {
                var modules = app.ModuleManager.Modules;
                main = modules["Main"];
                Assert.Equal(ModuleState.Running, main.State);
                Assert.Same(main, app.ModuleManager.ActiveModule);
                // Ignore: its failure is logged and start-up goes on without it.
                Assert.Equal(ModuleState.Configured, modules["Flaky"].State);
                // On request: only known by name until someone asks for it.
                Assert.Equal(ModuleState.Uninitialized, modules["Reports"].State);

                app.ModuleManager.ModuleActivated += (s, e) => activated.Add(e.Module.Name);
                modules["Reports"].Activate();

                var reports = modules["Reports"];
                Assert.IsType<ReportsModule>(reports);
                Assert.Equal(ModuleState.Running, reports.State);
                Assert.True(reports.IsActive);
                Assert.False(main.IsActive);
            });
            Assert.Equal(new[] { "Reports" }, activated);
            Assert.Equal(ModuleState.Stopped, main.State);
            Assert.Equal(ModuleState.Stopped, fw.ModuleManager.Modules["Reports"].State);
        }

        [Fact]
        public void AbortModuleThatFailsToRunStopsTheProgram()
        {
            MainModule.FailToRun = true;
            try
            {
                var ex = Assert.Throws<InvalidOperationException>(() => Program.Run(app => Assert.Fail("The program must not start.")));
                Assert.Equal("Main cannot run.", ex.Message);
                MainModule.FailToRun = false;
                MainModule.FailToInitialize = true;
                ex = Assert.Throws<InvalidOperationException>(() => Program.Run(app => Assert.Fail("The program must not start.")));
                Assert.Equal("Main cannot initialize.", ex.Message);
            }
            finally
            {
                MainModule.FailToRun = false;
                MainModule.FailToInitialize = false;
            }
        }

        [Fact]
        public void StartupModuleSetByTheProgramWinsAndAnUnknownOneIsSkipped()
        {
            Program.Run(app => Assert.Null(app.ModuleManager.ActiveModule),
                setUp: app => app.ModuleManager.StartupModuleName = "NoSuchModule");
        }

        [Fact]
        public void ModuleThatRefusesActivationLeavesTheActiveModule()
        {
            ReportsModule.RefuseActivation = true;
            try
            {
                Program.Run(app =>
                {
                    var main = app.ModuleManager.Modules["Main"];
                    app.ModuleManager.Modules["Reports"].Activate();
                    Assert.False(app.ModuleManager.Modules["Reports"].IsActive);
                    Assert.True(main.IsActive);
                    Assert.Same(main, app.ModuleManager.ActiveModule);
                });
            }
            finally
            {
                ReportsModule.RefuseActivation = false;
            }
        }
    }
}
