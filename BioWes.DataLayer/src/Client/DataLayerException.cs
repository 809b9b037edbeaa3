using System;
namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Base type for all business object exceptions
	/// </summary>
	public class DataLayerException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the DataLayerException type with specified message
		/// </summary>
		/// <param name="message">Error message</param>
		public DataLayerException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the DataLayerException type with specified message and inner exception
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="innerException">Inner exception</param>
		public DataLayerException(string message, Exception innerException) : base(message, innerException) { }
	}
}
