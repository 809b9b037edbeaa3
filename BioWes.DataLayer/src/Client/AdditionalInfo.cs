/*
 * Holds one additional-info record that points to its protocol and category by id and resolves
 * those objects lazily through a DatabaseCommunicator. The internal constructor builds a loaded
 * record from stored ids. The public constructor builds a new, unsaved record whose communicator
 * is attached later through SetCommunicator. Public setters raise a cancelable Changing event,
 * validate the value, assign it and then call RaiseModified. ValidateCommit turns a new record
 * into a saved one by adopting its temporary id.
 */
namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Additional information for some protocol, for example URL for generated data
	/// </summary>
	public class AdditionalInfo : ModificationCancelableObject, ICommunicatorOwner
	{
		/// <summary>
		/// CheckUrl accepts a URL of 2000 characters and throws StringLengthExceededException for
		/// one of 2001.
		/// </summary>
		private const int _maxUrlLength = 2000;

		/// <summary>
		/// -1 means unset in all four id fields, and IsSaved compares _id against it.
		/// </summary>
		private int _id = -1;
		private int _newTemporaryId = -1;
		private int _idProtocol = -1;
		private int _idAdditionalInfoCategory = -1;
		private Protocol _protocol;
		private AdditionalInfoCategory _category;
		private string _text;
		private string _url;
		private DatabaseCommunicator _communicator;

		internal int Id
		{
			get { return _id; }
			set { _id = value; }
		}
		internal int NewTemporaryId
		{
			get { return _newTemporaryId; }
			set { _newTemporaryId = value; }
		}
		internal bool IsSaved
		{
			get { return _id != -1; }
		}

		/// <summary>
		/// Protocol to which this additional information is connected
		/// </summary>
		public Protocol Protocol
		{
			get
			{
				// Loads the protocol once and caches it; the property stays null while the id is
				// -1 or no communicator is attached.
				if (_protocol == null && _idProtocol != -1 && _communicator != null)
					_protocol = _communicator.GetProtocol(_idProtocol);
				return _protocol;
			}
			internal set
			{
				// The check runs only when the value differs, so assigning null while the field is
				// already null does not throw; no Changing event is raised here.
				if (_protocol != value)
				{
					CheckProtocol(value);
					_protocol = value;
					RaiseModified();
				}
			}
		}
		/// <summary>
		/// Additional info category to which this additional informaion belongs
		/// </summary>
		public AdditionalInfoCategory Category
		{
			get
			{
				if (_category == null && _idAdditionalInfoCategory != -1 && _communicator != null)
					_category = _communicator.GetAdditionalInfoCategory(_idAdditionalInfoCategory);
				return _category;
			}
			set
			{
				PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs("AdditionalInfo.Category");
				// Changing fires before the equality test, so listeners can cancel even a no-op
				// assignment; a cancel leaves the field untouched and raises no Modified.
				InvokeChanging(args);
				if (args.Cancel)
					return;

				if (_category != value)
				{
					_category = value;
					RaiseModified();
				}
			}
		}
		/// <summary>
		/// Text of the additional informaion
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs("AdditionalInfo.Category");
				InvokeChanging(args);
				if (args.Cancel)
					return;

				if (_text != value)
				{
					// A null value throws before assignment, so _text keeps its previous value.
					CheckText(value);
					_text = value;
					RaiseModified();
				}
			}
		}
		/// <summary>
		/// URL address of the information
		/// </summary>
		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs("AdditionalInfo.Category");
				InvokeChanging(args);
				if (args.Cancel)
					return;

				if (_url != value)
				{
					// Null is accepted; only the length is checked.
					CheckUrl(value);
					_url = value;
					RaiseModified();
				}
			}
		}

		DatabaseCommunicator ICommunicatorOwner.Communicator
		{
			get { return _communicator; }
		}

		/// <summary>
		/// The record counts as saved unless id is -1, and Protocol and Category are fetched from
		/// the ids on first read.
		/// </summary>
		internal AdditionalInfo(int id, int idProtocol, int idAdditionalInfoCategory, string text, string url, DatabaseCommunicator communicator)
		{
			_id = id;
			_idProtocol = idProtocol;
			_idAdditionalInfoCategory = idAdditionalInfoCategory;
			_text = text;
			_url = url;
			_communicator = communicator;
		}

		/// <summary>
		/// Initializes new instance of the AdditionalInfo type
		/// </summary>
		public AdditionalInfo()
		{
			// Starts as empty rather than null so the record already satisfies CheckText; all ids
			// stay -1, so IsSaved is false.
			_text = string.Empty;
		}

		internal void ValidateCommit()
		{
			// Only an unsaved record that has a temporary id is promoted; for example, Id -1 and
			// NewTemporaryId 42 give Id 42, and a second call then does nothing.
			if (!IsSaved && NewTemporaryId != -1)
				Id = NewTemporaryId;
		}

		internal void SetCommunicator(DatabaseCommunicator communicator)
		{
			_communicator = communicator;
		}

		internal static void CheckProtocol(Protocol protocol)
		{
			if (protocol == null)
				throw new MandatoryPropertyNullException(typeof(AdditionalInfo), "Protocol");
		}
		internal static void CheckText(string text)
		{
			if (text == null)
				throw new MandatoryPropertyNullException(typeof(AdditionalInfo), "Text");
		}
		internal static void CheckUrl(string url)
		{
			if (url != null && url.Length > _maxUrlLength)
				throw new StringLengthExceededException(typeof(AdditionalInfo), "Url", url.Length, _maxUrlLength);
		}
	}
}
