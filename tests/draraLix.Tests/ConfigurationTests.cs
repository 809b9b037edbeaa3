using System;
using System.Collections.Generic;
using System.Configuration;
using draraLix.Configuration;
using draraLix.IO.Queues;
using log4net;
using Xunit;

namespace draraLix.Tests
{
    /// <summary>A section whose values the library's validator attributes check when it is read.</summary>
    public class TuningSection : ConfigurationSection
    {
        [ConfigurationProperty("ratio", DefaultValue = 0.5), DoubleValidator(0, 1)]
        public double Ratio => (double)this["ratio"];

        [ConfigurationProperty("period", DefaultValue = 1.0), PositiveDoubleValidator(false)]
        public double Period => (double)this["period"];

        [ConfigurationProperty("scale", DefaultValue = 1.0), NotNullDoubleValidator]
        public double Scale => (double)this["scale"];
    }

    public class ConfigurationTests : IDisposable
    {
        readonly TempDir _dir = new TempDir();
        public void Dispose() => _dir.Dispose();

        /// <summary>A plug-in configured one parameter at a time (the application framework's providers are).</summary>
        class Plugin : IParameterConfigurable
        {
            public readonly List<string> Set = new List<string>();
            public void SetParameter(string name, object value) => Set.Add(name + "=" + value);
        }

        class Target
        {
            public int Port { get; set; }
            public string Host { get; set; }
            internal bool Secret { get; set; }
            public DateTime When { get; set; }
            public object Tag { get; set; }
        }

        [Fact]
        public void ConfiguredParametersReachDictionaryAndParameterTargets()
        {
            var section = (QueueTestSection)_dir.Config("queueTest", "draraLix.Tests.QueueTestSection, draraLix.Tests",
                "<queueTest><queues><queue name='q' type='x'><parameter name='Directory' value='" + _dir["q"] + "'/>"
                + "<parameter name='FileSuffix' value='.job'/></queue></queues></queueTest>").GetSection("queueTest");
            IDictionary<string, object> parameters = section.Queues[0].Parameters;

            var queue = new FileQueue<Job>();
            ConfigurationHelper.Configure(queue, parameters);
            Assert.Equal(_dir["q"], queue.Directory);
            Assert.Equal(".job", queue.FileSuffix);

            var plugin = new Plugin();
            ConfigurationHelper.Configure(plugin, parameters);
            Assert.Equal(new[] { "Directory=" + _dir["q"], "FileSuffix=.job" }, plugin.Set);

            var memory = TestLog.Capture();
            ConfigurationHelper.Configure(new object(), parameters, LogManager.GetLogger("test"));
            ConfigurationHelper.Configure(new object(), new Dictionary<string, object>(), LogManager.GetLogger("test"));
            Assert.Single(memory.GetEvents());
        }

        [Fact]
        public void TypedParametersConvertDefaultAndValidate()
        {
            var p = new Dictionary<string, object> { ["Port"] = "8080", ["Name"] = "main", ["Debug"] = "true", ["Flag"] = 1, ["Bad"] = "2.5", ["Null"] = null };
            Assert.Equal(8080, p.GetInt32Parameter("Port"));
            Assert.Equal(7, p.GetInt32Parameter("Missing", 7));
            Assert.Equal(7, p.GetInt32Parameter("Null", 7));
            Assert.Equal("main", p.GetStringParameter("Name", new StringValidator(1, 10)));
            Assert.Null(p.GetStringParameter("Missing", (string)null));
            Assert.True(p.GetBooleanParameter("Debug"));
            Assert.True(p.GetBooleanParameter("Flag"));
            Assert.False(p.GetBooleanParameter("Missing", false));

            var missing = Assert.Throws<ConfigurationErrorsException>(() => p.GetInt32Parameter("Missing"));
            Assert.Equal("требуемый параметр Missing отсутствует в конфигурации", missing.Message);
            var invalid = Assert.Throws<ConfigurationErrorsException>(() => p.GetInt32Parameter("Bad"));
            Assert.IsType<FormatException>(invalid.InnerException);
            Assert.Throws<ConfigurationErrorsException>(() => p.GetInt32Parameter("Port", new IntegerValidator(1, 1024)));
            Assert.Throws<ConfigurationErrorsException>(() => p.GetStringParameter("Name", new RegexStringValidator("^[0-9]+$")));
            Assert.Throws<ConfigurationErrorsException>(() => p.GetBooleanParameter("Port"));
            Assert.Throws<ConfigurationErrorsException>(() => p.GetStringParameter("Null"));
        }

