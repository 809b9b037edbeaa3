using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Thrown when an object that has already been deleted from the data layer is accessed
	/// </summary>
	public class AccessToDeletedObjectException : DataLayerException
	{
		/// <summary>
		/// Currently accessed object that has been deleted
		/// </summary>
		public object DeletedObject { get; private set; }
		/// <summary>
		/// Initializes new instance of the AccessToDeletedObjectException
		/// </summary>
		/// <param name="deletedObject">Accessed deleted object</param>
		public AccessToDeletedObjectException(object deletedObject) : base(string.Empty) 
		{
			// Kept so a handler can tell which deleted object was touched.
			DeletedObject = deletedObject;
		}
		/// <summary>
		/// Gets the exception message
		/// </summary>
		public override string Message
		{
			// The base is given an empty message, so this override supplies the localized text
			// instead.
			get { return Messages.DataLayer_AccessToDeletedObject; }
		}
	}
}
