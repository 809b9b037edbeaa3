using System;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Base class for all data objects with Modified event support
	/// </summary>
	public class ModifiableObject
	{
		/// <summary>
		/// Fired when object has been modified
		/// </summary>
		public event EventHandler Modified;

		/// <summary>
		/// Indicates whether object has been modified since last load or save
		/// </summary>
		public bool IsModified { get; private set; }

		/// <summary>
		/// Fires Modified event and sets IsModified to true
		/// </summary>
		protected void RaiseModified()
		{
			// The event fires before IsModified is set, so handlers still see the old flag value.
			if (Modified != null)
				Modified(this, EventArgs.Empty);
			IsModified = true;
		}

		/// <summary>
		/// Called after load or save; it clears the flag but never raises Modified.
		/// </summary>
		internal virtual void ResetModified()
		{
			IsModified = false;
		}
	}
}
