using System;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Contains additional information about additional info events
	/// </summary>
	public class AdditionalInfoEventArgs : EventArgs
	{
		/// <summary>
		/// Additional info related to event
		/// </summary>
		public AdditionalInfo AdditionalInfo { get; private set; }
		/// <summary>
		/// Intializes new instance of the AdditionalInfoEventArgs type
		/// </summary>
		/// <param name="additionalInfo">Additional info related to event</param>
		public AdditionalInfoEventArgs(AdditionalInfo additionalInfo)
		{
			// The item may be null, since the collection passes whatever it is given.
			this.AdditionalInfo = additionalInfo;
		}
	}
}
