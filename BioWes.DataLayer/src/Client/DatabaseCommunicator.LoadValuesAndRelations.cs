/*
 * Loads lookup tables, value templates, protocol values, file relations and the parent database
 * settings by running SQL through the database held in _databaseSetup. Each internal entry point
 * opens its own StandardTransactionManager and hands it to a private overload that does the query.
 * When that fails, the entry point logs the exception and rethrows it wrapped in a
 * DataLayerSelectionException. Categories, file relation types and value templates are cached in
 * the shared dictionaries _additionalInfoCategories, _fileRelationTypes and _valueTemplates. The
 * single-item getters look in these caches first and add any row they fetch by id. Protocol values
 * are grouped by template id before being turned into Value objects, and several result objects
 * are handed this communicator.
 */
using System;
using System.Collections.Generic;
using draraLix.Data.Common;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Transactions;
using System.Data.Common;
using System.Data;

namespace BioWes.DataLayer.Client
{
    internal partial class DatabaseCommunicator
    {
        #region private members

        /// <summary>
        /// Returns the cached category map when it holds at least one entry; otherwise reads every
        /// row of RTM_ADDITIONAL_INFO_CATEGORIES into a dictionary keyed by category id and makes
        /// that the cache. It uses the caller's manager and, unlike the other loaders, logs no SQL.
        /// </summary>
        private Dictionary<int, AdditionalInfoCategory> LoadAdditionalInfoCategoriesLazy(TransactionManager manager)
        {
            // A null cache and an empty cache both count as not loaded, so an empty table is
            // queried again on every call.
            if (_additionalInfoCategories != null && _additionalInfoCategories.Count > 0)
            {
                return _additionalInfoCategories;
            }
            // Rows go into a local dictionary that is published only after the reader finishes, so
            // an exception partway through leaves the previous cache as it was; a duplicate id
            // would make Add throw.
            Dictionary<int, AdditionalInfoCategory> virtualAdditionalInfoCategories = new Dictionary<int, AdditionalInfoCategory>();

            const string sql = "select ID_ADDITIONAL_INFO_CATEGORY, AIC_NAME from RTM_ADDITIONAL_INFO_CATEGORIES";
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        // The direct casts need the id to come back as int and the name as a
                        // string; a DBNull name would throw InvalidCastException.
                        var idResult = (int)reader[0];
                        var nameResult = (string) reader[1];

                        AdditionalInfoCategory cat = new AdditionalInfoCategory(idResult, nameResult);
                        virtualAdditionalInfoCategories.Add(idResult, cat);
                    }
                }
            }

            // Replaces the cache reference as a whole; GetAdditionalInfoCategory later adds single
            // rows into this same dictionary.
            _additionalInfoCategories = virtualAdditionalInfoCategories;
            return virtualAdditionalInfoCategories;
        }
        #endregion	// private members

        /// <summary>
        /// Resolves the parent database from SYS_GLOBAL_PARAMS in a fresh transaction manager and
        /// returns null when no usable type is stored; failures are logged and rethrown wrapped,
        /// tagged with typeof(string).
        /// </summary>
        internal DatabaseSetup GetParentDatabase()
        {
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetParentDatabase(manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(string), exc);
            }
        }

        /// <summary>
        /// Runs the same parameterized query twice, once with the key
        /// GlobalParamsParentDatabaseType and once with GlobalParamsParentDatabaseConnectionString;
        /// a key with no row leaves its variable null.
        /// </summary>
        private DatabaseSetup GetParentDatabase(TransactionManager manager)
        {
            string parentDbType = null;
            string parentDbConnString = null;

            string sqlGlobalParamsParentDb = "select GP_VALUE from SYS_GLOBAL_PARAMS where GP_KEY = @key";
            Log4NetLogger.Instance.LogDebug(sqlGlobalParamsParentDb, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sqlGlobalParamsParentDb;
                command.CommandType = CommandType.Text;
                command.AddParameter("@key", GlobalParamsParentDatabaseType);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    // Only the first matching row is read; any further rows with the same key are
                    // ignored.
                    if (reader.HasRows)
                    {
                        reader.Read();
                        parentDbType = (string) reader[0];
                    }
                }
            }

            // Same SQL text as the first query; only the @key parameter value differs.
            sqlGlobalParamsParentDb = "select GP_VALUE from SYS_GLOBAL_PARAMS where GP_KEY = @key";
            Log4NetLogger.Instance.LogDebug(sqlGlobalParamsParentDb, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sqlGlobalParamsParentDb;
                command.CommandType = CommandType.Text;
                command.AddParameter("@key", GlobalParamsParentDatabaseConnectionString);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        parentDbConnString = (string) reader[0];
                    }
                }
            }

            DatabaseType databaseType;
            // Enum.TryParse fails on null or on a name that matches no DatabaseType member (the
            // match is case-sensitive), so a missing type yields null even if a connection string
            // was found; a numeric string such as "1" parses as that underlying value.
            if (!Enum.TryParse(parentDbType, out databaseType))
            {
                return null;
            }

            // The nested initializer assigns into the ConnectionString object that the new setup
            // already holds rather than replacing it; the value may be null if its key had no row.
            DatabaseSetup newDatabaseSetup = new DatabaseSetup("ParentDatabase", databaseType)
                                                 {ConnectionString = {ConnectionString = parentDbConnString}};
            return newDatabaseSetup;
        }

        /// <summary>
        /// The cache check runs before any transaction is opened and lies outside the try block, so
        /// _additionalInfoCategories must already be non-null when this is called.
        /// </summary>
        internal AdditionalInfoCategory GetAdditionalInfoCategory(int idCategory)
        {
            if (_additionalInfoCategories.ContainsKey(idCategory))
            {
                return _additionalInfoCategories[idCategory];
            }
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetAdditionalInfoCategory(idCategory, manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(AdditionalInfoCategory), exc);
            }
        }
        /// <summary>
        /// Checks the cache again, then queries by id. The first row becomes a category that is
        /// added to the shared cache and returned. With no row the method returns null and caches
        /// nothing, so a later call for the same id queries again.
        /// </summary>
        private AdditionalInfoCategory GetAdditionalInfoCategory(int idCategory, TransactionManager manager)
        {
            if (_additionalInfoCategories.ContainsKey(idCategory))
            {
                return _additionalInfoCategories[idCategory];
            }

            const string sql = "select ID_ADDITIONAL_INFO_CATEGORY, AIC_NAME from RTM_ADDITIONAL_INFO_CATEGORIES where ID_ADDITIONAL_INFO_CATEGORY = @idCategory";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idCategory", idCategory);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        var idResult = (int)reader[0];
                        var nameResult = (string) reader[1];
                    
                        AdditionalInfoCategory cat = new AdditionalInfoCategory(idResult, nameResult);
                        // The returned id equals idCategory because of the where clause, so the
                        // new entry is stored under the requested key.
                        _additionalInfoCategories.Add(idResult, cat);
                        return cat;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns every relation row where the given file is in the ID_FILE column, with its
        /// parent id and relation type id. Results are not cached, and the list is empty when no
        /// rows match.
        /// </summary>
        internal List<FileRelation> GetFileRelationsForFile(int idFile)
        {
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetFileRelationsForFile(idFile, manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(FileRelation), exc);
            }
        }
        private List<FileRelation> GetFileRelationsForFile(int idFile, TransactionManager manager)
        {
            var rels = new List<FileRelation>();

            const string sql = "select ID_FILE, ID_FILE_PARENT, ID_FILE_RELATION_TYPE from DAT_FILE_RELATIONS where ID_FILE = @idFile";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idFile", idFile);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        int idResult = (int)reader[0];
                        int idParent = (int) reader[1];
                        // The relation type id is read as short, matching the short keys used by
                        // the relation type cache and GetFileRelationType.
                        short idRelType = (short) reader[2];
                    
                        rels.Add(new FileRelation(idResult, idParent, idRelType, this));
                    }
                }
            }


            return rels;
        }

        /// <summary>
        /// Returns the cached relation types without opening a transaction when the cache is
        /// non-empty; otherwise loads them in a new transaction manager and wraps any failure.
        /// </summary>
        internal Dictionary<short, FileRelationType> LoadFileRelationTypesLazy()
        {
            if (_fileRelationTypes != null && _fileRelationTypes.Count > 0)
            {
                return _fileRelationTypes;
            }

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return LoadFileRelationTypesLazy(manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(FileRelationType), exc);
            }
        }
        /// <summary>
        /// Repeats the cache check because it takes a caller's manager. It then fills a local map
        /// from DAT_FILE_RELATION_TYPES and publishes it whole, so an empty table leaves the cache
        /// empty and it is reloaded next time.
        /// </summary>
        private Dictionary<short, FileRelationType> LoadFileRelationTypesLazy(TransactionManager manager)
        {
            if (_fileRelationTypes != null && _fileRelationTypes.Count > 0)
            {
                return _fileRelationTypes;
            }
            Dictionary<short, FileRelationType> virtualFileRelationTypes = new Dictionary<short, FileRelationType>();

            const string sql = "select ID_FILE_RELATION_TYPE, FRT_NAME from DAT_FILE_RELATION_TYPES";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                
                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        var idResult = (short) reader[0];
                        var nameResult = (string) reader[1];
                    
                        FileRelationType vt = new FileRelationType(idResult, nameResult);
                        virtualFileRelationTypes.Add(idResult, vt);
                    }
                }
            }

            _fileRelationTypes = virtualFileRelationTypes;
            return virtualFileRelationTypes;
        }

        /// <summary>
        /// Answers from the cache when possible; _fileRelationTypes must be non-null because this
        /// check sits outside the try block.
        /// </summary>
        internal FileRelationType GetFileRelationType(short idFileRelationType)
        {
            if (_fileRelationTypes.ContainsKey(idFileRelationType))
            {
                return _fileRelationTypes[idFileRelationType];
            }
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetFileRelationType(idFileRelationType, manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(FileRelationType), exc);
            }
        }
        /// <summary>
        /// Fetches one relation type by id, adds it to the shared cache and returns it, or returns
        /// null without caching when no row matches.
        /// </summary>
        private FileRelationType GetFileRelationType(short idFileRelationType, TransactionManager manager)
        {
            if (_fileRelationTypes.ContainsKey(idFileRelationType))
            {
                return _fileRelationTypes[idFileRelationType];
            }

            const string sql = "select ID_FILE_RELATION_TYPE, FRT_NAME from DAT_FILE_RELATION_TYPES where ID_FILE_RELATION_TYPE = @idFileRelationType";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idFileRelationType", idFileRelationType);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        var idResult = (short)reader[0];
                        var nameResult = (string) reader[1];
                    
                        FileRelationType vt = new FileRelationType(idResult, nameResult);
                        _fileRelationTypes.Add(idResult, vt);
                        return vt;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Answers from _valueTemplates when possible; otherwise loads the single template in a new
        /// transaction manager, and wraps failures tagged with typeof(ValueTemplate).
        /// </summary>
        internal ValueTemplate GetValueTemplate(int idValueTemplate)
        {
            if (_valueTemplates.ContainsKey(idValueTemplate))
            {
                return _valueTemplates[idValueTemplate];
            }
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetValueTemplate(idValueTemplate, manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(ValueTemplate), exc);
            }
        }
        /// <summary>
        /// Reads one row of DEF_PROTOCOL_VALUES by id, builds a ValueTemplate that also receives
        /// this communicator, caches it and returns it; with no row it returns null and caches
        /// nothing.
        /// </summary>
        private ValueTemplate GetValueTemplate(int idValueTemplate, TransactionManager manager)
        {
            if (_valueTemplates.ContainsKey(idValueTemplate))
            {
                return _valueTemplates[idValueTemplate];
            }

            const string sql = "select ID_DEF_PROTOCOL_VALUE, ID_VALUE_TYPE, ID_DEF_PROTOCOL_HEAD, PV_REPLICATE_TIME, PV_DESCRIPTION, PV_NAME, PV_MANDATORY, PV_MULTIPLICITY_MIN, PV_MULTIPLICITY_MAX, ID_DEF_PROTOCOL_VALUE_SUPERIOR from DEF_PROTOCOL_VALUES where ID_DEF_PROTOCOL_VALUE = @idValueDefinition";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idValueDefinition", idValueTemplate);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    if (reader.HasRows)
                    {
                        // The value type, head id, name and mandatory columns are cast directly
                        // and must be non-null. Replicate time and description become null when
                        // DBNull, while the multiplicity limits and superior id fall back to -1.
                        // For example, a template with no superior and no limits gets -1, -1, -1.
                        reader.Read();
                        int idResult = (int) reader[0];
                        short idResultValueType = (short) reader[1];
                        int idResultHeaderDefinition = (int) reader[2];
                        DateTime? replicateTime = null;
                        if (!(reader[3] is DBNull))
                        {
                            replicateTime = (DateTime) reader[3];
                        }
                        string description = null;
                        if (!(reader[4] is DBNull))
                        {
                            description = (string) reader[4];
                        }
                        string name = (string) reader[5];
                        bool mandatory = (bool) reader[6];
                        short multiplicityMin = -1;
                        if (!(reader[7] is DBNull))
                        {
                            multiplicityMin = (short) reader[7];
                        }
                        short multiplicityMax = -1;
                        if (!(reader[8] is DBNull))
                        {
                            multiplicityMax = (short)reader[8];
                        }
                        int idResultValueDefinitonSuperior = -1;
                        if (!(reader[9] is DBNull))
                        {
                            idResultValueDefinitonSuperior = (int) reader[9];
                        }
                    
                        ValueTemplate vt = new ValueTemplate(idResult, idResultValueType, idResultHeaderDefinition, replicateTime, description, name, mandatory, multiplicityMin, multiplicityMax, idResultValueDefinitonSuperior, this);
                        // Keyed by the returned id, which equals idValueTemplate because of the
                        // where clause.
                        _valueTemplates.Add(idResult, vt);
                        return vt;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Loads all stored values of one protocol head in a new transaction manager; failures are
        /// logged and rethrown wrapped, tagged with typeof(Value).
        /// </summary>
        internal ValueCollection GetValuesOfProtocol(int idProtocol)
        {
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetValuesOfProtocol(idProtocol, manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(Value), exc);
            }
        }
        /// <summary>
        /// Reads every RTM_PROTOCOL_VALUES row of the protocol into a ValueInfo and groups the rows
        /// by template id. It then builds one Value per template from its group and adds it to a
        /// ValueCollection bound to this communicator.
        /// </summary>
        private ValueCollection GetValuesOfProtocol(int idProtocol, TransactionManager manager)
        {
            const string sql = "select ID_RTM_PROTOCOL_VALUE, ID_RTM_PROTOCOL_HEAD, ID_DEF_PROTOCOL_VALUE, PV_REPLICATE_TIME, PV_STRING, PV_NUMERIC, PV_TEXT, PV_CREATE_TIME from RTM_PROTOCOL_VALUES where ID_RTM_PROTOCOL_HEAD = @idProtocol";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

            ValueCollection col = new ValueCollection(this);

            // Maps each template id to its rows, kept in the order the reader returned them.
            Dictionary<int, List<ValueInfo>> groupedInfos = new Dictionary<int, List<ValueInfo>>();

            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idProtocol", idProtocol);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        // The value id is a 64-bit long, while the protocol and template ids are
                        // int.
                        long idResult = (long)reader[0];
                        int idResultProtocol = (int) reader[1];
                        int idResultValueTemplate = (int) reader[2];
                        DateTime? replicateTime = null;
                        if (!(reader[3] is DBNull))
                        {
                            replicateTime = (DateTime) reader[3];
                        }
                        string parsedValue = null;
                        if (!(reader[4] is DBNull))
                        {
                            parsedValue = (string) reader[4];
                        }
                        // A null numeric column is stored as 0, so a stored 0 and a missing number
                        // reach ValueInfo with the same value.
                        double dotNetValue = 0;
                        if (!(reader[5] is DBNull))
                        {
                            dotNetValue = (double) reader[5];
                        }
                        string unknownValue = null;
                        if (!(reader[6] is DBNull))
                        {
                            unknownValue = (string) reader[6];
                        }
                        // The creation time is cast directly, so it must be non-null.
                        DateTime creationTime = (DateTime) reader[7];

                        ValueInfo info = new ValueInfo(idResult, idResultProtocol, idResultValueTemplate, parsedValue, dotNetValue, unknownValue, creationTime);
                        // Starts a list the first time a template id appears. For example, rows
                        // with templates 7, 9, 7 give two groups: 7 holds two infos and 9 holds
                        // one.
                        if (groupedInfos.ContainsKey(idResultValueTemplate))
                        {
                            groupedInfos[idResultValueTemplate].Add(info);
                        }
                        else
                        {
                            groupedInfos[idResultValueTemplate] = new List<ValueInfo>();
                            groupedInfos[idResultValueTemplate].Add(info);
                        }
                    }
                }
            }

            // One Value per group. The SQL has no ORDER BY and the groups come from dictionary
            // enumeration, so nothing here sorts the Values by template id.
            foreach (var infoList in groupedInfos)
            {
                Value val = new Value(idProtocol, infoList.Key, infoList.Value, this);
                col.Add(val);
            }

            return col;
        }

        /// <summary>
        /// Finds the file linked to a stored value in a new transaction manager; failures are
        /// logged and rethrown wrapped, tagged with typeof(File).
        /// </summary>
        internal File GetFileForValue(long idValue)
        {
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetFileForValue(idValue, manager);
                }
            }
            catch (Exception exc)
            {
                Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(File), exc);
            }
        }
        /// <summary>
        /// Looks up the link row in RTM_PROTOCOL_VALUE_FILES. Only the first row is used, and with
        /// no row the method returns null before any file lookup.
        /// </summary>
        private File GetFileForValue(long idValue, TransactionManager manager)
        {
            int fileId = -1;

            const string sql = "select ID_FILE from RTM_PROTOCOL_VALUE_FILES where ID_RTM_PROTOCOL_VALUE = @idValue";
            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idValue", idValue);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        fileId = (int)reader[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // This point is reached only after a row was read, so the check catches just a stored
            // ID_FILE of -1.
            if (fileId == -1)
            {
                return null;
            }
            // Hands the same manager to GetFile, so the file lookup does not open a transaction of
            // its own here.
            return GetFile(fileId, manager);
        }
    }
}
