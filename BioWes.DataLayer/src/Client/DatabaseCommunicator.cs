/*
 * Gives the data layer one gateway to the protocol storage database. The constructor checks the
 * connection, and Open then runs a test query and preloads the lookup caches. Entities are served
 * from per-type dictionaries that are filled lazily by SQL reads. Each public read creates its own
 * StandardTransactionManager and passes it to a private overload. That overload logs the SQL at
 * debug level and builds objects from DbDataReader rows; failures are logged and rethrown wrapped
 * in data-layer exceptions. Open must run before any query, because it sets _databaseSetup, whose
 * Factory creates every command; the class also writes and reads user access permissions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Security.Principal;

using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Transactions;
using BioWes.DataLayer.Client.Access;
using BioWes.DataLayer.Client.Connection;
using BioWes.DataLayer.Client.Authentication;

using draraLix.Data.Common;

using FileManagerProvider = BioWes.DataLayer.Files.FileManagerProvider;
using Messages = BioWes.DataLayer.Resources.Messages;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Implements the main communicator with the BioWes database.
    /// </summary>
    internal partial class DatabaseCommunicator
    {
        #region Private fields

        /// <summary>
        /// Key for the connection string of potentially a parent database in the global parameters of a <seealso cref="DbCommand"/>.
        /// </summary>
        internal const string GlobalParamsParentDatabaseConnectionString = "ParentDatabaseConnectionString";
        /// <summary>
        /// Key for the database type of potentially a parent database in the global parameters of a <seealso cref="DbCommand"/>.
        /// </summary>
        internal const string GlobalParamsParentDatabaseType = "ParentDatabaseType";

        /// <summary>
        /// Set only by the constructor, which rejects null, so it is never null after construction;
        /// it supplies the DatabaseSetup, the current user and the primary file interface.
        /// </summary>
        private ProtocolStorageConnection _connection;
        /// <summary>
        /// Becomes true only after every step of Open succeeds, and Close sets it back to false;
        /// Open and Close both return early based on it.
        /// </summary>
        private bool _opened;
        /// <summary>
        /// Copied from the connection in Open and set back to null in Close; every command in this
        /// class is created through its Factory.
        /// </summary>
        private DatabaseSetup _databaseSetup;
        /// <summary>
        /// Static, so it is shared by all communicator instances: each Open that finds a FILESYSTEM
        /// interface overwrites it, and the last such Open sets the value every instance sees.
        /// </summary>
        public static FileInterface PrimaryPersonalFileInterface;

        /// <summary>
        /// Filled either whole by LoadProtocolTemplateGroupsLazy or one entry at a time by
        /// GetProtocolTemplateGroup.
        /// </summary>
        private Dictionary<int, ProtocolTemplateGroup> _protocolTemplateGroups;
        /// <summary>
        /// True only after a full table read; single-row lookups add entries but leave it false, so
        /// a later full load still queries the database.
        /// </summary>
        private bool _protocolTemplateGroupsComplete;
        private Dictionary<int, ProtocolTemplate> _protocolTemplates;
        private Dictionary<int, ValueTemplateCollection> _valueTemplatesOfProtocolTemplates;
        private Dictionary<int, ValueTemplate> _valueTemplates;
        private Dictionary<int, ValueType> _valueTypes;
        private Dictionary<int, File> _files;
        private Dictionary<int, FileInterface> _fileInterfaces;
        private Dictionary<int, FileType> _fileTypes;
        /// <summary>
        /// Secondary index over the file types, keyed by extension; it is reset together with
        /// _fileTypes so the two stay in step.
        /// </summary>
        private Dictionary<string, FileType> _fileTypesByExtension;
        private Dictionary<short, FileKind> _fileKinds;
        private Dictionary<int, FileCategory> _fileCategories;
        private Dictionary<int, Protocol> _protocols;
        private Dictionary<short, ExperimentPhase> _experimentPhases;
        private Dictionary<int, AdditionalInfo> _additionalInfos;
        private Dictionary<int, AdditionalInfoCategory> _additionalInfoCategories;
        private Dictionary<short, FileRelationType> _fileRelationTypes;

        #endregion

        #region Internal properties

        /// <summary>
        /// Gets the active connection.
        /// </summary>
        /// <value>The connection.</value>
        internal ProtocolStorageConnection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is opened.
        /// </summary>
        /// <value><c>true</c> if this instance is opened; otherwise, <c>false</c>.</value>
        public bool Opened
        {
            get { return _opened; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseCommunicator"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <exception cref="DataLayerException">
        /// The connection is null
        /// or 
        /// the connection has no database setup.
        /// </exception>
        public DatabaseCommunicator(ProtocolStorageConnection connection)
        {
            // Both checks run before any field is assigned, so a rejected connection leaves no
            // half-built communicator.
            if (connection == null)
            {
                throw new DataLayerException(Messages.DatabaseCommunicator_ProtocolStorageConnectionMustNotBeNull);
            }

            // Open later copies DatabaseSetup into _databaseSetup, and every command is built from
            // it.
            if (connection.DatabaseSetup == null)
            {
                throw new DataLayerException(Messages.DatabaseCommunicator_ProtocolStorageConnectionMustHaveDatabaseSetup);
            }

            _connection = connection;

            // Creates every cache dictionary up front, so lookups such as GetProtocolTemplateGroup
            // can call ContainsKey without a null check.
            ClearCache();
        }

        #endregion

        #region Caching

        /// <summary>
        /// Resets every entity cache by calling the per-type overload once for each type.
        /// </summary>
        internal void ClearCache()
        {
            ClearCache(typeof (ProtocolTemplateGroup));
            ClearCache(typeof (ProtocolTemplate));
            ClearCache(typeof (ValueTemplate));
            ClearCache(typeof (ValueType));
            ClearCache(typeof (File));
            ClearCache(typeof (FileType));
            ClearCache(typeof (FileKind));
            ClearCache(typeof (FileCategory));
            ClearCache(typeof (Protocol));
            ClearCache(typeof (ExperimentPhase));
            ClearCache(typeof (AdditionalInfo));
            ClearCache(typeof (AdditionalInfoCategory));
            ClearCache(typeof (FileRelationType));
            // ClearCache(Type) has no branch for this dictionary, so only this full reset empties
            // it.
            _valueTemplatesOfProtocolTemplates = new Dictionary<int, ValueTemplateCollection>();
        }

        /// <summary>
        /// Swaps in new empty dictionaries rather than clearing them, so a dictionary already
        /// returned to a caller keeps its entries. A type with no branch here is ignored without
        /// error.
        /// </summary>
        internal void ClearCache(Type t)
        {
            if (t == typeof (ProtocolTemplateGroup))
            {
                _protocolTemplateGroups = new Dictionary<int, ProtocolTemplateGroup>();
                // The flag must drop with the data; otherwise LoadProtocolTemplateGroupsLazy would
                // treat the empty dictionary as complete.
                _protocolTemplateGroupsComplete = false;
            }
            else if (t == typeof (ProtocolTemplate))
            {
                _protocolTemplates = new Dictionary<int, ProtocolTemplate>();
            }
            else if (t == typeof (ValueTemplate))
            {
                _valueTemplates = new Dictionary<int, ValueTemplate>();
            }
            else if (t == typeof (ValueType))
            {
                _valueTypes = new Dictionary<int, ValueType>();
            }
            else if (t == typeof (File))
            {
                _files = new Dictionary<int, File>();
            }
            else if (t == typeof (FileType))
            {
                _fileTypes = new Dictionary<int, FileType>();
                _fileTypesByExtension = new Dictionary<string, FileType>();
                // Resetting both dictionaries and this flag together keeps a later file-type load
                // from relying on stale indexes.
                _fileTypesFullyLoaded = false;
            }
            else if (t == typeof (FileKind))
            {
                _fileKinds = new Dictionary<short, FileKind>();
            }
            else if (t == typeof (FileCategory))
            {
                _fileCategories = new Dictionary<int, FileCategory>();
                // Reset with the dictionary, as for file types, so the categories are not treated
                // as already fully read.
                _fileCategoriesFullyLoaded = false;
            }
            else if (t == typeof (Protocol))
            {
                _protocols = new Dictionary<int, Protocol>();
            }
            else if (t == typeof (ExperimentPhase))
            {
                _experimentPhases = new Dictionary<short, ExperimentPhase>();
            }
            else if (t == typeof (AdditionalInfo))
            {
                _additionalInfos = new Dictionary<int, AdditionalInfo>();
            }
            else if (t == typeof (AdditionalInfoCategory))
            {
                _additionalInfoCategories = new Dictionary<int, AdditionalInfoCategory>();
            }
            else if (t == typeof(FileRelationType))
            {
                _fileRelationTypes = new Dictionary<short, FileRelationType>();
            }
        }

        #endregion

        #region Connection handling

        /// <summary>
        /// Opens this instance.
        /// </summary>
        /// <exception cref="DataLayerException">
        /// The database cannot be reached.
        /// </exception>
        public void Open()
        {
            
            // A second call does nothing, so the caches are not reloaded; use ClearCache to force
            // a fresh read.
            if (_opened)
            {
                return;
            }

            // With no connection it returns and _opened stays false.
            if (_connection == null)
            {
                return;
            }
            
            // This must come first: TestConnection and every loader below build their commands
            // from _databaseSetup.Factory.
            _databaseSetup = _connection.DatabaseSetup;
            // Fails fast with a DataLayerException when the database cannot be reached, before any
            // cache is loaded.
            TestConnection();
            // Each loader fills its own cache. If any of them throws, _opened stays false and Open
            // can be called again.
            LoadProtocolTemplatesLazy();
            LoadProtocolsLazy();
            LoadExperimentPhasesLazy();
            LoadAdditionalInfoCategoriesLazy();
            LoadFileInterfacesLazy();
            LoadFileTypesLazy();
            LoadFileCategoriesLazy();
            LoadFileRelationTypesLazy();
            LoadValueTypesLazy();
            // Must follow LoadFileInterfacesLazy, because it walks _fileInterfaces to choose the
            // primary interfaces.
            InitializePrimaryFileInterfaces();
            // Set last, so the instance counts as opened only after every load has succeeded.
            _opened = true;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Closing an instance that is not open does nothing.
            if (!_opened)
            {
                return;
            }

            if (_connection == null)
            {
                return;
            }

            // The caches are kept; only the setup reference is dropped, so a new Open takes a
            // fresh DatabaseSetup from the connection.
            _databaseSetup = null;
            
            _opened = false;
        }

        /// <summary>
        /// Runs a trivial query through its own transaction manager to prove that the database
        /// answers.
        /// </summary>
        private void TestConnection()
        {
            // Needs no table, so it checks only connectivity and the SQL dialect, not the schema.
            string sql = "select 1";

            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            // The rows are read and thrown away; only whether execution and
                            // reading succeed matters.
                            while (reader.Read())
                            {

                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from the factory, the transaction manager or the reader, is
                // logged in full and then reported as the cannot-connect message, with the
                // original kept as the inner exception.
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerException(Messages.DataLayer_CannotConnectToDatabase, ex);
            }
        }

        #endregion

        #region Content handling

        #region ToDatabase

        /// <summary>
        /// Returns object so the result can be passed straight as a command parameter value; a null
        /// identity gives null.
        /// </summary>
        private object ConvertIdentityName(IIdentity identity)
        {
            if (identity != null)
            {
                return identity.Name;
            }

            return null;
        }

        /// <summary>
        /// Only a BaseBioWesIdentity carries an Id; any other IIdentity, or null, gives null.
        /// </summary>
        private object ConvertIdentityId(IIdentity identity)
        {
            BaseBioWesIdentity bioWesIdentity = identity as BaseBioWesIdentity;

            if (bioWesIdentity != null)
            {
                return bioWesIdentity.Id;
            }

            return null;
        }

        #endregion

        #region Business logic helper methods

        /// <summary>
        /// Each file not yet saved is written under its NewTemporaryId to the connection's primary
        /// file interface, and that interface is recorded on the file. This needs the primary
        /// interface that Open set.
        /// </summary>
        internal void SaveFileDataToInterface(IEnumerable<File> files)
        {
            foreach (File file in files)
            {
                // Files already saved are skipped, so calling this again over the same list does
                // not write their data twice.
                if (!file.IsSaved)
                {
                    FileManagerProvider.SaveDataOfFile(file.NewTemporaryId, file.Data, _connection.PrimaryFileInterface);
                    // Set only after SaveDataOfFile returns, so if the write throws, the file
                    // keeps its previous interface.
                    file.FileInterface = _connection.PrimaryFileInterface;
                }
            }
        }

        internal void DeleteFilesInInterface(List<File> deletedFiles)
        {
            // A null or empty list returns at once and never reaches FileManagerProvider.
            if (deletedFiles == null || deletedFiles.Count == 0) return;
             
            FileManagerProvider.DeleteFiles(deletedFiles);
        }

        #endregion

        #region Privilege helper methods

        /// <summary>
        /// Gives the current user a permission row on a new protocol with object type "P", keyed by
        /// the protocol's NewTemporaryId.
        /// </summary>
        internal void CreatePrivilegesForProtocol(TransactionManager manager, Protocol protocol)
        {
            CreatePrivileges(manager, "P", protocol.NewTemporaryId);
        }

        /// <summary>
        /// Same as for protocols but with object type "D"; the template's NewTemporaryId must
        /// already hold its new database id.
        /// </summary>
        internal void CreatePrivilegesForProtocolTemplate(TransactionManager manager, ProtocolTemplate protocolTemplate)
        {
            CreatePrivileges(manager, "D", protocolTemplate.NewTemporaryId);
        }

        /// <summary>
        /// Runs on the caller's transaction manager, so the permission insert happens inside
        /// whatever transaction the caller opened for the object's own insert.
        /// </summary>
        private void CreatePrivileges(TransactionManager manager, string objectType, int newId)
        {
            // The access level is the fixed literal 8 and the subject type is "U"; only the object
            // id, subject id and object type vary.
            string sql =
                "insert into SYS_ACCESS_PERMISSIONS (ID_OBJECT,ID_SUBJECT,AP_OBJECT_TYPE,AP_SUBJECT_TYPE,AP_ACCESS_LEVEL) values (@idObject,@idSubject,@objectType,@subjectType,8)";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            try
            {
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;
                    // newId becomes ID_OBJECT; for example, a protocol whose NewTemporaryId is 42
                    // gets a row with ID_OBJECT 42 and AP_OBJECT_TYPE "P".
                    command.AddParameter("@idObject", newId);

                    BaseBioWesIdentity bioWesIdentity = null;

                    // Both null checks guard the cast: the subject id comes from the current user
                    // only when that user's identity is a BaseBioWesIdentity.
                    if (Connection.CurrentUser != null)
                    {
                        bioWesIdentity = Connection.CurrentUser.Identity as BaseBioWesIdentity;
                    }

                    if (bioWesIdentity != null)
                    {
                        command.AddParameter("@idSubject", bioWesIdentity.Id);
                    }

                    command.AddParameter("@objectType", objectType);
                    command.AddParameter("@subjectType", "U");
                    manager.ExecuteNonQuery(command, _databaseSetup);
                }
            }
            catch (System.Data.SqlClient.SqlException)
            {
                // A SqlException is rethrown unchanged, keeping its type and stack, so callers can
                // inspect database error details; every other exception is wrapped below.
                throw;
            }
            catch (Exception ex)
            {
                // Logged before wrapping, so the full exception text reaches the log even if a
                // caller handles the DataLayerException.
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, ex);
            }
        }


        #endregion

        #region Common helper methods

        /// <summary>
        /// Empties the added and removed item lists of each value's Data, so the next save of these
        /// values starts with no pending changes.
        /// </summary>
        private void ResetDataCollectionsInValues(IList<Value> savedValues)
        {
            foreach (Value value in savedValues)
            {
                value.Data.AddedItems.Clear();
                value.Data.RemovedItems.Clear();
            }

        }

        /// <summary>
        /// Chooses the database-backed primary interface and the static personal file-system
        /// interface by the prefix of each interface's Configuration string.
        /// </summary>
        private void InitializePrimaryFileInterfaces()
        {
            foreach (KeyValuePair<int, FileInterface> item in _fileInterfaces)
            {
                // Every interface is visited, so when several configurations share a prefix, the
                // last one enumerated becomes primary. An interface matching neither prefix leaves
                // both unchanged. The "DATABASE" one belongs to this storage's connection.
                if (item.Value.Configuration.StartsWith("DATABASE"))
                {
                    _connection.PrimaryFileInterface = item.Value;
                }
                else if (item.Value.Configuration.StartsWith("FILESYSTEM"))
                {
                    PrimaryPersonalFileInterface = item.Value;
                }
            }
        }

        #endregion

        #region Security

        /// <summary>
        /// Builds a map from protocol template id to the user's access level, read from the
        /// user-permissions view joined with the level names.
        /// </summary>
        internal Dictionary<int, AccessLevel> GetAccessMapToProtocolTemplatesForUser(BioWesPrincipal user)
        {
            Dictionary<int, AccessLevel> map = new Dictionary<int, AccessLevel>();

            // A null user gets an empty map without touching the database.
            if(user == null)
            {
                return map;
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    const string sqlTemplate = "select vw.ID_OBJECT, vw.AP_ACCESS_LEVEL, lvls.AL_NAME from VIEW_ACCESS_PERMISSIONS_USERS vw full join SYS_ACCESS_PERMISSION_LEVELS lvls on vw.AP_ACCESS_LEVEL = lvls.ID_ACCESS_PERMISSION_LEVEL where ID_SUBJECT = @id and AP_OBJECT_TYPE = @otype";
                    Log4NetLogger.Instance.LogDebug(sqlTemplate, typeof(DatabaseCommunicator));
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlTemplate;
                        command.CommandType = CommandType.Text;
                        // The identity is cast directly, so a user whose identity is not a
                        // BaseBioWesIdentity throws InvalidCastException, which the catch below
                        // logs and wraps.
                        command.AddParameter("@id", ((BaseBioWesIdentity)user.Identity).Id);
                        // Restricts rows to protocol-template permissions; the protocols variant
                        // below differs only in this object type and in the exception type it
                        // throws.
                        command.AddParameter("@otype", ObjectType.ProtocolTemplate.Char);

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            while (reader.Read())
                            {
                                int idProtocolTemplate = (int)reader[0];
                                short it = (short)reader[1];
                                string at = (string)reader[2];
                                AccessLevel level = new AccessLevel(it, at);

                                // If several rows share an object id, the first row read wins; for
                                // example, rows (7, 2) then (7, 4) give map[7] with level 2.
                                if (!map.ContainsKey(idProtocolTemplate))
                                {
                                    map.Add(idProtocolTemplate, level);
                                }
                            }
                        }
                    }

                    return map;
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(String), ex);
            }
        }

        /// <summary>
        /// Same query and mapping as the template version, filtered to protocol permissions; a null
        /// user again yields an empty map.
        /// </summary>
        internal Dictionary<int, AccessLevel> GetAccessMapToProtocolsForUser(BioWesPrincipal user)
        {
            Dictionary<int, AccessLevel> map = new Dictionary<int, AccessLevel>();

            if (user == null)
            {
                return map;
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    const string sqlTemplate = "select vw.ID_OBJECT, vw.AP_ACCESS_LEVEL, lvls.AL_NAME from VIEW_ACCESS_PERMISSIONS_USERS vw full join SYS_ACCESS_PERMISSION_LEVELS lvls on vw.AP_ACCESS_LEVEL = lvls.ID_ACCESS_PERMISSION_LEVEL where ID_SUBJECT = @id and AP_OBJECT_TYPE = @otype";
                    Log4NetLogger.Instance.LogDebug(sqlTemplate, typeof(DatabaseCommunicator));
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlTemplate;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@id", ((BaseBioWesIdentity)user.Identity).Id);
                        command.AddParameter("@otype", ObjectType.Protocol.Char);

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            while (reader.Read())
                            {
                                int idProtocol = (int)reader[0];
                                short it = (short)reader[1];
                                string at = (string)reader[2];
                                AccessLevel level = new AccessLevel(it, at);

                                if (!map.ContainsKey(idProtocol))
                                {
                                    map.Add(idProtocol, level);
                                }
                            }
                        }
                    }

                    return map;
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(Permission), ex);
            }
        }

        /// <summary>
        /// Looks up the single access level the user has on one protocol template and returns the
        /// first matching row.
        /// </summary>
        internal AccessLevel GetAccessLevelToProtocolTemplateForUser(ProtocolTemplate protocolTemplate, BioWesPrincipal user)
        {
            if (user == null)
            {
                return new AccessLevel(0, String.Empty);
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    const string sqlTemplate = "select vw.AP_ACCESS_LEVEL, lvls.AL_NAME from VIEW_ACCESS_PERMISSIONS_USERS vw full join SYS_ACCESS_PERMISSION_LEVELS lvls on vw.AP_ACCESS_LEVEL = lvls.ID_ACCESS_PERMISSION_LEVEL where ID_SUBJECT = @idUser and AP_OBJECT_TYPE = @otype and ID_OBJECT = @idObject";
                    Log4NetLogger.Instance.LogDebug(sqlTemplate, typeof(DatabaseCommunicator));
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlTemplate;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@idUser", ((BaseBioWesIdentity)user.Identity).Id);
                        command.AddParameter("@otype", ObjectType.ProtocolTemplate.Char);
                        command.AddParameter("@idObject", protocolTemplate.Id);

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            // Only the first row is used; any further rows for the same template
                            // are ignored.
                            if (reader.Read())
                            {
                                short it = (short)reader[0];
                                string at = (string)reader[1];
                                AccessLevel level = new AccessLevel(it, at);

                                return level;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(String), ex);
            }

            // Reached when the query returns no row; the result is the same default (0,
            // String.Empty) that a null user gets, so callers cannot tell the two cases apart.
            return new AccessLevel(0, String.Empty);
        }

        /// <summary>
        /// Protocol counterpart of the template lookup: it filters on the protocol object type and
        /// protocol.Id, and returns the same default when there is no row or no user.
        /// </summary>
        internal AccessLevel GetAccessLevelToProtocolForUser(Protocol protocol, BioWesPrincipal user)
        {
            if (user == null)
            {
                return new AccessLevel(0, String.Empty);
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    const string sqlTemplate = "select vw.AP_ACCESS_LEVEL, lvls.AL_NAME from VIEW_ACCESS_PERMISSIONS_USERS vw full join SYS_ACCESS_PERMISSION_LEVELS lvls on vw.AP_ACCESS_LEVEL = lvls.ID_ACCESS_PERMISSION_LEVEL where ID_SUBJECT = @idUser and AP_OBJECT_TYPE = @otype and ID_OBJECT = @idObject";
                    Log4NetLogger.Instance.LogDebug(sqlTemplate, typeof(DatabaseCommunicator));
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlTemplate;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@idUser", ((BaseBioWesIdentity)user.Identity).Id);
                        command.AddParameter("@otype", ObjectType.Protocol.Char);
                        command.AddParameter("@idObject", protocol.Id);

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            if (reader.Read())
                            {
                                short it = (short)reader[0];
                                string at = (string)reader[1];
                                AccessLevel level = new AccessLevel(it, at);

                                return level;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(String), ex);
            }

            return new AccessLevel(0, String.Empty);
        }

        #endregion

        #region ProtocolTemplateGroup

        /// <summary>
        /// Returns the cached groups when a full load has already succeeded; otherwise it opens a
        /// transaction manager and reads the whole table.
        /// </summary>
        internal Dictionary<int, ProtocolTemplateGroup> LoadProtocolTemplateGroupsLazy()
        {
            // The cache is reused only when it is complete and non-empty, so an empty table is
            // queried again on every call.
            if (_protocolTemplateGroupsComplete && _protocolTemplateGroups != null && _protocolTemplateGroups.Count > 0)
            {
                return _protocolTemplateGroups;
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return LoadProtocolTemplateGroupsLazy(manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(ProtocolTemplateGroup), ex);
            }
        }

        /// <summary>
        /// Reads every group into a new dictionary and then replaces the cache, so any groups
        /// fetched one by one before are replaced by freshly built objects.
        /// </summary>
        private Dictionary<int, ProtocolTemplateGroup> LoadProtocolTemplateGroupsLazy(TransactionManager manager)
        {
            if (_protocolTemplateGroupsComplete && _protocolTemplateGroups != null && _protocolTemplateGroups.Count > 0)
            {
                return _protocolTemplateGroups;
            }

            Dictionary<int, ProtocolTemplateGroup> groups = new Dictionary<int, ProtocolTemplateGroup>();
            const string sql = "select ID_PROTOCOL_HEAD_GROUP, ID_PROTOCOL_HEAD_GROUP_PARENT, PHG_NAME, PHG_DESCRIPTION, PHG_SYSTEM from DEF_PROTOCOL_HEAD_GROUPS";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        int id = (int)reader[0];
                        // A NULL parent column becomes -1; for example, a root group has parentId
                        // -1.
                        int parentId = -1;
                        if (!(reader[1] is DBNull))
                        {
                            parentId = (int)reader[1];
                        }
                        string name = (string)reader[2];
                        // A NULL description stays null rather than becoming an empty string.
                        string description = null;

                        if (!(reader[3] is DBNull))
                        {
                            description = (string)reader[3];
                        }
                        bool system = (bool)reader[4];

                        groups.Add(id, new ProtocolTemplateGroup(id, parentId, name, description, system, this));
                    }
                }
            }

            // The dictionary and the flag are assigned only after the reader finishes, so an
            // exception during reading leaves the old cache and flag as they were.
            _protocolTemplateGroups = groups;
            _protocolTemplateGroupsComplete = true;
            return groups;
        }

        /// <summary>
        /// Serves a single group from the cache and queries the database only on a miss.
        /// </summary>
        internal ProtocolTemplateGroup GetProtocolTemplateGroup(int idProtocolTemplateGroup)
        {
            if (_protocolTemplateGroups.ContainsKey(idProtocolTemplateGroup))
            {
                return _protocolTemplateGroups[idProtocolTemplateGroup];
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetProtocolTemplateGroup(idProtocolTemplateGroup, manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(ProtocolTemplateGroup), ex);
            }
        }

        /// <summary>
        /// Reads one group by id, caches it and returns it; an id with no row returns null and is
        /// not cached, so it is queried again on each request.
        /// </summary>
        private ProtocolTemplateGroup GetProtocolTemplateGroup(int idProtocolTemplateGroup, TransactionManager manager)
        {
            if (_protocolTemplateGroups.ContainsKey(idProtocolTemplateGroup))
            {
                return _protocolTemplateGroups[idProtocolTemplateGroup];
            }

            const string sql = "select ID_PROTOCOL_HEAD_GROUP, ID_PROTOCOL_HEAD_GROUP_PARENT, PHG_NAME, PHG_DESCRIPTION, PHG_SYSTEM from DEF_PROTOCOL_HEAD_GROUPS where ID_PROTOCOL_HEAD_GROUP = @idProtocolDefinitionGroup";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idProtocolDefinitionGroup", idProtocolTemplateGroup);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        int id = (int)reader[0];
                        int parentId = -1;
                        if (!(reader[1] is DBNull))
                        {
                            parentId = (int)reader[1];
                        }
                        string name = (string)reader[2];
                        string description = null;

                        if (!(reader[3] is DBNull))
                        {
                            description = (string)reader[3];
                        }
                        bool system = (bool)reader[4];
                        ProtocolTemplateGroup group = new ProtocolTemplateGroup(id, parentId, name, description, system, this);

                        // Adds to the existing cache without setting
                        // _protocolTemplateGroupsComplete, so a later
                        // LoadProtocolTemplateGroupsLazy still reads the full table.
                        _protocolTemplateGroups.Add(id, group);

                        return group;
                    }

                    // Reached only when the reader has no row for the id.
                    return null;
                }
            }
        }

        #endregion

        #region ProtocolTemplate

        /// <summary>
        /// Returns the cached templates only when the cache is non-empty and is the same dictionary
        /// instance as _fullProtocolTemplates; otherwise it reloads through a fresh transaction
        /// manager.
        /// </summary>
        internal Dictionary<int, ProtocolTemplate> LoadProtocolTemplatesLazy()
        {
            if (_protocolTemplates != null && _protocolTemplates.Count > 0 &&
                ReferenceEquals(_protocolTemplates, _fullProtocolTemplates))
            {
                return _protocolTemplates;
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    // Any exception from the load is logged and then rethrown as a
                    // DataLayerSelectionException for ProtocolTemplate.
                    return LoadProtocolTemplatesLazy(manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(ProtocolTemplate), ex);
            }
        }
        #endregion
    }
    #endregion
}
