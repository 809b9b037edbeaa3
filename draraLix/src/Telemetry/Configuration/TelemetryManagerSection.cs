using System.Configuration;
using draraLix.Configuration;

namespace draraLix.Telemetry.Configuration {

	/// <summary>
	/// Telemetry manager configuration section class.
	/// </summary>
	public class TelemetryManagerSection : ConfigurationSection {

		/// <summary>
		/// Gets the current configuration section from current configuration.
		/// </summary>
		/// <returns>Configuration section.</returns>
		public static TelemetryManagerSection GetSection() {
			// Returns null when no "telemetry" section is configured or when it is handled by a
			// different section type, so callers must check for null.
			return ConfigurationManager.GetSection("telemetry") as TelemetryManagerSection;
		}


		/// <summary>
		/// Gets collection of configured telemetry servers.
		/// </summary>
		[ConfigurationProperty("servers")]
		public TelemetryServerConfigurationCollection Servers {
			get { return (TelemetryServerConfigurationCollection) base["servers"]; }
		}
	}

	/// <summary>
	/// A telemetry servers configuration collection class.
	/// </summary>
	[ConfigurationCollection(typeof(TelemetryServerElement), AddItemName = "server", CollectionType = ConfigurationElementCollectionType.BasicMap)]
	public class TelemetryServerConfigurationCollection : ConfigurationElementCollection {

		/// <summary>
		/// Gets collection type.
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType {
			// Must agree with the ConfigurationCollection attribute: BasicMap reads plain "server"
			// child elements, with no add, remove or clear tags.
			get { return ConfigurationElementCollectionType.BasicMap; }
		}

		/// <summary>
		/// Gets element name.
		/// </summary>
		protected override string ElementName {
			get { return "server"; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TelemetryServerConfigurationCollection"/> class.
		/// </summary>
		public TelemetryServerConfigurationCollection() {
		}

		/// <summary>
		/// Creates a new element.
		/// </summary>
		/// <returns>New element.</returns>
		protected override ConfigurationElement CreateNewElement() {
			return new TelemetryServerElement();
		}

		/// <summary>
		/// Gets the key of element.
		/// </summary>
		/// <param name="element">Element.</param>
		/// <returns>Key.</returns>
		protected override object GetElementKey(ConfigurationElement element) {
			// The type attribute is the collection key, so two server entries with the same type
			// do not coexist as separate entries.
			return ((TelemetryServerElement) element).ServerType;
		}
	}

	/// <summary>
	/// A telemetry server element class.
	/// </summary>
	public class TelemetryServerElement : ConfigurationElement {

		/// <summary>
		/// Gets configured server type name.
		/// </summary>
		[ConfigurationProperty("type", IsRequired = true)]
		public string ServerType {
			// Required, so a server element without a type attribute fails when the section loads.
			get { return (string) base["type"]; }
		}

		/// <summary>
		/// Gets collection of parameters to pass to server instance.
		/// </summary>
		[ConfigurationProperty("parameters")]
		public ParameterConfigurationCollection Parameters {
			get { return (ParameterConfigurationCollection) base["parameters"]; }
		}
	}
}
