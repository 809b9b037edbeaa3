using System.Collections.Generic;
using System.Configuration;
using draraLix.ApplicationFramework4;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>The framework.config files of the global, anonymous and authenticated levels.</summary>
    public class ConfigurationTests
    {
        static void LogOn(AppFramework app) { app.UserManager.Logon("anna", "secret"); }

        [Fact]
        public void EachLevelGetsBackWhatItSavedInTheLastRun()
        {
            Program.ForgetSettings();
            Program.Run(LogOn, app => app.ConfigurationManager.SavingConfiguration += (s, e) =>
            {
                var settings = e.Configuration.AppSettings.Settings;
                settings.Remove("level");
                settings.Add("level", e.ConfigurationLevel.ToString());
            });

            var loaded = new List<string>();
            Program.Run(LogOn, app => app.ConfigurationManager.LoadingConfiguration += (s, e) =>
            {
                KeyValueConfigurationElement level = e.Configuration.AppSettings.Settings["level"];
                loaded.Add(e.ConfigurationLevel + ": " + (level == null ? null : level.Value));
            });
            Assert.Equal(new[] { "Global: Global", "Anonymous: Anonymous", "Authenticated: Authenticated" }, loaded);
        }
    }
}
