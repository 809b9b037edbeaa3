using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;

namespace ApplicationFramework4.Tests
{
    /// <summary>The telemetry servers of App.config start with the framework and serve its nodes.</summary>
    public class TelemetryTests
    {
        [Fact]
        public void ServersStartWithTheFrameworkAndServeItsNodes()
        {
            string[] keys = null;
            Program.Run(app =>
            {
                using (var response = WebRequest.Create("http://localhost:47821/af4/data").GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    keys = XDocument.Parse(reader.ReadToEnd()).Descendants()
                        .Select(e => (string)e.Attribute("key")).Where(k => k != null).ToArray();
                }
            });
            Assert.Contains("CurrentProcess", keys);
            Assert.Contains("EntryAssembly", keys);
            Assert.Contains("Modules", keys);
        }
    }
}
