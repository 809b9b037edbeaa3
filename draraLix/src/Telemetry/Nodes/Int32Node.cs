using System.Xml;
using draraLix.Xml;
using draraLix.Resources;

namespace draraLix.Telemetry.Nodes {

	/// <summary>
	/// A 32-bit integer value containing node class.
	/// </summary>
	public class Int32Node : ScalarNode<int> {

		/// <summary>
		/// Gets or sets the integer value.
		/// </summary>
		public int Int32Value {
			get { return ValueInternal; }
			set { ValueInternal = value; }
		}

		
		/// <summary>
		/// Initializes a new instance of the <see cref="Int32Node"/> class,
		/// for the specified title.
		/// </summary>
		public Int32Node(string title)
			: base(title) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Int32Node"/> class,
		/// for the specified title and key.
		/// </summary>
		public Int32Node(string title, string key)
			: base(title, key) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Int32Node"/> class,
		/// for the specified title, key and initial value.
		/// </summary>
		public Int32Node(string title, string key, int initialValue)
			: base(title, key, initialValue) {
		}


		/// <summary>
		/// Increments the integer by one.
		/// </summary>
		public void Increment() {
			// Reads through the ValueInternal getter before writing. In the default unchecked
			// context int.MaxValue wraps to int.MinValue.
			ValueInternal++;
		}

		/// <summary>
		/// Decrements the integer by one.
		/// </summary>
		public void Decrement() {
			ValueInternal--;
		}

		/// <summary>
		/// Adds the specified value to integer.
		/// </summary>
		/// <param name="addend">Addend.</param>
		public void Add(int addend) {
			// Overflow wraps the same way as Increment; an overridden getter runs before the sum
			// is stored.
			ValueInternal += addend;
		}
		
		/// <summary>
		/// Sets the integer value.
		/// </summary>
		/// <param name="value">New value.</param>
		public void Set(int value) {
			ValueInternal = value;
		}

		/// <summary>
		/// Implements <see cref="BaseNode.GetXsdType()"/>.
		/// </summary>
		protected override string GetXsdType() {
			// Fixed name, so no reflection over int happens on every write.
			return "int";
		}

		/// <summary>
		/// Implements <see cref="BaseNode.WriteXmlValueText"/>.
		/// </summary>
		protected override void WriteXmlValueText(XmlWriter writer) {
			writer.WriteValue(ValueInternal);
		}
	}
}
