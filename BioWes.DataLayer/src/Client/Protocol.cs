using System;
using System.Collections.Generic;
using System.Security.Principal;

using BioWes.DataLayer.Client.Access;
using BioWes.DataLayer.Client.Authentication;

namespace BioWes.DataLayer.Client
{
	///<summary>
	/// Client representation of protocol_entity.protocolentity
	///</summary>
	public class Protocol : ModifiableObject, ICommunicatorOwner, ICloneable
	{
		#region Fields and Properties

		private const int _maxCreateAuthorLength = 128;
		private const int _maxUpdateAuthorLength = 128;
		private const int _maxConfirmAuthorLength = 128;
		private const int _maxKeywordsLength = 2000;
		private const int _maxNameLength = 128;
		private const int _maxExperimentStateLength = 64;
		private const int _maxAmbientConditionsLength = 2000;

		private ProtocolUserRights _userRights;
		
		private AccessLevel _accessLevel;

		private int _id = -1;
		private int _newTemporaryId = -1;
		private int _idTemplate = -1;
		private short _idExperimentPhase = -1;
		private ProtocolTemplate _protocolTemplate;
		private ExperimentPhase _experimentPhase;
		private DateTime? _archivationTime;
		private BaseBioWesIdentity _archivationAuthor;
		private DateTime? _confirmationTime;
		private BaseBioWesIdentity _confirmationAuthor;
		private string[] _keywords;
		private short _isReplicated;
		private string _annotation;
		private DateTime? _publicFrom;
		private DateTime? _publicTo;
		private DateTime? _replicationTime;
		private DateTime _creationTime;
		private BaseBioWesIdentity _createAuthor;
		private DateTime _updateTime;
		private BaseBioWesIdentity _updateAuthor;
		private string _name;
		private string _description;
		private string _experimentState;
		private string _ambientConditions;
		private bool _awaitingCompletion;
		private bool _completionLocked;
		private bool _isReleased;
		private DateTime? _beginTime;
		private DateTime? _finishTime;
		private int _idSuperior = -1;
		private bool _isPublic;
		private bool _isDeleted;
		private int _recordVersion;

		private ProtocolCollection _sourceProtocols;
		private FileCollection _files;
		private AdditionalInfoCollection _additionalInfos;
		private ValueCollection _values;
		private List<Value> _removedValues = new List<Value>();
		private List<File> _removedFiles = new List<File>();
		private DatabaseCommunicator _communicator;

		/// <summary>
		/// Unique numeric ID of the object.
		/// </summary>
		internal int Id { get { return _id; } set { _id = value; } }

		internal int NewTemporaryId { get { return _newTemporaryId; } set { _newTemporaryId = value; } }

		/// <summary>
		/// specifies rights of the current user related to individual entity properties
		/// </summary>
		public ProtocolUserRights UserRights { get { return _userRights; } }

		///<summary>
		///Specifies the access level of the current user.
		///</summary>
		public AccessLevel AccessLevel
		{
			get
			{
				// The access level is cached only when it comes from the connection. An unsaved
				// protocol (Id -1) gets level 8 "Owner", and a protocol without a communicator
				// gets level 0. Neither is stored, so both are recomputed after saving or
				// attaching a communicator.
				if (_accessLevel == null)
				{
					if (Id == -1)
					{
						return new AccessLevel(8, "Owner");
					}
					if (_communicator == null)
					{
						return new AccessLevel(0, string.Empty);
					}

					_accessLevel = _communicator.Connection.GetAccessLevel(_communicator, this);
				}
				return _accessLevel;
			}
			internal set { _accessLevel = value; }
		}

		internal bool IsSaved { get { return _id != -1; } }

		///<summary>
		///The template of this instance of the protocol.
		///</summary>
		public ProtocolTemplate ProtocolTemplate
		{
			get
			{
				_userRights.CheckCanReadProtocolTemplate();
				CheckDeleted();
				if (_protocolTemplate == null && _idTemplate != -1 && _communicator != null)
				{
					_protocolTemplate = _communicator.GetProtocolTemplate(_idTemplate);
				}

				return _protocolTemplate;
			}
		}

