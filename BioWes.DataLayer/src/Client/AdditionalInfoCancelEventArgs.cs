namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Contains additional information about additional info events able to cancel the event
	/// </summary>
	public class AdditionalInfoCancelEventArgs : AdditionalInfoEventArgs
	{
		/// <summary>
		/// True if event should be canceled, otherwise false
		/// </summary>
		public bool Cancel { get; set; }
		/// <summary>
		/// Initializes new instance of AdditionalInfoCancelEventArgs
		/// </summary>
		/// <param name="info">Additional information related to event</param>
		public AdditionalInfoCancelEventArgs(AdditionalInfo info) : base(info) { }
	}
}
