using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using draraLix.Telemetry;
using draraLix.Telemetry.Nodes;
using log4net;
using log4net.Core;
using Xunit;

namespace draraLix.Tests
{
    public class TelemetryTests : IDisposable
    {
        const string Url = "http://localhost:47811/telemetry/";
        static readonly XNamespace Ns = "http://schemas.example/telemetry/2010";
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        readonly string _assets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "telemetry", "assets");
        readonly TelemetryManager _manager = new TelemetryManager();
        readonly log4net.Appender.MemoryAppender _log = TestLog.Capture();

        public TelemetryTests()
        {
            Directory.CreateDirectory(_assets);
            File.WriteAllText(Path.Combine(_assets, "index.dhtml"), "<h1><%ApplicationTitle%></h1><p><%ApplicationName%></p>");
            File.WriteAllText(Path.Combine(_assets, "app.css"), "body{color:red}");
            File.WriteAllText(Path.Combine(_assets, "secret.txt"), "not served");
            _manager.Configure();
            _manager.ApplicationName = "BioWes";
            _manager.ApplicationTitle = "BioWes Project Manager";
        }

        public void Dispose()
        {
            _manager.StopServers();
            Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "telemetry"), true);
        }

        [Fact]
        public void ConfiguredManagerServesItsTreeAndAssetsOverHttp()
        {
            var modules = new VoidNode("Modules", "modules");
            var users = new Int32Node("Users", "users", 3);
            modules.Children.Add(users);
            _manager.AppendNode(modules);
            Assert.True(_manager.IsEnabled);
            _manager.StartServers();
            users.Increment();

            var data = Reply.Get(Url + "data");
            Assert.Equal("text/xml", data.ContentType);
            XElement root = XDocument.Parse(data.Body).Root;
            Assert.Equal(Ns + "telemetry", root.Name);
            XElement node = root.Element(Ns + "root").Element(Ns + "node").Element(Ns + "children").Element(Ns + "node");
            Assert.Equal("users", (string)node.Attribute("key"));
            Assert.Equal("Int32", (string)node.Attribute("type"));
            Assert.Equal("4", node.Element(Ns + "value").Value);

            Assert.Equal("<h1>BioWes Project Manager</h1><p>BioWes</p>", Reply.Get(Url + "assets/index.dhtml").Body);
            var css = Reply.Get(Url + "assets/app.css");
            Assert.StartsWith("text/css", css.ContentType);
            Assert.Equal("body{color:red}", css.Body);
        }

        [Fact]
        public void HttpServerRedirectsRefusesAndCaches()
        {
            _manager.StartServers();
            var root = Reply.Get(Url);
            Assert.Equal(HttpStatusCode.Redirect, root.Status);
            Assert.EndsWith("/telemetry/assets/index.dhtml", root.Headers[HttpResponseHeader.Location]);
            Assert.Equal(HttpStatusCode.NotFound, Reply.Get(Url + "assets/secret.txt").Status);
            Assert.Equal(HttpStatusCode.NotFound, Reply.Get(Url + "assets/missing.css").Status);
            Assert.Equal(HttpStatusCode.NotFound, Reply.Get(Url + "other").Status);
            Assert.Equal(HttpStatusCode.MethodNotAllowed, Reply.Get(Url + "data", "POST").Status);
            string modified = Reply.Get(Url + "assets/app.css").Headers[HttpResponseHeader.LastModified];
            var cached = Reply.Get(Url + "assets/app.css", setup: r => r.IfModifiedSince = DateTime.Parse(modified).AddSeconds(1));
            Assert.Equal(HttpStatusCode.NotModified, cached.Status);
        }

        [Fact]
        public void ErrorLoggedThroughTriggerAppenderSnapshotsRunningServers()
        {
            var trigger = new TelemetryTriggerAppender { TelemetryManager = _manager };
            TestLog.Capture(trigger);
            ILog log = LogManager.GetLogger("draraLix.Tests.App");
            SnapshotCountingServer server = SnapshotCountingServer.Last;

            log.Error("before start");
            Assert.Equal(0, server.Snapshots);
            _manager.StartServers();
            log.Warn("only a warning");
            log.Error("failure");
            log.Fatal("crash");
            Assert.Equal(2, server.Snapshots);
            trigger.Close();
            log.Error("after close");
            Assert.Equal(2, server.Snapshots);
        }

        [Fact]
        public void RunningServersLockTheNameUntilStoppedAndStopIsLogged()
        {
            _manager.StartServers();
            Assert.True(SnapshotCountingServer.Last.IsRunning);
            Assert.Throws<InvalidOperationException>(() => _manager.ApplicationName = "Other");
            _manager.StopServers();
            Assert.False(SnapshotCountingServer.Last.IsRunning);
            _manager.ApplicationTitle = "Other";
            string log = _log.Text();
            Assert.Contains("запущен draraLix.Telemetry.HttpTelemetryServer сервер", log);
            Assert.Contains("остановлен draraLix.Telemetry.HttpTelemetryServer сервер", log);
            Assert.Contains("ERROR TelemetryManager: сервер объект не создался", log);
        }

        [Fact]
        public void ConfigureRunsOnceOnlyAfterServersWereMade()
        {
            Assert.Throws<InvalidOperationException>(() => _manager.Configure());
            var empty = new TelemetryManager();
            empty.Configure(null);
            Assert.False(empty.IsEnabled);
            empty.Configure();
            Assert.True(empty.IsEnabled);
        }

        [Fact]
        public void NodeTreeKeepsKeysUniqueAndOneParentPerNode()
        {
            var a = new StringNode("A", "k", "x");
            _manager.AppendNode(a);
            Assert.Throws<ArgumentException>(() => _manager.AppendNode(new Int32Node("B", "k")));
            var folder = new VoidNode("Folder");
            _manager.AppendNode(folder);
            Assert.Throws<ArgumentException>(() => folder.Children.Add(a));
            _manager.RemoveNode(a);
            Assert.Null(a.Parent);
            folder.Children.Add(a);
            Assert.Same(folder, a.Parent);
            Assert.Same(_manager.RootNode, folder.Parent);
        }

        [Fact]
        public void NodeReplacedByIndexCanJoinAnotherParent()
        {
            var folder = new VoidNode("Folder");
            var old = new StringNode("Old", "o", "x");
            folder.Children.Add(old);
            folder.Children[0] = new StringNode("New", "n", "y");
            var other = new VoidNode("Other");
            other.Children.Add(old);
            Assert.Same(other, old.Parent);
        }

        [Fact]
        public void XmlExportWritesTypesNilAndChangeTime()
        {
            var empty = new MemoryStream();
            new TelemetryManager().SaveToXml(empty);
            Assert.False(XDocument.Parse(System.Text.Encoding.UTF8.GetString(empty.ToArray()).TrimStart('\uFEFF')).Root.HasElements);

            var name = new StringNode("Name", "name");
            var count = new Int32Node("Count", "count");
            _manager.AppendNode(name);
            _manager.AppendNode(count);
            count.Set(0);
            name.Set("BioWes");
            var stream = new MemoryStream();
            _manager.SaveToXml(stream);
            stream.Position = 0;
            var nodes = XDocument.Load(stream).Root.Element(Ns + "root").Elements(Ns + "node").GetEnumerator();
            nodes.MoveNext();
            XElement value = nodes.Current.Element(Ns + "value");
            Assert.Equal("xsd:string", (string)value.Attribute(Xsi + "type"));
            Assert.NotNull(value.Attribute("changed"));
            Assert.Equal("BioWes", value.Value);
            nodes.MoveNext();
            value = nodes.Current.Element(Ns + "value");
            Assert.Equal("xsd:int", (string)value.Attribute(Xsi + "type"));
            Assert.Null(value.Attribute("changed"));
            name.Set(null);
            stream = new MemoryStream();
            _manager.SaveToXml(stream);
            stream.Position = 0;
            Assert.Equal("true", (string)XDocument.Load(stream).Root.Element(Ns + "root").Element(Ns + "node").Element(Ns + "value").Attribute(Xsi + "nil"));
        }
    }
}
