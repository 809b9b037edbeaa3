/*
 * Loads protocol templates, value templates and value types from the database and keeps them in
 * dictionaries that the whole class shares, so each row is turned into an object once and then
 * served from memory. Each internal entry point checks its cache, opens a
 * StandardTransactionManager, calls a private overload that takes the manager, and logs any
 * exception before rethrowing it wrapped in a DataLayerSelectionException. Full loads build a new
 * dictionary, then store it both as the live cache and in a matching _full field; a cache counts
 * as complete only while those two fields hold the same dictionary. Single-item lookups add to
 * whatever dictionary is live at that moment. Two lookups follow the SUPERIOR columns to map an ID
 * to a local row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Transactions;
using draraLix.Data.Common;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Handles the communication with the database e.g. to load value definitions
    /// </summary>
    internal partial class DatabaseCommunicator
    {
        /// <summary>
        /// Holds the dictionary built by the last full load of DEF_PROTOCOL_HEADS.
        /// LoadProtocolTemplatesLazy compares it by reference with _protocolTemplates to tell a
        /// complete cache from one filled only by single lookups.
        /// </summary>
        private Dictionary<int, ProtocolTemplate> _fullProtocolTemplates;
        /// <summary>
        /// Holds the dictionary built by the last full load of DEF_VALUE_TYPES. It is used only for
        /// the reference check against _valueTypes that decides whether LoadValueTypesLazy must
        /// query again.
        /// </summary>
        private Dictionary<int, ValueType> _fullValueTypes;

        /// <summary>
        /// Loads the protocol definitions whereas the value definitions are loaded on demand only
        /// </summary>
        /// <returns>Hashtable with all available protocol definitions</returns>
        private Dictionary<int, ProtocolTemplate> LoadProtocolTemplatesLazy(TransactionManager manager)
        {
            // All three conditions must hold to skip the query. If GetProtocolTemplate has already
            // cached one template (Count 1) in a dictionary that no full load created, the
            // reference check fails and the full query runs. An empty result also fails the Count
            // check, so an empty table is queried again on every call.
            if ((_protocolTemplates != null) && (_protocolTemplates.Count > 0) &&
                ReferenceEquals(_protocolTemplates, _fullProtocolTemplates)) return _protocolTemplates;

            // Rows go into a fresh dictionary, and the shared fields are replaced only after the
            // reader has finished. If any row fails to convert, the exception leaves the previous
            // cache in place.
            Dictionary<int, ProtocolTemplate> protocolTemplateHash = new Dictionary<int, ProtocolTemplate>();

            // The reader below reads columns by position (0 to 28), so this column order must not
            // change. The same list appears in GetProtocolTemplate and ReloadProtocolTemplate, and
            // all three copies must stay in step. Rows with a PH_DELETE_TIME are left out of the
            // full load.
            string queryText =
                "select ID_DEF_PROTOCOL_HEAD, ID_DEF_PROTOCOL_HEAD_PARENT, ID_PROTOCOL_HEAD_GROUP, " +
                "PH_ARCHIVE_TIME, PH_ARCHIVE_AUTHOR, PH_ARCHIVE_AUTHOR_ID, " +
                "PH_CONFIRM_TIME, PH_CONFIRM_AUTHOR, PH_CONFIRM_AUTHOR_ID, " +
                "PH_REPLICATE_REPLICATED, " +
                "PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, PH_PUBLICATE_PUBLIC_FROM, PH_PUBLICATE_PUBLIC_UNTIL, " +
                "PH_REPLICATE_TIME, " +
                "PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, " +
                "PH_NAME, PH_DESCRIPTION, PH_AMBIENT_CONDITIONS, PH_VALID, PH_RECORD_VERSION, PH_RELEASED, ID_DEF_PROTOCOL_HEAD_SUPERIOR, " +
                "PH_PUBLIC" +
                " from DEF_PROTOCOL_HEADS where PH_DELETE_TIME is null";
            Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
            // The command comes from the provider factory in _databaseSetup. It runs through the
            // caller's manager, so its connection and transaction belong to that manager, and this
            // method opens none of its own.
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = queryText;
                command.CommandType = CommandType.Text;

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    // Each row becomes one ProtocolTemplate. Reading stops when Read returns
                    // false, so an empty table yields an empty dictionary.
                    while (reader.Read())
                    {
                        // Unboxing casts such as (int) and (short) require the provider to return
                        // exactly that CLR type. A column mapped to another integer type, or a
                        // DBNull in a column read without a check, throws InvalidCastException.
                        int idProtocolTemplate = (int)reader[0];

                        // Nullable integer columns use -1 for "no value". For example, a template
                        // with no parent row gets idProtocolTemplateParent = -1. Nullable strings
                        // and dates use null instead.
                        int idProtocolTemplateParent = -1;
                        if (!(reader[1] is DBNull)) idProtocolTemplateParent = (int)reader[1];

                        int idProtocolGroup = -1;
                        if (!(reader[2] is DBNull)) idProtocolGroup = (int)reader[2];

                        DateTime? protocolTemplateArchivationTime = null;
                        if (!(reader[3] is DBNull)) protocolTemplateArchivationTime = (DateTime)reader[3];

                        string archivationAuthorName = null;
                        if (!(reader[4] is DBNull)) archivationAuthorName = (string)reader[4];

                        int archivationAuthorId = -1;
                        if (!(reader[5] is DBNull)) archivationAuthorId = (int)reader[5];

                        DateTime? protocolTemplateConfirmationTime = null;
                        if (!(reader[6] is DBNull)) protocolTemplateConfirmationTime = (DateTime)reader[6];

                        string confirmationAuthorName = null;
                        if (!(reader[7] is DBNull)) confirmationAuthorName = (string)reader[7];

                        int confirmationAuthorId = -1;
                        if (!(reader[8] is DBNull)) confirmationAuthorId = (int)reader[8];

                        // The replicated flag is read without a DBNull check, so a null in
                        // PH_REPLICATE_REPLICATED throws and aborts the whole load.
                        short protocolTemplateReplicatedFlag = (short)reader[9];

                        string publicationAnnotation = null;
                        if (!(reader[10] is DBNull)) publicationAnnotation = (string)reader[10];

                        string publicationKeywords = null;
                        if (!(reader[11] is DBNull)) publicationKeywords = (string)reader[11];

                        DateTime? publicFrom = null;
                        if (!(reader[12] is DBNull)) publicFrom = (DateTime)reader[12];

                        DateTime? publicUntil = null;
                        if (!(reader[13] is DBNull)) publicUntil = (DateTime)reader[13];

                        DateTime? protocolTemplateReplicateTime = null;
                        if (!(reader[14] is DBNull)) protocolTemplateReplicateTime = (DateTime)reader[14];

                        // Creation time, creation author, update time and update author names are
                        // also read without DBNull checks. Only the author IDs fall back to -1.
                        DateTime protocolTemplateCreationTime = (DateTime)reader[15];

                        string creationAuthorName = (string)reader[16];

                        int creationAuthorId = -1;
                        if (!(reader[17] is DBNull)) creationAuthorId = (int)reader[17];

                        DateTime protocolTemplateUpdateTime = (DateTime)reader[18];

                        string updateAuthorName = (string)reader[19];

                        int updateAuthorId = -1;
                        if (!(reader[20] is DBNull)) updateAuthorId = (int)reader[20];

                        string protocolTemplateName = (string)reader[21];

                        string protocolTemplateDescription = null;
                        if (!(reader[22] is DBNull)) protocolTemplateDescription = (string)reader[22];

                        string protocolTemplateAmbientConditions = null;
                        if (!(reader[23] is DBNull)) protocolTemplateAmbientConditions = (string)reader[23];

                        // The valid, released and public flags are unboxed as bool with no null
                        // check. The provider must map these columns to Boolean.
                        bool protocolTemplateValid = (bool)reader[24];

                        int protocolTemplateRecordVersion = (int)reader[25];

                        bool protocolTemplateReleased = (bool)reader[26];

                        int idProtocolTemplateSuperior = -1;
                        if (!(reader[27] is DBNull)) idProtocolTemplateSuperior = (int)reader[27];

                        bool protocolTemplatePublic = (bool)reader[28];

                        // Each stored name and ID pair becomes an identity through
                        // Connection.IdentitySerializer. The "as" cast yields null whenever the
                        // serializer returns something that is not a BaseBioWesIdentity. Archive
                        // and confirmation pairs may arrive as null with -1 when those columns are
                        // empty.
                        BaseBioWesIdentity creationAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(creationAuthorName, creationAuthorId)) as
                            BaseBioWesIdentity;
                        BaseBioWesIdentity updateAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(updateAuthorName, updateAuthorId)) as BaseBioWesIdentity;
                        BaseBioWesIdentity confirmationAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(confirmationAuthorName, confirmationAuthorId)) as
                            BaseBioWesIdentity;
                        BaseBioWesIdentity archivationAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(archivationAuthorName, archivationAuthorId)) as
                            BaseBioWesIdentity;

                        // The arguments follow the order of the ProtocolTemplate constructor, not
                        // the order of the columns. For example, the archive time and author come
                        // right after the group ID, but the creation fields come much later. The
                        // communicator itself is passed last, so the template holds a reference
                        // back to it.
                        var protocolTemplate = new ProtocolTemplate(idProtocolTemplate, idProtocolTemplateParent,
                            idProtocolGroup,
                            protocolTemplateArchivationTime,
                            archivationAuthor,
                            protocolTemplateConfirmationTime, confirmationAuthor,
                            protocolTemplateReplicatedFlag, publicationAnnotation,
                            publicationKeywords,
                            publicFrom, publicUntil,
                            protocolTemplateReplicateTime, protocolTemplateCreationTime, creationAuthor,
                            protocolTemplateUpdateTime, updateAuthor,
                            protocolTemplateName, protocolTemplateDescription,
                            protocolTemplateAmbientConditions,
                            protocolTemplateValid,
                            protocolTemplateRecordVersion,
                            protocolTemplateReleased, idProtocolTemplateSuperior,
                            protocolTemplatePublic,
                            this);

                        // Dictionary.Add throws if the same ID arrives twice, so duplicate IDs
                        // abort the load instead of overwriting an entry.
                        protocolTemplateHash.Add(idProtocolTemplate, protocolTemplate);
                    }
                }
            }

            // Both fields now point to the same dictionary, which marks the cache as complete.
            // Templates fetched earlier by GetProtocolTemplate are not carried over, so later
            // lookups return the new objects built here. Callers still holding the older instances
            // keep objects that are no longer cached.
            _protocolTemplates = protocolTemplateHash;
            _fullProtocolTemplates = protocolTemplateHash;
            return protocolTemplateHash;
        }

        /// <summary>
        /// Gets a protocol template
        /// </summary>
        /// <returns>The protocol template with the given ID or null if it does not exist</returns>
        internal ProtocolTemplate GetProtocolTemplate(int idProtocolTemplate)
        {
            // A cache hit returns the stored object with no database access. _protocolTemplates
            // must be set before this call, and because this check sits outside the try, a failure
            // here is not wrapped.
            if (_protocolTemplates.ContainsKey(idProtocolTemplate)) return _protocolTemplates[idProtocolTemplate];

            // Everything after a cache miss runs inside the try. Any failure, including a cast
            // error on a row, is logged in full and rethrown as a DataLayerSelectionException for
            // ProtocolTemplate, with the original as its inner exception.
            try
            {
                // The manager is created per call and disposed when the lookup returns, so this
                // lookup never joins a caller's transaction. Code that already holds a manager
                // uses the private overload instead.
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetProtocolTemplate(idProtocolTemplate, manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), this.GetType());
                throw new DataLayerSelectionException(typeof (ProtocolTemplate), ex);
            }
        }

        /// <summary>
        /// Gets a protocol template
        /// </summary>
        /// <returns>The protocol template with the given ID or null if it does not exist</returns>
        private ProtocolTemplate GetProtocolTemplate(int idProtocolTemplate, TransactionManager manager)
        {
            // The cache is checked again because callers with their own manager enter here
            // directly, skipping the public overload's check.
            if (_protocolTemplates.ContainsKey(idProtocolTemplate)) return _protocolTemplates[idProtocolTemplate];

            // This single-row query uses the same column list as the full load but filters only by
            // ID. A row whose PH_DELETE_TIME is set is therefore still returned and cached here.
            string queryText =
                "select ID_DEF_PROTOCOL_HEAD, ID_DEF_PROTOCOL_HEAD_PARENT, ID_PROTOCOL_HEAD_GROUP, " +
                "PH_ARCHIVE_TIME, PH_ARCHIVE_AUTHOR, PH_ARCHIVE_AUTHOR_ID, " +
                "PH_CONFIRM_TIME, PH_CONFIRM_AUTHOR, PH_CONFIRM_AUTHOR_ID, " +
                "PH_REPLICATE_REPLICATED, " +
                "PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, PH_PUBLICATE_PUBLIC_FROM, PH_PUBLICATE_PUBLIC_UNTIL, " +
                "PH_REPLICATE_TIME, " +
                "PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, " +
                "PH_NAME, PH_DESCRIPTION, PH_AMBIENT_CONDITIONS, PH_VALID, PH_RECORD_VERSION, PH_RELEASED, ID_DEF_PROTOCOL_HEAD_SUPERIOR, " +
                "PH_PUBLIC" +
                " from DEF_PROTOCOL_HEADS where ID_DEF_PROTOCOL_HEAD = @idProtocolDefinition";
            Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = queryText;
                command.CommandType = CommandType.Text;
                // The ID is bound as a parameter named to match the placeholder in the query text.
                // The value never becomes part of the SQL string.
                command.AddParameter("@idProtocolDefinition", idProtocolTemplate);

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    // HasRows followed by a single Read uses only the first row. The WHERE clause
                    // on the ID is what keeps that to at most one match.
                    if (reader.HasRows)
                    {
                        reader.Read();
                        // The ID is read back from the row and then used as the cache key. The
                        // WHERE clause makes it equal to the requested idProtocolTemplate.
                        int idProtocolTemplate2 = (int)reader[0];

                        int idProtocolTemplateParent = -1;
                        if (!(reader[1] is DBNull)) idProtocolTemplateParent = (int)reader[1];

                        int idProtocolGroup = -1;
                        if (!(reader[2] is DBNull)) idProtocolGroup = (int)reader[2];

                        DateTime? protocolTemplateArchivationTime = null;
                        if (!(reader[3] is DBNull)) protocolTemplateArchivationTime = (DateTime)reader[3];

                        string archivationAuthorName = null;
                        if (!(reader[4] is DBNull)) archivationAuthorName = (string)reader[4];

                        int archivationAuthorId = -1;
                        if (!(reader[5] is DBNull)) archivationAuthorId = (int)reader[5];

                        DateTime? protocolTemplateConfirmationTime = null;
                        if (!(reader[6] is DBNull)) protocolTemplateConfirmationTime = (DateTime)reader[6];

                        string confirmationAuthorName = null;
                        if (!(reader[7] is DBNull)) confirmationAuthorName = (string)reader[7];

                        int confirmationAuthorId = -1;
                        if (!(reader[8] is DBNull)) confirmationAuthorId = (int)reader[8];

                        short protocolTemplateReplicatedFlag = (short)reader[9];

                        string publicationAnnotation = null;
                        if (!(reader[10] is DBNull)) publicationAnnotation = (string)reader[10];

                        string publicationKeywords = null;
                        if (!(reader[11] is DBNull)) publicationKeywords = (string)reader[11];

                        DateTime? publicFrom = null;
                        if (!(reader[12] is DBNull)) publicFrom = (DateTime)reader[12];

                        DateTime? publicUntil = null;
                        if (!(reader[13] is DBNull)) publicUntil = (DateTime)reader[13];

                        DateTime? protocolTemplateReplicateTime = null;
                        if (!(reader[14] is DBNull)) protocolTemplateReplicateTime = (DateTime)reader[14];

                        DateTime protocolTemplateCreationTime = (DateTime)reader[15];

                        string creationAuthorName = (string)reader[16];

                        int creationAuthorId = -1;
                        if (!(reader[17] is DBNull)) creationAuthorId = (int)reader[17];

                        DateTime protocolTemplateUpdateTime = (DateTime)reader[18];

                        string updateAuthorName = (string)reader[19];

                        int updateAuthorId = -1;
                        if (!(reader[20] is DBNull)) updateAuthorId = (int)reader[20];

                        string protocolTemplateName = (string)reader[21];

                        string protocolTemplateDescription = null;
                        if (!(reader[22] is DBNull)) protocolTemplateDescription = (string)reader[22];

                        string protocolTemplateAmbientConditions = null;
                        if (!(reader[23] is DBNull)) protocolTemplateAmbientConditions = (string)reader[23];

                        bool protocolTemplateValid = (bool)reader[24];

                        int protocolTemplateRecordVersion = (int)reader[25];

                        bool protocolTemplateReleased = (bool)reader[26];

                        int idProtocolTemplateSuperior = -1;
                        if (!(reader[27] is DBNull)) idProtocolTemplateSuperior = (int)reader[27];

                        bool protocolTemplatePublic = (bool)reader[28];

                        BaseBioWesIdentity creationAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(creationAuthorName, creationAuthorId)) as
                            BaseBioWesIdentity;
                        BaseBioWesIdentity updateAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(updateAuthorName, updateAuthorId)) as BaseBioWesIdentity;
                        BaseBioWesIdentity confirmationAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(confirmationAuthorName, confirmationAuthorId)) as
                            BaseBioWesIdentity;
                        BaseBioWesIdentity archivationAuthor =
                            Connection.IdentitySerializer.Deserialize(
                                new IdentitySerializationInfo(archivationAuthorName, archivationAuthorId)) as
                            BaseBioWesIdentity;

                        // This is the same constructor call as in the full load, built from the
                        // single row.
                        var protocolTemplate = new ProtocolTemplate(idProtocolTemplate2, idProtocolTemplateParent,
                            idProtocolGroup,
                            protocolTemplateArchivationTime,
                            archivationAuthor,
                            protocolTemplateConfirmationTime, confirmationAuthor,
                            protocolTemplateReplicatedFlag, publicationAnnotation,
                            publicationKeywords,
                            publicFrom, publicUntil,
                            protocolTemplateReplicateTime, protocolTemplateCreationTime, creationAuthor,
                            protocolTemplateUpdateTime, updateAuthor,
                            protocolTemplateName, protocolTemplateDescription,
                            protocolTemplateAmbientConditions,
                            protocolTemplateValid,
                            protocolTemplateRecordVersion,
                            protocolTemplateReleased, idProtocolTemplateSuperior,
                            protocolTemplatePublic,
                            this);

                        // The template is added to whichever dictionary is live. After a full load
                        // that dictionary is also _fullProtocolTemplates, so the cache stays
                        // marked as complete. Before a full load, the entry does not make the
                        // cache count as loaded.
                        _protocolTemplates.Add(idProtocolTemplate2, protocolTemplate);

                        return protocolTemplate;
                    }
                    // A missing row gives null, and nothing is cached, so asking again for the
                    // same unknown ID queries the database again.
                    return null;
                }
            }
        }

        /// <summary>
        /// Reloads a protocol definition from the database to refresh its values
        /// </summary>
        /// <param name="protocolTemplate"></param>
        internal void ReloadProtocolTemplate(ProtocolTemplate protocolTemplate)
        {
            // An Id of -1, the value the loaders use for a missing ID, returns at once without any
            // query and leaves the object unchanged.
            if (protocolTemplate.Id == -1)
                return;

            try
            {
                // Reload never consults the cache. It always queries the database for the
                // template's current Id, in a transaction of its own.
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    string queryText =
                        "select ID_DEF_PROTOCOL_HEAD, ID_DEF_PROTOCOL_HEAD_PARENT, ID_PROTOCOL_HEAD_GROUP, " +
                        "PH_ARCHIVE_TIME, PH_ARCHIVE_AUTHOR, PH_ARCHIVE_AUTHOR_ID, " +
                        "PH_CONFIRM_TIME, PH_CONFIRM_AUTHOR, PH_CONFIRM_AUTHOR_ID, " +
                        "PH_REPLICATE_REPLICATED, " +
                        "PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, PH_PUBLICATE_PUBLIC_FROM, PH_PUBLICATE_PUBLIC_UNTIL, " +
                        "PH_REPLICATE_TIME, " +
                        "PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, " +
                        "PH_NAME, PH_DESCRIPTION, PH_AMBIENT_CONDITIONS, PH_VALID, PH_RECORD_VERSION, PH_RELEASED, ID_DEF_PROTOCOL_HEAD_SUPERIOR, " +
                        "PH_PUBLIC" +
                        " from DEF_PROTOCOL_HEADS where ID_DEF_PROTOCOL_HEAD = @idProtocolDefinition";
                    Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = queryText;
                        command.CommandType = CommandType.Text;
                        // The lookup key is the Id of the object passed in, so the object must
                        // already carry the ID of an existing row.
                        command.AddParameter("@idProtocolDefinition", protocolTemplate.Id);

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            // The fields are parsed exactly as in GetProtocolTemplate. The values
                            // are then written into the existing object instead of building a new
                            // one.
                            if (reader.HasRows)
                            {
                                reader.Read();
                                int idProtocolTemplate = (int)reader[0];

                                int idProtocolTemplateParent = -1;
                                if (!(reader[1] is DBNull)) idProtocolTemplateParent = (int)reader[1];

                                int idProtocolGroup = -1;
                                if (!(reader[2] is DBNull)) idProtocolGroup = (int)reader[2];

                                DateTime? protocolTemplateArchivationTime = null;
                                if (!(reader[3] is DBNull)) protocolTemplateArchivationTime = (DateTime)reader[3];

                                string archivationAuthorName = null;
                                if (!(reader[4] is DBNull)) archivationAuthorName = (string)reader[4];

                                int archivationAuthorId = -1;
                                if (!(reader[5] is DBNull)) archivationAuthorId = (int)reader[5];

                                DateTime? protocolTemplateConfirmationTime = null;
                                if (!(reader[6] is DBNull)) protocolTemplateConfirmationTime = (DateTime)reader[6];

                                string confirmationAuthorName = null;
                                if (!(reader[7] is DBNull)) confirmationAuthorName = (string)reader[7];

                                int confirmationAuthorId = -1;
                                if (!(reader[8] is DBNull)) confirmationAuthorId = (int)reader[8];

                                short protocolTemplateReplicatedFlag = (short)reader[9];

                                string publicationAnnotation = null;
                                if (!(reader[10] is DBNull)) publicationAnnotation = (string)reader[10];

                                string publicationKeywords = null;
                                if (!(reader[11] is DBNull)) publicationKeywords = (string)reader[11];

                                DateTime? publicFrom = null;
                                if (!(reader[12] is DBNull)) publicFrom = (DateTime)reader[12];

                                DateTime? publicUntil = null;
                                if (!(reader[13] is DBNull)) publicUntil = (DateTime)reader[13];

                                DateTime? protocolTemplateReplicateTime = null;
                                if (!(reader[14] is DBNull)) protocolTemplateReplicateTime = (DateTime)reader[14];

                                DateTime protocolTemplateCreationTime = (DateTime)reader[15];

                                string creationAuthorName = (string)reader[16];

                                int creationAuthorId = -1;
                                if (!(reader[17] is DBNull)) creationAuthorId = (int)reader[17];

                                DateTime protocolTemplateUpdateTime = (DateTime)reader[18];

                                string updateAuthorName = (string)reader[19];

                                int updateAuthorId = -1;
                                if (!(reader[20] is DBNull)) updateAuthorId = (int)reader[20];

                                string protocolTemplateName = (string)reader[21];

                                string protocolTemplateDescription = null;
                                if (!(reader[22] is DBNull)) protocolTemplateDescription = (string)reader[22];

                                string protocolTemplateAmbientConditions = null;
                                if (!(reader[23] is DBNull)) protocolTemplateAmbientConditions = (string)reader[23];

                                bool protocolTemplateValid = (bool)reader[24];

                                int protocolTemplateRecordVersion = (int)reader[25];

                                bool protocolTemplateReleased = (bool)reader[26];

                                int idProtocolTemplateSuperior = -1;
                                if (!(reader[27] is DBNull)) idProtocolTemplateSuperior = (int)reader[27];

                                bool protocolTemplatePublic = (bool)reader[28];

                                BaseBioWesIdentity creationAuthor =
                                    Connection.IdentitySerializer.Deserialize(
                                        new IdentitySerializationInfo(creationAuthorName, creationAuthorId)) as
                                    BaseBioWesIdentity;
                                BaseBioWesIdentity updateAuthor =
                                    Connection.IdentitySerializer.Deserialize(
                                        new IdentitySerializationInfo(updateAuthorName, updateAuthorId)) as
                                    BaseBioWesIdentity;
                                BaseBioWesIdentity confirmationAuthor =
                                    Connection.IdentitySerializer.Deserialize(
                                        new IdentitySerializationInfo(confirmationAuthorName, confirmationAuthorId)) as
                                    BaseBioWesIdentity;
                                BaseBioWesIdentity archivationAuthor =
                                    Connection.IdentitySerializer.Deserialize(
                                        new IdentitySerializationInfo(archivationAuthorName, archivationAuthorId)) as
                                    BaseBioWesIdentity;

                                // Updating in place means every holder of this reference,
                                // including the cache entry when it is the same object, sees the
                                // fresh values. No dictionary is touched.
                                protocolTemplate.Reload(idProtocolTemplate, idProtocolTemplateParent, idProtocolGroup,
                                    protocolTemplateArchivationTime,
                                    archivationAuthor,
                                    protocolTemplateConfirmationTime, confirmationAuthor,
                                    protocolTemplateReplicatedFlag, publicationAnnotation,
                                    publicationKeywords,
                                    publicFrom, publicUntil,
                                    protocolTemplateReplicateTime, protocolTemplateCreationTime, creationAuthor,
                                    protocolTemplateUpdateTime, updateAuthor,
                                    protocolTemplateName, protocolTemplateDescription,
                                    protocolTemplateAmbientConditions,
                                    protocolTemplateValid,
                                    protocolTemplateRecordVersion,
                                    protocolTemplateReleased, idProtocolTemplateSuperior,
                                    protocolTemplatePublic,
                                    this);
                            }
                            else
                            {
                                // A missing row is treated as an error here, unlike
                                // GetProtocolTemplate, which returns null. Because this throw sits
                                // inside the try, the catch below logs it again and wraps it as
                                // the inner exception of a second DataLayerSelectionException.
                                Log4NetLogger.Instance.LogError(Messages.Datalayer_NoSelectQueryData, this.GetType());
                                throw new DataLayerSelectionException(typeof (ProtocolTemplate), null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in Reload surfaces as a DataLayerSelectionException for
                // ProtocolTemplate, after the full exception text has been logged.
                Log4NetLogger.Instance.LogError(ex.ToString(), this.GetType());
                throw new DataLayerSelectionException(typeof (ProtocolTemplate), ex);
            }
        }

        /// <summary>
        /// Loads the value definitions for the specified protocol definition from the database
        /// </summary>
        /// <param name="idProtocolTemplate">The protocol definition for which the value definhitions are to be loaded</param>
        /// <returns>Array of value definitons for the specified protocol definition</returns>
        internal ValueTemplateCollection GetValueTemplatesForProtocolTemplate(int idProtocolTemplate)
        {
            // The result is cached per protocol template ID. An ID seen before, even one that
            // matched no rows, returns the stored collection with no query.
            if (_valueTemplatesOfProtocolTemplates.ContainsKey(idProtocolTemplate))
                return _valueTemplatesOfProtocolTemplates[idProtocolTemplate];

            try
            {
                // On a cache miss, a manager is opened just for this load. Failures are logged and
                // rethrown as a DataLayerSelectionException for ValueTemplate.
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return GetValueTemplatesForProtocolTemplate(idProtocolTemplate, manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), this.GetType());
                throw new DataLayerSelectionException(typeof (ValueTemplate), ex);
            }
        }

        /// <summary>
        /// Loads the value definitions for the specified protocol definition from the database
        /// </summary>
        /// <param name="idProtocolTemplate">The protocol definition for which the value definhitions are to be loaded</param>
        /// <returns>Array of value definitons for the specified protocol definition</returns>
        private ValueTemplateCollection GetValueTemplatesForProtocolTemplate(int idProtocolTemplate,
                                                                             TransactionManager manager)
        {
            // This overload repeats the cache check for callers that arrive with their own
            // manager.
            if (_valueTemplatesOfProtocolTemplates.ContainsKey(idProtocolTemplate))
                return _valueTemplatesOfProtocolTemplates[idProtocolTemplate];

            // The collection receives the communicator so it can reach back to it. It is filled
            // row by row in the order the reader returns them, and no ORDER BY is given.
            var valueTemplateList = new ValueTemplateCollection(this);

            // Columns are read by position 0 to 9, so the reader code below depends on this select
            // order.
            string queryText =
                "select ID_DEF_PROTOCOL_VALUE, ID_VALUE_TYPE, ID_DEF_PROTOCOL_HEAD, PV_REPLICATE_TIME, PV_DESCRIPTION, PV_NAME, " +
                "PV_MANDATORY, PV_MULTIPLICITY_MIN, PV_MULTIPLICITY_MAX, ID_DEF_PROTOCOL_VALUE_SUPERIOR" +
                " from DEF_PROTOCOL_VALUES where ID_DEF_PROTOCOL_HEAD = @idProtocolDefinition";
            Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = queryText;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idProtocolDefinition", idProtocolTemplate);

                // Read all value definitions of the specified protocol definition
                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        int idValueTemplate = (int)reader[0];

                        // ID_VALUE_TYPE is unboxed as short, matching the short key that
                        // GetValueType takes. An Int32 column here would throw
                        // InvalidCastException.
                        short idValueTypeOfValueTemplate = (short)reader[1];

                        int idProtocolTemplateOfValueTemplate = (int)reader[2];

                        DateTime? valueTemplateReplicateTime = null;
                        if (!(reader[3] is DBNull))
                            valueTemplateReplicateTime = (DateTime)reader[3];

                        string valueTemplateDescription = null;
                        if (!(reader[4] is DBNull))
                            valueTemplateDescription = (string)reader[4];

                        string valueTemplateName = (string)reader[5];

                        bool valueTemplateMandatory = (bool)reader[6];

                        // A null multiplicity bound becomes -1. For example, PV_MULTIPLICITY_MIN
                        // null and PV_MULTIPLICITY_MAX 3 give min -1 and max 3.
                        short valueMultiplicityMin = -1;
                        if (!(reader[7] is DBNull))
                            valueMultiplicityMin = (short)reader[7];
                        short valueMultiplicityMax = -1;
                        if (!(reader[8] is DBNull))
                            valueMultiplicityMax = (short)reader[8];

                        int idValueTemplateSuperior = -1;
                        if (!(reader[9] is DBNull))
                            idValueTemplateSuperior = (int)reader[9];

                        ValueTemplate valueTemplate;

                        // Value templates are shared by ID across all collections. If ID 7 was
                        // loaded earlier, that same object is added here and keeps its earlier
                        // field values; the current row's values are not applied to it.
                        if (_valueTemplates.ContainsKey(idValueTemplate))
                        {
                            valueTemplate = _valueTemplates[idValueTemplate];
                        }
                        else
                        {
                            // Only IDs not yet seen get a new ValueTemplate, built from this row
                            // and given the communicator.
                            valueTemplate = new ValueTemplate(idValueTemplate, idValueTypeOfValueTemplate,
                                                              idProtocolTemplateOfValueTemplate,
                                                              valueTemplateReplicateTime, valueTemplateDescription,
                                                              valueTemplateName,
                                                              valueTemplateMandatory, valueMultiplicityMin,
                                                              valueMultiplicityMax, idValueTemplateSuperior,
                                                              this);

                            _valueTemplates.Add(idValueTemplate, valueTemplate);
                        }

                        // The collection receives either the shared instance or the new one, so
                        // two collections that both contain ID 7 hold the same object.
                        valueTemplateList.Add(valueTemplate);
                    }
                }
            }

            // The collection is cached even when the query returned no rows, so an empty result is
            // never queried again. The earlier cache check ensures Add does not meet an existing
            // key.
            _valueTemplatesOfProtocolTemplates.Add(idProtocolTemplate, valueTemplateList);

            return valueTemplateList;
        }

        /// <summary>
        /// Gets a ValueType and lazy loads it from the server if it is not yet loaded
        /// </summary>
        /// <param name="idValueType">ID of the value type</param>
        /// <returns>ValueType object</returns>
        internal ValueType GetValueType(short idValueType)
        {
            // _valueTypes is keyed by int, and the short ID widens implicitly for the lookup.
            // Cached types return without a query.
            if (_valueTypes.ContainsKey(idValueType))
                return _valueTypes[idValueType];

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    // On a cache miss, a manager is opened just for this lookup. Failures are
                    // logged and rethrown as a DataLayerSelectionException for ValueType.
                    return GetValueType(idValueType, manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), this.GetType());
                throw new DataLayerSelectionException(typeof (ValueType), ex);
            }
        }

        /// <summary>
        /// Gets a ValueType and lazy loads it from the server if it is not yet loaded
        /// </summary>
        /// <param name="idValueType">ID of the value type</param>
        /// <returns>ValueType object</returns>
        private ValueType GetValueType(short idValueType, TransactionManager manager)
        {
            // This overload repeats the cache check for callers that already hold a manager.
            if (_valueTypes.ContainsKey(idValueType))
                return _valueTypes[idValueType];

            string queryText =
                "select ID_VALUE_TYPE, VT_NAME, VT_FROM_TYPE, VT_UNIT, VT_DESCRIPTION from DEF_VALUE_TYPES where ID_VALUE_TYPE = @idValueType";
            Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = queryText;
                command.CommandType = CommandType.Text;
                // The short ID is bound as the @idValueType parameter.
                command.AddParameter("@idValueType", idValueType);

                // Read the value type with the specified ID
                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    // At most the first row is used. A missing type falls through to the null
                    // return below.
                    if (reader.HasRows)
                    {
                        reader.Read();
                        // ID_VALUE_TYPE must come back as a short. VT_NAME and VT_FROM_TYPE are
                        // read without DBNull checks, while unit and description may be null.
                        short idValueType2 = (short)reader[0];

                        string valueTypeName = (string)reader[1];
                        string valueTypeFromType = (string)reader[2];

                        string valueTypeUnit = null;
                        if (!(reader[3] is DBNull))
                            valueTypeUnit = (string)reader[3];

                        string valueTypeDescription = null;
                        if (!(reader[4] is DBNull))
                            valueTypeDescription = (string)reader[4];

                        var valueType = new ValueType(idValueType2, valueTypeName, valueTypeFromType, valueTypeUnit,
                                                       valueTypeDescription);

                        // The type is cached under the requested ID, which the WHERE clause makes
                        // equal to idValueType2. Before a full load, this adds to a dictionary
                        // that _fullValueTypes does not reference, so LoadValueTypesLazy still
                        // runs its query later.
                        _valueTypes.Add(idValueType, valueType);

                        return valueType;
                    }
                    // An unknown ID returns null and is not cached, so each later request for it
                    // queries again.
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the template of this database that stands for the template with the given ID in
        /// the other database (its ID_DEF_PROTOCOL_HEAD_SUPERIOR), or null if there is none.
        /// </summary>
        internal ProtocolTemplate GetProtocolTemplateBySuperior(int idSuperior)
        {
            // The scalar query yields an ID_DEF_PROTOCOL_HEAD value. Failures are reported under
            // the ProtocolTemplate type.
            object id = SelectBySuperior("select ID_DEF_PROTOCOL_HEAD from DEF_PROTOCOL_HEADS where ID_DEF_PROTOCOL_HEAD_SUPERIOR = @idSuperior", idSuperior, typeof(ProtocolTemplate));
            // Null or DBNull means no row matched, which gives null. Otherwise Convert.ToInt32
            // accepts whatever numeric type the provider returns, and the template is fetched
            // through GetProtocolTemplate, so the cache and its null rule apply.
            return id == null || id is DBNull ? null : GetProtocolTemplate(Convert.ToInt32(id));
        }

        /// <summary>
        /// Checks if the protocol with the given ID in the other database has its copy in this one
        /// (a protocol whose ID_RTM_PROTOCOL_HEAD_SUPERIOR is that ID).
        /// </summary>
        internal bool IsProtocolPresentInLocalDatabase(int idSuperior)
        {
            // count(*) may come back as different numeric types depending on the provider.
            // Convert.ToInt32 normalizes it, and any count above 0 means a local copy exists. For
            // example, a count of 2 gives true.
            return Convert.ToInt32(SelectBySuperior("select count(*) from RTM_PROTOCOL_HEADS where ID_RTM_PROTOCOL_HEAD_SUPERIOR = @idSuperior", idSuperior, typeof(Protocol))) > 0;
        }

        private object SelectBySuperior(string queryText, int idSuperior, Type selectedType)
        {
            // The query text is logged before the try, so it appears in the log even when
            // execution fails.
            Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
            try
            {
                // The manager and command are both disposed when the scalar value returns or when
                // an exception leaves the block.
                using (TransactionManager manager = new StandardTransactionManager())
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = queryText;
                    command.CommandType = CommandType.Text;
                    command.AddParameter("@idSuperior", idSuperior);
                    // The raw scalar value is returned unconverted. Callers handle null, DBNull
                    // and the numeric type themselves.
                    return manager.ExecuteScalar(command, _databaseSetup);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), this.GetType());
                // Any failure is logged and rethrown as a DataLayerSelectionException tagged with
                // the type the caller named.
                throw new DataLayerSelectionException(selectedType, ex);
            }
        }

        /// <summary>
        /// Checks if a template of the Protocol with the given ID is located in the local database
        /// </summary>
        /// <param name="idSuperior">ID of the Protocol</param>
        /// <returns>Flag if the checked template is located in the local database</returns>
        internal bool IsProtocolTemplatePresentInLocalDatabase(int idSuperior)
        {
            // A manager is opened per call. Failures are logged and rethrown as a
            // DataLayerSelectionException for Protocol.
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return IsProtocolTemplatePresentInLocalDatabase(idSuperior, manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), this.GetType());
                throw new DataLayerSelectionException(typeof (Protocol), ex);
            }
        }

        /// <summary>
        /// Checks if a template of the Protocol with the given ID is located in the local database
        /// </summary>
        /// <param name="idSuperior">ID of the Protocol</param>
        /// <returns>Flag if the checked template is located in the local database</returns>
        private bool IsProtocolTemplatePresentInLocalDatabase(int idSuperior, TransactionManager manager)
        {
            // This counts local template rows whose superior ID equals the given ID, unlike
            // IsProtocolPresentInLocalDatabase, which counts RTM_PROTOCOL_HEADS.
            string queryText =
                "select count(*) from DEF_PROTOCOL_HEADS where ID_DEF_PROTOCOL_HEAD_SUPERIOR = @idSuperior";
            Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = queryText;
                command.CommandType = CommandType.Text;
                command.AddParameter("@idSuperior", idSuperior);

                // Select the count of matching templates
                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    // No rows, a DBNull count, or a count of 0 all fall through to false.
                    if (reader.HasRows)
                    {
                        reader.Read();

                        if (!(reader[0] is DBNull))
                        {
                            // The count is unboxed directly as int, so a provider returning
                            // count(*) as a wider type throws InvalidCastException. The public
                            // overload wraps that exception.
                            var count = (int)reader[0];
                            if (count > 0)
                                return true;
                        }
                    }
                }
            }
            // Reached whenever no positive count was read.
            return false;
        }

        /// <summary>
        /// Loads the definitions for all available value types
        /// </summary>
        /// <returns>Hashtable containing the definitions for all available value types</returns>
        internal Dictionary<int, ValueType> LoadValueTypesLazy()
        {
            // The cache counts as loaded only once the full query has filled it. Entries added by
            // GetValueType alone do not keep the full query from running.
            if ((_valueTypes != null) && (_valueTypes.Count > 0) &&
                ReferenceEquals(_valueTypes, _fullValueTypes)) return _valueTypes;

            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    return LoadValueTypesLazy(manager);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), this.GetType());
                throw new DataLayerSelectionException(typeof (Protocol), ex);
            }
        }

        /// <summary>
        /// Loads the definitions for all available value types
        /// </summary>
        /// <returns>Hashtable containing the definitions for all available value types</returns>
        private Dictionary<int, ValueType> LoadValueTypesLazy(TransactionManager manager)
        {
            // The same reference check as in the public overload lets callers holding a manager
            // skip the query once a full load has filled the cache.
            if ((_valueTypes != null) && (_valueTypes.Count > 0) &&
                ReferenceEquals(_valueTypes, _fullValueTypes)) return _valueTypes;

            // This reads every value type with no filter. The columns are read by positions 0 to
            // 4.
            string queryText =
                "select ID_VALUE_TYPE, VT_NAME, VT_FROM_TYPE, VT_UNIT, VT_DESCRIPTION from DEF_VALUE_TYPES";
            Log4NetLogger.Instance.LogDebug(queryText, this.GetType());
            // The new dictionary is filled completely before it replaces _valueTypes, so a failed
            // row leaves the old cache as it was.
            var valueTypeList = new Dictionary<int, ValueType>();

            using (DbCommand command = _databaseSetup.Factory.CreateCommand())
            {
                command.CommandText = queryText;
                command.CommandType = CommandType.Text;

                using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                {
                    while (reader.Read())
                    {
                        short idValueType = (short)reader[0];

                        string valueTypeName = (string)reader[1];
                        string valueTypeFromType = (string)reader[2];
                        string valueTypeUnit = null;
                        if (!(reader[3] is DBNull))
                            valueTypeUnit = (string)reader[3];
                        string valueTypeDescription = null;
                        if (!(reader[4] is DBNull))
                            valueTypeDescription = (string)reader[4];

                        var valueType = new ValueType(idValueType, valueTypeName, valueTypeFromType, valueTypeUnit,
                                                       valueTypeDescription);

                        // Add throws on a repeated ID. Each short key widens to int, matching the
                        // dictionary's key type.
                        valueTypeList.Add(idValueType, valueType);
                    }
                }
            }

            // This replaces the dictionary that GetValueType may have filled, so instances it
            // returned earlier are no longer the cached ones. An empty table stores an empty
            // dictionary, and the Count check then makes the next call load again.
            _valueTypes = valueTypeList;
            _fullValueTypes = valueTypeList;
            return valueTypeList;
        }
    }
}
