namespace draraLix.Telemetry.Nodes {

	/// <summary>
	/// An abstract base class for scalar telemetry nodes, i.e.
	/// primitive value types.
	/// </summary>
	/// <typeparam name="T">Value type.</typeparam>
	public abstract class ScalarNode<T> : SimpleNode<T> where T : struct {

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarNode{T}"/> class,
		/// for the specified title and key.
		/// </summary>
		protected ScalarNode(string title, string key, T initialValue)
			: base(title, key, initialValue) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarNode{T}"/> class,
		/// for the specified title and key.
		/// </summary>
		protected ScalarNode(string title, string key)
			: base(title, key) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarNode{T}"/> class,
		/// for the specified title.
		/// </summary>
		protected ScalarNode(string title)
			: base(title) {
		}

		/// <summary>
		/// Implements <see cref="BaseNode.IsValueNull"/>.
		/// </summary>
		protected override bool IsValueNull() {
			// Always false, so scalar nodes never write xsi:nil and always take the xsi:type
			// branch, which calls GetXsdType().
			return false;		// since T is a value type, it can't be null
		}
	}
}
