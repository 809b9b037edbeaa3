/*
 * Persists a protocol and the records hanging off it, with every statement running through the
 * transaction manager the caller passes in. SaveProtocol first looks for a head row with the
 * protocol's Id. If there is none it inserts one and stores the new identity as NewTemporaryId;
 * otherwise it updates the row after an optimistic-locking version check. It then recurses into
 * each source protocol and links it, saves and re-links each attached file, and saves additional
 * infos, values and removed values. Last, it detaches and deletes removed files. The lists passed
 * in are shared across the whole recursion: one stops cycles, and the others collect updated
 * protocols and deleted files for the caller.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Transactions;
using BioWes.DataLayer.Client.Connection;

using draraLix.Data.Common;

#endregion

namespace BioWes.DataLayer.Client
{

    /// <summary>
    /// Class for Communication inside the library
    /// </summary>
    internal partial class DatabaseCommunicator
    {
        /// <summary>
        /// Saves a Protocol-Object to the database.
        /// </summary>
        /// <param name="protocol">Protocol to save</param>
        /// <param name="manager">Manager managing the transaction.</param>
        /// <param name="alreadyIteratedProtocols">List of protocols that have already been iterated while storing.</param>
        /// <param name="updatedProtocols">Protocols whose datbase data has been updated.</param>
        /// <param name="deletedFiles">List of files that have been removed completely.</param>
        internal void SaveProtocol(Protocol protocol, TransactionManager manager, List<Protocol> alreadyIteratedProtocols, List<object> updatedProtocols, List<File> deletedFiles)
        {
            //Check if Object has been modified since the last save.
            if (!protocol.IsModified)
            {
                // An unmodified protocol returns before any child is visited, so changes held only
                // by its source protocols, files or values are not written through this call.
                return;
            }

            //cyclic invoking
            if (alreadyIteratedProtocols.Contains(protocol))
            {
                // Source protocols can refer back to one another, and the visited list is shared
                // by every recursive call, so a protocol reached a second time in the same save
                // returns here and the recursion ends. Contains uses the Protocol type's equality.
                return;
            }
            // The protocol is recorded before any database work, so a cycle leading back to it
            // from the source-protocol loop below is already stopped by the check above.
            alreadyIteratedProtocols.Add(protocol);

            string sql;
            bool isSaved = false;

            // The choice between insert and update rests only on whether a head row with
            // protocol.Id exists, not on IsSaved.
            sql = "select count(ID_RTM_PROTOCOL_HEAD) from RTM_PROTOCOL_HEADS where ID_RTM_PROTOCOL_HEAD = @protocolId";
            Log4NetLogger.Instance.LogDebug(sql, GetType());
            try
            {
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;
                    command.AddParameter("@protocolId", protocol.Id);

                    using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // COUNT yields a single row holding an int on SQL Server, so this
                            // unboxing cast matches it. Any other boxed type would throw
                            // InvalidCastException, which the general catch below logs and wraps.
                            int amountOfLines = (int)reader[0];
                            if (amountOfLines > 0)
                            {
                                isSaved = true;
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // SQL Server errors pass through unchanged with their original stack; every other
                // failure is logged and wrapped in DataLayerException. Each statement in this
                // method follows the same pattern.
                throw;
            }
            catch (Exception e)
            {
                Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
            }

            if (!isSaved)
            {
                //insert protocol.

                sql = "insert into RTM_PROTOCOL_HEADS (ID_DEF_PROTOCOL_HEAD, PH_REPLICATE_REPLICATED, PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, "
                    + "PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, "
                    + "PH_NAME, PH_DESCRIPTION, PH_AMBIENT_CONDITIONS, PH_RECORD_VERSION, PH_PUBLIC, ID_RTM_PROTOCOL_HEAD_SUPERIOR, "
                    + "PH_RELEASED, ID_EXPERIMENT_PHASE, PH_EXPERIMENT_STATE, PH_BEGIN_TIME, PH_FINISH_TIME) values (@DefinitionId,1,@Annotation,@Keywords,@CreationTime,@CreationAuthor,@CreationAuthorId,"
                    + "@UpdateTime,@UpdateAuthor,@UpdateAuthorId,@Name,@Description,@AmbientConditions,"
                    + "@RecordVersion,@IsPublic,@IdSuperior,@Released,@ExperimentPhase,@ExperimentState,@BeginTime,@FinishTime)";
                // The values list writes 1 into PH_REPLICATE_REPLICATED. The archive,
                // confirmation, publication-period and replication-time columns are left out here;
                // only the update branch writes them.
                Log4NetLogger.Instance.LogDebug(sql, GetType());

                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        if (protocol.ProtocolTemplate != null)
                        {
                            // A template not yet saved is referenced by NewTemporaryId, so this
                            // points at a real row only if the template was inserted earlier in
                            // the same transaction.
                            command.AddParameter("@DefinitionId", protocol.ProtocolTemplate.IsSaved ? protocol.ProtocolTemplate.Id : protocol.ProtocolTemplate.NewTemporaryId);
                        }
                        else
                        {
                            command.AddParameter("@DefinitionId", null);
                        }
                        command.AddParameter("@Annotation", protocol.Annotation);
                        command.AddParameter("@Keywords", protocol.KeywordsString);
                        // The creation time comes from the clock at insert, while the update time
                        // is copied from the protocol; the update branch does the reverse.
                        command.AddParameter("@CreationTime", DateTime.Now);
                        command.AddParameter("@CreationAuthor", ConvertIdentityName(protocol.CreateAuthor));
                        command.AddParameter("@CreationAuthorId", ConvertIdentityId(protocol.CreateAuthor));
                        command.AddParameter("@UpdateTime", protocol.UpdateTime);
                        command.AddParameter("@UpdateAuthor", ConvertIdentityName(protocol.UpdateAuthor));
                        command.AddParameter("@UpdateAuthorId", ConvertIdentityId(protocol.UpdateAuthor));
                        command.AddParameter("@Name", protocol.Name);
                        command.AddParameter("@Description", protocol.Description);
                        command.AddParameter("@AmbientConditions", protocol.AmbientConditions);
                        // The insert stores the protocol's current RecordVersion unchanged; only
                        // the update branch writes an incremented value.
                        command.AddParameter("@RecordVersion", protocol.RecordVersion);
                        command.AddParameter("@IsPublic", protocol.IsPublic);
                        // -1 marks a protocol without a superior and is written as null, in both
                        // the insert and the update.
                        if (protocol.IdSuperior != -1)
                        {
                            command.AddParameter("@IdSuperior", protocol.IdSuperior);
                        }
                        else
                        {
                            command.AddParameter("@IdSuperior", null);
                        }
                        command.AddParameter("@Released", protocol.IsCompleted);
                        // The cast to object gives the conditional a common type with null.
                        command.AddParameter("@ExperimentPhase", protocol.ExperimentPhase != null ? (object)protocol.ExperimentPhase.Id : null);
                        command.AddParameter("@ExperimentState", protocol.ExperimentState);
                        command.AddParameter("@BeginTime", protocol.BeginTime);
                        command.AddParameter("@FinishTime", protocol.FinishTime);

                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                }

                //Query the last IDENTITY COLUMN value and assign it to the protocol object
                decimal id = Connection.SelectLastIdentity(manager);
                // SelectLastIdentity runs on the same manager, so it reads the identity produced
                // by the insert just executed; the decimal is narrowed to int. The identity goes
                // into NewTemporaryId rather than Id, and later steps pick NewTemporaryId for an
                // unsaved protocol. For example, if the insert yields 42, the source links and
                // file links below use 42.
                protocol.NewTemporaryId = (int)id;
            }
            else
            {
                //update 
                //test optimistic locking
                bool updatePossible = true;
                // The stored version is read back and compared with the version the object holds,
                // so a row changed by another save since this object was loaded is not
                // overwritten.
                sql = "select PH_RECORD_VERSION from RTM_PROTOCOL_HEADS where ID_RTM_PROTOCOL_HEAD = @protocolId";
                Log4NetLogger.Instance.LogDebug(sql, GetType());
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@protocolId", protocol.Id);

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            // If the row has vanished since the existence check, there are no
                            // rows, updatePossible stays true, and the update below affects zero
                            // rows.
                            if (reader.HasRows)
                            {
                                reader.Read();
                                int recordVersion = (int)reader[0];
                                // Example: the object was loaded at version 3 and another save has
                                // since moved the row to 4; 4 differs from 3, so the save stops.
                                if (recordVersion != protocol.RecordVersion)
                                {
                                    updatePossible = false;

                                }
                            }
                        }
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                }

                //update if version is okay
                if (!updatePossible)
                {
                    // Nothing in this branch has been written yet, but rows written by earlier
                    // recursive calls on the same manager remain in its transaction.
                    throw new OptimisticLockingException(protocol);
                }
                // The update rewrites every listed column from the in-memory object, including the
                // creation fields, so whatever the object holds replaces the stored values.
                sql = "update RTM_PROTOCOL_HEADS set PH_ARCHIVE_TIME = @ArchivationTime, PH_ARCHIVE_AUTHOR = @ArchivationAuthor, "
                + "PH_ARCHIVE_AUTHOR_ID = @ArchivationAuthorId, PH_CONFIRM_TIME = @ConfirmationTime, "
                + "PH_CONFIRM_AUTHOR = @ConfirmationAuthor, PH_CONFIRM_AUTHOR_ID = @ConfirmationAuthorId, "
                + "PH_REPLICATE_REPLICATED = @Replicated, PH_PUBLICATE_ANNOTATION = @Annotation, PH_PUBLICATE_KEYWORDS = @Keywords, "
                + "PH_PUBLICATE_PUBLIC_FROM = @PublicFrom, PH_PUBLICATE_PUBLIC_UNTIL = @PublicTo, "
                + "PH_REPLICATE_TIME = @ReplicationTime, PH_CREATE_TIME = @CreationTime, PH_CREATE_AUTHOR = @CreationAuthor, " 
                + "PH_CREATE_AUTHOR_ID = @CreationAuthorId, PH_UPDATE_TIME = @UpdateTime, PH_UPDATE_AUTHOR = @UpdateAuthor, "
                + "PH_UPDATE_AUTHOR_ID = @UpdateAuthorId, PH_NAME = @Name, PH_DESCRIPTION = @Description, PH_EXPERIMENT_STATE = @ExperimentState, " 
                + "PH_AMBIENT_CONDITIONS = @AmbientConditions, PH_BEGIN_TIME = @BeginTime, PH_FINISH_TIME = @FinishTime, "
                + "ID_DEF_PROTOCOL_HEAD = @ProtocolDefinition, ID_EXPERIMENT_PHASE = @ExperimentPhase, ID_RTM_PROTOCOL_HEAD_SUPERIOR = @IdSuperior, " 
                + "PH_PUBLIC = @IsPublic, PH_RECORD_VERSION = @RecordVersion, PH_RELEASED = @Released where ID_RTM_PROTOCOL_HEAD = @Id";

                Log4NetLogger.Instance.LogDebug(sql, GetType());

                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                         command.CommandText = sql;
                         command.CommandType = CommandType.Text;

                         command.AddParameter("@ArchivationTime", protocol.ArchivationTime);
                         command.AddParameter("@ArchivationAuthor", ConvertIdentityName(protocol.ArchivationAuthor));
                         command.AddParameter("@ArchivationAuthorId", ConvertIdentityId(protocol.ArchivationAuthor));
                         command.AddParameter("@ConfirmationTime", protocol.ConfirmationTime);
                         command.AddParameter("@ConfirmationAuthor", ConvertIdentityName(protocol.ConfirmationAuthor));
                         command.AddParameter("@ConfirmationAuthorId", ConvertIdentityId(protocol.ConfirmationAuthor));
                         command.AddParameter("@Replicated", protocol.IsReplicated);
                         command.AddParameter("@Annotation", protocol.Annotation);
                         command.AddParameter("@Keywords", protocol.KeywordsString);
                         command.AddParameter("@PublicFrom", protocol.PublicFrom);
                         command.AddParameter("@PublicTo", protocol.PublicTo);
                         command.AddParameter("@ReplicationTime", protocol.ReplicationTime);
                         command.AddParameter("@CreationTime", protocol.CreationTime);
                         command.AddParameter("@CreationAuthor", ConvertIdentityName(protocol.CreateAuthor));
                         command.AddParameter("@CreationAuthorId", ConvertIdentityId(protocol.CreateAuthor));
                         // On update the stored update time is taken from the clock, not from
                         // protocol.UpdateTime.
                         command.AddParameter("@UpdateTime", DateTime.Now);
                         command.AddParameter("@UpdateAuthor", ConvertIdentityName(protocol.UpdateAuthor));
                         command.AddParameter("@UpdateAuthorId", ConvertIdentityId(protocol.UpdateAuthor));
                         command.AddParameter("@Name", protocol.Name);
                         command.AddParameter("@Description", protocol.Description);
                         command.AddParameter("@ExperimentState", protocol.ExperimentState);
                         command.AddParameter("@AmbientConditions", protocol.AmbientConditions);
                         command.AddParameter("@BeginTime", protocol.BeginTime);
                         command.AddParameter("@FinishTime", protocol.FinishTime);
                         if (protocol.ProtocolTemplate != null)
                         {
                             // Unlike the insert, only the template's Id is used here, with no
                             // NewTemporaryId fallback.
                             command.AddParameter("@ProtocolDefinition", protocol.ProtocolTemplate.Id);
                         }
                         else
                         {
                             command.AddParameter("@ProtocolDefinition", null);
                         }
                         if (protocol.ExperimentPhase != null)
                         {
                             command.AddParameter("@ExperimentPhase", protocol.ExperimentPhase.Id);
                         }
                         else
                         {
                             command.AddParameter("@ExperimentPhase", null);
                         }
                         if (protocol.IdSuperior != -1)
                         {
                             command.AddParameter("@IdSuperior", protocol.IdSuperior);
                         }
                         else
                         {
                             command.AddParameter("@IdSuperior", null);
                         }
                         command.AddParameter("@IsPublic", protocol.IsPublic);
                         // The row's version moves one past the version that was checked, e.g. 3
                         // becomes 4. The in-memory RecordVersion is not changed in this method.
                         command.AddParameter("@RecordVersion", protocol.RecordVersion + 1);
                         command.AddParameter("@Released", protocol.IsCompleted);
                         command.AddParameter("@Id", protocol.Id);

                         manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                }

                // Only protocols that took the update path are reported in updatedProtocols; newly
                // inserted ones are not added.
                updatedProtocols.Add(protocol);
            }
            //done insert/update of protocol

            //insert/update SourceProtocols
            foreach (Protocol source in protocol.SourceProtocols)
            {
                // The source is saved first so that it has a row and an id before the link is
                // written. An unmodified or already visited source returns at once, and its
                // existing ids are used.
                SaveProtocol(source, manager, alreadyIteratedProtocols, updatedProtocols, deletedFiles);
                bool isSourceSaved = false;
                decimal sourceId;
                decimal protocolId;
                // IsSaved picks between the persisted Id and the identity assigned earlier in this
                // transaction; the same choice is made for the protocol itself just below.
                if (source.IsSaved)
                {
                    sourceId = source.Id;
                }
                else
                {
                    sourceId = source.NewTemporaryId;
                }

                if (protocol.IsSaved)
                {
                    protocolId = protocol.Id;
                }
                else
                {
                    protocolId = protocol.NewTemporaryId;
                }

                // The link is inserted only when this pair is absent, so repeated saves add no
                // duplicate rows. Links to sources no longer in the list are not removed here.
                sql = "select count(*) from RTM_SOURCE_PROTOCOL_HEADS where ID_RTM_PROTOCOL_HEAD = @protocolId and ID_RTM_PROTOCOL_HEAD_PARENT = @sourceId";
                Log4NetLogger.Instance.LogDebug(sql, GetType());
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@protocolId", protocolId);
                        command.AddParameter("@sourceId", sourceId);

                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            if (reader.HasRows)
                            {
                                reader.Read();
                                int amountOfRows = (int)reader[0];
                                if (amountOfRows > 0)
                                {
                                    isSourceSaved = true;
                                }
                            }
                        }
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                }

                if (!isSourceSaved)
                {
                    sql = "insert into RTM_SOURCE_PROTOCOL_HEADS (ID_RTM_PROTOCOL_HEAD, ID_RTM_PROTOCOL_HEAD_PARENT) values (@protocolId,@sourceId)";
                    Log4NetLogger.Instance.LogDebug(sql, GetType());
                    try
                    {
                        using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                        {
                            command.CommandText = sql;
                            command.CommandType = CommandType.Text;
                            command.AddParameter("@protocolId", protocolId);
                            command.AddParameter("@sourceId", sourceId);

                            manager.ExecuteNonQuery(command, _databaseSetup);
                        }
                    }
                    catch (SqlException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                        throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                    }
                }
            }
            //done insert/update of SourceProtocols

            // Update Attachments.

            //save the files, that are assigned to the protocol.
            List<File> addedFiles = new List<File>();
            // addedFiles is local to this protocol and is shared between the attachment saves here
            // and the value saves further down.
            foreach (File attachment in protocol.Files)
            {
                SaveFile(attachment, manager, addedFiles);
                decimal sourceId;
                decimal protocolId;

                // Here an Id of -1 marks an unsaved file or protocol, whereas the source-protocol
                // loop tested IsSaved.
                if (attachment.Id != -1)
                {
                    sourceId = attachment.Id;
                }
                else
                {
                    sourceId = attachment.NewTemporaryId;
                }

                if (protocol.Id != -1)
                {
                    protocolId = protocol.Id;
                }
                else
                {
                    protocolId = protocol.NewTemporaryId;
                }
                // The category is checked only after SaveFile has run, so the file itself may
                // already be written when this exception is thrown.
                if (attachment.FileCategory == null)
                {
                    throw new DataLayerException(Messages.Protocol_CannotSaveFileBecauseMissingCategory);
                }
                //delete previously stored association between attachment and protocol.
                sql = "delete from RTM_PROTOCOL_HEAD_FILES where ID_RTM_PROTOCOL_HEAD = @protocolId and ID_FILE = @sourceId";
                Log4NetLogger.Instance.LogDebug(sql, GetType());
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@protocolId", protocolId);
                        command.AddParameter("@sourceId", sourceId);

                        // Deleting and then inserting the link replaces the category of an
                        // existing association and creates one that was missing. The delete
                        // affects zero rows when no link exists yet.
                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                }

                //define new association between attachment and protocol
                sql = "insert into RTM_PROTOCOL_HEAD_FILES (ID_FILE, ID_RTM_PROTOCOL_HEAD, ID_FILE_CATEGORY) values (@sourceId,@protocolId,@FileCategory)";
                Log4NetLogger.Instance.LogDebug(sql, GetType());
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@sourceId", sourceId);
                        command.AddParameter("@protocolId", protocolId);
                        // FileCategory was checked for null above, so taking its Id here cannot
                        // throw a null reference.
                        command.AddParameter("@FileCategory", attachment.FileCategory.Id);

                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                }
            }
            //done insert/update of files

            //save AdditionalInfos
            foreach (AdditionalInfo additionalInfo in protocol.AdditionalInfos)
            {
                // Additional infos are saved on their own, without the shared file list.
                SaveAdditionalInfo(additionalInfo, manager);
            }
            //done insert/update of additional infos
            //save Values
            foreach (Value protocolValue in protocol.Values)
            {
                // Each value receives the same addedFiles list that the attachment loop filled.
                SaveValue(protocolValue, manager, addedFiles);
            }

            foreach (Value protocolValue in protocol.RemovedValues)
            {
                // Clearing changes the Value object itself, so its Data stays empty after this
                // save.
                protocolValue.Data.Clear(); //deletion
                SaveValue(protocolValue, manager, addedFiles);
            }

            //delete Files
            foreach (File file in protocol.RemovedFiles)
            {
                // A removed file that was never saved has no link row and no file row, so it is
                // skipped.
                if (file.IsSaved)
                {
                    sql = "delete from RTM_PROTOCOL_HEAD_FILES where ID_RTM_PROTOCOL_HEAD = @idProtocol and ID_FILE = @idFile";
                    Log4NetLogger.Instance.LogDebug(sql, GetType());
                    try
                    {
                        using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                        {
                            command.CommandText = sql;
                            command.CommandType = CommandType.Text;
                            // The protocol's persisted Id is used here, with no NewTemporaryId
                            // fallback.
                            command.AddParameter("@idProtocol", protocol.Id);
                            command.AddParameter("@idFile", file.Id);

                            manager.ExecuteNonQuery(command, _databaseSetup);
                        }
                    }
                    catch (SqlException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log4NetLogger.Instance.LogError(e.ToString(), GetType());
                        throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, e);
                    }

                    // The protocol's link row is removed before the file itself is deleted, and
                    // the file is then reported to the caller through deletedFiles.
                    DeleteFile(file, manager);
                    deletedFiles.Add(file);
                        
                }
            }
        }
    }
}
