using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using draraLix.Xml;

namespace draraLix.Telemetry.Nodes {
	/// <summary>
	/// An abstract base class for all telemetry nodes.
	/// </summary>
	public abstract partial class BaseNode : ITelemetryNode, ITelemetryNodeCollectionItem, IXmlSerializable {

		/// <summary>
		/// Assembly of this class.
		/// </summary>
		private static readonly Assembly ThisAssembly = typeof(BaseNode).Assembly;


		/// <summary>
		/// Optional telemetry key.
		/// </summary>
		private string _key;

		/// <summary>
		/// Last refresh time.
		/// </summary>
		private DateTime _lastRefreshTime;

		/// <summary>
		/// Value change time.
		/// </summary>
		private DateTime _changeTime;

		/// <summary>
		/// Parent node.
		/// </summary>
		private ITelemetryNode _parent;

		/// <summary>
		/// Child nodes.
		/// </summary>
		private TelemetryNodeCollection _children;


		/// <summary>
		/// Gets title of the node. This property is abstract.
		/// </summary>
		public abstract string Title { get; }

		/// <summary>
		/// Returns value of the node. It is recommended to use with
		/// basic types or nulls. This property is abstract.
		/// </summary>
		public abstract object Value { get; }


		/// <summary>
		/// Initializes a new instance of the <see cref="BaseNode"/> class.
		/// </summary>
		protected BaseNode()
			: this(null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseNode"/> class,
		/// for the specified key.
		/// </summary>
		protected BaseNode(string key) {
			// The child collection is created with this node as its owner, so Children is never
			// null.
			_children = new TelemetryNodeCollection(this);
			_key = key;
		}

		/// <summary>
		/// Gets optional key for the node. Key should identify
		/// the exact telemetry node.
		/// </summary>
		public virtual string Key {
			get { return _key; }
		}

		/// <summary>
		/// Returns the description of the node.
		/// </summary>
		public virtual string Description {
			get { return null; }
		}

		/// <summary>
		/// Returns the value unit.
		/// </summary>
		public string Unit {
			get { return null; }
		}

		/// <summary>
		/// Gets the latest time when the value was refreshed (obtained from source).
		/// </summary>
		public virtual DateTime LastRefreshTime {
			get { return _lastRefreshTime; }
		}

		/// <summary>
		/// Gets the latest time when the value was changed (compared to previous value).
		/// </summary>
		public virtual DateTime ChangeTime { 
			get { return _changeTime; }
		}

		/// <summary>
		/// Sets the change time.
		/// </summary>
		/// <param name="time">Time value.</param>
		protected void SetChangeTime(DateTime time) {
			_changeTime = time;
		}

		/// <summary>
		/// Sets the change time to now.
		/// </summary>
		protected void SetChangeTime() {
			// Local time; it is converted to UTC when written as the changed attribute.
			_changeTime = DateTime.Now;
		}

		/// <summary>
		/// Gets the parent node.
		/// </summary>
		public ITelemetryNode Parent {
			get { return _parent; }
		}

		/// <summary>
		/// Gets the collection of child nodes.
		/// </summary>
		public TelemetryNodeCollection Children {
			get { return _children; }
		}

		/// <summary>
		/// Returns the severity of the node.
		/// </summary>
		public virtual TelemetrySeverity Severity {
			get { return TelemetrySeverity.Information; }
		}

		/// <summary>
		/// Indicates whether subchildren should be monitored.
		/// </summary>
		public virtual bool Propagate {
			get { return false; }
		}

		/// <summary>
		/// Returns the visualizer.
		/// </summary>
		public virtual ITelemetryVisualizer Visualizer {
			get { return null; }
		}

		/// <summary>
		/// Refreshes value of telemetry node from the source.
		/// If source value has changed, this method changes change time.
		/// </summary>
		public virtual void Refresh() {
			// Only stamps the refresh time; overrides that read a source should call this so
			// LastRefreshTime advances.
			_lastRefreshTime = DateTime.Now;
		}

		/// <summary>
		/// Returns XML Schema type name. <see cref="XmlTypeMapping.XsdTypeName"/>.
		/// </summary>
		protected virtual string GetXsdType() {
			// Throws when Value is null; WriteXmlValueElement calls it only after IsValueNull
			// returns false.
			return GetXsdType(Value.GetType());
		}

		/// <summary>
		/// Returns XML Schema type name for the specified CLR type.
		/// <see cref="XmlTypeMapping.XsdTypeName"/>.
		/// </summary>
		/// <param name="type">CLR type.</param>
		/// <returns>XSD type name.</returns>
		protected static string GetXsdType(Type type) {
			// A new importer on every call, so each write reflects over the value's type again;
			// subclasses with a fixed type override GetXsdType().
			SoapReflectionImporter importer = new SoapReflectionImporter();
			XmlTypeMapping typeMapping = importer.ImportTypeMapping(type);
			return typeMapping.XsdTypeName;
		}

		/// <summary>
		/// Returns whether value is null.
		/// </summary>
		/// <returns>true when value is null; false when value
		/// is not null or protected.</returns>
		protected virtual bool IsValueNull() {
			return Value == null;
		}

		/// <summary>
		/// Serializes value element.
		/// </summary>
		protected virtual void WriteXmlValueElement(XmlWriter writer) {
			writer.WriteStartElement("value");

			bool isNull = IsValueNull();
			if (isNull) {
				writer.WriteAttributeString("xsi", "nil", null, "true");
			}
			else {
				writer.WriteAttributeString("xsi", "type", null, "xsd:" + GetXsdType());
			}

			// ChangeTime stays DateTime.MinValue until the first change, so untouched nodes have
			// no changed attribute.
			if (ChangeTime > DateTime.MinValue) {
				writer.WriteAttributeString("changed", XmlConvert.ToString(ChangeTime, XmlDateTimeSerializationMode.Utc));
			}

			// All attributes are written before this point because XmlWriter cannot add attributes
			// after text content.
			if (!isNull) {
				WriteXmlValueText(writer);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Serializes title element.
		/// </summary>
		protected virtual void WriteXmlTitle(XmlWriter writer) {
			string title = Title;
			if (!string.IsNullOrEmpty(title)) {
				writer.WriteElementString("title", title);
			}
		}

		/// <summary>
		/// Serializes value text.
		/// </summary>
		protected virtual void WriteXmlValueText(XmlWriter writer) {
			writer.WriteValue(Value);
		}

		/// <summary>
		/// Gets simple type name that is saved as node type attribute of XML representation.
		/// </summary>
		/// <returns>Type name.</returns>
		protected virtual string GetNodeType() {
			return GetNodeType(GetType());
		}

		/// <summary>
		/// Gets simple type name that is saved as node type attribute of XML representation.
		/// </summary>
		/// <param name="type">CLR type.</param>
		/// <returns>Type name.</returns>
		protected static string GetNodeType(Type type) {
			if (type.Assembly == ThisAssembly) {
				string typeName = type.Name;
				// Every node type in this assembly must end in "Node": "Int32Node" becomes
				// "Int32", and a name shorter than four characters makes Remove throw.
				return typeName.Remove(typeName.Length - 4);		// cut the "Node" suffix
			}
			return type.AssemblyQualifiedName;
		}

		/// <summary>
		/// <see cref="IXmlSerializable.GetSchema"/>
		/// </summary>
		public XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Serializes the node as an XML element.
		/// </summary>
		/// <param name="writer">XML writer.</param>
		public virtual void WriteXml(XmlWriter writer) {
			writer.WriteStartElement("node");
			writer.WriteAttributeString("type", GetNodeType());

			if (!string.IsNullOrEmpty(Key)) {
				writer.WriteAttributeString("key", Key);
			}

			WriteXmlTitle(writer);
			WriteXmlValueElement(writer);

			// write child nodes
			if (_children.Count > 0) {
				// The unlocked count check skips locking for leaf nodes; it is repeated inside the
				// lock because children may change in between.
				lock (_children) {
					if (_children.Count > 0) {
						writer.WriteStartElement("children");
						foreach (ITelemetryNode child in _children) {
							// Children that do not implement IXmlSerializable are skipped and
							// leave no trace in the output.
							IXmlSerializable xmlSerializable = child as IXmlSerializable;
							if (xmlSerializable != null) {
								xmlSerializable.WriteXml(writer);
							}
						}
						writer.WriteEndElement();
					}
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// <see cref="ITelemetryNodeCollectionItem.SetParent(ITelemetryNode)"/>.
		/// </summary>
		void ITelemetryNodeCollectionItem.SetParent(ITelemetryNode parent) {
			// Explicit implementation, so the parent is set only through
			// ITelemetryNodeCollectionItem; Parent itself is read-only.
			_parent = parent;
		}
	}
}
