using System;
using System.Collections.Generic;
using System.IO;

using BioWes.DataLayer;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Files;
using BioWes.DataLayer.Client.Authentication;
using System.Security.Principal;
using BioWes.DataLayer.Transactions;

namespace BioWes.DataLayer.Client {
	/// <summary>
	/// File metadata whose related objects (file interface, type, category, relations, data) are
	/// loaded lazily the first time they are read. Most members throw once the file has been
	/// deleted.
	/// </summary>
	public class File : ModificationCancelableObject, ICommunicatorOwner {
		#region private constants

		/// <summary>
		/// Possible string length of the 'keywords' string.
		/// </summary>
		private const int _maxKeywordLength = 2000;

		/// <summary>
		/// Possible string length of the 'createAuthor' string.
		/// </summary>
		private const int _maxCreateAuthorLength = 128;

		/// <summary>
		/// Possible string length of the 'updateAuthor' string.
		/// </summary>
		private const int _maxUpdateAuthorLength = 128;

		/// <summary>
		/// Possible string length of the 'name' string.
		/// </summary>
		private const int _maxNameLength = 256;

		/// <summary>
		/// Min. possible string length of the 'size' integer.
		/// </summary>
		private const int _minSize = 0;

		/// <summary>
		/// Possible string length of the 'file path'.
		/// </summary>
		private const int _maxPathLength = 512;
		#endregion

		private FileInterface _fileInterface = null;
		private FileType _fileType = null;
		private int _id = -1;
		/// <summary>
		/// An id that ValidateCommit takes over as Id when an unsaved file is committed.
		/// </summary>
		private int _newTemporaryId = -1;
		private int _idFileInterface = -1;
		private int _idFileType = -1;
		private int _idCategory = -1;
		private String _annotation = null;
		private String[] _keywords = null;
		private DateTime? _publicFrom = null;
		private DateTime? _publicTo = null;
		private DateTime? _replicationTime = null;
		private DateTime _creationTime = DateTime.MinValue;
		private BaseBioWesIdentity _createAuthor = null;
		private DateTime _updateTime = DateTime.MinValue;
		private BaseBioWesIdentity _updateAuthor = null;
		private String _name = null;
		private int _size = -1;
		private String _description = null;
		private String _path;
		private String _localPath;
		private Byte[] _data = null;
		private FileCategory _fileCategory = null;
		private bool _deleted = false;
		private List<FileRelation> _fileRelations = null;
		private DatabaseCommunicator _communicator = null;


		#region Properties

		/// <summary>
		/// Gets the object's unique identifier.
		/// </summary>
		internal int Id { 
			get { return _id; }
			set { _id = value; }
		}

		internal int NewTemporaryId {
			get { return _newTemporaryId; }
			set { _newTemporaryId = value; }
		}

		/// <summary>
		/// Gets the id of the file interface in which the file is physically stored.
		/// </summary>
		internal FileInterface FileInterface {

			get {
				// The interface is loaded only if an id is known and a communicator is set.
				// Otherwise this returns null and tries again on the next read.
				if( _fileInterface == null && _idFileInterface != -1 && _communicator != null ) {
					_fileInterface = _communicator.GetFileInterface( _idFileInterface );
				}
				return _fileInterface;
			}
			set {
				_fileInterface = value;
				if( _fileInterface != null ) {

					_idFileInterface = _fileInterface.Id;

				}
				else {
					_idFileInterface = -1;
				}
			}
		}

		/// <summary>
		/// Gets the type of the file.
		/// </summary>
		public FileType FileType {
			get {
				CheckDeleted();
				if( _fileType == null ) {
					if( _idFileType != -1 ) {
						if( _communicator != null ) {
							_fileType = _communicator.GetFileType( _idFileType );
						}
					}
					else {
						// Without a stored type id, the type is looked up by the extension of the
						// name. A bare "." (length 1) is skipped.
						FileInfo fileInfo = new FileInfo( _name );
						if( _communicator != null && fileInfo.Extension.Length > 1 ) {
							_fileType = _communicator.GetFileType( fileInfo.Extension.Substring(1) );
						}
					}
				}
				// Falls back to Unknown so callers never get null. Once cached, Unknown is not
				// looked up again, even after a communicator is set later.
				if( _fileType == null ) {
					_fileType = BioWes.DataLayer.Client.FileType.Unknown;
				}
				return _fileType;
			}
		}