		public ExperimentPhase ExperimentPhase
		{
			get
			{
				_userRights.CheckCanReadExperimentPhase();
				CheckDeleted();
				if (_experimentPhase == null && _idExperimentPhase != -1 && _communicator != null)
				{
					_experimentPhase = _communicator.GetExperimentPhase(_idExperimentPhase);
				}
				return _experimentPhase;
			}
			set
			{
				_userRights.CheckCanWriteExperimentPhase();
				CheckDeleted();
				// Phases are compared by reference. Assigning null stores the id -1 so the lazy
				// getter does not reload the old phase.
				if (!ReferenceEquals(_experimentPhase, value))
				{
					_experimentPhase = value;
					if (_experimentPhase != null)
					{
						_idExperimentPhase = _experimentPhase.Id;
					}
					else
					{
						_idExperimentPhase = -1;
					}
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///Time of the archivation of the protocol.
		///</summary>
		public DateTime? ArchivationTime
		{
			get
			{
				_userRights.CheckCanReadArchivationTime();
				CheckDeleted();

				return _archivationTime;
			}
		}

		///<summary>
		///Author of the archivation of this protocol.
		///</summary>
		public IIdentity ArchivationAuthor
		{
			get
			{
				_userRights.CheckCanReadArchivationAuthor();
				CheckDeleted();

				return _archivationAuthor;
			}
		}

		///<summary>
		///Time of the confirmation of this protocol.
		///</summary>
		public DateTime? ConfirmationTime
		{
			get
			{
				_userRights.CheckCanReadConfirmationTime();
				CheckDeleted();

				return _confirmationTime;
			}
		}

		///<summary>
		///Author of the confirmation of this protocol.
		///</summary>
		public IIdentity ConfirmationAuthor
		{
			get
			{
				_userRights.CheckCanReadConfirmationAuthor();
				CheckDeleted();

				return _confirmationAuthor;
			}
		}

		///<summary>
		///The keywords of this protocol.
		///</summary>
		public string[] Keywords
		{
			get
			{
				_userRights.CheckCanReadKeywords();
				CheckDeleted();

				return _keywords;
			}
			set
			{
				_userRights.CheckCanWriteKeywords();
				CheckDeleted();
				// Arrays are compared by reference. Assigning an equal but different array still
				// counts as a change.
				if (_keywords != value)
				{
					// The length limit of 2000 applies to the joined string with separators. For
					// example, ["ab", "cd"] is checked as "ab,cd", which is 5 characters.
					CheckKeywords(GetKeywordsString(value));
					_keywords = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		/// <summary>
		/// Returns keywords in one string.
		/// </summary>
		internal string KeywordsString
		{
			get
			{
				if (_keywords == null)
				{
					return string.Empty;
				}

				return GetKeywordsString(_keywords);
			}
			set
			{
				if (value == null)
				{
					Keywords = null;
					return;
				}

				// Splits on every comma and keeps empty entries. For example, "a,,b" gives ["a",
				// "", "b"], and an empty string gives [""], not an empty array. A keyword that
				// itself contains a comma comes back as two keywords.
				string[] keywordsArray = value.Split(new string[] { "," },StringSplitOptions.None);
				Keywords = keywordsArray;
			}
		}

		internal short IsReplicated { get { return _isReplicated; } }

		///<summary>
		///Annotation of this protocol.
		///</summary>
		public string Annotation
		{
			get
			{
				_userRights.CheckCanReadAnnotation();
				CheckDeleted();

				return _annotation;
			}
			set
			{
				_userRights.CheckCanWriteAnnotation();
				CheckDeleted();
				if (_annotation != value)
				{
					_annotation = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///Marks the beginning time after which this protocol can be seen by everyone.
		///</summary>
		internal DateTime? PublicFrom
		{
			get
			{
				return _publicFrom;
			}
			set
			{
				if (_publicFrom != value)
				{
					_publicFrom = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///Marks the end time after which this protocol can't be seen by everyone.
		///</summary>
		internal DateTime? PublicTo
		{
			get
			{
				return _publicTo;
			}
			set
			{
				if (_publicTo != value)
				{
					_publicTo = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///Specifies the time this protocol has been replicated.
		///</summary>
		internal DateTime? ReplicationTime { get { return _replicationTime; } }

		///<summary>
		///The time of the creation of this protocol.
		///</summary>
		public DateTime CreationTime
		{
			get
			{
				_userRights.CheckCanReadCreationTime();
				CheckDeleted();

				return _creationTime;
			}
		}

		///<summary>
		///Author of the creation of this instance of the protocol.
		///</summary>
		public IIdentity CreateAuthor
		{
			get
			{
				_userRights.CheckCanReadCreateAuthor();
				CheckDeleted();

				return _createAuthor;
			}
		}

		///<summary>
		///Time of the update of this protocol.
		///</summary>
		public DateTime UpdateTime
		{
			get
			{
				_userRights.CheckCanReadUpdateTime();
				CheckDeleted();

				return _updateTime;
			}
		}

		///<summary>
		///Author of the update of this protocol.
		///</summary>
		public IIdentity UpdateAuthor
		{
			get
			{
				_userRights.CheckCanReadUpdateAuthor();
				CheckDeleted();

				return _updateAuthor;
			}
		}

		///<summary>
		///The unedited name of the instance of the protocol used for orientation, in lists for example.
		///</summary>
		public string Name
		{
			get
			{
				_userRights.CheckCanReadName();
				CheckDeleted();

				return _name;
			}
			set
			{
				_userRights.CheckCanWriteName();
				CheckDeleted();
				if (_name != value)
				{
					CheckName(value);
					_name = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///The description for the protocol.
		///</summary>
		public string Description
		{
			get
			{
				_userRights.CheckCanReadDescription();
				CheckDeleted();

				return _description;
			}
			set
			{
				_userRights.CheckCanWriteDescription();
				CheckDeleted();
				if (_description != value)
				{
					_description = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///Not specified
		///</summary>
		public string ExperimentState
		{
			get
			{
				_userRights.CheckCanReadExperimentState();
				CheckDeleted();

				return _experimentState;
			}
			set
			{
				_userRights.CheckCanWriteExperimentState();
				CheckDeleted();
				if (_experimentState != value)
				{
					CheckExperimentState(value);
					_experimentState = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///Not specified
		///</summary>
		public string AmbientConditions
		{
			get
			{
				_userRights.CheckCanReadAmbientConditions();
				CheckDeleted();

				return _ambientConditions;
			}
			set
			{
				_userRights.CheckCanWriteAmbientConditions();
				CheckDeleted();
				if (_ambientConditions != value)
				{
					CheckAmbientConditions(value);
					_ambientConditions = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		internal bool AwaitingCompletion { get { return _awaitingCompletion; } }

		///<summary>
		///Completion state of the protocol. Completed protocols can't be modified.
		///</summary>
		public bool IsCompleted
		{
			get
			{
				_userRights.CheckCanReadIsCompleted();
				CheckDeleted();

				return _isReleased;
			}
			set
			{
				_userRights.CheckCanWriteIsCompleted();
				CheckDeleted();

				if (_isReleased != value)
				{
					// Marking a protocol completed also sets _awaitingCompletion until the next
					// successful Save. Going from uncompleted to completed is always allowed.
					if (_isReleased == false)
					{
						_isReleased = true;
						_awaitingCompletion = true;
						RaiseModified();
						SetCurrentUpdateAuthor();
					}
					else
					{
						// A protocol loaded from the database, or saved once, has
						// _completionLocked set. From then on it cannot be uncompleted.
						if (_completionLocked)
						{
							throw new DataLayerException(Resources.Messages.Protocol_CannotUncompleteInThisState);
						}
						_isReleased = false;
						_awaitingCompletion = false;
						RaiseModified();
						SetCurrentUpdateAuthor();
					}
				}
			}
		}

		///<summary>
		///The start time of the instance of the protocol.
		///</summary>
		public DateTime? BeginTime
		{
			get
			{
				_userRights.CheckCanReadBeginTime();
				CheckDeleted();

				return _beginTime;
			}
			set
			{
				_userRights.CheckCanWriteBeginTime();
				CheckDeleted();
				if (_beginTime != value)
				{
					_beginTime = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///The finish time of the instance of the protocol.
		///</summary>
		public DateTime? FinishTime
		{
			get
			{
				_userRights.CheckCanReadFinishTime();
				CheckDeleted();

				return _finishTime;
			}
			set
			{
				_userRights.CheckCanWriteFinishTime();
				CheckDeleted();
				if (_finishTime != value)
				{
					_finishTime = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		///<summary>
		///Protocol template may have dependent template. This property references the superior protocol related to this protocol.
		///</summary>
		internal int IdSuperior
		{
			get
			{
				return _idSuperior;
			}
			set
			{
				_idSuperior = value;
				RaiseModified();
			}
		}

		///<summary>
		///Public status of the instance. Visible for everyone.
		///Permissions defined for the entity are ignored when this property is true, helping the entity publishing.
		///<code>false</code> by default
		///</summary>
		public bool IsPublic
		{
			get
			{
				_userRights.CheckCanReadIsPublic();
				return _isPublic;
			}
			internal set
			{
				_isPublic = value;
				RaiseModified();
			}
		}

		///<summary>
		///Protocol record version. Incremented every time the protocol is saved.
		///</summary>
		internal int RecordVersion
		{
			get
			{
				return _recordVersion;
			}
			set
			{
				_recordVersion = value;
			}
		}

		public ProtocolCollection SourceProtocols
		{
			get
			{
				_userRights.CheckCanReadSourceProtocols();
				CheckDeleted();

				if (_sourceProtocols == null && _communicator != null)
				{
					_sourceProtocols = _communicator.GetSourceProtocolsForProtocol(Id);
					_sourceProtocols.ProtocolAdding += SourceProtocols_ProtocolAdding;
					_sourceProtocols.ProtocolRemoving += SourceProtocols_ProtocolRemoving;
					_sourceProtocols.ProtocolAdded += SourceProtocols_Changed;
					_sourceProtocols.ProtocolRemoved += SourceProtocols_Changed;
				}

				return _sourceProtocols;
			}
		}

		///<summary>
		///Returns all the files related to this protocol.
		///</summary>
		public FileCollection Files
		{
			get
			{
				_userRights.CheckCanReadFiles();
				CheckDeleted();

				if (_files == null && _communicator != null)
				{
					_files = _communicator.LoadProtocolFiles(Id);
					_files.FileAdding += Files_FileAdding;
					_files.FileRemoving += Files_FileRemoving;
					_files.FileAdded += Files_FileAdded;
					_files.FileRemoved += Files_FileRemoved;
					_files.ItemChanging += Files_ItemChanging;
					_files.ItemModified += Collection_ItemModified;
				}
				return _files;
			}
		}

		public AdditionalInfoCollection AdditionalInfos
		{
			get
			{
				_userRights.CheckCanReadAdditionalInfos();
				CheckDeleted();

				if (_additionalInfos == null && _communicator != null)
				{
					_additionalInfos = _communicator.GetAdditionalInfosForProtocol(Id);
					_additionalInfos.AdditionalInfoAdding += AdditionalInfos_AdditionalInfoAdding;
					_additionalInfos.AdditionalInfoRemoving += AdditionalInfos_AdditionalInfoRemoving;
					_additionalInfos.AdditionalInfoAdded += AdditionalInfos_AdditionalInfoAdded;
					_additionalInfos.AdditionalInfoRemoved += AdditionalInfos_AdditionalInfoRemoved;
					_additionalInfos.ItemChanging += AdditionalInfos_ItemChanging;
					_additionalInfos.ItemModified += Collection_ItemModified;
				}
				return _additionalInfos;
			}
		}

		public ValueCollection Values
		{
			get
			{
				_userRights.CheckCanReadValues();
				CheckDeleted();

				if (_values == null && _communicator != null)
				{
					_values = _communicator.GetValuesOfProtocol(Id);
					_values.ValueAdding += Values_ValueAdding;
					_values.ValueRemoving += Values_ValueRemoving;
					_values.ValueAdded += Values_ValueAdded;
					_values.ValueRemoved += Values_ValueRemoved;
					_values.ItemChanging += Values_ItemChanging;
					_values.ItemModified += Collection_ItemModified;
				}

				return _values;
			}
		}

		///<summary>
		///Returns all items removed from the ValueCollection unless SaveProtocol() is called.
		///</summary>
		internal List<Value> RemovedValues { get { return _removedValues; } }

		///<summary>
		///Returns all files removed from the protocol unless SaveProtocol() is called.
		///</summary>
		internal List<File> RemovedFiles { get { return _removedFiles; } }

		///<summary>
		/// Occurs after this object was successfully saved to the database. 
		///</summary>
		public event EventHandler Saved;

		///<summary>
		/// Raises the Saved event. 
		///</summary>
		protected virtual void OnSaved()
		{
			if (Saved != null)
				Saved(this, EventArgs.Empty);
		}

		DatabaseCommunicator ICommunicatorOwner.Communicator
		{
			get
			{
				return _communicator;
			}
		}

		#endregion

		internal Protocol(int id, int idDefinition, short idExperimentPhase, DateTime? archivationTime,
			BaseBioWesIdentity archivationAuthor, DateTime? confirmationTime, BaseBioWesIdentity confirmationAuthor,
			short replicated, string annotation, string keywords, DateTime? publicFrom, DateTime? publicTo, DateTime? replicationTime,
			DateTime createTime, BaseBioWesIdentity createAuthor, DateTime updateTime, BaseBioWesIdentity updateAuthor,
			string name, string description, string experimentState, string ambientConditions,
			DateTime? beginTime, DateTime? finishTime, int idSuperior, bool isPublic, int recordVersion, bool released,
			DatabaseCommunicator communicator)
		{
			// User rights must exist before KeywordsString is assigned below. That setter goes
			// through Keywords, which calls _userRights.
			_userRights = new ProtocolUserRights(this);
			_id = id;
			_idTemplate = idDefinition;
			_idExperimentPhase = idExperimentPhase;
			_archivationTime = archivationTime;
			_archivationAuthor = archivationAuthor;
			_confirmationTime = confirmationTime;
			_confirmationAuthor = confirmationAuthor;
			_isReplicated = replicated;
			_annotation = annotation;
			// This goes through the public Keywords setter, so it runs the rights and length
			// checks and marks the object modified. ResetModified at the end of the constructor
			// clears that flag again.
			KeywordsString = keywords;
			_publicFrom = publicFrom;
			_publicTo = publicTo;
			_replicationTime = replicationTime;
			_creationTime = createTime;
			_createAuthor = createAuthor;
			_updateTime = updateTime;
			_updateAuthor = updateAuthor;
			_name = name;
			_description = description;
			_experimentState = experimentState;
			_ambientConditions = ambientConditions;
			_beginTime = beginTime;
			_finishTime = finishTime;
			_idSuperior = idSuperior;
			_isPublic = isPublic;
			_recordVersion = recordVersion;
			_isReleased = released;
			// Loaded protocols start locked. Only a protocol newly built from a template can
			// toggle completion freely until its first save.
			_completionLocked = true;

			_communicator = communicator;
			ResetModified();
		}

		///<summary>
		///Creates a protocol from a completed template.
		///</summary>
		///<param name="template">The template from witch the protocol will be form.</param>
		///<param name="protocolName">The name of the new protocol.</param>
		///<param name="annotation">The annotation of the new protocol.</param>
		///<param name="keywords">The Keywords of the new protocol.</param>
		///<param name="description">The description for the new protocol.</param>
		///<param name="ambientConditions">Not specified</param>
		///<exception cref="DataLayerException">Thrown if the template is not completed, is awaiting completion, <c>protocolName</c> has an invalid length, or, <c>keywords</c> has an invalid length.</exception>
		///<exception cref="StringLengthExceededException">Thrown if <c>protocolName</c> has an invalid length, or, <c>keywords</c> has an invalid length.</exception>
		public Protocol(ProtocolTemplate template, string protocolName, string annotation, string[] keywords, string description, string ambientConditions)
		{
			if (template.IsCompleted == false)
			{
				throw new DataLayerException(Resources.Messages.Protocol_CannotBeDerivedFromUncompletedTemplate);
			}
			if (template.AwaitingCompletion)
			{
				throw new DataLayerException(Resources.Messages.Protocol_CannotBeDerivedFromUnsavedTemplate);
			}
			_userRights = new ProtocolUserRights(this);
			// The new protocol uses the template's communicator, so the template must already be
			// attached to a database connection.
			_communicator = ((ICommunicatorOwner)template).Communicator;
			BaseBioWesIdentity author = null;
			if (_communicator.Connection.CurrentUser != null)
			{
				author = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
			}

			if (author != null)
			{
				CheckCreateAuthor(author.Name);
				_createAuthor = author;
			}
			// Stamps the update author before any field is set. If there is no current user, both
			// authors stay null.
			SetCurrentUpdateAuthor();

			CheckProtocolTemplate(template);
			CheckName(protocolName);
			CheckKeywords(GetKeywordsString(keywords));
			CheckAmbientConditions(ambientConditions);

			DateTime currentTime = DateTime.Now;

			_idTemplate = template.Id;
			_protocolTemplate = template;
			_name = protocolName;
			_annotation = annotation;
			_keywords = keywords;
			_creationTime = currentTime;
			_updateTime = currentTime;
			_description = description;
			_ambientConditions = ambientConditions;
			// The record version starts at 1. It is incremented after each committed save.
			_recordVersion = 1;
			// A new protocol may be completed and uncompleted any number of times before its first
			// Save.
			_completionLocked = false;

			_sourceProtocols = new ProtocolCollection(((ICommunicatorOwner)template).Communicator);
			_sourceProtocols.ProtocolAdding += SourceProtocols_ProtocolAdding;
			_sourceProtocols.ProtocolRemoving += SourceProtocols_ProtocolRemoving;
			_sourceProtocols.ProtocolAdded += SourceProtocols_Changed;
			_sourceProtocols.ProtocolRemoved += SourceProtocols_Changed;

			_files = new FileCollection(_communicator);
			_files.FileAdding += Files_FileAdding;
			_files.FileRemoving += Files_FileRemoving;
			_files.FileAdded += Files_FileAdded;
			_files.FileRemoved += Files_FileRemoved;
			_files.ItemChanging += Files_ItemChanging;
			_files.ItemModified += Collection_ItemModified;

			_additionalInfos = new AdditionalInfoCollection(_communicator);
			_additionalInfos.AdditionalInfoAdding += AdditionalInfos_AdditionalInfoAdding;
			_additionalInfos.AdditionalInfoRemoving += AdditionalInfos_AdditionalInfoRemoving;
			_additionalInfos.AdditionalInfoAdded += AdditionalInfos_AdditionalInfoAdded;
			_additionalInfos.AdditionalInfoRemoved += AdditionalInfos_AdditionalInfoRemoved;
			_additionalInfos.ItemChanging += AdditionalInfos_ItemChanging;
			_additionalInfos.ItemModified += Collection_ItemModified;

			_values = new ValueCollection(_communicator);
			_values.ValueAdding += Values_ValueAdding;
			_values.ValueRemoving += Values_ValueRemoving;
			_values.ValueAdded += Values_ValueAdded;
			_values.ValueRemoved += Values_ValueRemoved;
			_values.ItemChanging += Values_ItemChanging;
			_values.ItemModified += Collection_ItemModified;

			// A new protocol starts modified, so the first Save does not take the unmodified early
			// return.
			RaiseModified();
		}

		///<summary>
		///Creates a clone of the protocol.
		///</summary>
		private Protocol(Protocol cloneAncestor)
			: this(cloneAncestor.ProtocolTemplate, cloneAncestor.Name + "_clone", cloneAncestor.Annotation, cloneAncestor.Keywords,
			cloneAncestor.Description, cloneAncestor.AmbientConditions)
		{
			// Values are rebuilt on the same value templates, and their data items are added as
			// they are, without copying.
			foreach (Value originalValue in cloneAncestor.Values)
			{
				Value value = new Value(originalValue.ValueTemplate);
				foreach (object dataOriginal in originalValue.Data)
				{
					value.Data.Add(dataOriginal);
				}
				Values.Add(value);
			}
			// The clone records its ancestor as a source protocol. This runs the add-rights check
			// and marks the clone modified.
			SourceProtocols.Add(cloneAncestor);
		}

		///<exception cref="MandatoryPropertyNullException">Thrown if <c>createAuthor</c> has a NULL value.</exception>
		///<exception cref="StringLengthExceededException">Thrown if <c>createAuthor</c> has an invalid length.</exception>
		internal static void CheckCreateAuthor(string createAuthor)
		{
			if (createAuthor == null)
			{
				throw new MandatoryPropertyNullException(typeof(Protocol), "CreateAuthor");
			}
			if (createAuthor.Length > _maxCreateAuthorLength)
			{
				throw new StringLengthExceededException(typeof(Protocol), "CreateAuthor", createAuthor.Length, _maxCreateAuthorLength);
			}
		}

		///<exception cref="MandatoryPropertyNullException">Thrown if <c>updateAuthor</c> has a NULL value.</exception>
		///<exception cref="StringLengthExceededException">Thrown if <c>updateAuthor</c> has an invalid length.</exception>
		internal static void CheckUpdateAuthor(string updateAuthor)
		{
			if (updateAuthor == null)
			{
				throw new MandatoryPropertyNullException(typeof(Protocol), "UpdateAuthor");
			}
			if (updateAuthor.Length > _maxUpdateAuthorLength)
			{
				throw new StringLengthExceededException(typeof(Protocol), "UpdateAuthor", updateAuthor.Length, _maxUpdateAuthorLength);
			}
		}

		///<exception cref="MandatoryPropertyNullException">Thrown if <c>template</c> has a NULL value.</exception>
		internal static void CheckProtocolTemplate(ProtocolTemplate template)
		{
			if (template == null)
			{
				throw new MandatoryPropertyNullException(typeof(Protocol), "ProtocolTemplate");
			}
		}

		///<exception cref="StringLengthExceededException">Thrown if <c>confirmAuthor</c> has an invalid length.</exception>
		internal static void CheckConfirmAuthor(string confirmAuthor)
		{
			if (confirmAuthor != null && confirmAuthor.Length > _maxConfirmAuthorLength)
			{
				throw new StringLengthExceededException(typeof(Protocol), "ConfirmAuthor", confirmAuthor.Length, _maxConfirmAuthorLength);
			}
		}

		///<exception cref="StringLengthExceededException">Thrown if <c>keywords</c> has an invalid length.</exception>
		internal static void CheckKeywords(string keywords)
		{
			if (keywords != null && keywords.Length > _maxKeywordsLength)
			{
				throw new StringLengthExceededException(typeof(Protocol), "Keywords", keywords.Length, _maxKeywordsLength);
			}
		}

		///<exception cref="StringLengthExceededException">Thrown if <c>name</c> has an invalid length.</exception>
		internal static void CheckName(string name)
		{
			if (name != null && name.Length > _maxNameLength)
			{
				throw new StringLengthExceededException(typeof(Protocol), "Name", name.Length, _maxNameLength);
			}
		}

		///<exception cref="StringLengthExceededException">Thrown if <c>experimentState</c> has an invalid length.</exception>
		internal static void CheckExperimentState(string experimentState)
		{
			if (experimentState != null && experimentState.Length > _maxExperimentStateLength)
			{
				throw new StringLengthExceededException(typeof(Protocol), "ExperimentState", experimentState.Length, _maxExperimentStateLength);
			}
		}

		///<exception cref="StringLengthExceededException">Thrown if <c>ambientConditions</c> has an invalid length.</exception>
		internal static void CheckAmbientConditions(string ambientConditions)
		{
			if (ambientConditions != null && ambientConditions.Length > _maxAmbientConditionsLength)
			{
				throw new StringLengthExceededException(typeof(Protocol), "AmbientConditions", ambientConditions.Length, _maxAmbientConditionsLength);
			}
		}

		///<summary>
		///Updates the update author and update time fields to current DBMS user and current time.
		///</summary>
		private void SetCurrentUpdateAuthor()
		{
			// Protocol can be modified also during logout, current user is null.
			BaseBioWesIdentity author = null;
			// The current user can be null during logout. The update author is then left as it
			// was.
			if (_communicator != null && _communicator.Connection.CurrentUser != null)
			{
				author = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
			}
			if (author != null)
			{
				// Throws if the user name exceeds 128 characters. In that case the field changes
				// already made by the caller are kept.
				CheckUpdateAuthor(author.Name);
				_updateAuthor = author;
			}
		}

		private void AdditionalInfos_AdditionalInfoAdding(object sender, AdditionalInfoCancelEventArgs e)
		{
			_userRights.CheckCanAddAdditionalInfo();
		}

		private void AdditionalInfos_AdditionalInfoRemoving(object sender, AdditionalInfoCancelEventArgs e)
		{
			_userRights.CheckCanRemoveAdditionalInfo();
		}

		private void AdditionalInfos_ItemChanging(object sender, PropertyChangeCancelEventArgs e)
		{
			_userRights.CheckCanModifyAdditionalInfo();
		}

		private void SourceProtocols_ProtocolAdding(object sender, ProtocolCancelEventArgs e)
		{
			_userRights.CheckCanAddSourceProtocol();
		}

		private void SourceProtocols_ProtocolRemoving(object sender, ProtocolCancelEventArgs e)
		{
			_userRights.CheckCanRemoveSourceProtocol();
		}

		private void Files_FileAdding(object sender, FileCancelEventArgs e)
		{
			if (e.File.IsDataFile)
			{
				_userRights.CheckCanAddDataFile();
			}
			else
			{
				_userRights.CheckCanAddOtherFile();
			}

			// Rights are checked before the completion lock. A user without rights gets the rights
			// exception, even for a completed protocol.
			if (IsCompleted)
			{
				throw new DataLayerException(Resources.Messages.Protocol_ModificationsLocked);
			}
		}

		private void Files_FileRemoving(object sender, FileCancelEventArgs e)
		{
			if (e.File.IsDataFile)
			{
				_userRights.CheckCanRemoveDataFile();
			}
			else
			{
				_userRights.CheckCanRemoveOtherFile();
			}

			if (IsCompleted)
			{
				throw new DataLayerException(Resources.Messages.Protocol_ModificationsLocked);
			}
		}

		private void Files_ItemChanging(object sender, PropertyChangeCancelEventArgs e)
		{
			// Changing a file must report the original File, because data files and other files
			// are guarded by different rights.
			File originalFile = e.OriginalObject as File;
			if (originalFile != null)
			{
				if (originalFile.IsDataFile)
				{
					_userRights.CheckCanModifyDataFile();
				}
				else
				{
					_userRights.CheckCanModifyOtherFile();
				}
			}
			else
			{
				throw new DataLayerException("File.ItemChanged.OriginalObject BUG - incompatible type.");
			}
		}

		private void Values_ValueAdding(object sender, ValueCancelEventArgs e)
		{
			_userRights.CheckCanAddValue();
			if (IsCompleted)
			{
				throw new DataLayerException(Resources.Messages.Protocol_ModificationsLocked);
			}
		}

		private void Values_ValueRemoving(object sender, ValueCancelEventArgs e)
		{
			_userRights.CheckCanRemoveValue();
			if (IsCompleted)
			{
				throw new DataLayerException(Resources.Messages.Protocol_ModificationsLocked);
			}
		}

		/// <summary>
		/// Value changes are refused once the protocol is completed, in the same way as adding and
		/// removing values.
		/// </summary>
		private void Values_ItemChanging(object sender, PropertyChangeCancelEventArgs e)
		{
			_userRights.CheckCanModifyValue();
			if (IsCompleted)
			{
				throw new DataLayerException(Resources.Messages.Protocol_ModificationsLocked);
			}
		}

		private void SourceProtocols_Changed(object sender, ProtocolEventArgs e)
		{
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void AdditionalInfos_AdditionalInfoAdded(object sender, AdditionalInfoEventArgs e)
		{
			// Attaches the back-reference so the added item is saved under this protocol.
			e.AdditionalInfo.Protocol = this;
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void AdditionalInfos_AdditionalInfoRemoved(object sender, AdditionalInfoEventArgs e)
		{
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void Values_ValueAdded(object sender, ValueEventArgs e)
		{
			e.Value.Protocol = this;
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void Values_ValueRemoved(object sender, ValueEventArgs e)
		{
			// Removed values are kept until the next successful save, so the communicator can
			// delete them from the database.
			RemovedValues.Add(e.Value);
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void Files_FileAdded(object sender, FileEventArgs e)
		{
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void Files_FileRemoved(object sender, FileEventArgs e)
		{
			// Removed files are tracked in the same way as removed values.
			RemovedFiles.Add(e.File);
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		///<summary>
		///Adds a file with the specified category to the file collection.
		///</summary>
		///<exception cref="ArgumentNullException">Thrown if the file is null.</exception>
		public void AddFile(File file, FileCategory category)
		{
			CheckDeleted();

			// This goes through the Files getter, so it checks read rights and lazily loads the
			// collection.
			if (Files == null)
			{
				_files = new FileCollection(_communicator);
			}

			// A file already in the collection is not added twice, but its category is still
			// overwritten.
			if (!_files.Contains(file))
			{
				_files.Add(file);
			}
			file.FileCategory = category;

		}

		///<summary>
		///Adds a data file with the specified category to the file collection. The category is detected based on the file extension.
		///</summary>
		///<exception cref="ArgumentNullException">Thrown if the file is null.</exception>
		public void AddDataFile(File file)
		{
			CheckDeleted();

			// The category always comes from the communicator as the data category.
			FileCategory category = _communicator.GetFileCategory((short)FileCategory.CategoryIds.Data);
			AddFile(file, category);
		}

		public void Confirm()
		{
			_userRights.CheckCanConfirm();
			CheckDeleted();

			// If the identity is not a BaseBioWesIdentity, Confirm changes nothing and raises no
			// modification.
			BaseBioWesIdentity confirmAuthor = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
			if (confirmAuthor != null)
			{
				CheckConfirmAuthor(confirmAuthor.Name);
				_confirmationAuthor = confirmAuthor;
				_confirmationTime = DateTime.Now;
				RaiseModified();
				SetCurrentUpdateAuthor();
			}
		}

		///<summary>
		///Updates the protocol in the database.
		///</summary>
		///<exception cref="DataLayerException">Thrown if the protocol could not be updated or if a database communicator for the protocol is not set.</exception>
		public void Save()
		{
			CheckDeleted();

			if (_communicator == null)
			{
				throw new DataLayerException(Resources.Messages.DataLayer_CannotSaveObjectBecauseCommunicatorIsNull);
			}
			// An unmodified protocol returns at once. Nothing is written and Saved is not raised.
			if (IsModified == false)
			{
				return;
			}
			try
			{
				using (Transactions.TransactionManager manager = new Transactions.StandardTransactionManager())
				{
					List<object> updatedProtocols = new List<object>();//Used for incrementing the protocols Record Version.
					List<File> deletedFiles = new List<File>();

					// The inner Save only writes into the transaction. It fills updatedProtocols
					// and deletedFiles, and the code below applies those lists only after the
					// commit succeeds.
					Save(manager, updatedProtocols, deletedFiles);

					try
					{
						manager.Commit();
					}
					catch (Exception ex)
					{
                        Logs.Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
						throw new DataLayerException(Resources.Messages.DataLayer_CommitTransactionError, ex);
					}
					// Files are removed from the interface only after the commit. If the commit
					// throws, the deleted files are left in place and the in-memory state is not
					// touched.
					_communicator.DeleteFilesInInterface(deletedFiles);
					// This must follow the commit. It promotes NewTemporaryId to Id and clears the
					// change tracking of the children, so a failed commit leaves them ready for a
					// retry.
					ValidateCommit();
					// Record versions are bumped in memory only for objects the communicator
					// reported as written. The list may hold both protocols and templates, so both
					// kinds are handled.
					foreach (object obj in updatedProtocols)
					{
						if (obj is Protocol)
						{
							Protocol updatedProtocol = (Protocol)obj;
							updatedProtocol.RecordVersion += 1;
						}
						else if (obj is ProtocolTemplate)
						{
							ProtocolTemplate updatedProtocolTemplate = (ProtocolTemplate)obj;
							updatedProtocolTemplate.RecordVersion += 1;
						}
					}
					// The removal lists are cleared only on success. After a failure they still
					// describe what must be deleted on the next save.
					RemovedFiles.Clear();
					RemovedValues.Clear();
				}
			}
			catch (Exception ex)
			{
                Logs.Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerException(Resources.Messages.DataLayer_SavingObjectError, ex);
			}
			// Completion is locked only after a successful commit. Until then a protocol marked
			// completed can still be set back to uncompleted. Once this line runs, clearing
			// IsCompleted throws.
			_completionLocked = true;
			_awaitingCompletion = false;
			ResetModified();
			OnSaved();
		}

		internal void Save(Transactions.TransactionManager manager, List<object> updatedProtocols, List<File> deletedFiles)
		{
			// Passes a fresh list as the fourth argument on each call, so every top-level save
			// starts with that list empty.
			_communicator.SaveProtocol(this, manager, new List<Protocol>(), updatedProtocols, deletedFiles);

			// Id is still -1 here even after SaveProtocol, because it is assigned in
			// ValidateCommit after the commit. So privileges are created exactly for protocols not
			// yet in the database.
			if (IsSaved == false)
			{
				_communicator.CreatePrivilegesForProtocol(manager, this);
			}

			List<File> filesToSave = new List<File>();

			// Collects unsaved files both from the file collection and from file-typed values. The
			// Contains test keeps a file that appears in both places from being stored twice.
			foreach (File file in Files)
			{
				if (file.IsSaved == false)
				{
					filesToSave.Add(file);
				}
			}

			foreach (Value item in Values)
			{
				if (item.DataType == ValueDataType.File)
				{
					foreach (ValueItem valueItem in item.Data.ValueItems)
					{
						File fileItem = valueItem.Data as File;
						if (fileItem != null && fileItem.IsSaved == false && filesToSave.Contains(fileItem) == false)
						{
							filesToSave.Add(fileItem);
						}
					}
				}
			}
			_communicator.SaveFileDataToInterface(filesToSave);
			// Saved is raised here, inside the caller's transaction and before its commit. The
			// replication handler reads NewTemporaryId at this point, before ValidateCommit turns
			// it into Id.
			OnSaved();
		}

		///<summary>
		///Updates this instance of the protocol with the data from the database.
		///</summary>
		///<exception cref="DataLayerException">Thrown if the instance could not be loaded from the database or a communicator for this instance is not set.</exception>
		public void Reload()
		{
			CheckDeleted();
			if (_communicator == null)
			{
				throw new DataLayerException(Resources.Messages.DataLayer_CannotReloadObjectBecauseCommunicatorIsNull);
			}
			_communicator.ReloadProtocol(this);
		}

		internal void Reload(int id, int idDefinition, short idExperimentPhase, DateTime? archivationTime,
			BaseBioWesIdentity archivationAuthor, DateTime? confirmationTime, BaseBioWesIdentity confirmationAuthor, 
			short replicated, string annotation, string keywords, DateTime? publicFrom, DateTime? publicTo, DateTime? replicationTime, 
			DateTime createTime, BaseBioWesIdentity createAuthor, DateTime updateTime, BaseBioWesIdentity updateAuthor, 
			string name, string description, string experimentState, string ambientConditions, 
			DateTime? beginTime, DateTime? finishTime, int idSuperior, bool isPublic, int recordVersion, bool released, DatabaseCommunicator communicator)
		{
			_id = id;
			_idTemplate = idDefinition;
			// Clears the cached template and phase so the getters load them again from the new
			// ids.
			_protocolTemplate = null;
			_idExperimentPhase = idExperimentPhase;
			_experimentPhase = null;
			_archivationTime = archivationTime;
			_archivationAuthor = archivationAuthor;
			_confirmationTime = confirmationTime;
			_confirmationAuthor = confirmationAuthor;
			_isReplicated = replicated;
			_annotation = annotation;
			// Keywords are assigned to the field directly, so no write rights on keywords are
			// needed during reload.
			_keywords = keywords == null ? null : keywords.Split(new string[] { "," }, StringSplitOptions.None);
			_publicFrom = publicFrom;
			_publicTo = publicTo;
			_replicationTime = replicationTime;
			_creationTime = createTime;
			_createAuthor = createAuthor;
			_updateTime = updateTime;
			_updateAuthor = updateAuthor;
			_name = name;
			_description = description;
			_experimentState = experimentState;
			_ambientConditions = ambientConditions;
			_beginTime = beginTime;
			_finishTime = finishTime;
			_idSuperior = idSuperior;
			_isPublic = isPublic;
			_recordVersion = recordVersion;
			_isReleased = released;
			_completionLocked = true;

			// Resetting the cache makes the next AccessLevel read query the connection again.
			_accessLevel = null;
			_communicator = communicator;

			// Source protocols and files are dropped so their getters reload them. Values and
			// additional infos keep their loaded collections.
			_sourceProtocols = null;
			_files = null;
			_removedFiles.Clear();

			// Clears the communicator's file cache so the reloaded file collection is not served
			// stale File objects.
			_communicator.ClearCache(typeof(File));
			ResetModified();
		}

		internal void ValidateCommit()
		{
			// Only an unsaved protocol takes over the temporary id. A saved protocol keeps its Id
			// across later saves.
			if (IsSaved == false && NewTemporaryId != -1)
			{
				Id = NewTemporaryId;
			}
			foreach (File file in Files)
			{
				file.ValidateCommit();
			}

			foreach (AdditionalInfo additionalInfo in AdditionalInfos)
			{
				additionalInfo.ValidateCommit();
			}

			foreach (Value value in Values)
			{
				foreach (ValueItem item in value.Data.ValueItems)
				{
					item.ValidateCommit();
				}
			}

			// Clearing runs in a separate loop after all items are validated, so every item is
			// validated before any tracking list is emptied.
			foreach (Value value in Values)
			{
				value.Data.AddedItems.Clear();
				value.Data.RemovedItems.Clear();
			}
			RemovedValues.Clear();
		}

		internal bool HasSourceProtocol(Protocol protocol)
		{
			// Reads the field directly, so this never triggers a lazy load. It returns false if
			// the sources were never loaded.
			return _sourceProtocols != null && _sourceProtocols.Contains(protocol);
		}

		private void Collection_ItemModified(object sender, EventArgs e)
		{
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		public override string ToString()
		{
			CheckDeleted();
			return _name;
		}

		///<summary>
		///Converts from keywords as a String[] array to a single string where the keywords are separated by a comma.
		///</summary>
		private string GetKeywordsString(string[] keywords)
		{
			if (keywords == null)
			{
				return string.Empty;
			}
			// Joins keywords with a single comma and no spaces. ["a", "b"] gives "a,b", and a null
			// or empty array gives an empty string.
			string result = string.Empty;
			for (int i = 0; i < keywords.Length; i++)
			{
				if (i == 0)
				{
					result += keywords[i];
				}
				else
				{
					result = result + "," + keywords[i];
				}

			}
			return result;
		}

		internal bool IsAccessible(string propertyName, Permission requiredPermission)
		{
			// An unsaved protocol or one without a communicator grants every property. The creator
			// is always granted. Everyone else is checked per property against the connection.
			if (Id == -1)
			{
				return true;
			}
			if (_communicator == null)
			{
				return true; // This protocol should not be accessed to other users.
			}

			// This calls the CreateAuthor getter, which itself checks read rights and whether the
			// protocol was deleted.
			if (_communicator.Connection.CurrentUser.Identity.Equals(CreateAuthor))
			{
				return true;
			}
			return _communicator.Connection.HasRightsForProperty(_communicator, this, propertyName, requiredPermission);
		}

		public void Delete()
		{
			_userRights.CheckCanDelete();
			// An unsaved protocol is only marked deleted locally, and nothing is sent to the
			// database.
			if (!IsSaved)
			{
				_isDeleted = true;
				return;
			}
			if (_communicator == null)
				throw new DataLayerException(Resources.Messages.DataLayer_CannotDeleteObjectBecauseCommunicatorIsNull);
			// A second Delete on a saved protocol does nothing.
			if (_isDeleted == false)
			{
				_communicator.DeleteProtocol(this);
				_isDeleted = true;
			}
		}

		private void CheckDeleted()
		{
			if (_isDeleted == true)
			{
				throw new AccessToDeletedObjectException(this);
			}
		}


		///<exception cref="DataLayerException">Thrown if replication error occurs.</exception>
		internal Protocol Replicate(DatabaseCommunicator targetDatabaseCommunicator, bool transferFiles, ProtocolTemplate targetTemplate = null)
		{
			_userRights.CheckCanReplicate();
			CheckDeleted();

			// The target database's template is found through the IdSuperior of this protocol's
			// template, not through its own Id; one replicated in the same, uncommitted transaction
			// is handed in, because another connection cannot see it yet.
			ProtocolTemplate templateForReplication = targetTemplate ?? targetDatabaseCommunicator.GetProtocolTemplate(ProtocolTemplate.IdSuperior);

			// The copy is built through the public constructor, so the target template must be
			// completed and not awaiting completion.
			Protocol protocolForReplication = new Protocol(templateForReplication, Name, Annotation, Keywords, Description, AmbientConditions);

			protocolForReplication.BeginTime = BeginTime;
			protocolForReplication.ExperimentState = ExperimentState;
			protocolForReplication.FinishTime = FinishTime;


			if (transferFiles)
			{
				foreach (File originalFile in Files)
				{
					File copiedFile = new File(originalFile.Data, originalFile.Name);
					copiedFile.FileCategory = originalFile.FileCategory;
					protocolForReplication.Files.Add(copiedFile);
				}
			}

			foreach (Value value in Values)
			{
				// Each value template in the target is found through the IdSuperior of the source
				// value template.
				ValueTemplate valueTemplate = targetTemplate == null ? targetDatabaseCommunicator.GetValueTemplate(value.ValueTemplate.IdSuperior)
					: targetTemplate.ValueTemplates[ProtocolTemplate.ValueTemplates.IndexOf(value.ValueTemplate)];
				Value valueForReplication = new Value(valueTemplate);
				if (value.DataType == ValueDataType.File)
				{
					// File values are copied when the template marks them mandatory, even if
					// transferFiles is false. The files are copied as new File objects, so they
					// are saved again in the target.
					if (value.ValueTemplate.IsMandatory || transferFiles)
					{
						foreach (object item in value.Data)
						{
							File originalFile = item as File;
							File copiedFile = new File(originalFile.Data, originalFile.Name);
							copiedFile.FileCategory = originalFile.FileCategory;

							valueForReplication.Data.Add(copiedFile);
						}
					}
				}
				else if (value.DataType != ValueDataType.ProtocolLink)//Not copied because the protocol isn't copied.
				{
					foreach (object item in value.Data)
					{
						valueForReplication.Data.Add(item);
					}
				}

				protocolForReplication.Values.Add(valueForReplication);
			}

			foreach (AdditionalInfo info in AdditionalInfos)
			{
				AdditionalInfoCategory category = null;
				if (info.Category != null)
				{
					// The target category is looked up by the same Id as in the source. If it is
					// not found, the copied info has no category.
					category = targetDatabaseCommunicator.GetAdditionalInfoCategory(info.Category.Id);
				}

				AdditionalInfo infoForReplication = new AdditionalInfo();
				if (category != null)
				{
					infoForReplication.Category = category;
				}
				infoForReplication.Text = info.Text;
				infoForReplication.Url = info.Url;
				protocolForReplication.AdditionalInfos.Add(infoForReplication);
			}
			// The phase object is taken over from this protocol as it is. Its Id becomes the
			// copy's phase id.
			protocolForReplication.ExperimentPhase = ExperimentPhase;

			// When the copy is saved, this protocol records the replication time and links to the
			// copy through IdSuperior.
			protocolForReplication.Saved += ProtocolForReplication_Saved;
			return protocolForReplication;
		}

		private void ProtocolForReplication_Saved(object sender, EventArgs e)
		{
			Protocol protocolForReplication = sender as Protocol;

			_replicationTime = DateTime.Now;
			_isReplicated = 1;
			// The link uses NewTemporaryId, because Saved is raised before the copy's Id is
			// assigned.
			IdSuperior = protocolForReplication.NewTemporaryId;
		}

		///<summary>
		///Returns sum of the sizes of the protocol files in bytes.
		///</summary>
		public int GetTotalFileSize()
		{
			// The total is an int in bytes, so sums above int.MaxValue (about 2 GiB) wrap in the
			// default unchecked context. Files both in the collection and in a value are counted
			// twice.
			int size = 0;
			foreach (File originalFile in Files)
			{
				size += originalFile.Size;
			}
			foreach (Value value in Values)
			{
				if (value.DataType == ValueDataType.File)
				{
					for (int i = 0; i < value.Data.ValueItems.Count; i++)
					{
						File fileItem = value.Data.ValueItems[i].Data as File;
						if (fileItem != null)
						{
							size += fileItem.Size;
						}
					}
				}
			}
			return size;
		}

		public object Clone()
		{
			_userRights.CheckCanClone();
			CheckDeleted();
			// Cloning goes through the private copy constructor, which derives from this
			// protocol's template.
			return new Protocol(this);
		}
	}
}
