using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using draraLix.IO.Queues.Configuration;
using draraLix.Telemetry;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

// The tests share static state (log4net, the exception manager, fixed ports): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace draraLix.Tests
{
    /// <summary>Hosts the <c>queueTest</c> section of App.config: the library has no section of its own for queues.</summary>
    public class QueueTestSection : ConfigurationSection
    {
        [ConfigurationProperty("queues")]
        public IOQueueElementCollection Queues => (IOQueueElementCollection)this["queues"];
    }

    /// <summary>A telemetry server configured by type name in App.config; it counts the snapshots it is asked for.</summary>
    public class SnapshotCountingServer : TelemetryServer
    {
        public static SnapshotCountingServer Last;
        public int Snapshots;
        public SnapshotCountingServer(TelemetryManager manager) : base(manager) { Last = this; }
        protected override void OnSnapshot() { Snapshots++; }
    }

    static class TestLog
    {
        /// <summary>Sends the log of the default repository to a fresh memory appender, replacing earlier configuration.</summary>
        public static MemoryAppender Capture(params IAppender[] more)
        {
            var repository = LogManager.GetRepository(typeof(TelemetryManager).Assembly);
            repository.ResetConfiguration();
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(repository, memory);
            ((log4net.Repository.Hierarchy.Hierarchy)repository).Root.Level = Level.Info;
            foreach (IAppender a in more) BasicConfigurator.Configure(repository, a);
            return memory;
        }

        public static string Text(this MemoryAppender memory)
        {
            var sb = new StringBuilder();
            foreach (LoggingEvent e in memory.GetEvents()) sb.AppendLine(e.Level + " " + e.RenderedMessage);
            return sb.ToString();
        }
    }

    /// <summary>The parts of an HTTP reply the tests look at; the response is read and closed at once.</summary>
    sealed class Reply
    {
        public HttpStatusCode Status;
        public string ContentType, Body;
        public WebHeaderCollection Headers;

        public static Reply Get(string url, string method = "GET", Action<HttpWebRequest> setup = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.AllowAutoRedirect = false;
            request.Timeout = 10000;
            if (method == "POST") request.ContentLength = 0;
            setup?.Invoke(request);
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException x) when (x.Response != null) { response = (HttpWebResponse)x.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return new Reply { Status = response.StatusCode, ContentType = response.ContentType, Headers = response.Headers, Body = reader.ReadToEnd() };
        }
    }

    /// <summary>A fresh directory under the system temp folder, deleted on dispose.</summary>
    sealed class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "draraLix.Tests", Guid.NewGuid().ToString("N"));
        public TempDir() { Directory.CreateDirectory(Path); }
        public string this[string name] => System.IO.Path.Combine(Path, name);
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }

        /// <summary>Writes a configuration file here and opens it, as a program opens its own.</summary>
        public System.Configuration.Configuration Config(string sectionName, string sectionType, string sectionXml)
        {
            string file = this["test.config"];
            File.WriteAllText(file, "<configuration><configSections><section name='" + sectionName + "' type='" + sectionType
                + "'/></configSections>" + sectionXml + "</configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
        }
    }
}
