/*
 * Loads file records, their lookup data (interfaces, types, kinds, categories) and protocol heads
 * from the database into dictionaries held by the communicator, so each row becomes one object
 * that later calls reuse. Each internal entry point checks its cache, opens a
 * StandardTransactionManager for the database work, logs any exception and rethrows it wrapped in
 * a DataLayerSelectionException. The private overloads that take a manager run the SQL and fill
 * the caches. The Load…Lazy methods build a whole dictionary and swap it in, while the Get…
 * methods add single rows to the same dictionaries. Files reached through protocol template links
 * carry the category from the link row, and files fetched alone carry -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Client.Connection;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Transactions;
using draraLix.Data.Common;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// The connection between database and program.
	/// </summary>
	internal partial class DatabaseCommunicator
	{
		/// <summary>
		/// Set only after LoadFileInterfacesLazy has read the whole table. Single-row fetches by
		/// GetFileInterface leave it unchanged, so the map may still be partial while this is
		/// false.
		/// </summary>
		private bool _fileInterfacesFullyLoaded;
		/// <summary>
		/// Same role for _fileTypes and _fileTypesByExtension, set at the end of the full type
		/// load.
		/// </summary>
		private bool _fileTypesFullyLoaded;
		/// <summary>
		/// Same role for _fileCategories, set at the end of the full category load.
		/// </summary>
		private bool _fileCategoriesFullyLoaded;

		/// <summary>
		/// Returns the files linked to one protocol template. Any failure, whether in the link
		/// query or in loading a single file, is logged and rethrown as
		/// DataLayerSelectionException.
		/// </summary>
		internal FileCollection LoadProtocolTemplateFiles(int idProtocolTemplate)
		{
			try
			{
				// Every query below goes through this one manager, which is disposed when the
				// block exits, after the collection is complete.
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.LoadProtocolTemplateFiles(idProtocolTemplate, manager);
				}
			}
			catch (Exception ex)
			{
				// ex.ToString() includes the stack trace and any inner exceptions, so the full
				// detail is logged before it is wrapped.
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				// The wrapper is given typeof(File) and the original exception, so callers see one
				// exception type for every failure in this load.
				throw new DataLayerSelectionException(typeof(File), ex);
			}
		}


		/// <summary>
		/// Works in two phases. First all link rows are read into a list and the reader is closed,
		/// then each file id is resolved. Only one reader is open at a time while LoadFile runs its
		/// own queries through the same manager.
		/// </summary>
		private FileCollection LoadProtocolTemplateFiles(int idProtocolTemplate, TransactionManager manager)
		{
			List<KeyValuePair<int, int>> tempRetVal = new List<KeyValuePair<int, int>>();
			string sqlString = "select ID_FILE, ID_FILE_CATEGORY from DEF_PROTOCOL_HEAD_FILES where ID_DEF_PROTOCOL_HEAD = @idProtocolDefinition";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				// The template id is bound as a parameter rather than concatenated into the SQL
				// text.
				command.AddParameter("@idProtocolDefinition", idProtocolTemplate);
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					while (reader.Read())
					{
						// Both columns are unboxed straight to int, so a DBNull or a non-int
						// column type throws InvalidCastException. The public wrapper then turns
						// it into DataLayerSelectionException.
						int idFile = (int)reader[0];
						int idFileCategory = (int)reader[1];
						// Rows keep the order the query returns. A file id that appears in two
						// link rows is processed twice in the loop below.
						tempRetVal.Add(new KeyValuePair<int, int>(idFile, idFileCategory));
					}
				}
			}
			// When no link rows match, an empty collection is returned rather than null.
			FileCollection retVal = new FileCollection(this);
			foreach (KeyValuePair<int, int> info in tempRetVal)
			{
				// A file already in the cache is reused. One first loaded without a link row (by
				// GetFile) takes the category of this link row; otherwise it keeps the category it
				// was first loaded with.
				if (this._files.ContainsKey(info.Key))
				{
					this._files[info.Key].SetLinkCategory(info.Value);
					retVal.Add(this._files[info.Key]);
				}
				else
				{
					// Reached only for ids not yet cached. LoadFile stores the new File in _files,
					// so the next template that links the same file reuses it.
					File file = this.LoadFile(info.Key, info.Value, manager);
					// null means DAT_FILES has no row for the id without a delete time, so that
					// link is skipped and the collection is one shorter.
					if (file != null)
					{
						retVal.Add(file);
					}
				}
			}
			return retVal;
		}


		/// <summary>
		/// Returns the cached File if there is one. Otherwise it reads one row from DAT_FILES,
		/// builds a File with the given category, caches it and returns it. On a cache hit the
		/// idFileCategory argument is not used.
		/// </summary>
		private File LoadFile(int idFile, int idFileCategory, TransactionManager manager)
		{
			if (this._files.ContainsKey(idFile))
			{
				return this._files[idFile];
			}
			// The F_DELETE_TIME filter hides soft-deleted rows. Each reader[n] below depends on
			// this exact column order, so adding or reordering a column means renumbering the
			// reads.
			string sqlString = "select ID_FILE, ID_FILE_INTERFACE, ID_FILE_TYPE, F_PUBLICATE_ANNOTATION, F_PUBLICATE_KEYWORDS, F_PUBLICATE_PUBLIC_FROM, F_PUBLICATE_PUBLIC_UNTIL, F_REPLICATE_TIME, F_CREATE_TIME, F_CREATE_AUTHOR, F_CREATE_AUTHOR_ID, F_UPDATE_TIME, F_UPDATE_AUTHOR, F_UPDATE_AUTHOR_ID, F_NAME, F_SIZE, F_DESCRIPTION, F_PATH from DAT_FILES where ID_FILE = @idFile and F_DELETE_TIME is null";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				command.AddParameter("@idFile", idFile);
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					// Only the first row is read, and no other row is looked at.
					if (reader.HasRows)
					{
						reader.Read();
						int retValIdFile = (int)reader[0];
						// Nullable id columns become -1 and nullable strings and dates become
						// null. Downstream code therefore treats -1 as "no id".
						int retValIdFileInterface = -1;
						if (!(reader[1] is DBNull))
						{
							retValIdFileInterface = (int)reader[1];
						}
						int retValIdFileType = -1;
						if (!(reader[2] is DBNull))
						{
							retValIdFileType = (int)reader[2];
						}
						string retValPublicateAnnotation = null;
						if (!(reader[3] is DBNull))
						{
							retValPublicateAnnotation = (string)reader[3];
						}
						string retValPublicateKeywords = null;
						if (!(reader[4] is DBNull))
						{
							retValPublicateKeywords = (string)reader[4];
						}
						DateTime? retValPublicatePublicFrom = null;
						if (!(reader[5] is DBNull))
						{
							retValPublicatePublicFrom = (DateTime?)reader[5];
						}
						DateTime? retValPublicatePublicUntil = null;
						if (!(reader[6] is DBNull))
						{
							retValPublicatePublicUntil = (DateTime?)reader[6];
						}
						DateTime? retValReplicateTime = null;
						if (!(reader[7] is DBNull))
						{
							retValReplicateTime = (DateTime?)reader[7];
						}
						// Create time, create author, update time and update author are cast
						// without a DBNull check, so a null in any of them throws and the load
						// fails.
						DateTime retValCreateTime = (DateTime)reader[8];
						string retValCreateAuthor = (string)reader[9];
						int retValCreateAuthorId = -1;
						if (!(reader[10] is DBNull))
						{
							retValCreateAuthorId = (int)reader[10];
						}
						DateTime retValUpdateTime = (DateTime)reader[11];
						string retValUpdateAuthor = (string)reader[12];
						int retValUpdateAuthorId = -1;
						if (!(reader[13] is DBNull))
						{
							retValUpdateAuthorId = (int)reader[13];
						}
						// F_NAME and F_SIZE are also required. F_SIZE must hold a boxed int for
						// the unboxing cast to succeed.
						string retValName = (string)reader[14];
						int retValSize = (int)reader[15];
						string retValDescription = null;
						if (!(reader[16] is DBNull))
						{
							retValDescription = (string)reader[16];
						}
						string retValPath = null;
						if (!(reader[17] is DBNull))
						{
							retValPath = (string)reader[17];
						}
						// The author name and author id come from separate columns and are
						// combined into an IdentitySerializationInfo for the serializer. If the
						// result is not a BaseBioWesIdentity, the as cast gives null and the File
						// gets a null author.
						BaseBioWesIdentity createAuthor = this.Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(retValCreateAuthor, retValCreateAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity updateAuthor = this.Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(retValUpdateAuthor, retValUpdateAuthorId)) as BaseBioWesIdentity;
						File retVal = new File(retValIdFile, retValIdFileInterface,
							retValIdFileType, retValPublicateAnnotation, retValPublicateKeywords, retValPublicatePublicFrom,
							retValPublicatePublicUntil, retValReplicateTime, retValCreateTime, createAuthor, retValUpdateTime,
							updateAuthor, retValName, retValSize, retValDescription, retValPath, idFileCategory, this);
						// Caching before returning means later calls for this id, from GetFile or
						// LoadProtocolTemplateFiles, get this same instance. Add cannot collide
						// here because the id was checked at the top.
						this._files.Add(retValIdFile, retVal);
						return retVal;
					}
					// A missing row caches nothing, so asking for the same id again runs the query
					// again.
					return null;
				}
			}
		}


		/// <summary>
		/// The cache is checked before a manager is created, so a cached file costs no transaction.
		/// Errors are logged and wrapped the same way as in LoadProtocolTemplateFiles.
		/// </summary>
		internal File GetFile(int idFile)
		{
			if (this._files.ContainsKey(idFile))
			{
				return this._files[idFile];
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.GetFile(idFile, manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(File), ex);
			}
		}


		private File GetFile(int idFile, TransactionManager manager)
		{
			// -1 means no category. If this call is the first to load the file, the cached File
			// keeps -1 until LoadProtocolTemplateFiles finds its link row.
			return this.LoadFile(idFile, -1, manager);
		}


		/// <summary>
		/// Returns the full id-to-FileInterface map and loads the table on first use. The shortcut
		/// needs the flag set and a non-empty map, so if the table has no rows the query runs again
		/// on every call.
		/// </summary>
		internal Dictionary<int, FileInterface> LoadFileInterfacesLazy()
		{
			if (this._fileInterfacesFullyLoaded && this._fileInterfaces != null && this._fileInterfaces.Count > 0)
			{
				return this._fileInterfaces;
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.LoadFileInterfacesLazy(manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileInterface), ex);
			}
		}


		/// <summary>
		/// Fills a new dictionary and assigns it to _fileInterfaces only at the end. An exception
		/// midway leaves the previous map and flag as they were. Entries added earlier by
		/// GetFileInterface are replaced by new instances.
		/// </summary>
		private Dictionary<int, FileInterface> LoadFileInterfacesLazy(TransactionManager manager)
		{
			if (this._fileInterfacesFullyLoaded && this._fileInterfaces != null && this._fileInterfaces.Count > 0)
			{
				return this._fileInterfaces;
			}
			Dictionary<int, FileInterface> retVal = new Dictionary<int, FileInterface>();
			string sqlString = "select ID_FILE_INTERFACE, FI_NAME, FI_ACTIVE, FI_CONFIGURATION from DAT_FILE_INTERFACES";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					while (reader.Read())
					{
						int idFileInterface = (int)reader[0];
						string name = (string)reader[1];
						// FI_ACTIVE and FI_CONFIGURATION are cast without DBNull checks, so a null
						// in either column fails the whole load.
						bool active = (bool)reader[2];
						string configuration = (string)reader[3];
						FileInterface tmp = new FileInterface(idFileInterface, name, active, configuration);
						// Dictionary.Add throws on a repeated ID_FILE_INTERFACE, which aborts the
						// load before the cache is replaced.
						retVal.Add(idFileInterface, tmp);
					}
				}
			}
			// Swapping the dictionary object means callers still holding the earlier map keep
			// seeing its old entries.
			this._fileInterfaces = retVal;
			this._fileInterfacesFullyLoaded = true;
			return retVal;
		}


		/// <summary>
		/// Calls ContainsKey on _fileInterfaces directly, so the map must already exist when this
		/// is called.
		/// </summary>
		internal FileInterface GetFileInterface(int idFileInterface)
		{
			if (this._fileInterfaces.ContainsKey(idFileInterface))
			{
				return this._fileInterfaces[idFileInterface];
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.GetFileInterface(idFileInterface, manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileInterface), ex);
			}
		}


		private FileInterface GetFileInterface(int idFileInterface, TransactionManager manager)
		{
			if (this._fileInterfaces.ContainsKey(idFileInterface))
			{
				return this._fileInterfaces[idFileInterface];
			}
			// Fetches one interface by id and caches it. A miss returns null and caches nothing.
			string sqlString = "select ID_FILE_INTERFACE, FI_NAME, FI_ACTIVE, FI_CONFIGURATION from DAT_FILE_INTERFACES where ID_FILE_INTERFACE = @idFileInterface";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				command.AddParameter("@idFileInterface", idFileInterface);
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					if (reader.HasRows)
					{
						reader.Read();
						int retValIdFileInterface = (int)reader[0];
						string retValName = (string)reader[1];
						bool retValActive = (bool)reader[2];
						string retValConfiguration = (string)reader[3];
						FileInterface retVal = new FileInterface(retValIdFileInterface, retValName, retValActive,
							retValConfiguration);
						// A single fetched entry is added to the shared map. A later
						// LoadFileInterfacesLazy still runs its full load until one has completed.
						this._fileInterfaces.Add(retValIdFileInterface, retVal);
						return retVal;
					}
					return null;
				}
			}
		}


		/// <summary>
		/// Same pattern as LoadFileInterfacesLazy for file types. It also rebuilds the extension
		/// map that GetFileType(string) reads.
		/// </summary>
		internal Dictionary<int, FileType> LoadFileTypesLazy()
		{
			if (this._fileTypesFullyLoaded && this._fileTypes != null && this._fileTypes.Count > 0)
			{
				return this._fileTypes;
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.LoadFileTypesLazy(manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileType), ex);
			}
		}


		private Dictionary<int, FileType> LoadFileTypesLazy(TransactionManager manager)
		{
			if (this._fileTypesFullyLoaded && this._fileTypes != null && this._fileTypes.Count > 0)
			{
				return this._fileTypes;
			}
			Dictionary<int, FileType> retVal = new Dictionary<int, FileType>();
			// Both maps are filled in one pass. The extension map uses the default string
			// comparer, so keys are case-sensitive: "pdf" and "PDF" are different entries. Two
			// rows with the same FT_EXTENSION make extensions.Add throw, and the load fails.
			Dictionary<string, FileType> extensions = new Dictionary<string, FileType>();
			string sqlString = "select ID_FILE_TYPE, ID_FILE_KIND, FT_EXTENSION, FT_MIME_TYPE from DAT_FILE_TYPES";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					while (reader.Read())
					{
						int idFileType = (int)reader[0];
						// A null ID_FILE_KIND becomes -1. Passed to GetFileKind, -1 misses the
						// cache and queries for kind -1, which returns null unless such a row
						// exists.
						short idFileKind = -1;
						if (!(reader[1] is DBNull))
						{
							// Unboxing requires the column to come back as a boxed short. Any
							// other numeric type throws InvalidCastException.
							idFileKind = (short)reader[1];
						}
						string extension = (string)reader[2];
						string mimeType = (string)reader[3];
						FileType tmp = new FileType(idFileType, idFileKind, extension, mimeType, this);
						retVal.Add(idFileType, tmp);
						extensions.Add(extension, tmp);
					}
				}
			}
			// The two maps are swapped together and only then is the flag set, so a finished load
			// leaves the id map and the extension map matching.
			this._fileTypes = retVal;
			this._fileTypesByExtension = extensions;
			this._fileTypesFullyLoaded = true;
			return retVal;
		}


		/// <summary>
		/// Looks the type up by id, in _fileTypes first and then in the database. _fileTypes must
		/// exist before this is called.
		/// </summary>
		internal FileType GetFileType(int idFileType)
		{
			if (this._fileTypes.ContainsKey(idFileType))
			{
				return this._fileTypes[idFileType];
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.GetFileType(idFileType, manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileType), ex);
			}
		}


		private FileType GetFileType(int idFileType, TransactionManager manager)
		{
			if (this._fileTypes.ContainsKey(idFileType))
			{
				return this._fileTypes[idFileType];
			}
			string sqlString = "select ID_FILE_TYPE, ID_FILE_KIND, FT_EXTENSION, FT_MIME_TYPE from DAT_FILE_TYPES where ID_FILE_TYPE = @idFileType";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				command.AddParameter("@idFileType", idFileType);
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					if (reader.HasRows)
					{
						reader.Read();
						int retValIdFileType = (int)reader[0];
						short retValIdFileKind = -1;
						if (!(reader[1] is DBNull))
						{
							retValIdFileKind = (short)reader[1];
						}
						string retValExtension = (string)reader[2];
						string retValMimeType = (string)reader[3];
						FileType retVal = new FileType(retValIdFileType, retValIdFileKind, retValExtension, retValMimeType, this);
						// A single fetched type makes _fileTypes non-empty. LoadFileTypesLazy still
						// runs its full load until one has completed.
						this._fileTypes.Add(retValIdFileType, retVal);
						// Uses indexer assignment rather than Add, so an extension already mapped
						// to another type is overwritten instead of throwing.
						this._fileTypesByExtension[retValExtension] = retVal;
						return retVal;
					}
					return null;
				}
			}
		}


		/// <summary>
		/// Looks the type up by extension. The cached lookup is an exact, case-sensitive match
		/// against _fileTypesByExtension, which must exist.
		/// </summary>
		internal FileType GetFileType(string extension)
		{
			if (this._fileTypesByExtension.ContainsKey(extension))
			{
				return this._fileTypesByExtension[extension];
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.GetFileType(extension, manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileType), ex);
			}
		}


		private FileType GetFileType(string extension, TransactionManager manager)
		{
			if (this._fileTypesByExtension.ContainsKey(extension))
			{
				return this._fileTypesByExtension[extension];
			}
			string sqlString = "select ID_FILE_TYPE, ID_FILE_KIND, FT_EXTENSION, FT_MIME_TYPE from DAT_FILE_TYPES where FT_EXTENSION = @extension";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				command.AddParameter("@extension", extension);
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					if (reader.HasRows)
					{
						reader.Read();
						int retValIdFileType = (int)reader[0];
						short retValIdFileKind = -1;
						if (!(reader[1] is DBNull))
						{
							retValIdFileKind = (short)reader[1];
						}
						string retValMimeType = (string)reader[3];
						// The FileType is built with the caller's extension, because column 2 is
						// not read here. A type first loaded through this path carries the
						// extension text exactly as the caller passed it.
						FileType retVal = new FileType(retValIdFileType, retValIdFileKind, extension, retValMimeType, this);
						// A type id already cached under another extension keeps its cached
						// instance, which is then also mapped under this extension.
						if (this._fileTypes.ContainsKey(retValIdFileType))
						{
							retVal = this._fileTypes[retValIdFileType];
						}
						else
						{
							this._fileTypes.Add(retValIdFileType, retVal);
						}
						this._fileTypesByExtension[extension] = retVal;
						return retVal;
					}
					return null;
				}
			}
		}


		/// <summary>
		/// Kinds are cached one row at a time, as each is asked for. The key is a short, matching
		/// the kind id held by FileType.
		/// </summary>
		internal FileKind GetFileKind(short idFileKind)
		{
			if (this._fileKinds.ContainsKey(idFileKind))
			{
				return this._fileKinds[idFileKind];
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.GetFileKind(idFileKind, manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileKind), ex);
			}
		}

		private FileKind GetFileKind(short idFileKind, TransactionManager manager)
		{
			if (this._fileKinds.ContainsKey(idFileKind))
			{
				return this._fileKinds[idFileKind];
			}
			string sqlString = "select ID_FILE_KIND, FK_NAME from DAT_FILE_KINDS where ID_FILE_KIND = @idFileKind";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				command.AddParameter("@idFileKind", idFileKind);
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					if (reader.HasRows)
					{
						reader.Read();
						// ID_FILE_KIND is unboxed as short, so the column must come back as a
						// boxed short.
						short retValIdFileKind = (short)reader[0];
						string retValName = (string)reader[1];
						FileKind retVal = new FileKind(retValIdFileKind, retValName);
						// Cached by the id read from the row, which the WHERE clause makes equal
						// to the requested id.
						this._fileKinds.Add(retValIdFileKind, retVal);
						return retVal;
					}
					return null;
				}
			}
		}


		/// <summary>
		/// Same pattern as the other lazy loaders, for file categories.
		/// </summary>
		internal Dictionary<int, FileCategory> LoadFileCategoriesLazy()
		{
			if (this._fileCategoriesFullyLoaded && this._fileCategories != null && this._fileCategories.Count > 0)
			{
				return this._fileCategories;
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.LoadFileCategoriesLazy(manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileCategory), ex);
			}
		}


		private Dictionary<int, FileCategory> LoadFileCategoriesLazy(TransactionManager manager)
		{
			if (this._fileCategoriesFullyLoaded && this._fileCategories != null && this._fileCategories.Count > 0)
			{
				return this._fileCategories;
			}
			// Built apart from _fileCategories and swapped in at the end, so a failed load leaves
			// the old map in place.
			Dictionary<int, FileCategory> retVal = new Dictionary<int, FileCategory>();
			string sqlString = "select ID_FILE_CATEGORY, ID_FILE_INTERFACE, FC_REPLICATE_REPLICATED, FC_NAME from DAT_FILE_CATEGORIES";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					while (reader.Read())
					{
						int idFileCategory = (int)reader[0];
						int idFileInterface = -1;
						if (!(reader[1] is DBNull))
						{
							idFileInterface = (int)reader[1];
						}
						// FC_REPLICATE_REPLICATED and FC_NAME have no DBNull check, so a null in
						// either fails the load. FC_REPLICATE_REPLICATED must also unbox as short.
						short replicateReplicated = (short)reader[2];
						string name = (string)reader[3];
						FileCategory tmp = new FileCategory(idFileCategory, idFileInterface, replicateReplicated, name, this);
						retVal.Add(idFileCategory, tmp);
					}
				}
			}
			this._fileCategories = retVal;
			this._fileCategoriesFullyLoaded = true;
			return retVal;
		}


		/// <summary>
		/// Looks the category up by id, in the cache first and then in the database.
		/// _fileCategories must exist before this is called.
		/// </summary>
		internal FileCategory GetFileCategory(int idFileCategory)
		{
			if (this._fileCategories.ContainsKey(idFileCategory))
			{
				return this._fileCategories[idFileCategory];
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.GetFileCategory(idFileCategory, manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(FileCategory), ex);
			}
		}


		private FileCategory GetFileCategory(int idFileCategory, TransactionManager manager)
		{
			if (this._fileCategories.ContainsKey(idFileCategory))
			{
				return this._fileCategories[idFileCategory];
			}
			string sqlString = "select ID_FILE_CATEGORY, ID_FILE_INTERFACE, FC_REPLICATE_REPLICATED, FC_NAME from DAT_FILE_CATEGORIES where ID_FILE_CATEGORY = @idFileCategory";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				command.AddParameter("@idFileCategory", idFileCategory);
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					if (reader.HasRows)
					{
						reader.Read();
						int retValIdFileCategory = (int)reader[0];
						int retValIdFileInterface = -1;
						if (!(reader[1] is DBNull))
						{
							retValIdFileInterface = (int)reader[1];
						}
						short retValReplicateReplicated = (short)reader[2];
						string retValName = (string)reader[3];
						FileCategory retVal = new FileCategory(retValIdFileCategory, retValIdFileInterface, retValReplicateReplicated,
							retValName, this);
						// Adding one category here does not make LoadFileCategoriesLazy treat the
						// cache as loaded.
						this._fileCategories.Add(retValIdFileCategory, retVal);
						return retVal;
					}
					return null;
				}
			}
		}


		/// <summary>
		/// Unlike the other lazy loaders there is no fully-loaded flag: any non-empty _protocols is
		/// returned at once. Failures are wrapped with typeof(Protocol).
		/// </summary>
		internal Dictionary<int, Protocol> LoadProtocolsLazy()
		{
			if (this._protocols != null && this._protocols.Count > 0)
			{
				return this._protocols;
			}
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return this.LoadProtocolsLazy(manager);
				}
			}
			catch (Exception ex)
			{
				Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(Protocol), ex);
			}
		}


		/// <summary>
		/// Reads every RTM_PROTOCOL_HEADS row without a delete time into a new dictionary, which
		/// replaces _protocols only after all rows are read.
		/// </summary>
		private Dictionary<int, Protocol> LoadProtocolsLazy(TransactionManager manager)
		{
			if (this._protocols != null && this._protocols.Count > 0)
			{
				return this._protocols;
			}
			Dictionary<int, Protocol> retVal = new Dictionary<int, Protocol>();
			// reader[0] to reader[30] follow this column order exactly. Inserting a column shifts
			// every later index.
			string sqlString = "select ID_RTM_PROTOCOL_HEAD, ID_DEF_PROTOCOL_HEAD, ID_EXPERIMENT_PHASE, PH_ARCHIVE_TIME, PH_ARCHIVE_AUTHOR, PH_ARCHIVE_AUTHOR_ID, PH_CONFIRM_TIME, PH_CONFIRM_AUTHOR, PH_CONFIRM_AUTHOR_ID, PH_REPLICATE_REPLICATED, PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, PH_PUBLICATE_PUBLIC_FROM, PH_PUBLICATE_PUBLIC_UNTIL, PH_REPLICATE_TIME, PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, PH_NAME, PH_DESCRIPTION, PH_EXPERIMENT_STATE, PH_AMBIENT_CONDITIONS, PH_BEGIN_TIME, PH_FINISH_TIME, PH_RECORD_VERSION, ID_RTM_PROTOCOL_HEAD_SUPERIOR, PH_PUBLIC, PH_RELEASED from RTM_PROTOCOL_HEADS where PH_DELETE_TIME is null";
			Log4NetLogger.Instance.LogDebug(sqlString, typeof(DatabaseCommunicator));
			using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = sqlString;
				command.CommandType = CommandType.Text;
				using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
				{
					while (reader.Read())
					{
						int retValIdRtmProtocolHead = (int)reader[0];
						int retValIdDefProtocolHead = -1;
						if (!(reader[1] is DBNull))
						{
							retValIdDefProtocolHead = (int)reader[1];
						}
						// ID_EXPERIMENT_PHASE is unboxed as short, and -1 stands for no phase.
						short retValIdExperimentPhase = -1;
						if (!(reader[2] is DBNull))
						{
							retValIdExperimentPhase = (short)reader[2];
						}
						DateTime? retValArchiveTime = null;
						if (!(reader[3] is DBNull))
						{
							retValArchiveTime = (DateTime?)reader[3];
						}
						string retValArchiveAuthor = null;
						if (!(reader[4] is DBNull))
						{
							retValArchiveAuthor = (string)reader[4];
						}
						int retValArchiveAuthorId = -1;
						if (!(reader[5] is DBNull))
						{
							retValArchiveAuthorId = (int)reader[5];
						}
						DateTime? retValConfirmTime = null;
						if (!(reader[6] is DBNull))
						{
							retValConfirmTime = (DateTime?)reader[6];
						}
						string retValConfirmAuthor = null;
						if (!(reader[7] is DBNull))
						{
							retValConfirmAuthor = (string)reader[7];
						}
						int retValConfirmAuthorId = -1;
						if (!(reader[8] is DBNull))
						{
							retValConfirmAuthorId = (int)reader[8];
						}
						// Replication flag, create and update fields, name, record version,
						// PH_PUBLIC and PH_RELEASED are read without DBNull checks. A null in any
						// of them fails the whole load.
						short retValReplicateReplicated = (short)reader[9];
						string retValPublicateAnnotation = null;
						if (!(reader[10] is DBNull))
						{
							retValPublicateAnnotation = (string)reader[10];
						}
						string retValPublicateKeywords = null;
						if (!(reader[11] is DBNull))
						{
							retValPublicateKeywords = (string)reader[11];
						}
						DateTime? retValPublicatePublicFrom = null;
						if (!(reader[12] is DBNull))
						{
							retValPublicatePublicFrom = (DateTime?)reader[12];
						}
						DateTime? retValPublicatePublicUntil = null;
						if (!(reader[13] is DBNull))
						{
							retValPublicatePublicUntil = (DateTime?)reader[13];
						}
						DateTime? retValReplicateTime = null;
						if (!(reader[14] is DBNull))
						{
							retValReplicateTime = (DateTime?)reader[14];
						}
						DateTime retValCreateTime = (DateTime)reader[15];
						string retValCreateAuthor = (string)reader[16];
						int retValCreateAuthorId = -1;
						if (!(reader[17] is DBNull))
						{
							retValCreateAuthorId = (int)reader[17];
						}
						DateTime retValUpdateTime = (DateTime)reader[18];
						string retValUpdateAuthor = (string)reader[19];
						int retValUpdateAuthorId = -1;
						if (!(reader[20] is DBNull))
						{
							retValUpdateAuthorId = (int)reader[20];
						}
						string retValName = (string)reader[21];
						string retValDescription = null;
						if (!(reader[22] is DBNull))
						{
							retValDescription = (string)reader[22];
						}
						string retValExperimentState = null;
						if (!(reader[23] is DBNull))
						{
							retValExperimentState = (string)reader[23];
						}
						string retValAmbientConditions = null;
						if (!(reader[24] is DBNull))
						{
							retValAmbientConditions = (string)reader[24];
						}
						DateTime? retValBeginTime = null;
						if (!(reader[25] is DBNull))
						{
							retValBeginTime = (DateTime?)reader[25];
						}
						DateTime? retValFinishTime = null;
						if (!(reader[26] is DBNull))
						{
							retValFinishTime = (DateTime?)reader[26];
						}
						int retValRecordVersion = (int)reader[27];
						int retValIdRtmProtocolHeadSuperior = -1;
						if (!(reader[28] is DBNull))
						{
							retValIdRtmProtocolHeadSuperior = (int)reader[28];
						}
						bool retValPublic = (bool)reader[29];
						bool retValReleased = (bool)reader[30];
						// All four identities go through the serializer. For a protocol never
						// archived or confirmed, the archive and confirm info holds a null name
						// and id -1, and whatever the serializer returns for that is what the
						// Protocol stores.
						BaseBioWesIdentity createAuthor = this.Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(retValCreateAuthor, retValCreateAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity updateAuthor = this.Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(retValUpdateAuthor, retValUpdateAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity confirmAuthor = this.Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(retValConfirmAuthor, retValConfirmAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity archiveAuthor = this.Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(retValArchiveAuthor, retValArchiveAuthorId)) as BaseBioWesIdentity;
						// The constructor arguments do not follow the column order. For example,
						// the superior head id and the public flag come before the record version,
						// so check positions when adding a parameter.
						Protocol protocol = new Protocol(retValIdRtmProtocolHead, retValIdDefProtocolHead, retValIdExperimentPhase,
							retValArchiveTime, archiveAuthor, retValConfirmTime, confirmAuthor, retValReplicateReplicated,
							retValPublicateAnnotation, retValPublicateKeywords, retValPublicatePublicFrom, retValPublicatePublicUntil,
							retValReplicateTime, retValCreateTime, createAuthor, retValUpdateTime, updateAuthor, retValName,
							retValDescription, retValExperimentState, retValAmbientConditions, retValBeginTime, retValFinishTime,
							retValIdRtmProtocolHeadSuperior, retValPublic, retValRecordVersion, retValReleased, this);
						// Add throws on a repeated ID_RTM_PROTOCOL_HEAD, which aborts the load
						// before _protocols is replaced.
						retVal.Add(retValIdRtmProtocolHead, protocol);
					}
				}
			}
			// No flag is set here. If the table has no undeleted rows, _protocols stays empty and
			// the next call queries again.
			this._protocols = retVal;
			return retVal;
		}

	}
}