		/// <summary>
		/// Gets or sets the annotation of the file.
		/// </summary>
		public String Annotation {
			set {
				CheckDeleted();
				PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "File.Annotation", this );
				InvokeChanging( args );
				if( args.Cancel ) {
					return;
				}

				#region Setting property
				// set annotation and raise modification
				if( _annotation != value ) {
					_annotation = value;
					this.RaiseModified();
					SetCurrentUpdateAuthor();
				}
				#endregion
			}
			get {
				CheckDeleted();
				return _annotation;
			}
		}

		/// <summary>
		/// Gets or sets the keywords of the result file.
		/// </summary>
		public string[] Keywords {
			get {
				CheckDeleted();
				return _keywords;
			}
			set {
				CheckDeleted();
				PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "File.Keywords", this );
				InvokeChanging( args );
				if( args.Cancel ) {
					return;
				}

				#region Setting property
				// if the keywords changed, check the new keywords and set them if they are valid
				if( _keywords != value ) {
					CheckKeywords( value == null ? null : GetKeywordsString( value ) );
					_keywords = value;

					this.RaiseModified();
					SetCurrentUpdateAuthor();
				}
				#endregion
			}
		}

		/// <summary>
		/// Gets or sets the keywords from a single comma separated string. For internal use only.
		/// </summary>
		internal String KeywordsString {
			get {
				if( _keywords == null ) {
					return String.Empty;
				}
				return GetKeywordsString( _keywords );
			}
			set {
				if( value == null ) {
					return;
				}
				// Splitting with StringSplitOptions.None keeps empty entries: "a,,b" gives three
				// keywords and "" gives one empty keyword.
				String[] keywords = value.Split( new String[] { "," }, StringSplitOptions.None ); // split the keywords from the string by the comma
				_keywords = keywords;
			}
		}

		/// <summary>
		/// Gets or sets the time from when on the result-file is public. For internal use only.
		/// </summary>
		internal DateTime? PublicFrom {
			get { return _publicFrom; }
			set {
				if( _publicFrom != value ) {
					_publicFrom = value;
					this.RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		/// <summary>
		/// Gets or sets the time after until the result-file is public. For internal use only.
		/// </summary>
		internal DateTime? PublicTo {
			get { return _publicTo; }
			set {
				if( _publicTo != value ) {
					_publicTo = value;
					this.RaiseModified();
					SetCurrentUpdateAuthor();
				}
			}
		}

		/// <summary>
		/// Gets the time the result-file was replicated to the file interface.
		/// </summary>
		public DateTime? ReplicationTime {
			get {
				CheckDeleted();
				return _replicationTime;
			}
		}

		/// <summary>
		/// Gets the time the result-file was initially saved.
		/// </summary>
		public DateTime CreationTime {
			get {
				CheckDeleted();
				return _creationTime;
			}
		}

		/// <summary>
		/// Gets the create author.
		/// </summary>
		public IIdentity CreateAuthor {
			get {
				CheckDeleted();
				return _createAuthor;
			}
		}

		/// <summary>
		/// Gets the time the result-file was last updated.
		/// </summary>
		public DateTime UpdateTime {
			get {
				CheckDeleted();
				return _updateTime;
			}
		}

		/// <summary>
		/// Gets the author of the last update.
		/// </summary>
		public IIdentity UpdateAuthor {
			get {
				CheckDeleted();
				return _updateAuthor;
			}
		}

		/// <summary>
		/// Gets the name of the result-file. Note that the path can additionally contain virtual folders.
		/// </summary>
		public String Name {
			get {
				CheckDeleted();
				if( _name != null ) {
					return _name;
				}
				else {
					if( _path != null ) {
						// Falls back to the first 255 characters of the path and caches the result
						// as the name.
						_name = _path.Substring ( 0, Math.Min( _path.Length, 255 ) ); // truncate if longer than 256 (-> GetFileNameFromPath || CheckPath)
						return _name;
					}    
					else {
						return null;
					}
				}
			}
		}

		/// <summary>
		/// Gets the size of the result-file in bytes.
		/// </summary>
		public int Size {
			get {
				CheckDeleted();
				return _size;
			}
		}

		/// <summary>
		/// Gets or sets the description of the result-file.
		/// </summary>
		public String Description {
			get {
				CheckDeleted();
				return _description;
			}
			set {
				CheckDeleted();
				PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "File.Description", this );
				InvokeChanging( args );
				if( args.Cancel ) {
					return;
				}

				#region Setting property
				// set description and raise modification
				if( _description != value ) {
					_description = value;
					this.RaiseModified();
					SetCurrentUpdateAuthor();
				}
				#endregion
			}
		}

		/// <summary>
		/// Gets the virtual path with the name of the result-file. This is the system-independent path containing the 
		/// virtual folders (if used), the new file name (if set) and the new file extension (if set).
		/// </summary>
		public String Path {
			get {
				CheckDeleted();
				return _path;
			}
		}

		/// <summary>
		/// Gets the local path of the file with the local file name. If the result was not changed, the path is null.
		/// </summary>
		public String LocalPath {
			get {
				CheckDeleted();
				return _localPath;
			}
		}

		/// <summary>
		/// Gets the data of the result-file. If the result was not changed and replicated to another file interface, 
		/// the data is null.
		/// </summary>
		public Byte[] Data {
			get {
				CheckDeleted();
				if( _data == null ) {
					// Loaded once through the file manager and then cached. If the manager returns
					// null, it is asked again on every read.
					_data = FileManagerProvider.GetDataOfFileAsByteArray( this );
				}
				return _data;
			}
		}

		/// <summary>
		/// Gets or sets the category the result-file.
		/// </summary>
		public FileCategory FileCategory {
			get {
				CheckDeleted();

				if( _fileCategory == null && _idCategory != -1 && _communicator != null ) {
					_fileCategory = _communicator.GetFileCategory( _idCategory );
				}
				return _fileCategory;
			}
			set {
				CheckDeleted();

				// The category can only change before the file is saved. After that the setter
				// throws.
				if( !IsSaved ) {
					PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "File.FileCategory",
						this ); // initialize the event args
					InvokeChanging( args ); // raise the changing event
					if( args.Cancel ) {
						return;
					}

					// if the category has changed, set the new category
					if( _fileCategory != value ) {
						_fileCategory = value;
						if( _fileCategory != null ) {
							_idCategory = _fileCategory.Id;
						}
						else {
							_idCategory = -1;
						}
						RaiseModified();
						SetCurrentUpdateAuthor();
					}
				}
				else {
					throw new DataLayerException( String.Format( Messages.LockedPropertyError, "FileCategory" ) );
				}
			}
		}
		/// <summary>
		/// Returns true if this file is a data file.
		/// </summary>
		public bool IsDataFile {
			get {
				CheckDeleted();
				// Category id 1 is the one treated as a data file.
				if( _idCategory == 1 ) {
					return true;
				}
				else {
					return false;
				}
			}
		}

		/// <summary>
		/// Returns true if this file was already persited to the database.
		/// </summary>
		internal bool IsSaved {
			get {
				// -1 means the file has not been stored in the database yet.
				return !( _id == -1 );
			}
		}

		/// <summary>
		/// Gets the file relations from this file to other files.
		/// </summary>
		private List<FileRelation> FileRelations {
			get {
				if( _fileRelations == null && _communicator != null ) {
					_fileRelations = _communicator.GetFileRelationsForFile( this.Id );
				}
				return _fileRelations;
			}
		}

		DatabaseCommunicator ICommunicatorOwner.Communicator {
			get { return this._communicator; }
		}
		#endregion

		#region initializing

		/// <summary>
		/// Initializing.
		/// </summary>
		internal File(int id, int idFileInterface, int idFileType, String annotation,
			String keywords, DateTime? publicFrom, DateTime? publicTo,
			DateTime? replicationTime, DateTime creationTime, BaseBioWesIdentity createAuthor,
			DateTime updateTime, BaseBioWesIdentity updateAuthor, String name, int size, 
			String description, String path, int idCategory, DatabaseCommunicator communicator)
		{
			_id = id;
			_idFileInterface = idFileInterface;
			_idFileType = idFileType;
			_annotation = annotation;
			// Goes through the KeywordsString setter, so a null keywords string leaves _keywords
			// null and "" gives one empty keyword.
			this.KeywordsString = keywords;
			_publicFrom = publicFrom;
			_publicTo = publicTo;
			_replicationTime = replicationTime;
			_creationTime = creationTime;
			_createAuthor = createAuthor;
			_updateTime = updateTime;
			_updateAuthor = updateAuthor;
			_name = name;
			_size = size;
			_description = description;
			_path = path;
			_idCategory = idCategory;
			_communicator = communicator;
		}

		/// <summary>
		/// Initializing.
		/// </summary>
		public File(String localFilePath) {
			CheckPath( localFilePath );
			DateTime now = DateTime.Now;

			_creationTime = now;
			_updateTime = now;
			_path = localFilePath;
			_localPath = localFilePath;

			_fileInterface = DatabaseCommunicator.PrimaryPersonalFileInterface;

			// The name is taken from the local path. The two-argument constructor later replaces
			// it with the name from the given path.
			_name = System.IO.Path.GetFileName( _path );
			// The size is 0 when the local file does not exist. Lengths above int.MaxValue do not
			// fit the int cast.
			_size = GetSizeOfFile( localFilePath );
		}

		/// <summary>
		/// Initializing.
		/// </summary>
		public File(String localFilePath, String name) : this( localFilePath ) {
			// The given name becomes the virtual path, for example "\\a\\b.txt" becomes "a/b.txt".
			// It is not checked against the path length limit.
			_path = FormatRelativePath( name );
			if( !String.IsNullOrEmpty( _path ) ) {
				_name = System.IO.Path.GetFileName( _path );
			}
		}

		/// <summary>
		/// Initializing.
		/// </summary>
		public File(Byte[] data, String name) {
			CheckPath( name );
			DateTime now = DateTime.Now;

			_creationTime = now;
			_updateTime = now;
			_path = name;

			_fileInterface = DatabaseCommunicator.PrimaryPersonalFileInterface;

			_name = name;

			// Null data gives size 0 and leaves _data null, so the Data getter will fall back to
			// the file manager.
			if( data == null ) {
				_size = 0;
			}
			else {
				_size = data.Length;
			}

			_data = data;
		}
		#endregion

		#region private helper methods

		/// <summary>
		/// Checks the given keywords string.
		/// </summary>
		/// <exception cref="DataLayerException">Gets thrown if the string has not a correct format.</exception>
		internal static void CheckKeywords(String keywords) {
			if( keywords != null ) {
				if( keywords.Length > _maxKeywordLength ) {
					throw new StringLengthExceededException( typeof( File ), "Keywords", keywords.Length, _maxKeywordLength );
				}
			}
		}

		/// <summary>
		/// Reads the given string of the create author name.
		/// </summary>
		/// <exception cref="DataLayerException">Gets thrown if the string has not a correct format.</exception>
		internal static void CheckCreateAuthor(String createAuthor) {
			if( createAuthor == null ) {
				throw new MandatoryPropertyNullException( typeof( File ), "CreateAuthor" );
			}

			if( createAuthor.Length > _maxCreateAuthorLength ) {
				throw new StringLengthExceededException( typeof( File ), "CreateAuthor", createAuthor.Length, _maxCreateAuthorLength );
			}
		}

		/// <summary>
		/// Reads the given string of the update author name.
		/// </summary>
		/// <exception cref="DataLayerException">Gets thrown if the string has not a correct format.</exception>
		internal static void CheckUpdateAuthor(String updateAuthor) {
			if( updateAuthor == null ) {
				throw new MandatoryPropertyNullException( typeof( File ), "UpdateAuthor" );
			}

			if( updateAuthor.Length > _maxUpdateAuthorLength ) {
				throw new StringLengthExceededException( typeof( File ), "UpdateAuthor", updateAuthor.Length, _maxUpdateAuthorLength );
			}
		}

		/// <summary>
		/// Reads the given string of the result file's name.
		/// </summary>
		/// <exception cref="DataLayerException">Gets thrown if the string has not a correct format.</exception>
		internal static void CheckName(String name) {
			if( name == null ) {
				throw new MandatoryPropertyNullException( typeof( File ), "Name" );
			}

			if( name.Length > _maxNameLength ) {
				throw new StringLengthExceededException( typeof( File ), "Name", name.Length, _maxNameLength );
			}
		}

		/// <summary>
		/// Reads the given string of the file size.
		/// </summary>
		/// <exception cref="DataLayerException">Gets thrown if the string has not a correct format.</exception>
		internal static void CheckSize(int size) {
			if( size < _minSize ) {
				throw new DecimalMinValueReachedException( typeof( File ), "Size", size, _minSize );
			}
		}

		/// <summary>
		/// Reads the given string of the file path.
		/// </summary>
		/// <exception cref="DataLayerException">Gets thrown if the string has not a correct format.</exception>
		internal static void CheckPath(String path) {
			if( path != null ) {
				if( path.Length > _maxPathLength ) {
					throw new StringLengthExceededException( typeof( File ), "Path", path.Length, _maxPathLength );
				}
			}
		}

		/// <summary>
		/// Formats a relative path into a correct form of a relative path.
		/// </summary>
		private static String FormatRelativePath(String relativePath) {
			if( relativePath == null || relativePath.Length == 0 ) {
				return relativePath;
			}
			String result = relativePath;
			while( result.StartsWith( "/" ) || result.StartsWith( @"\" ) ) { // remove leading paths
				result = result.Substring( 1 );
			}
			result = result.Replace( '\\', '/' );
			return result;
		}

		/// <summary>
		/// Sets current update author to the current session user.
		/// </summary>
		private void SetCurrentUpdateAuthor() {
			BaseBioWesIdentity user = null;

			// Without a communicator or a logged in user, the previous update author is kept.
			if( this._communicator != null && this._communicator.Connection.CurrentUser != null ) {
				user = this._communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
			}

			if( user != null ) {
				// The name is checked with Protocol's rule, not with this class's
				// CheckUpdateAuthor.
				Protocol.CheckUpdateAuthor( user.Name );
				_updateAuthor = user;
			}
		}

		/// <summary>
		/// Called before item is committed.
		/// </summary>
		internal void ValidateCommit() {

			if( !IsSaved && NewTemporaryId != -1 ) {
				Id = NewTemporaryId;
			}
		}


		internal void ClearFileRelations() {
			_fileRelations = null;
		}

		/// <summary>
		/// Gives a file loaded without a link row (category -1) the category of the link row that
		/// links it later.
		/// </summary>
		internal void SetLinkCategory( int idCategory ) {
			if( _idCategory == -1 ) {
				_idCategory = idCategory;
			}
		}

		#region ICommunicatorOwner methods

		internal void SetCommunicator(DatabaseCommunicator communicator) {
			// Only the first communicator is accepted. Later calls change nothing, so the authors
			// and file type below are filled in only once.
			if( _communicator == null ) {
				_communicator = communicator;

				if( _createAuthor == null ) {
					// Assumes the connection has a current user. If there is none, this throws.
					BaseBioWesIdentity user = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
					if( user != null ) {
						File.CheckCreateAuthor( user.Name );
						_createAuthor = user;
					}
				}
				if( _updateAuthor == null ) {
					BaseBioWesIdentity user = _communicator.Connection.CurrentUser.Identity as BaseBioWesIdentity;
					if( user != null ) {
						File.CheckUpdateAuthor( user.Name );
						_updateAuthor = user;
					}
				}
				if( _fileType == null && _path != null ) {
					// The extension is the text after the last dot anywhere in the path, so
					// "dir.v2/file" yields "v2/file".
					String[] fileEndings = _path.Split( new Char[] { '.' } );
					if( fileEndings.Length > 1 ) {
						String fileEnding = fileEndings[fileEndings.Length - 1];
						_fileType = _communicator.GetFileType( fileEnding );
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Gets the string of the current keywords. For internal use only.
		/// </summary>
		private String GetKeywordsString(String[] keywords) {
			// Joins the keywords with commas and no spaces, for example {"a","b"} becomes "a,b",
			// which matches how KeywordsString splits them.
			String result = String.Empty;
			for( int i = 0; i < keywords.Length; i++ ) {
				if( i == 0 ) {
					result += keywords[i];
				}
				else {
					result += "," + keywords[i];
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the length of a file or 0 if file not found.
		/// </summary>
		/// <param name="path">Path to the file.</param>
		/// <returns>Size of the file.</returns>
		private int GetSizeOfFile(String path) {
			FileInfo selectedFile = new FileInfo( path );
			if( selectedFile.Exists ) {
				return (int)selectedFile.Length;
			}
			else {
				return 0;
			}
		}

		internal void Delete(TransactionManager manager) {
			// An unsaved file is only marked as deleted and never reaches the database.
			if( !IsSaved ) {
				_deleted = true;
			}
			else {
				if( _communicator == null ) {
					throw new DataLayerException( Messages.DataLayer_CannotDeleteObjectBecauseCommunicatorIsNull );
				}
				// Deleting again is ignored, so DeleteFile runs at most once for each instance.
				if( !_deleted ) {
					_communicator.DeleteFile( this, manager );

					_deleted = true;
				}
			}
		}

		private void CheckDeleted() {
			if( _deleted ) {
				throw new AccessToDeletedObjectException( this );
			}
		}
		#endregion

		#region overridden methods

		public override String ToString() {
			return this.Name;
		}
		#endregion
	}

	#region FileEventArgs class

	/// <summary>
	/// Event arguments for handling events of a specific ResultFile instance.
	/// </summary>
	public class FileEventArgs:EventArgs {
		/// <summary>
		/// Gets the ResultFile instance the event belongs to.
		/// </summary>
		public File File { get; protected set; }

		/// <summary>
		/// Initializing.
		/// </summary>
		public FileEventArgs(File file) {
			this.File = file;
		}
	}
	#endregion

	#region FileCancelEventArgs class

	/// <summary>
	/// Event arguments for handling events that could be cancelled of a specific ResultFile instance.
	/// </summary>
	public class FileCancelEventArgs : FileEventArgs {
		/// <summary>
		/// Gets or sets if the event should be cancelled.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Initializing.
		/// </summary>
		public FileCancelEventArgs(File file) : base(file) { }
	}
	#endregion
}
