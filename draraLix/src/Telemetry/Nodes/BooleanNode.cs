using System.Xml;
using draraLix.Xml;
using draraLix.Resources;

namespace draraLix.Telemetry.Nodes {

	/// <summary>
	/// A boolean value containing node class.
	/// </summary>
	public class BooleanNode : ScalarNode<bool> {

		/// <summary>
		/// Gets or sets the boolean value.
		/// </summary>
		public bool BooleanValue {
			get { return ValueInternal; }
			set { ValueInternal = value; }
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanNode"/> class,
		/// for the specified title.
		/// </summary>
		public BooleanNode(string title)
			: base(title) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanNode"/> class,
		/// for the specified title and key.
		/// </summary>
		public BooleanNode(string title, string key)
			: base(title, key) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanNode"/> class,
		/// for the specified title, key and initial value.
		/// </summary>
		public BooleanNode(string title, string key, bool initialValue)
			: base(title, key, initialValue) {
		}

		/// <summary>
		/// Sets the boolean value.
		/// </summary>
		/// <param name="value">New value.</param>
		public void Set(bool value) {
			// Goes through the change check, so setting the current value leaves ChangeTime
			// unchanged.
			ValueInternal = value;
		}

		/// <summary>
		/// Implements <see cref="BaseNode.GetXsdType()"/>.
		/// </summary>
		protected override string GetXsdType() {
			// Fixed name, so no reflection happens on each write; it must match the bool written
			// by WriteXmlValueText.
			return "boolean";
		}

		/// <summary>
		/// Implements <see cref="BaseNode.WriteXmlValueText"/>.
		/// </summary>
		protected override void WriteXmlValueText(XmlWriter writer) {
			// Typed WriteValue writes the XML Schema form, "true" or "false".
			writer.WriteValue(ValueInternal);
		}
	}
}
