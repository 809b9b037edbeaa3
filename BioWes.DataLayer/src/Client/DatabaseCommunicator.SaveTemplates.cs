/*
 * Saves a protocol template's head row, value templates and file links inside a transaction the
 * caller supplies, and deletes a template inside a transaction of its own. SaveProtocolTemplate
 * counts rows with the template's id to choose between insert and update. An insert writes the
 * generated identity back into NewTemporaryId. An update first compares the stored record version
 * and throws an optimistic-locking error on a mismatch. Each statement runs through the same
 * TransactionManager and _databaseSetup, so the head, value templates, removed value templates,
 * file links and removed files are written in that order as one unit. DeleteProtocolTemplate
 * commits first, and only then removes expired files and reloads cached templates that reference
 * the deleted one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using BioWes.DataLayer.Client.Connection;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Transactions;
using draraLix.Data;
using draraLix.Data.Common;


namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// 	<c>DatabaseCommunicator</c>
	/// provides an interface to communicate between datalayer and database
	/// </summary>
	internal partial class DatabaseCommunicator
	{
        #region protocolTemplate methods
        /// <summary>
        /// Writes one template and its children through the caller's manager and never commits, so
        /// the caller decides whether the whole batch is kept. Updated templates are appended to
        /// updatedProtocolTemplates and unlinked saved files to deletedFiles, which lets the caller
        /// act on them after its commit; inserted templates are not added to either list.
        /// </summary>
        internal void SaveProtocolTemplate(ProtocolTemplate protocolTemplate, TransactionManager manager, List<object> updatedProtocolTemplates, List<File> deletedFiles)
        {
            string sqlCommand;
            // Stays false unless the count query finds at least one row with this id, and that
            // result alone picks the insert or the update branch.
            bool protocolFound = false;

            /* Look for this id in the database */
            sqlCommand = "select count(ID_DEF_PROTOCOL_HEAD) " +
                         "from DEF_PROTOCOL_HEADS " +
                         "where ID_DEF_PROTOCOL_HEAD = @protocolTemplateId";

            Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));
            // Each try block in this method follows one pattern: a SqlException propagates
            // unchanged, and any other exception is logged in full and wrapped in
            // DataLayerException with the general database message.
            try
            {
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = sqlCommand;
                    command.CommandType = CommandType.Text;
                    command.AddParameter("@protocolTemplateId", protocolTemplate.Id);
                    
                    // The reader is opened on the caller's manager, so the existence check sees
                    // rows already written earlier in the same transaction.
                    using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // A count query returns a single row; a value of 0 means the id is not
                            // stored yet, for example a template whose Id was never assigned by
                            // the database.
                            int rowNumber = (int)reader[0];
                            if(rowNumber > 0)
                            {
// ReSharper disable RedundantAssignment

                                protocolFound = true;

// ReSharper restore RedundantAssignment
                            }
                        }
                    }
                }
            }
            catch(SqlException)
            {
                // Rethrowing with a bare throw keeps the original stack trace and keeps the
                // general Exception handler below from wrapping database errors.
                throw;
            }
            catch(Exception exception)
            {
                Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
            }

            // An unknown id means a first save, so every column is written from the object and the
            // database assigns a new identity.
            if(!protocolFound)
            {
                /* Save protocol and get id */
                sqlCommand = "insert into DEF_PROTOCOL_HEADS (ID_DEF_PROTOCOL_HEAD_PARENT, ID_PROTOCOL_HEAD_GROUP, PH_ARCHIVE_TIME, PH_ARCHIVE_AUTHOR, PH_ARCHIVE_AUTHOR_ID, PH_CONFIRM_TIME, PH_CONFIRM_AUTHOR, PH_CONFIRM_AUTHOR_ID, PH_REPLICATE_REPLICATED, PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, PH_PUBLICATE_PUBLIC_FROM, PH_PUBLICATE_PUBLIC_UNTIL, PH_REPLICATE_TIME, PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, PH_NAME, PH_DESCRIPTION, PH_AMBIENT_CONDITIONS, PH_VALID, PH_RELEASED, PH_RECORD_VERSION, ID_DEF_PROTOCOL_HEAD_SUPERIOR, PH_PUBLIC) " +
                             "values (@ParentTemplateId,@GroupId,@ArchivationTime,@ArchivationAuthor,@ArchivationAuthorId,@ConfirmationTime,@ConfirmationAuthor,@ConfirmationAuthorId,@Replicated,@Annotation,@Keywords,@PublicFrom,@PublicTo,@ReplicationTime,@CreationTime,@CreationAuthor,@CreationAuthorId,@UpdateTime,@UpdateAuthor,@UpdateAuthorId,@Name,@Description,@AmbientConditions,@IsValid,@Released,@RecordVersion,@IdSuperior,@IsPublic)";

                Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlCommand;
                        command.CommandType = CommandType.Text;

                        if(protocolTemplate.ParentTemplate != null)
                        {
                            // Only pasted templates have a parent value different from NULL
                            command.AddParameter("@ParentTemplateId", protocolTemplate.ParentTemplate.Id);
                        }
                        else
                        {
                            // A new template is not yet connected to another template
                            command.AddParameter("@ParentTemplateId", null);
                        }

                        if(protocolTemplate.Group != null)
                        {
                            command.AddParameter("@GroupId", protocolTemplate.Group.Id);
                        }
                        else
                        {
                            // Default group id is 1 (NULL is not allowed)
                            command.AddParameter("@GroupId", ProtocolTemplateGroup.DefaultGroupId);
                        }

                        command.AddParameter("@ArchivationTime", protocolTemplate.ArchivationTime);
                        command.AddParameter("@ArchivationAuthor", ConvertIdentityName(protocolTemplate.ArchivationAuthor));
                        command.AddParameter("@ArchivationAuthorId", ConvertIdentityId(protocolTemplate.ArchivationAuthor));
                        command.AddParameter("@ConfirmationTime", protocolTemplate.ConfirmationTime);
                        command.AddParameter("@ConfirmationAuthor", ConvertIdentityName(protocolTemplate.ConfirmationAuthor));
                        command.AddParameter("@ConfirmationAuthorId", ConvertIdentityId(protocolTemplate.ConfirmationAuthor));
                        command.AddParameter("@Replicated", protocolTemplate.IsReplicated);
                        command.AddParameter("@Annotation", protocolTemplate.Annotation);
                        command.AddParameter("@Keywords", protocolTemplate.KeywordsString);
                        command.AddParameter("@PublicFrom", protocolTemplate.PublicFrom);
                        command.AddParameter("@PublicTo", protocolTemplate.PublicTo);
                        command.AddParameter("@ReplicationTime", protocolTemplate.ReplicationTime);
                        // The creation time is taken from the local clock at insert, not from the
                        // object; the update branch writes the object's CreationTime back instead,
                        // so the stamp set here is preserved on later saves.
                        command.AddParameter("@CreationTime", DateTime.Now);
                        command.AddParameter("@CreationAuthor", ConvertIdentityName(protocolTemplate.CreateAuthor));
                        command.AddParameter("@CreationAuthorId", ConvertIdentityId(protocolTemplate.CreateAuthor));
                        command.AddParameter("@UpdateTime", protocolTemplate.UpdateTime);
                        command.AddParameter("@UpdateAuthor", ConvertIdentityName(protocolTemplate.UpdateAuthor));
                        command.AddParameter("@UpdateAuthorId", ConvertIdentityId(protocolTemplate.UpdateAuthor));
                        command.AddParameter("@Name", protocolTemplate.Name);
                        command.AddParameter("@Description", protocolTemplate.Description);
                        command.AddParameter("@AmbientConditions", protocolTemplate.AmbientConditions);
                        command.AddParameter("@IsValid", protocolTemplate.IsValid);
                        command.AddParameter("@Released", protocolTemplate.IsCompleted);
                        command.AddParameter("@RecordVersion", protocolTemplate.RecordVersion);
                       
                        // -1 serves as the "no superior template" value and is stored as a
                        // database NULL rather than as the number.
                        if (protocolTemplate.IdSuperior != -1)
                        {
                            command.AddParameter("@IdSuperior", protocolTemplate.IdSuperior);
                        }
                        else
                        {
                            command.AddParameter("@IdSuperior", null);
                        }
                        
                        command.AddParameter("@IsPublic", protocolTemplate.IsPublic);
                        // Must run before SelectLastIdentity below on the same manager, since that
                        // call reads the identity produced by this insert.
                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
                }

                // get id of inserted protocol template so it can be put into the object
                // (the identity condition for equals and hashCode works with this id for saved protocol templates)
                decimal lastIdentity = Connection.SelectLastIdentity(manager);

                // The decimal identity is cast to int and kept as a temporary id; the file-link
                // code later in this method reads it whenever IsSaved is false, because Id is not
                // yet the stored key.
                protocolTemplate.NewTemporaryId = (int)lastIdentity;
            }
            else // if protocol template exists in database it needs to be updated
            {
                // Stays true when the version query returns no row, so a record deleted by another
                // session is not reported as a version conflict here.
                bool recordVersionValid = true;

                /* Check if DEF_PROTOCOL_HEADS record version is the same as in database */
                sqlCommand = "select PH_RECORD_VERSION from DEF_PROTOCOL_HEADS where ID_DEF_PROTOCOL_HEAD = @protocolId";
                Log4NetLogger.Instance.LogDebug(sqlCommand, typeof (DatabaseCommunicator));
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlCommand;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@protocolId", protocolTemplate.Id);
                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            if(reader.HasRows)
                            {
                                reader.Read();
                                // The stored version is compared with the version the object was
                                // loaded with; for example, stored 4 against in-memory 3 means
                                // another session saved in between.
                                int recordVersion = (int)reader[0];
                                if(recordVersion != protocolTemplate.RecordVersion)
                                {
                                    recordVersionValid = false;
                                }
                            }
                        }
                    }
                }
                catch(SqlException)
                {
                    throw;
                }
                catch(Exception exception)
                {
                    Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
                }

                // The check runs before the update, so on a conflict no head column is changed and
                // the exception reaches the caller with the template attached.
                if(!recordVersionValid)
                {
                    throw new OptimisticLockingException(protocolTemplate);
                }

                /* Update protocol template */
                sqlCommand = "update DEF_PROTOCOL_HEADS set ID_DEF_PROTOCOL_HEAD_PARENT = @ParentTemplateId, " +
                             "ID_PROTOCOL_HEAD_GROUP = @GroupId, PH_ARCHIVE_TIME = @ArchivationTime, PH_ARCHIVE_AUTHOR = @ArchivationAuthor, PH_ARCHIVE_AUTHOR_ID = @ArchivationAuthorId, PH_CONFIRM_TIME = @ConfirmationTime, PH_CONFIRM_AUTHOR = @ConfirmationAuthor, " +
                             "PH_CONFIRM_AUTHOR_ID = @ConfirmationAuthorId, PH_REPLICATE_REPLICATED = @Replicated, PH_PUBLICATE_ANNOTATION = @Annotation, PH_PUBLICATE_KEYWORDS = @Keywords, " +
                             "PH_PUBLICATE_PUBLIC_FROM = @PublicFrom, PH_PUBLICATE_PUBLIC_UNTIL = @PublicTo, PH_REPLICATE_TIME = @ReplicationTime, PH_CREATE_TIME = @CreationTime, " +
                             "PH_CREATE_AUTHOR = @CreationAuthor, PH_CREATE_AUTHOR_ID = @CreationAuthorId, PH_UPDATE_TIME = @UpdateTime, PH_UPDATE_AUTHOR = @UpdateAuthor, PH_UPDATE_AUTHOR_ID = @UpdateAuthorId, PH_NAME = @Name, PH_DESCRIPTION = @Description, " +
                             "PH_AMBIENT_CONDITIONS = @AmbientConditions, ID_DEF_PROTOCOL_HEAD_SUPERIOR = @IdSuperior, PH_PUBLIC = @IsPublic, PH_VALID = @IsValid, PH_RECORD_VERSION = @RecordVersion, PH_RELEASED = @Released " +
                             "where ID_DEF_PROTOCOL_HEAD = @Id";
                Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));

                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlCommand;
                        command.CommandType = CommandType.Text;

                        if(protocolTemplate.ParentTemplate != null)
                        {
                            command.AddParameter("@ParentTemplateId", protocolTemplate.ParentTemplate.Id);
                        }
                        else
                        {
                            command.AddParameter("@ParentTemplateId", null);
                        }

                        if(protocolTemplate.Group != null)
                        {
                            command.AddParameter("@GroupId", protocolTemplate.Group.Id);
                        }
                        else
                        {
                            command.AddParameter("@GroupId", ProtocolTemplateGroup.DefaultGroupId);
                        }

                        if (protocolTemplate.IdSuperior != -1)
                        {
                            command.AddParameter("@IdSuperior", protocolTemplate.IdSuperior);
                        }
                        else
                        {
                            command.AddParameter("@IdSuperior", null);
                        }
                        
                        command.AddParameter("@ArchivationTime", protocolTemplate.ArchivationTime);
                        command.AddParameter("@ArchivationAuthor", ConvertIdentityName(protocolTemplate.ArchivationAuthor));
                        command.AddParameter("@ArchivationAuthorId", ConvertIdentityId(protocolTemplate.ArchivationAuthor));
                        command.AddParameter("@ConfirmationTime", protocolTemplate.ConfirmationTime);
                        command.AddParameter("@ConfirmationAuthor", ConvertIdentityName(protocolTemplate.ConfirmationAuthor));
                        command.AddParameter("@ConfirmationAuthorId", ConvertIdentityId(protocolTemplate.ConfirmationAuthor));
                        command.AddParameter("@Replicated", protocolTemplate.IsReplicated);
                        command.AddParameter("@Annotation", protocolTemplate.Annotation);
                        command.AddParameter("@Keywords", protocolTemplate.KeywordsString);
                        command.AddParameter("@PublicFrom", protocolTemplate.PublicFrom);
                        command.AddParameter("@PublicTo", protocolTemplate.PublicTo);
                        command.AddParameter("@ReplicationTime", protocolTemplate.ReplicationTime);
                        // Writes back the creation values held by the object, so an update does
                        // not move the original creation time.
                        command.AddParameter("@CreationTime", protocolTemplate.CreationTime);
                        command.AddParameter("@CreationAuthor", ConvertIdentityName(protocolTemplate.CreateAuthor));
                        command.AddParameter("@CreationAuthorId", ConvertIdentityId(protocolTemplate.CreateAuthor));
                        // The update time comes from the local clock, not from the object's
                        // UpdateTime.
                        command.AddParameter("@UpdateTime", DateTime.Now);
                        command.AddParameter("@UpdateAuthor", ConvertIdentityName(protocolTemplate.UpdateAuthor));
                        command.AddParameter("@UpdateAuthorId", ConvertIdentityId(protocolTemplate.UpdateAuthor));
                        command.AddParameter("@Name", protocolTemplate.Name);
                        command.AddParameter("@Description", protocolTemplate.Description);
                        command.AddParameter("@AmbientConditions", protocolTemplate.AmbientConditions);
                        command.AddParameter("@IsValid", protocolTemplate.IsValid);
                        command.AddParameter("@IsPublic", protocolTemplate.IsPublic);
                        // The stored version is raised by one while the object keeps its old
                        // value; for example, a template loaded at version 3 is saved as 4, and a
                        // second save of the same object would then fail the check above until the
                        // object is refreshed.
                        command.AddParameter("@RecordVersion", protocolTemplate.RecordVersion + 1);
                        command.AddParameter("@Released", protocolTemplate.IsCompleted);
                        command.AddParameter("@Id", protocolTemplate.Id);

                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
                }
                // Only the update branch reports here, so the caller can refresh or re-version
                // exactly the templates that already existed.
                updatedProtocolTemplates.Add(protocolTemplate);
            }
            
            /* Save value templates */
            foreach(ValueTemplate valueTemplate in protocolTemplate.ValueTemplates)
            {
                // Value templates are saved only after the head row has been inserted or updated,
                // and they use the same manager, so they share the transaction.
                SaveValueTemplate(valueTemplate, manager);
            }
            
            /* Unlink removed value templates */
            foreach(ValueTemplate valueTemplate in protocolTemplate.RemovedValueTemplates)
            {
                // Reset for each removed value template, so one template's result never carries
                // over to the next.
                bool referenceFound = false;
                sqlCommand = "select count(ID_DEF_PROTOCOL_VALUE) " +
                             "from RTM_PROTOCOL_VALUES " +
                             "where ID_DEF_PROTOCOL_VALUE = @valueTemplateId";
                Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlCommand;
                            command.CommandType = CommandType.Text;
                            command.AddParameter("@valueTemplateId", valueTemplate.Id);
                        using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                        {
                            if (reader.HasRows)
                            {
                                reader.Read();
                                // A non-zero count means recorded protocol values still point at
                                // this value template definition.
                                int rowNumber = (int) reader[0];
                                if(rowNumber > 0)
                                {
                                    referenceFound = true;
                                }
                            }
                        }
                    }
                }
                catch(SqlException)
                {
                    throw;
                }
                catch(Exception exception)
                {
                    Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
                }
                if(referenceFound)
                {
                    // Aborts the whole save, including everything written so far in this method,
                    // and names the value template that is still in use; the caller's transaction
                    // decides what is kept.
                    throw new DataLayerException(
                        String.Format(Messages.ValueTemplate_CannotDeleteBecauseReferenceExists, valueTemplate.Name));
                }
                /* Value template not used so it can be deleted from table DEF_PROTOCOL_VALUES */
                sqlCommand = "delete from DEF_PROTOCOL_VALUES " +
                             "where ID_DEF_PROTOCOL_VALUE = @valueTemplateId";
                Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlCommand;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@valueTemplateId", valueTemplate.Id);
                        // Reached only when the count above was zero, so definitions that are
                        // still referenced are never deleted here.
                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch(SqlException)
                {
                    throw;
                }
                catch(Exception exception)
                {
                    Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerSelectionException(typeof(File), exception);
                }
            }
            
            /* Save files of protocolTemplate */
            List<File> fileNames = new List<File>();
            foreach(File file in protocolTemplate.Files)
            {
                // Saves the file itself first so that a new file gets its temporary id before the
                // link row below needs it; fileNames is handed to SaveFile and only collects what
                // SaveFile adds.
                SaveFile(file, manager, fileNames);

                // information about file category is save into the file table 
                decimal fileId;
            	// Saved files use their stored Id and new ones the NewTemporaryId set during
            	// SaveFile; the protocol id below is chosen in the same way.
            	if(file.IsSaved)
                    fileId = file.Id;
			    else
                    fileId = file.NewTemporaryId;

                decimal protocolTemplateId;
                // For a template inserted above in this call, IsSaved is expected to be false, so
                // its link rows use the identity read after the insert.
                if(protocolTemplate.IsSaved)
                {
                    protocolTemplateId = protocolTemplate.Id;
                }
                else
                {
                    protocolTemplateId = protocolTemplate.NewTemporaryId;
                }

                // The category is checked only after SaveFile has already run for this file, so
                // the exception aborts a save in which the file row may already be written.
                if(file.FileCategory == null)
                {
                    throw new DataLayerException(Messages.Protocol_CannotSaveFileBecauseMissingCategory);
                }

                /* Look for old data sets with this combination of ids and delete them */
                sqlCommand = "delete from DEF_PROTOCOL_HEAD_FILES where ID_DEF_PROTOCOL_HEAD = @protocolId and ID_FILE = @sourceId";
                // Deleting any existing link for this protocol and file pair before inserting
                // makes a repeated save replace the row instead of adding a second link, and a
                // changed category is picked up.
                Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlCommand;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@protocolId", protocolTemplateId);
                        command.AddParameter("@sourceId", fileId);
                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch(SqlException)
                {
                    throw;
                }
                catch(Exception exception)
                {
                    Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
                }
                /* Save data set with combination of source and protocol ids */
                sqlCommand = "insert into DEF_PROTOCOL_HEAD_FILES (ID_FILE, ID_DEF_PROTOCOL_HEAD, ID_FILE_CATEGORY) " +
                             "values (@sourceId,@protocolId,@FileCategory)";
                Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlCommand;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@sourceId", fileId);
                        command.AddParameter("@protocolId", protocolTemplateId);
                        command.AddParameter("@FileCategory", file.FileCategory.Id);
                        
                        // One link row per file carries the category id, so each link stores the
                        // file's current category.
                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch(SqlException)
                {
                    throw;
                }
                catch(Exception exception)
                {
                    Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
                }
            }
            /* Unlink removed files */
            foreach(File file in protocolTemplate.RemovedFiles)
            {
                /* If file was not saved it doesn't need to be unlinked */
                if(file.IsSaved)
                {
                    // Unsaved removed files never had a link row, so only saved ones reach this
                    // delete.
                    sqlCommand = "delete from DEF_PROTOCOL_HEAD_FILES " +
                                 "where ID_DEF_PROTOCOL_HEAD = @idProtocolTemplate and ID_FILE = @idFile";
                    Log4NetLogger.Instance.LogDebug(sqlCommand, typeof(DatabaseCommunicator));
                    try
                    {
                        using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                        {
                            command.CommandText = sqlCommand;
                            command.CommandType = CommandType.Text;

                            // Uses the template's stored Id, not the temporary id used for new
                            // links above.
                            command.AddParameter("@idProtocolTemplate", protocolTemplate.Id);
                            command.AddParameter("@idFile", file.Id);
                            
                            manager.ExecuteNonQuery(command, _databaseSetup);
                        }
                    }
                    catch(SqlException)
                    {
                        throw;
                    }
                    catch(Exception exception)
                    {
                        Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                        throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
                    }
                    // The file is deleted within the same transaction right after its link is
                    // removed, and it is recorded in deletedFiles so the caller can handle it once
                    // the transaction is done.
                    DeleteFile(file, manager);
                    deletedFiles.Add(file);
                }
            }
        }

        /// <summary>
        /// Self-contained delete: opens and commits its own transaction instead of joining one the
        /// caller passes in.
        /// </summary>
        internal void DeleteProtocolTemplate(ProtocolTemplate protocolTemplate)
        {
            try
            {
                List<File> expiredFiles = new List<File>();

                // The manager lives only within this using block, and every statement in the
                // overload below runs through it.
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    // The overload fills expiredFiles with files whose links were removed, so they
                    // can be deleted from disk after the commit.
                    DeleteProtocolTemplate(protocolTemplate, manager, expiredFiles);

                    try
                    {
                        // A commit failure is logged and rethrown as DataLayerException; the outer
                        // catch then wraps it once more with the deleting-object message.
                        manager.Commit();
                    }
                    catch(Exception exception)
                    {
                        Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                        // Throwing here skips the disk cleanup and cache reload below, so no files
                        // are removed for a delete that was not committed.
                        throw new DataLayerException(Messages.DataLayer_CommitTransactionError, exception);
                    }

                    /* After the committed unlinking of files from protocol and value templates delete expired files from disk */
                    DeleteFilesInInterface(expiredFiles);

                    // Templates referenced by the deleted protocol template must be updated because some of the protocol's values might be
                    // transferred to the referenced templates (e.g. in case of empty templates containing list values)
                    foreach(KeyValuePair<int,ProtocolTemplate> entry in _protocolTemplates)
                    {
                        // Walks every cached template and reloads those whose parent chain
                        // includes the deleted template, so their in-memory state matches what the
                        // database holds after the delete.
                        if(entry.Value.HasParentTemplate(protocolTemplate))
                        {
                            // Reload runs after the commit, so it reads the committed rows.
                            entry.Value.Reload();
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                // Any failure in this method, including the wrapped commit error and failures in
                // file cleanup or reloading, ends up here and is rethrown with the deleting-object
                // message.
                Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerException(Messages.DataLayer_DeletingObjectError, exception);
            }
        }
		#endregion
	}
}
