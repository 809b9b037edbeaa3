using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using log4net;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>Job 7: the telemetry servers of App.config start with the framework and serve its nodes; errors trigger snapshots.</summary>
    public class TelemetryTests
    {
        [Fact]
        public void ServersStartWithTheFrameworkAndLoggedErrorsTriggerSnapshots()
        {
            string[] keys = null;
            int snapshots = -1;
            Program.Run(app =>
            {
                using (var response = WebRequest.Create("http://localhost:47821/af4/data").GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    keys = XDocument.Parse(reader.ReadToEnd()).Descendants()
                        .Select(e => (string)e.Attribute("key")).Where(k => k != null).ToArray();
                }
                int before = SnapshotServer.Snapshots;
                LogManager.GetLogger(typeof(TelemetryTests)).Warn("Only a warning");
                LogManager.GetLogger(typeof(TelemetryTests)).Error("Something failed");
                snapshots = SnapshotServer.Snapshots - before;
            });
            Assert.Contains("CurrentProcess", keys);
            Assert.Contains("EntryAssembly", keys);
            Assert.Contains("Modules", keys);
            Assert.Equal(1, snapshots);
        }
    }
}
