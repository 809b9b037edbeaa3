using System;

namespace BioWes.DataLayer.Client {
	/// <summary>
	/// An experiment phase (i.e. design, planning, ...)
	/// </summary>
	public class ExperimentPhase {
		/// <summary>
		/// Read-only after construction. The id and name come from the database.
		/// </summary>
		private String _name = null;

		#region Properties

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		internal Int16 Id {
			get { return _id; }
		}

		/// <summary>
		/// Gets the name the experiment phase.
		/// </summary>
		public String Name {
			get { return _name; }
		}
		#endregion

		/// <summary>
		/// -1 is kept only until the constructor sets the real id.
		/// </summary>
		private Int16 _id = -1;

		#region initalizing
		/// <summary>
		/// Initalizing.
		/// </summary>
		/// <param name="name">Name of the phase</param>
		internal ExperimentPhase(Int16 id, String name) {
			_id = id;
			_name = name;
		}
		#endregion

		#region overridden methods

		public override string ToString() {
			return this.Name;
		}
		#endregion
	}
}
