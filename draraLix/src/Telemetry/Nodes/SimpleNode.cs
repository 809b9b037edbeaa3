using System.Diagnostics;

namespace draraLix.Telemetry.Nodes {
	/// <summary>
	/// A base generic value based telemetry node class.
	/// </summary>
	/// <typeparam name="T">Value type.</typeparam>
	[DebuggerDisplay("{Title}, Value = {ValueInternal}")]
	public abstract class SimpleNode<T> : BaseNode {

		/// <summary>
		/// Telemetry node title.
		/// </summary>
		private string _title;

		/// <summary>
		/// Value.
		/// </summary>
		private T _valueInternal;


		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		protected virtual T ValueInternal {
			get { return _valueInternal; }
			set {
				// Equal values are ignored, so ChangeTime moves only on a real change.
				if (CanChangeValue(_valueInternal, value)) {
					SetChangeTime();
					// Called before the field is assigned, so during ValueChanged the field still
					// holds prevValue.
					ValueChanged(_valueInternal, value);
					_valueInternal = value;
				}
			}
		}

		/// <summary>
		/// Returns raw value.
		/// </summary>
		protected virtual T ValueInternalRaw {
			// Bypasses change tracking and any overridden ValueInternal accessor.
			get {
				return _valueInternal;
			}
			set {
				_valueInternal = value;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleNode{T}"/> class,
		/// for the specified title and key.
		/// </summary>
		protected SimpleNode(string title, string key, T initialValue)
			: base(key) {
			_title = title;
			// Assigned directly, so the initial value does not set ChangeTime.
			_valueInternal = initialValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleNode{T}"/> class,
		/// for the specified title and key.
		/// </summary>
		protected SimpleNode(string title, string key)
			: this(title, key, default(T)) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleNode{T}"/> class,
		/// for the specified title.
		/// </summary>
		protected SimpleNode(string title)
			: this(title, null, default(T)) {
		}

		/// <summary>
		/// Returns whether value can be changed.
		/// </summary>
		/// <param name="prevValue">Previous value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual bool CanChangeValue(T prevValue, T newValue) {
			// Uses object.Equals, so both values are boxed and compared with their own Equals.
			return !Equals(prevValue, newValue);
		}

		/// <summary>
		/// Handles value change.
		/// </summary>
		/// <param name="prevValue">Previous value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void ValueChanged(T prevValue, T newValue) {
		}
		
		/// <summary>
		/// Implements <see cref="BaseNode.Title"/>.
		/// </summary>
		public override string Title {
			get { return _title; }
		}

		/// <summary>
		/// Implements <see cref="BaseNode.Value"/>.
		/// </summary>
		public override object Value {
			// Reads the field, not ValueInternal, so an overridden getter such as the interval
			// reset check does not run here.
			get { return _valueInternal; }
		}
	}
}
