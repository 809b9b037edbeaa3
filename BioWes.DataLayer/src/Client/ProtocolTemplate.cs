using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Security.Principal;
using System.Text.RegularExpressions;

using BioWes.DataLayer.Client.Access;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Transactions;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Represents template of biology protocol.
	/// </summary>
	public class ProtocolTemplate: ModifiableObject, ICommunicatorOwner, ICloneable
	{
		#region constants

		private const int _maxCreateAuthorLength = 128;

		private const int _maxUpdateAuthorLength = 128;

		private const int _maxConfirmAuthorLength = 128;

		private const int _maxNameLength = 128;

		private const int _maxKeywordsLength = 2000;

		private const int _maxAmbientConditionsLength = 2000;

		#endregion // constants


		#region fields

		private int _id = -1;

		private int _newTemporaryId = -1;

		/// <summary>
		/// Id of parent protocol template or -1 if parent protocol template does not exist. 
		/// Parent protocol template is template from that this protocol template derives.
		/// </summary>
		private int _idParent = -1;

		private int _idGroup = -1;

		private int _idSuperior = -1;

		private ProtocolTemplateUserRights _userRights;

		private AccessLevel _accessLevel;

		/// <summary>
		/// Protocol template from that this protocol template derives.
		/// </summary>
		private ProtocolTemplate _parentTemplate;

		private ProtocolTemplateGroup _group;

		/// <summary>
		/// Time of archivation.
		/// </summary>
		private DateTime? _archivationTime;

		/// <summary>
		/// Identifier of user that archived protocol; it may be user login name or user ID.
		/// </summary>
		private BaseBioWesIdentity _archivationAuthor;

		/// <summary>
		/// Time of confirmation.
		/// </summary>
		private DateTime? _confirmationTime;

		/// <summary>
		/// Identifier of user that confirmed protocol; it may be user login name or user ID.
		/// </summary>
		private BaseBioWesIdentity _confirmationAuthor;

		/// <summary>
		/// Keywords.
		/// </summary>
		private String[] _keywords;

		/// <summary>
		/// value True indicates, that object is replicated to superior location.
		/// </summary>
		private short _isReplicated;

		private String _annotation;

		private DateTime? _publicFrom;

		private DateTime? _publicTo;

		private DateTime? _replicationTime;

		private DateTime _creationTime;

		private BaseBioWesIdentity _createAuthor;

		private DateTime _updateTime;

		private BaseBioWesIdentity _updateAuthor;

		private String _name;

		private String _description;

		private String _ambientConditions;

		private bool _isValid;

		/// <summary>
		/// True = protocol validation is not confirmed yet.
		/// </summary>
		private bool _awaitingCompletion;

		private bool _completionLocked;

		/// <summary>
		/// True = protocol template is released; this property may be true of false;
		/// false by default; false indicates, that template is prepared to modifications.
		/// </summary>
		private bool _isReleased;

		private bool _isPublic;

		private bool _IsDeleted;


		/// <summary>
		/// Record version ID, that identifies the actual version of protocol template data.
		/// </summary>
		private int _recordVersion;


		private bool _unAuthorizedRead = false;
		private List<ValueTemplate> _removedValueTemplates = new List<ValueTemplate>();
		private List<File> _removedFiles = new List<File>();

		private DatabaseCommunicator _communicator;

		#region fields CHILDS COLLECTIONS

		private ValueTemplateCollection _valueTemplates;

		private FileCollection _files;

		#endregion // fields CHILDS COLLECTIONS

		#endregion // fields


		#region events

		private EventHandler _saved;
		/// <summary>
		/// Raised, when protocol template is saved into database.
		/// </summary>
		public new event EventHandler Saved
		{
			add { _saved += value; }
			remove { _saved -= value; }
		}

		/// <summary>
		/// Raises the Saved event.
		/// </summary>
		protected virtual void OnSaved()
		{
			if(_saved != null)
				_saved(this, EventArgs.Empty);
		}

		#endregion // events


		#region properties

		/// <summary>
		/// Gets auto-generated unique record identifier, that specifies record in database.
		/// </summary>
		internal Int32 Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Gets NewTemporaryId, that is temporary ID, that is created by database communicator. 
		/// NewTemporaryId is used in process of managing new objects (that are not saved). NewTemporaryId represents
		/// this object during its whole life cycle (from creation to deletion). NewTemporaryId is also
		/// used when this object is committing.
		/// </summary>
		internal Int32 NewTemporaryId
		{
			get { return _newTemporaryId; }
			set { _newTemporaryId = value; }
		}

		/// <summary>
		/// Defines user rights for every property and operation.
		/// </summary>
		public ProtocolTemplateUserRights UserRights
		{
			get { return _userRights; }
		}

		/// <summary>
		/// Gets summary access level for client into underlying object
		/// <see cref="AccessLevel"/>.
		/// </summary>
		public AccessLevel AccessLevel
		{
			get { 
				if (_accessLevel == null) 
				{
					// An unsaved template belongs to its creator, so it gets the highest level
					// without a database query; that value is not cached and is rebuilt on every
					// read.
					if (Id == -1)
						return new AccessLevel(8, "Owner");
				
					if (_communicator == null) 
					{
						// Without a communicator, level 0 is returned and not cached, so a later
						// read can still query the database.
						return new AccessLevel(0, string.Empty);
					}
					_accessLevel = _communicator.Connection.GetAccessLevel(_communicator, this);
				}
				return _accessLevel;
			}
			internal set { _accessLevel = value; }
		}

		/// <summary>
		/// Gets if IsSaved is true, it means that the object exists in the database.
		/// </summary>
		internal Boolean IsSaved
		{
			get { return _id != -1; }
		}

		/// <summary>
		/// Gets or sets protocol template from that this protocol template derives.
		/// </summary>
		public ProtocolTemplate ParentTemplate
		{
			get
			{
				_userRights.CheckCanReadParentTemplate();
				CheckDeleted();

				// Loaded lazily by id, and only once; Reload clears the cached object.
				if (_parentTemplate == null && _idParent != -1 && _communicator != null)
				{
					_parentTemplate = _communicator.GetProtocolTemplate(_idParent);
				}

				return _parentTemplate;
			}
			set
			{
				_userRights.CheckCanWriteParentTemplate();
				CheckDeleted();

				// The parent is stored by Id, so an unsaved parent, whose Id is still -1, would be
				// stored as "no parent".
				if(value != null && !value.IsSaved)
					throw new DataLayerException(Messages.ProtocolTemplate_UnsavedParent);

				if (_parentTemplate != value)
				{
					if(value == this)
						throw new DataLayerException(Messages.ProtocolTemplate_SelfParentError);

					_parentTemplate = value;
					if (_parentTemplate != null)
					{
						_idParent = _parentTemplate.Id;
					}
					else
					{
						_idParent = -1;
					}
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets group of protocol template.
		/// </summary>
		public ProtocolTemplateGroup Group
		{
			get
			{
				_userRights.CheckCanReadGroup();
				CheckDeleted();

				if (_group == null && _idGroup != -1 && _communicator != null)
				{
					_group = _communicator.GetProtocolTemplateGroup(_idGroup);
				}
				return _group;
				
			}
			set
			{
				_userRights.CheckCanWriteGroup();
				CheckDeleted();

				if (_group != value)
				{
					_group = value;					
					if (_group != null)
					{
						_idGroup = _group.Id;
					}
					else
					{
						_idGroup = -1;
					}
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		/// <summary>
		/// Gets time of archivation.
		/// </summary>
		public DateTime? ArchivationTime
		{
			get 
			{
				_userRights.CheckCanReadArchivationTime();
				CheckDeleted();
				return _archivationTime;
			}
		}

		/// <summary>
		/// Gets identifier of user that archived protocol; it may be user login name or user ID.
		/// </summary>
		public IIdentity ArchivationAuthor
		{
			get 
			{
				_userRights.CheckCanReadArchivationAuthor();
				CheckDeleted();
				return _archivationAuthor;
			}
		}

		/// <summary>
		/// Gets time of confirmation.
		/// </summary>
		public DateTime? ConfirmationTime
		{
			get 
			{
				_userRights.CheckCanReadConfirmationTime();
				CheckDeleted();
				return _confirmationTime;
			}
		}

		/// <summary>
		/// Gets identifier of user that confirmed protocol; it may be user login name or user ID.
		/// </summary>
		public IIdentity ConfirmationAuthor
		{
			get 
			{ 
				_userRights.CheckCanReadConfirmationAuthor();
				CheckDeleted();
				return _confirmationAuthor;
			}
		}

		/// <summary>
		/// Gets keywords.
		/// </summary>
		public String[] Keywords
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
				
				// Compares array references, so assigning a new array with the same contents still
				// marks the template modified.
				if (_keywords != value)
				{
					// The limit of 2000 applies to the joined string including the commas; for
					// example, three keywords of 5 characters each make a string of 17.
					CheckKeywords(value == null ? null : GetKeywordsString(value));

					_keywords = value;
					RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		/// <summary>
		/// Gets or sets comma separated string, that contains all keywords.
		/// </summary>
		internal String KeywordsString
		{
			get
			{
				if (_keywords == null)
					return String.Empty;
				return GetKeywordsString(_keywords);
			}

			set
			{
				if (value == null)
				{
					Keywords = null;
					return;
				}

				// Splits on every comma and keeps empty entries, so "a,,b" gives three keywords
				// and joins back unchanged.
				string[] keywords = value.Split(new string[] {","}, StringSplitOptions.None);
				Keywords = keywords;
			}
		}

		/// <summary>
		/// Gets True, iff protocol template has been replicated to remote database.
		/// </summary>
		public Boolean IsReplicated
		{
			get 
			{ 
				_userRights.CheckCanReadIsReplicated();
				return _isReplicated > 0; 
			}
		}

		/// <summary>
		/// Gets or sets annotation.
		/// </summary>
		public String Annotation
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

		internal DateTime? PublicFrom
		{
			get { return _publicFrom; }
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

		internal DateTime? PublicTo
		{
			get { return _publicTo; }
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

		/// <summary>
		/// Gets time of protocol template replication to remote database.
		/// </summary>
		internal DateTime? ReplicationTime
		{
			get { return _replicationTime; }
		}

		/// <summary>
		/// Gets time of protocol template's create.
		/// </summary>
		public DateTime CreationTime
		{
			get 
			{ 
				_userRights.CheckCanReadCreationTime();
				CheckDeleted();
				return _creationTime;
			}
		}

		/// <summary>
		/// Gets identifier of user that created protocol template; it may be user login name or user ID.
		/// </summary>
		public IIdentity CreateAuthor
		{
			get 
			{
				_userRights.CheckCanReadCreateAuthor();
				CheckDeleted();
				return _createAuthor;
			}
		}

		/// <summary>
		/// Gets time of protocol template's last update.
		/// </summary>
		public DateTime UpdateTime
		{
			get 
			{ 
				_userRights.CheckCanReadUpdateTime();
				CheckDeleted();
				return _updateTime;
			}
		}

		/// <summary>
		/// Gets identifier of user that updated protocol template; it may be user login name or user ID.
		/// </summary>
		public IIdentity UpdateAuthor
		{
			get 
			{ 
				_userRights.CheckCanReadUpdateAuthor();
				CheckDeleted();
				return _updateAuthor;
			}
		}

		/// <summary>
		/// Gets or sets protocol template's name.
		/// </summary>
		public String Name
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

		/// <summary>
		/// Gets or sets protocol template's description.
		/// </summary>
		public String Description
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

		/// <summary>
		/// Gets or sets ambient conditions (environment parameters, that are monitored, eg. temperature, relative humidity and others).
		/// </summary>
		public String AmbientConditions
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

		/// <summary>
		/// Gets True, iff protocol template is valid (it was successfully debugged).
		/// </summary>
		public Boolean IsValid
		{
			get
			{
				_userRights.CheckCanReadIsValid();
				CheckDeleted();

				return _isValid;
			}
		}

		/// <summary>
		/// Gets True = protocol template validation is not confirmed yet.
		/// </summary>
		internal Boolean AwaitingCompletion
		{
			get { return _awaitingCompletion; }
		}

		/// <summary>
		/// Gets or sets True iff template is released; 
		/// false by default; false indicates, that template can be modified.
		/// </summary>
		public Boolean IsCompleted
		{
			get { 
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
					// Completing always succeeds and marks the template as awaiting completion
					// until the next save.
					if (! _isReleased)
					{
						_isReleased = true;
						_awaitingCompletion = true;
						RaiseModified();
						SetCurrentUpdateAuthor();
						return;
					}
					else
					{
						// The lock is set by loading, reloading or saving, so only a template that
						// has never been saved can be uncompleted.
						if(_completionLocked)
							throw new DataLayerException(Messages.ProtocolTemplate_CannotUncompleteInThisState);

						_isReleased = false;
						_awaitingCompletion = false;
						RaiseModified();
						SetCurrentUpdateAuthor();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets Id of this protocol template in superior database.
		/// </summary>
		internal Int32 IdSuperior
		{
			get { return _idSuperior; }
			set
			{
				if (_idSuperior != value)
				{
					_idSuperior = value;
					// Any change of superior id marks the template as replicated, including a
					// change to -1.
					_isReplicated = 1;
					RaiseModified();
				}
			}
		}

		/// <summary>
		/// Gets or sets True, iff protocol template is publicly usable.
		/// </summary>
		public Boolean IsPublic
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


		internal Int32 RecordVersion
		{
			get { return _recordVersion; }
			set { _recordVersion = value; }
		}

		#region CHILDS COLLECTIONS

		/// <summary>
		/// Gets collection of children objects.
		/// </summary>
		/// <remarks>
		/// Contains all value templates (<see cref="ValueTemplate"/>) of this protocol template.
		/// </remarks>
		public ValueTemplateCollection ValueTemplates
		{
			get 
			{ 
				_userRights.CheckCanReadValueTemplates();
				CheckDeleted();

				if (_valueTemplates == null && _communicator != null)
				{
					// Loaded on first access; the handlers must be attached here as well as in the
					// constructor, or the rights and completion checks would not apply to loaded
					// children.
					_valueTemplates = _communicator.GetValueTemplatesForProtocolTemplate(this.Id);

					_valueTemplates.ValueTemplateAdding += new EventHandler<ValueTemplateCancelEventArgs>(ValueTemplates_ValueTemplateAdding);
					_valueTemplates.ValueTemplateRemoving += new EventHandler<ValueTemplateCancelEventArgs>(ValueTemplates_ValueTemplateRemoving);
					_valueTemplates.ValueTemplateAdded += new EventHandler<ValueTemplateEventArgs>(ValueTemplates_ValueTemplateAdded);
					_valueTemplates.ValueTemplateRemoved += new EventHandler<ValueTemplateEventArgs>(ValueTemplates_ValueTemplateRemoved);
					_valueTemplates.ItemChanging += new EventHandler<PropertyChangeCancelEventArgs>(ValueTemplates_ItemChanging);
					_valueTemplates.ItemModified += new EventHandler(Collection_ItemModified);
				}
				return _valueTemplates;
			}
		}

		/// <summary>
		/// Gets collection of children objects.
		/// </summary>
		/// <remarks>
		/// Contains all files (<see cref="File"/>) of this protocol template.
		/// </remarks>
		public FileCollection Files
		{
			get 
			{ 
				_userRights.CheckCanReadFiles();
				CheckDeleted();

				if (_files == null && _communicator != null)
				{
					_files = _communicator.LoadProtocolTemplateFiles(this.Id);

					_files.FileAdding += new EventHandler<FileCancelEventArgs>(Files_FileAdding);
					_files.FileRemoving += new EventHandler<FileCancelEventArgs>(Files_FileRemoving);
					_files.FileAdded += new EventHandler<FileEventArgs>(Files_FileAdded);
					_files.FileRemoved += new EventHandler<FileEventArgs>(Files_FileRemoved);
					_files.ItemChanging += new EventHandler<PropertyChangeCancelEventArgs>(Files_ItemChanging);
					_files.ItemModified += new EventHandler(Collection_ItemModified);
				}
				return _files;
			}
		}

		internal List<ValueTemplate> RemovedValueTemplates
		{
			get { return _removedValueTemplates; }
		}

		internal List<File> RemovedFiles
		{
			get { return _removedFiles; }
		}

		#endregion // CHILDS COLLECTIONS


		#region ICommunicatorOwner Members

		DatabaseCommunicator ICommunicatorOwner.Communicator
		{
			get { return _communicator; }
		}

		#endregion

		#endregion // properties

		#region constructors

		/// <summary>
		/// Constructor that creates object and initializes it's properties.
		/// </summary>
		/// <remarks>
		/// The method is visible only in BioWes.DataLayer.Client assembly.
		/// </remarks>
		internal ProtocolTemplate(int id, int idParent, int idGroup, DateTime? archivationTime, BaseBioWesIdentity archivationAuthor,
			DateTime? confirmationTime, BaseBioWesIdentity confirmationAuthor, short replicated, string annotation, string keywords,
			DateTime? publicFrom, DateTime? publicTo, DateTime? replicationTime,
			DateTime createTime, BaseBioWesIdentity createAuthor, DateTime updateTime, BaseBioWesIdentity updateAuthor,
			string name, string description, string ambientConditions, bool valid, int recordVersion, bool released,
			int idSuperior, bool isPublic, DatabaseCommunicator communicator)
		{
			// here to set user rights, since they may be changed during item construction
			_userRights = new ProtocolTemplateUserRights(this);

			_id = id;
			_idParent = idParent;
			_idGroup = idGroup;
			_archivationTime = archivationTime;
			_archivationAuthor = archivationAuthor;
			_confirmationTime = confirmationTime;
			_confirmationAuthor = confirmationAuthor;
			_isReplicated = replicated;
			_annotation = annotation;
			// Runs the Keywords setter, so read rights are not needed here but write rights and
			// the length check are; null input leaves keywords null, and an empty string yields
			// one empty keyword.
			this.KeywordsString = keywords;
			_publicFrom = publicFrom;
			_publicTo = publicTo;
			_replicationTime = replicationTime;
			_creationTime = createTime;
			_createAuthor = createAuthor;
			_updateTime = updateTime;
			_updateAuthor = updateAuthor;
			_name = name;
			_description = description;
			_ambientConditions = ambientConditions;
			_isValid = valid;
			_recordVersion = recordVersion;
			// A template loaded from the database can no longer be switched back from completed to
			// not completed; only a template that has never been saved may be uncompleted.
			_completionLocked = true;
			_isReleased = released;
			_idSuperior = idSuperior;
			_isPublic = isPublic;

			_communicator = communicator;

			// Construction from database values goes through the Keywords setter, which raises
			// Modified; resetting here makes a freshly loaded template start unmodified.
			ResetModified();
		}


		internal ProtocolTemplate(string protocolTemplateName, DatabaseCommunicator communicator)
		{
			// here to set user rights, since they may be changed during item construction
			_userRights = new ProtocolTemplateUserRights(this);

			_communicator = communicator;

			#region set create author

			// The author is checked only when the current user's identity is a BaseBioWesIdentity;
			// otherwise the author stays null.
			BaseBioWesIdentity createAuthorIdentity = null;
			if (_communicator.Connection.CurrentUser != null)
			{
				createAuthorIdentity = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
			}

			if (createAuthorIdentity != null)
			{
				CheckCreateAuthor(createAuthorIdentity.Name);
				_createAuthor = createAuthorIdentity;
			}

			#endregion

			#region set update author

			BaseBioWesIdentity updateAuthorIdentity = null;
			if (_communicator.Connection.CurrentUser != null)
			{
				updateAuthorIdentity = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
			}

			if (updateAuthorIdentity != null)
			{
				CheckUpdateAuthor(updateAuthorIdentity.Name);
				_updateAuthor = updateAuthorIdentity;
			}

			#endregion
			
			// Only the length is checked, so a null name is accepted.
			CheckName(protocolTemplateName);

			DateTime now = DateTime.Now;
			_name = protocolTemplateName;
			_creationTime = now;
			_createAuthor = createAuthorIdentity; 
			_updateTime = now;
			_updateAuthor = updateAuthorIdentity;

			_isValid = true;
			_recordVersion = 1;
			// A new template is not locked, so IsCompleted may still be set back to false until
			// the first successful Save locks it.
			_completionLocked = false;
			_isReleased = false;

			// create empty collections
			_valueTemplates = new ValueTemplateCollection(_communicator);
			
			#region attach collection events handlers

			_valueTemplates.ValueTemplateAdding += new EventHandler<ValueTemplateCancelEventArgs>(ValueTemplates_ValueTemplateAdding);
			_valueTemplates.ValueTemplateRemoving += new EventHandler<ValueTemplateCancelEventArgs>(ValueTemplates_ValueTemplateRemoving);
			_valueTemplates.ValueTemplateAdded += new EventHandler<ValueTemplateEventArgs>(ValueTemplates_ValueTemplateAdded);
			_valueTemplates.ValueTemplateRemoved += new EventHandler<ValueTemplateEventArgs>(ValueTemplates_ValueTemplateRemoved);
			_valueTemplates.ItemChanging += new EventHandler<PropertyChangeCancelEventArgs>(ValueTemplates_ItemChanging);
			_valueTemplates.ItemModified += new EventHandler(Collection_ItemModified);

			#endregion attach collection events handlers

			// create empty collections
			_files = new FileCollection(_communicator);

			#region attach collection events handlers

			_files.FileAdding += new EventHandler<FileCancelEventArgs>(Files_FileAdding);
			_files.FileRemoving += new EventHandler<FileCancelEventArgs>(Files_FileRemoving);
			_files.FileAdded += new EventHandler<FileEventArgs>(Files_FileAdded);
			_files.FileRemoved += new EventHandler<FileEventArgs>(Files_FileRemoved);
			_files.ItemChanging += new EventHandler<PropertyChangeCancelEventArgs>(Files_ItemChanging);
			_files.ItemModified += new EventHandler(Collection_ItemModified);

			#endregion attach collection events handlers

			// A new template must be saved to exist, so it starts modified; Save returns early
			// when nothing is modified.
			RaiseModified();
		}

		/// <summary>
		/// Creates a copy of the given protocol template, including its value templates.
		/// </summary>
		private ProtocolTemplate(ProtocolTemplate cloneAncestor): this(cloneAncestor.Name + "_clone", cloneAncestor._communicator)
		{
			foreach (ValueTemplate valueTemplate in cloneAncestor.ValueTemplates)
			{
				ValueTemplate newValueTemplate = new ValueTemplate(valueTemplate.ValueType, valueTemplate.Name);
				newValueTemplate.Description = valueTemplate.Description;
				newValueTemplate.IsMandatory = valueTemplate.IsMandatory;
				newValueTemplate.MultiplicityMin = valueTemplate.MultiplicityMin;
				newValueTemplate.MultiplicityMax = valueTemplate.MultiplicityMax;
				newValueTemplate.ProtocolTemplate = this;

				ValueTemplates.Add(newValueTemplate);
			}

			// Set after the value templates are copied; the parent setter throws when the ancestor
			// has not been saved yet, so cloning an unsaved template fails here.
			this.ParentTemplate = cloneAncestor;
		}
		#endregion

		#region methods

		internal static void CheckCreateAuthor(string createAuthor)
		{
			if (createAuthor == null)
				throw new MandatoryPropertyNullException(typeof(ProtocolTemplate), "CreateAuthor");
			if (createAuthor.Length > _maxCreateAuthorLength)
				throw new StringLengthExceededException(typeof(ProtocolTemplate), "CreateAuthor", createAuthor.Length, _maxCreateAuthorLength);
		}

		internal static void CheckUpdateAuthor(string updateAuthor)
		{
			if (updateAuthor == null)
				throw new MandatoryPropertyNullException(typeof(ProtocolTemplate), "UpdateAuthor");
			if (updateAuthor.Length > _maxUpdateAuthorLength)
				throw new StringLengthExceededException(typeof(ProtocolTemplate), "UpdateAuthor", updateAuthor.Length, _maxUpdateAuthorLength);
		}

		internal static void CheckConfirmAuthor(string confirmAuthor)
		{
			if (confirmAuthor != null)
			{
				if (confirmAuthor.Length > _maxConfirmAuthorLength)
					throw new StringLengthExceededException(typeof(ProtocolTemplate), "ConfirmAuthor", confirmAuthor.Length, _maxConfirmAuthorLength);
			}
		}

		internal static void CheckName(string name)
		{
			if (name != null)
			{
				if (name.Length > _maxNameLength)
					throw new StringLengthExceededException(typeof(ProtocolTemplate), "Name", name.Length, _maxNameLength);
			}
		}

		internal static void CheckKeywords(string keywords)
		{
			if (keywords != null)
			{
				if (keywords.Length > _maxKeywordsLength)
					throw new StringLengthExceededException(typeof(ProtocolTemplate), "Keywords", keywords.Length, _maxKeywordsLength);
			}
		}

		internal static void CheckAmbientConditions(string ambientConditions)
		{
			if (ambientConditions != null)
			{
				if (ambientConditions.Length > _maxAmbientConditionsLength)
					throw new StringLengthExceededException(typeof(ProtocolTemplate), "AmbientConditions", ambientConditions.Length, _maxAmbientConditionsLength);
			}
		}

		/// <summary>
		/// Sets current update author if available.
		/// </summary>
		private void SetCurrentUpdateAuthor()
		{
			BaseBioWesIdentity updateAuthorIdentity = null;
			// Without a communicator or current user, the previous update author stays in place.
			if (_communicator != null && _communicator.Connection.CurrentUser != null)
			{
				updateAuthorIdentity = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
			}

			if (updateAuthorIdentity != null)
			{
				Protocol.CheckUpdateAuthor(updateAuthorIdentity.Name);
				_updateAuthor = updateAuthorIdentity;
			}
		}

		private void ValueTemplates_ValueTemplateAdding(object sender, ValueTemplateCancelEventArgs e)
		{
			
			_userRights.CheckCanAddValueTemplate();

			// Once a template is completed, its children are frozen; every add, remove and change
			// handler below enforces this after the rights check.
			if (this.IsCompleted)
				throw new DataLayerException(Messages.ProtocolTemplate_ModificationsLocked);
		}

		private void ValueTemplates_ValueTemplateRemoving(object sender, ValueTemplateCancelEventArgs e)
		{
			_userRights.CheckCanRemoveValueTemplate();
			
			if (this.IsCompleted)
				throw new DataLayerException(Messages.ProtocolTemplate_ModificationsLocked);
		}

		private void ValueTemplates_ItemChanging(object sender, PropertyChangeCancelEventArgs e)
		{
			_userRights.CheckCanModifyValueTemplate();
			if (this.IsCompleted)
				throw new DataLayerException(Messages.ProtocolTemplate_ModificationsLocked);
		}

		private void Files_FileAdding(object sender, FileCancelEventArgs e)
		{
			if (e.File.IsDataFile)
				_userRights.CheckCanAddDataFile();
			else
				_userRights.CheckCanAddOtherFile();

			if (this.IsCompleted)
				throw new DataLayerException(Messages.ProtocolTemplate_ModificationsLocked);
		}

		private void Files_FileRemoving(object sender, FileCancelEventArgs e)
		{
			if (e.File.IsDataFile)
				_userRights.CheckCanRemoveDataFile();
			else
				_userRights.CheckCanRemoveOtherFile();

			if (this.IsCompleted)
				throw new DataLayerException(Messages.ProtocolTemplate_ModificationsLocked);
		}

		private void Files_ItemChanging(object sender, PropertyChangeCancelEventArgs e)
		{
			// File changes are checked against the file's state before the change, so a change to
			// IsDataFile is judged by the old kind of file.
			File file = e.OriginalObject as File;
			if (file != null)
			{
				if (file.IsDataFile)
					_userRights.CheckCanModifyDataFile();
				else
					_userRights.CheckCanModifyOtherFile();
			}
			else
				throw new DataLayerException("File.ItemChanged.OriginalObject BUG - incompatible type.");

			if (this.IsCompleted)
				throw new DataLayerException(Messages.ProtocolTemplate_ModificationsLocked);
		}

		private void ValueTemplates_ValueTemplateAdded(object sender, ValueTemplateEventArgs e)
		{
			// The owning template is assigned only after the add has passed the rights and
			// completion checks in the adding handler.
			e.ValueTemplate.ProtocolTemplate = this;
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void ValueTemplates_ValueTemplateRemoved(object sender, ValueTemplateEventArgs e)
		{
			// Removed children are kept until the next successful save so the save can delete
			// them.
			_removedValueTemplates.Add(e.ValueTemplate);
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		private void Collection_ItemModified(object sender, EventArgs e)
		{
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
			// Remembered until the next successful save so the file can be deleted with it.
			_removedFiles.Add(e.File);
			RaiseModified();
			SetCurrentUpdateAuthor();
		}

		/// <summary>
		/// Returns the display value for this object.
		/// </summary>
		/// <returns>display value for this object.</returns>	
		public override string ToString()
		{
			CheckDeleted();
			return this.Name;
		}

		/// <summary>
		/// Adds file into protocol template's files and sets its category.
		/// </summary>
		public void AddFile(File file, FileCategory category)
		{
			CheckDeleted();
			// Reading Files checks read rights and loads from the database; the collection is null
			// only when there is no communicator.
			if (this.Files == null)
				_files = new FileCollection(_communicator);

			// Adding a file that is already present only updates its category.
			if (!_files.Contains(file))
				_files.Add(file);

			file.FileCategory = category;
		}


		/// <summary>
		/// Confirms protocol template that it has been validated.
		/// </summary>
		public void Confirm()
		{
			_userRights.CheckCanConfirm();
			CheckDeleted();
				
			// Throws when there is no communicator or no current user. When the identity is not a
			// BaseBioWesIdentity, nothing is recorded and no error is raised.
			BaseBioWesIdentity confirmAuthorIdentity = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;

			if (confirmAuthorIdentity != null)
			{
				CheckConfirmAuthor(confirmAuthorIdentity.Name);
				_confirmationAuthor = confirmAuthorIdentity;
				_confirmationTime = DateTime.Now;
				RaiseModified();
				SetCurrentUpdateAuthor();
			}
		}

		/// <summary>
		/// Saves protocol template into database.
		/// </summary>
		public void Save()
		{
			CheckDeleted();

			if (_communicator == null)
				throw new DataLayerException(Messages.DataLayer_CannotSaveObjectBecauseCommunicatorIsNull);

			if (!IsModified)
				return;

			try
			{
				// create manager for BeginTransaction() and CommitTransaction
				using (TransactionManager manager = new StandardTransactionManager())
				{
					// Shared through the nested save: records collect in updatedProtocolTemplates
					// and are stepped up a version only after the commit succeeds, and files
					// collected in deletedFiles are removed from the interlayer only after commit.
					List<object> updatedProtocolTemplates = new List<object>();
					List<File> deletedFiles = new List<File>();
					Save(manager, updatedProtocolTemplates, deletedFiles);

					try
					{
						manager.Commit();
					}
					catch (Exception exc)
					{
						Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
						throw new DataLayerException(Messages.DataLayer_CommitTransactionError, exc);
					}
					// now delete interlayer files from interlayer 
					_communicator.DeleteFilesInInterface(deletedFiles);

					// validate commit
					ValidateCommit();
	
					foreach (object o in updatedProtocolTemplates)
					{
						if (o is Protocol)
						{
							Protocol protocol = (Protocol)o;
							// The in-memory version follows the version the database stored, so
							// the next save's version comparison matches.
							protocol.RecordVersion++;									
						}
						else if (o is ProtocolTemplate)
						{
							ProtocolTemplate protocolTemplate = (ProtocolTemplate)o;
							protocolTemplate.RecordVersion++;											
						}
					}
					// The removal lists are cleared only after a successful commit; on failure
					// they stay so a retry removes the same children.
					RemovedFiles.Clear();
					RemovedValueTemplates.Clear();
				}
			}
			catch(Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
			}

			// After the first successful save, completion can no longer be undone, and any pending
			// completion counts as confirmed.
			_completionLocked = true;
			_awaitingCompletion = false;
			ResetModified();

			// The nested Save has already raised Saved once inside the transaction, so subscribers
			// are called twice on a top-level save: once before the commit and once after it.
			OnSaved();			
		}

		/// <summary>
		/// Saves protocol template within the given transaction.
		/// </summary>
		internal void Save(TransactionManager manager, List<object> updatedProtocolTemplates, List<File> deletedFiles)
		{
			#region Save procotol template

			_communicator.SaveProtocolTemplate(this, manager, updatedProtocolTemplates, deletedFiles);

			#endregion

			#region Create privileges for protocol template (if not exists already)

			// IsSaved is still false here for a new template because the real Id is set only in
			// ValidateCommit after commit, so privileges are created exactly once, for new
			// templates.
			if (!IsSaved)
			{
				_communicator.CreatePrivilegesForProtocolTemplate(manager, this);
			}

			#endregion

			#region save interlayer files
			List<File> savedFFiles = new List<File>();
			// Only file data not stored yet is pushed to the interlayer.
			foreach (File file in Files)
			{
				if (!file.IsSaved)
					savedFFiles.Add(file);
			}
			_communicator.SaveFileDataToInterface(savedFFiles);
			#endregion

			// Raised before the caller commits; the replication handler relies on it to read the
			// NewTemporaryId values filled in by the communicator.
			OnSaved();
		}

		/// <summary>
		/// Reloads protocol template from database.
		/// </summary>
		public void Reload()
		{
			CheckDeleted();
			if (_communicator == null)
				throw new DataLayerException(Messages.DataLayer_CannotReloadObjectBecauseCommunicatorIsNull);

			_communicator.ReloadProtocolTemplate(this);
		}

		/// <summary>
		/// Reloads protocol template's properties from database.
		/// </summary>
		/// <remarks>
		/// This method has to be called from method <see cref=" BioWes.DataLayer.Client.DatabaseCommunicator.ReloadProtocolTemplate"/>.
		/// </remarks>
		internal void Reload(int id, int idParent, int idGroup, DateTime? archivationTime, BaseBioWesIdentity archivationAuthor,
			DateTime? confirmationTime, BaseBioWesIdentity confirmationAuthor, short replicated, string annotation, string keywords,
			DateTime? publicFrom, DateTime? publicTo, DateTime? replicationTime, DateTime createTime, BaseBioWesIdentity createAuthor,
			DateTime updateTime, BaseBioWesIdentity updateAuthor, string name, string description, string ambientConditions, bool valid, int recordVersion,
			bool released, int idSuperior, bool isPublic, DatabaseCommunicator communicator)
		{

			_id = id;
			_idParent = idParent;
			_parentTemplate = null;
			_idGroup = idGroup;
			_group = null;
			_archivationTime = archivationTime;
			_archivationAuthor = archivationAuthor;
			_confirmationTime = confirmationTime;
			_confirmationAuthor = confirmationAuthor;
			_isReplicated = replicated;
			_annotation = annotation;
			// Keywords are assigned to the field directly, so no write rights on keywords are
			// needed during reload.
			_keywords = keywords == null ? null : keywords.Split(new string[] {","}, StringSplitOptions.None);
			_publicFrom = publicFrom;
			_publicTo = publicTo;
			_replicationTime = replicationTime;
			_creationTime = createTime;
			_createAuthor = createAuthor;
			_updateTime = updateTime;
			_updateAuthor = updateAuthor;
			_name = name;
			_description = description;
			_ambientConditions = ambientConditions;
			_isValid = valid;
			_recordVersion = recordVersion;
			// Every reload locks completion again, just like loading through the constructor.
			_completionLocked = true;
			_isReleased = released;
			_idSuperior = idSuperior;
			_isPublic = isPublic;

			// The cached access level is cleared so the next read asks the connection again for
			// the reloaded record.
			_accessLevel = null; // reset cached value

			_communicator = communicator;
			// Child collections are dropped and their caches cleared so the next access reads them
			// from the database instead of returning stale items.
			_valueTemplates = null;
			_communicator.ClearCache(typeof(ValueTemplate));

			_files = null;
			_communicator.ClearCache(typeof(File));
			_removedValueTemplates.Clear();
			_removedFiles.Clear();

			// Runs last so the reloaded template starts unmodified.
			ResetModified();
		}

		/// <summary>
		/// Procedure validateCommit is called in Save() method.
		/// </summary>
		internal void ValidateCommit()
		{
			// New objects get their real Id only after commit: the temporary id from the
			// communicator is promoted here, so IsSaved becomes true and later saves update
			// instead of insert.
			if(IsSaved == false && NewTemporaryId != -1)
				Id = NewTemporaryId;

			foreach (ValueTemplate valueTemplate in this.ValueTemplates)
			{
				valueTemplate.ValidateCommit();
			}

			foreach (File file in this.Files)
			{
				file.ValidateCommit();
			}
		}


		/// <summary>
		/// Returns true if the given template is parent of this template.
		/// </summary>
		internal Boolean HasParentTemplate(ProtocolTemplate template)
		{
			return _idParent == template.Id;
		}

		/// <summary>
		/// Returns comma separated string of the given keywords.
		/// </summary>
		private String GetKeywordsString(String[] keywords)
		{
			// Keywords are joined with commas and no escaping, so a keyword containing a comma
			// comes back as two keywords after a round trip through KeywordsString.
			String keywordsString = String.Empty;
			for (int i = 0; i < keywords.Length; i++)
			{
				if (i == 0)
				{
					keywordsString += keywords[i];
				}
				else
				{
					keywordsString = keywordsString + "," + keywords[i];
				}
			}
			return keywordsString;
		}

		/// <summary>
		/// Reports whether the current user may access a property. Unsaved templates, templates
		/// without a communicator, templates created by the current user, and reads during
		/// replication all pass without asking the database.
		/// </summary>
		internal bool IsAccessible(string propertyName, Permission requiredPermission)
		{
			if (this.Id == -1)
				return true;

			if(_communicator == null)
				return true;

			// Compares with the stored create author directly through the field-backed property;
			// this must not call a rights check or it would recurse into this method.
			if (_communicator.Connection.CurrentUser.Identity.Equals(this.CreateAuthor))
				return true;

			// Set only for the span of Replicate, so the source can be copied even where the user
			// lacks per-property read rights.
			if (_unAuthorizedRead)
				return true;

			return _communicator.Connection.HasRightsForProperty(_communicator, this, propertyName, requiredPermission);
		}

		public void Delete()
		{
			_userRights.CheckCanDelete();
			
			// An unsaved template has no database row, so it is only marked deleted; any later
			// property access then throws.
			if(!this.IsSaved)
			{
				_IsDeleted = true;
				return;
			}
			
			if (_communicator == null)
				throw new DataLayerException(Messages.DataLayer_CannotDeleteObjectBecauseCommunicatorIsNull);

			// A repeated Delete on a saved template does not hit the database a second time.
			if (!_IsDeleted)
			{	
				_communicator.DeleteProtocolTemplate(this);
				_IsDeleted = true;
			}
		}

		private void CheckDeleted()
		{
			if (_IsDeleted)
				throw new AccessToDeletedObjectException(this);
		}

		/// <summary>
		/// Replicates this protocol template.
		/// </summary>
		/// <returns>new protocol template created for replication</returns>
		internal ProtocolTemplate Replicate(DatabaseCommunicator targetDatabaseCommunicator, ReplicationDirection direction)
		{
			if (direction == ReplicationDirection.FromLocalToSuperior)
				_userRights.CheckCanReplicateFromLocalToSuperior();
			else if(direction == ReplicationDirection.FromSuperiorToLocal)
				_userRights.CheckCanReplicateFromSuperiorToLocal();

			CheckDeleted();

			// Only completed templates can be copied between databases.
			if (!IsCompleted)
				throw new DataLayerException(Messages.ProtocolTemplate_CannotReplicateIncompleteTemplate);

			try
			{
				// allow reading for replication
				BeginUnauthorizedRead();

				ProtocolTemplate newTemplate = new ProtocolTemplate(Name, targetDatabaseCommunicator);
				newTemplate.Annotation = Annotation;
				newTemplate.KeywordsString = KeywordsString;
				newTemplate.Name = Name;
				newTemplate.Description = Description;
				newTemplate.AmbientConditions = AmbientConditions;
				// Set on the field directly: the new template has no public setter for validity,
				// and the replicated copy counts as valid.
				newTemplate._isValid = true;

				foreach (File file in Files)
				{
					File newFile = new File(file.Data, file.Name);
					newFile.FileCategory = file.FileCategory;
					newTemplate.Files.Add(newFile);
				}

				foreach (ValueTemplate valueTemplate in ValueTemplates)
				{
					ValueTemplate newValueTemplate = new ValueTemplate(valueTemplate.ValueType, valueTemplate.Name);
					newValueTemplate.Description = valueTemplate.Description;
					newValueTemplate.IsMandatory = valueTemplate.IsMandatory;
					newValueTemplate.MultiplicityMin = valueTemplate.MultiplicityMin;
					newValueTemplate.MultiplicityMax = valueTemplate.MultiplicityMax;
					newValueTemplate.ProtocolTemplate = newTemplate;

					if (direction == ReplicationDirection.FromSuperiorToLocal)
					{
						newValueTemplate.IdSuperior = valueTemplate.Id;
					}

					newTemplate.ValueTemplates.Add(newValueTemplate);
				}
				// The copy is marked released only after files and value templates are added,
				// because the add handlers throw once IsCompleted is true. Its completion lock
				// stays off until its first save.
				newTemplate._isReleased = true;

				if (direction == ReplicationDirection.FromLocalToSuperior)
				{	
					// to fill _replicationTime and _isReplicated after replication
					newTemplate.Saved += new EventHandler(TemplateForReplication_Saved);
				}
				else if(direction == ReplicationDirection.FromSuperiorToLocal)
				{
					// Going from superior to local, the local copy records the source id as its
					// superior id; this also marks the copy as replicated.
					newTemplate.IdSuperior = Id;
				}
				return newTemplate;
			}
			catch
			{
				throw;
			}
			finally
			{
				// Always ends unauthorized reading, even when copying throws, so the bypass never
				// outlives this call.
				EndUnauthorizedRead();
			}
		}

		/// <summary>
		/// Handles saving of replicated protocol template (sets _replicationTime and _isReplicated).
		/// </summary>
		private void TemplateForReplication_Saved(object sender, EventArgs e)
		{
			ProtocolTemplate newTemplate = sender as ProtocolTemplate;
			
			_replicationTime = DateTime.Now;
			_isReplicated = 1;
			// Assigning through the property raises Modified on the source, so the source still
			// needs its own save to store the replication data.
			IdSuperior = newTemplate.NewTemporaryId;

			// Relies on the copy keeping the same value template order as the source; Replicate
			// adds them in source order, so index i matches.
			for (int i = 0; i < ValueTemplates.Count; i++)
			{
				ValueTemplates[i].IdSuperior = newTemplate.ValueTemplates[i].NewTemporaryId;
			}
		}

		private void BeginUnauthorizedRead()
		{
			_unAuthorizedRead = true;
		}

		private void EndUnauthorizedRead()
		{
			_unAuthorizedRead = false;
		}

		public object Clone()
		{
			_userRights.CheckCanClone();
			CheckDeleted();

			return new ProtocolTemplate(this);
		}

		#endregion // methods
	}
}
