using System;

namespace draraLix.Telemetry.Nodes {
	
	/// <summary>
	/// A 32-bit integer value containing node class. Value set to 0
	/// at the specified interval after creation.
	/// </summary>
	public class Int32NodeIntervalResetNode : Int32Node {
		
		/// <summary>
		/// Reset interval.
		/// </summary>
		private TimeSpan _interval;

		/// <summary>
		/// Reset start time (UTC).
		/// </summary>
		private DateTime _start;


		/// <summary>
		/// Gets or sets the value or integer.
		/// </summary>
		protected override int ValueInternal {
			get {
				// The reset happens lazily on read, not on a timer. Increment reads first, so a
				// count of 5 in an expired interval becomes 0, then 1.
				CheckReset();
				return base.ValueInternal;
			}
			set {
				base.ValueInternal = value;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="Int32NodeIntervalResetNode"/> class,
		/// for the specified title.
		/// </summary>
		public Int32NodeIntervalResetNode(string title)
			: base(title) {
			// Default: reset every day, counted from construction time.
			_interval = TimeSpan.FromDays(1);
			_start = DateTime.UtcNow;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Int32NodeIntervalResetNode"/> class,
		/// for the specified title and key.
		/// </summary>
		public Int32NodeIntervalResetNode(string title, string key)
			: base(title, key) {
			_interval = TimeSpan.FromDays(1);
			_start = DateTime.UtcNow;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Int32NodeIntervalResetNode"/> class,
		/// for the specified title, key and initial value.
		/// </summary>
		public Int32NodeIntervalResetNode(string title, string key, int initialValue)
			: base(title, key, initialValue) {
			_interval = TimeSpan.FromDays(1);
			_start = DateTime.UtcNow;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Int32NodeIntervalResetNode"/> class,
		/// for the specified title, key, initial value and interval.
		/// </summary>
		public Int32NodeIntervalResetNode(string title, string key, int initialValue, TimeSpan interval)
			: base(title, key, initialValue) {
			_interval = interval;
			_start = DateTime.UtcNow;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Int32NodeIntervalResetNode"/> class,
		/// for the specified title, key, initial value.
		/// </summary>
		/// <param name="fromMidnight">true to start counting from midnight.</param>
		public Int32NodeIntervalResetNode(string title, string key, int initialValue, bool fromMidnight)
			: base(title, key, initialValue) {
			// set default interval: 1 day
			_interval = TimeSpan.FromDays(1);

			// fetch UTC time now
			DateTime utcNow = DateTime.UtcNow;

			// calculate start
			if (fromMidnight) {
				// UTC midnight of today; for a node created at 15:30 UTC the first reset comes
				// after 00:00 UTC the next day.
				_start = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day);		// this is new day, so time is 00:00:00
			}
			else {
				_start = utcNow;
			}
		}

		/// <summary>
		/// Checks for counter reset.
		/// </summary>
		private void CheckReset() {
			// check wether reset is needed
			if (DateTime.UtcNow > _start + _interval) {
				// adjust start time seamlessly
				while(DateTime.UtcNow > _start + _interval) {
					// Advances by whole intervals so boundaries stay aligned: a start of day 1
					// 00:00 read on day 4 at 10:00 becomes day 4 00:00. The interval must be
					// positive or this loop never ends.
					_start += _interval;
				}

				// and reset value
				ValueInternal = 0;
			}
		}

		/// <summary>
		/// Implements <see cref="BaseNode.GetNodeType()"/>.
		/// </summary>
		protected override string GetNodeType() {
			// Written as "Int32" instead of "Int32NodeIntervalReset", so the output shows a plain
			// integer node.
			return BaseNode.GetNodeType(typeof(Int32Node));
		}
	}
}
