using System;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Base class for all data objects with Modified and Changing event support
	/// </summary>
	public class ModificationCancelableObject : ModifiableObject
	{
		/// <summary>
		/// Fired immediately before property value is changed
		/// </summary>
		public event EventHandler<PropertyChangeCancelEventArgs> Changing;

		/// <summary>
		/// Fires the Changing event
		/// </summary>
		/// <param name="args">Initialized property change event arguments</param>
		protected void InvokeChanging(PropertyChangeCancelEventArgs args)
		{
			// Handlers veto by setting Cancel on the shared args; the caller must check it after
			// this returns.
			if (Changing != null)
				Changing(this, args);
		}
	}
}