        [Fact]
        public void ReflectionConfigureConvertsAndHonoursItsOptions()
        {
            var target = new Target();
            ConfigurationHelper.ReflectionConfigure(target, new Dictionary<string, object> { ["Port"] = "42", ["Host"] = "db" }, null, ReflectionConfigurationOptions.None);
            Assert.Equal(42, target.Port);
            Assert.Equal("db", target.Host);

            ConfigurationHelper.ReflectionConfigure(target, new Dictionary<string, object> { ["port"] = 43, ["secret"] = "True" }, null,
                ReflectionConfigurationOptions.IgnoreCase | ReflectionConfigurationOptions.NonPublic);
            Assert.Equal(43, target.Port);
            Assert.True(target.Secret);

            Assert.Throws<ConfigurationErrorsException>(() => ConfigurationHelper.ReflectionConfigure(target,
                new Dictionary<string, object> { ["Nope"] = 1 }, null, ReflectionConfigurationOptions.None));
            Assert.Throws<ConfigurationErrorsException>(() => ConfigurationHelper.ReflectionConfigure(target,
                new Dictionary<string, object> { ["Port"] = "x" }, null, ReflectionConfigurationOptions.None));
            Assert.Throws<ConfigurationErrorsException>(() => ConfigurationHelper.ReflectionConfigure(target,
                new Dictionary<string, object> { ["When"] = null }, null, ReflectionConfigurationOptions.None));

            var memory = TestLog.Capture();
            ConfigurationHelper.ReflectionConfigure(target, new Dictionary<string, object> { ["Nope"] = 1, ["Port"] = "x", ["Host"] = "db2" },
                LogManager.GetLogger("test"), ReflectionConfigurationOptions.IgnoreMissingProperites | ReflectionConfigurationOptions.IgnoreSetterExceptions);
            Assert.Equal(43, target.Port);
            Assert.Equal("db2", target.Host);
            Assert.Contains("Nope", memory.Text());
        }

        [Fact]
        public void NoParametersAndAssignableValuesConfigureAsIs()
        {
            var plugin = new Plugin();
            ConfigurationHelper.Configure(plugin, null);
            Assert.Empty(plugin.Set);

            var target = new Target();
            ConfigurationHelper.ReflectionConfigure(target, new Dictionary<string, object> { ["Tag"] = "blue" }, null, ReflectionConfigurationOptions.None);
            Assert.Equal("blue", target.Tag);
        }

        [Fact]
        public void DoubleValidatorsRejectValuesOutOfRangeNamingThem()
        {
            TuningSection Read(string attributes) => (TuningSection)_dir.Config("tuning", "draraLix.Tests.TuningSection, draraLix.Tests",
                "<tuning " + attributes + "/>").GetSection("tuning");
            TuningSection ok = Read("ratio='1' period='0.1' scale='-2'");
            Assert.Equal(1.0, ok.Ratio);
            Assert.Contains("1.5", Assert.Throws<ConfigurationErrorsException>(() => Read("ratio='1.5'")).Message);

            Assert.Contains("-0.5", Assert.Throws<ArgumentException>(() => new DoubleValidator(0, 1).Validate(-0.5)).Message);
            Assert.Contains("-1", Assert.Throws<ArgumentException>(() => new PositiveDoubleValidator(true).Validate(-1.0)).Message);
            new PositiveDoubleValidator().Validate(0.0);
            Assert.DoesNotContain("{0}", Assert.Throws<ArgumentException>(() => new PositiveDoubleValidator(false).Validate(0.0)).Message);
            Assert.DoesNotContain("{0}", Assert.Throws<ArgumentException>(() => new NotNullDoubleValidator().Validate(0.0)).Message);
            Assert.Throws<InvalidCastException>(() => new NotNullDoubleValidator().Validate(0));
        }
    }
}
