/*
 * Saves files, additional-info rows and file relations inside a caller-supplied
 * TransactionManager. Each save first counts rows with the object's key, then inserts when the
 * count is zero and otherwise updates. The internal SaveFileRelation and DeleteFileRelation each
 * open their own StandardTransactionManager, pass it to a private overload and then commit. The
 * private SaveFileRelation saves both files before the relation row, so their keys exist when the
 * relation is written. After an insert, the new identity is read back with
 * Connection.SelectLastIdentity and stored in NewTemporaryId, which callers use instead of Id
 * while the object is unsaved.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using BioWes.DataLayer.Client.Connection;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Transactions;
using draraLix.Data.Common;
using BioWes.DataLayer.Logs;
using System.Collections.Generic;

namespace BioWes.DataLayer.Client
{
    internal partial class DatabaseCommunicator
    {
        #region ----- Private Methods ----------------------

        /// <summary>
        /// Upserts one DAT_FILES row for the given file, using the same manager as the caller so
        /// every statement runs in one transaction. alreadyIteratedFiles is checked and then
        /// extended before any SQL runs. This means a file reached twice in one call chain is
        /// written only once; for example, when FileA and FileB of a relation are the same object,
        /// the second call returns at once. The check uses the list's Contains, so what counts as
        /// the same file depends on File's equality.
        /// </summary>
        private void SaveFile(File file, TransactionManager manager, List<File> alreadyIteratedFiles)
        {
            if (alreadyIteratedFiles.Contains(file))
            {
                return;
            }
            alreadyIteratedFiles.Add(file);

            string sql;

            bool isExist = false;

            #region SQL

            // A count query returns exactly one row even when nothing matches, so the result is 0
            // for a new file and at least 1 for an existing one.
            sql = "select count(ID_FILE) from DAT_FILES where ID_FILE = @Id";
            // Only the SQL text is logged, never the bound parameter values.
            Log4NetLogger.Instance.LogDebug(sql, GetType());

            try
            {
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;

                    command.AddParameter("@Id", file.Id);

                    // The reader is disposed before the insert or update below runs on the same
                    // manager.
                    using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // This is an unboxing cast, so the provider must return the count as a
                            // 32-bit int. Any other runtime type throws InvalidCastException,
                            // which the generic catch below logs and wraps.
                            var columnValue = (int)(reader[0]);
                            if (columnValue > 0)
                            {
                                isExist = true;
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // Catch order matters: SqlException is rethrown here with its stack intact and
                // without logging, so it never reaches the wrapping catch below.
                throw;
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                // Any other failure, including casts and null references while building the
                // command, is logged and turned into DataLayerException with the original as inner
                // exception.
                throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
            }
            
            #endregion

            // The insert leaves ID_FILE out of the column list. The database generates the key,
            // which is why it is fetched afterwards.
            if (!isExist)
            {
                #region ----- Insert File -----

                // The insert has no F_REPLICATE_TIME column, unlike the update branch.
                sql = "insert into DAT_FILES (ID_FILE_INTERFACE, ID_FILE_TYPE, F_PUBLICATE_ANNOTATION, F_PUBLICATE_KEYWORDS, F_PUBLICATE_PUBLIC_FROM, F_PUBLICATE_PUBLIC_UNTIL, F_CREATE_TIME, F_CREATE_AUTHOR, F_CREATE_AUTHOR_ID, F_UPDATE_TIME, F_UPDATE_AUTHOR, F_UPDATE_AUTHOR_ID, F_NAME, F_SIZE, F_DESCRIPTION, F_PATH) values (@fileInterfaceId,@fileTypeId,@Annotation,@Keywords,@PublicFrom,@PublicTo,@CreationTime,@CreationAuthor,@CreationAuthorId,@UpdateTime,@UpdateAuthor,@UpdateAuthorId,@Name,@Size,@Description,@Path)";
                Log4NetLogger.Instance.LogDebug(sql, GetType());

                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        // On insert the interface key comes from the connection's
                        // PrimaryFileInterface, not from the file's own FileInterface that the
                        // update branch uses.
                        if (Connection.PrimaryFileInterface != null)
                        {
                            command.AddParameter("@fileInterfaceId", Connection.PrimaryFileInterface.Id);
                        }
                        else
                        {
                            command.AddParameter("@fileInterfaceId", null);
                        }

                        // A file type of FileType.Unknown is stored as a NULL column, the same as
                        // a missing type.
                        if (file.FileType == null||file.FileType == FileType.Unknown)
                        {
                            command.AddParameter("@fileTypeId", null);
                        }
                        else
                        {
                            command.AddParameter("@fileTypeId", file.FileType.Id);
                        }

                        command.AddParameter("@Annotation", file.Annotation);
                        command.AddParameter("@Keywords", file.KeywordsString);
                        command.AddParameter("@PublicFrom", file.PublicFrom);
                        command.AddParameter("@PublicTo", file.PublicTo);
                        // On insert the creation time is the current local time and the update
                        // time is taken from the file. The update branch does the reverse.
                        command.AddParameter("@CreationTime", DateTime.Now);
                        // Name and id of each author are derived separately from the same identity
                        // object by the two Convert helpers.
                        command.AddParameter("@CreationAuthor", ConvertIdentityName(file.CreateAuthor));
                        command.AddParameter("@CreationAuthorId", ConvertIdentityId(file.CreateAuthor));
                        command.AddParameter("@UpdateTime", file.UpdateTime);
                        command.AddParameter("@UpdateAuthor", ConvertIdentityName(file.UpdateAuthor));
                        command.AddParameter("@UpdateAuthorId", ConvertIdentityId(file.UpdateAuthor));
                        command.AddParameter("@Name", file.Name);
                        command.AddParameter("@Size", file.Size);
                        command.AddParameter("@Description", file.Description);
                        command.AddParameter("@Path", file.Path);

                        // This must finish before SelectLastIdentity runs, since that call reads
                        // the identity produced by this insert on the same manager.
                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
                }

                #endregion

                #region ----- Get File Id -----
                
                // The identity is read as decimal and narrowed with an explicit cast. A value
                // above int.MaxValue would wrap in the default unchecked context.
                decimal id = Connection.SelectLastIdentity(manager);

                // file.Id is left unchanged; the generated key lives only in NewTemporaryId, where
                // SaveFileRelation picks it up for unsaved files.
                file.NewTemporaryId = (int)id;

                #endregion
            }
            else
            {
                #region ----- Update File -----

                // Every column is rewritten, including the creation fields, so the stored creation
                // time and author become whatever the file object holds.
                sql = "update DAT_FILES set F_PUBLICATE_ANNOTATION = @Annotation, F_PUBLICATE_KEYWORDS = @Keywords, F_PUBLICATE_PUBLIC_FROM = @PublicFrom, F_PUBLICATE_PUBLIC_UNTIL = @PublicTo, F_REPLICATE_TIME = @ReplicationTime, F_CREATE_TIME = @CreationTime, F_CREATE_AUTHOR = @CreationAuthor, F_CREATE_AUTHOR_ID = @CreationAuthorId, F_UPDATE_TIME = @UpdateTime, F_UPDATE_AUTHOR = @UpdateAuthor, F_UPDATE_AUTHOR_ID = @UpdateAuthorId, F_NAME = @Name, F_SIZE = @Size, F_DESCRIPTION = @Description, F_PATH = @Path, ID_FILE_INTERFACE = @FileInterface, ID_FILE_TYPE = @FileType where ID_FILE = @Id";
                Log4NetLogger.Instance.LogDebug(sql, GetType());

                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        command.AddParameter("@Annotation", file.Annotation);
                        command.AddParameter("@Keywords", file.KeywordsString);
                        command.AddParameter("@PublicFrom", file.PublicFrom);
                        command.AddParameter("@PublicTo", file.PublicTo);
                        // The replication time is only written here; a newly inserted row never
                        // receives it from this method.
                        command.AddParameter("@ReplicationTime", file.ReplicationTime);
                        command.AddParameter("@CreationTime", file.CreationTime);
                        command.AddParameter("@CreationAuthor",ConvertIdentityName(file.CreateAuthor));
                        command.AddParameter("@CreationAuthorId", ConvertIdentityId(file.CreateAuthor));
                        // The update time is stamped with the current local time, ignoring
                        // file.UpdateTime.
                        command.AddParameter("@UpdateTime", DateTime.Now);
                        command.AddParameter("@UpdateAuthor", ConvertIdentityName(file.UpdateAuthor));
                        command.AddParameter("@UpdateAuthorId", ConvertIdentityId(file.UpdateAuthor));
                        command.AddParameter("@Name", file.Name);
                        command.AddParameter("@Size", file.Size);
                        command.AddParameter("@Description", file.Description);
                        command.AddParameter("@Path", file.Path);

                        // Here the interface key comes from the file itself, and is NULL when the
                        // file has none.
                        if (file.FileInterface != null)
                        {
                            command.AddParameter("@FileInterface", file.FileInterface.Id);
                        }
                        else
                        {
                            command.AddParameter("@FileInterface", null);
                        }
                        if (file.FileType == null || file.FileType == FileType.Unknown)
                        {
                            command.AddParameter("@FileType", null);
                        }
                        else
                        {
                            command.AddParameter("@FileType", file.FileType.Id);
                        }

                        // The row is matched by file.Id, the same key the existence check used.
                        command.AddParameter("@Id", file.Id);

                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
                }
                #endregion
            }
        }
        /// <summary>
        /// Upserts one RTM_PROTOCOL_ADDITIONAL_INFOS row using the same count-then-insert-or-update
        /// sequence as SaveFile, but without a visited-list guard. On insert the generated key goes
        /// to additionalInfo.NewTemporaryId.
        /// </summary>
        private void SaveAdditionalInfo(AdditionalInfo additionalInfo, TransactionManager manager)
        {
            string sql;

            bool isExist = false;

            #region SQL

            // A count of zero selects the insert branch; any positive count selects the update.
            sql = "select count(ID_PROTOCOL_ADDITIONAL_INFO) from RTM_PROTOCOL_ADDITIONAL_INFOS where ID_PROTOCOL_ADDITIONAL_INFO = @Id";
            Log4NetLogger.Instance.LogDebug(sql, GetType());

            try
            {
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;

                    command.AddParameter("@Id", additionalInfo.Id);

                    using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // As in SaveFile, the count must come back as a boxed int or the cast
                            // throws and is wrapped below.
                            var columnValue = (int)(reader[0]);
                            if (columnValue > 0)
                            {
                                isExist = true;
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
            }

            #endregion

            if (!isExist)
            {
                #region SQL

                // The insert omits the key column, so the database assigns it and it is read back
                // afterwards.
                sql = "insert into RTM_PROTOCOL_ADDITIONAL_INFOS (ID_RTM_PROTOCOL_HEAD, ID_ADDITIONAL_INFO_CATEGORY, PAI_TEXT, PAI_URL) values (@idProtocol,@idCategory,@Text,@Url)";
                Log4NetLogger.Instance.LogDebug(sql, GetType());

                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        if (additionalInfo.Protocol != null)
                        {
                            // A protocol saved in this same transaction is known only by its temporary id.
                            command.AddParameter("@idProtocol", additionalInfo.Protocol.IsSaved ? additionalInfo.Protocol.Id : additionalInfo.Protocol.NewTemporaryId);
                        }
                        else
                        {
                            command.AddParameter("@idProtocol", null);
                        }

                        // A missing category becomes a NULL foreign key instead of an error.
                        if (additionalInfo.Category != null)
                        {
                            command.AddParameter("@idCategory", additionalInfo.Category.Id);
                        }
                        else
                        {
                            command.AddParameter("@idCategory", null);
                        }
                        
                        command.AddParameter("@Text", additionalInfo.Text);
                        command.AddParameter("@Url", additionalInfo.Url);

                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
                }

                #endregion

                #region ----- Get Additional Info Id -----

                // Reads the identity of the insert just run, so nothing may execute on this
                // manager between the two calls.
                decimal id = Connection.SelectLastIdentity(manager);

                // The same decimal-to-int narrowing as in SaveFile applies; additionalInfo.Id
                // itself is not changed.
                additionalInfo.NewTemporaryId = (int)id;

                #endregion
            }
            else
            {
                #region SQL

                // The update rewrites the text, URL, protocol and category, matched by
                // additionalInfo.Id.
                sql = "update RTM_PROTOCOL_ADDITIONAL_INFOS set PAI_TEXT = @Text, PAI_URL = @Url, ID_RTM_PROTOCOL_HEAD = @Protocol, ID_ADDITIONAL_INFO_CATEGORY = @Category where ID_PROTOCOL_ADDITIONAL_INFO = @Id";
                Log4NetLogger.Instance.LogDebug(sql, GetType());

                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        command.AddParameter("@Text", additionalInfo.Text);
                        command.AddParameter("@Url", additionalInfo.Url);

                        // The update branch binds Protocol.Id directly, without the IsSaved check
                        // the insert branch makes.
                        if (additionalInfo.Protocol != null)
                        {
                            command.AddParameter("@Protocol", additionalInfo.Protocol.Id);
                        }
                        else
                        {
                            command.AddParameter("@Protocol", null);
                        }
                        if (additionalInfo.Category != null)
                        {
                            command.AddParameter("@Category", additionalInfo.Category.Id);
                        }
                        else
                        {
                            command.AddParameter("@Category", null);
                        }

                        // If Id matches no row, nothing is updated and no error is raised here,
                        // because the ExecuteNonQuery result is not inspected.
                        command.AddParameter("@Id", additionalInfo.Id);

                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_SavingObjectError,ex);
                }

                #endregion
            }
        }
        /// <summary>
        /// Saves a relation and both of its files in one new transaction, then commits it. Each
        /// file's ValidateCommit is called only after the commit succeeds, so a failed save or
        /// commit skips both calls. A commit failure is wrapped in
        /// DataLayer_CommitTransactionError, and the outer catch then wraps that again in
        /// DataLayer_SavingObjectError. As a result, callers always get a DataLayerException, even
        /// for a SqlException that the inner steps rethrow unchanged.
        /// </summary>
        internal void SaveFileRelation(FileRelation relation)
        {
            try
            {
                // The using block disposes the manager on every exit path, including when Commit
                // is never reached.
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    SaveFileRelation(relation, manager);
                    try
                    {
                        manager.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                        throw new DataLayerException(Messages.DataLayer_CommitTransactionError, ex);
                    }
                    // FileA and FileB are assumed non-null here; a null file throws, and the outer
                    // catch wraps it.
                    relation.FileA.ValidateCommit();
                    relation.FileB.ValidateCommit();
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
            }
        }
        /// <summary>
        /// Makes sure both files exist in the database before the relation row references them, all
        /// within the caller's manager. A relation that already exists is left as is, so calling
        /// this twice adds no duplicate row and performs no update.
        /// </summary>
        private void SaveFileRelation(FileRelation relation, TransactionManager manager)
        {
            // A fresh list per relation keeps the visited-file guard local to this one save.
            List<File> alreadyIteratedFiles = new List<File>();
            // FileA is saved before FileB, and both saves must finish before the key lookup below,
            // because an insert is what fills NewTemporaryId.
            SaveFile(relation.FileA, manager,alreadyIteratedFiles);
            SaveFile(relation.FileB, manager,alreadyIteratedFiles);
            // An unsaved file carries its generated identity in NewTemporaryId.
            int fileAId = relation.FileA.IsSaved ? relation.FileA.Id : relation.FileA.NewTemporaryId;
            // For example, if FileB was just inserted and the identity read back was 57, fileBId
            // is 57, even though FileB.Id still holds its earlier value.
            int fileBId = relation.FileB.IsSaved ? relation.FileB.Id : relation.FileB.NewTemporaryId;
            
            string sql;

            bool isExist = false;

            #region SQL

            // The duplicate check uses the full triple of child, parent and relation type, so the
            // same pair of files may be linked once per relation type.
            sql = "select count(*) from DAT_FILE_RELATIONS where ID_FILE = @FileA and ID_FILE_PARENT = @FileB and ID_FILE_RELATION_TYPE = @RelationType";
            Log4NetLogger.Instance.LogDebug(sql, GetType());

            try
            {
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;

                    command.AddParameter("@FileA", fileAId);
                    command.AddParameter("@FileB", fileBId);
                    // RelationType is dereferenced without a null check; a null type throws and is
                    // wrapped by the generic catch.
                    command.AddParameter("@RelationType", relation.RelationType.Id);

                    using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // The same unboxing cast as in the other existence checks; count(*)
                            // must come back as int.
                            var columnValue = (int)(reader[0]);
                            if (columnValue > 0)
                            {
                                isExist = true;
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
            }

            #endregion

            // When the triple already exists, nothing further is written, since the table holds no
            // other columns to update.
            if (!isExist)
            {
                #region ----- Insert Relation -----

                // FileA fills ID_FILE and FileB fills ID_FILE_PARENT, so the argument order fixes
                // which file is the parent.
                sql = "insert into DAT_FILE_RELATIONS (ID_FILE, ID_FILE_PARENT, ID_FILE_RELATION_TYPE) values (@FileA,@FileB,@RelationType)";
                Log4NetLogger.Instance.LogDebug(sql, GetType());
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        command.AddParameter("@FileA", fileAId);
                        command.AddParameter("@FileB", fileBId);
                        command.AddParameter("@RelationType", relation.RelationType.Id);

                        // The insert runs inside the caller's transaction, so it becomes permanent
                        // only when that transaction is committed.
                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                    throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
                }
            #endregion
            }
        }
        /// <summary>
        /// Deletes one relation row in its own transaction and commits it. Commit failures are
        /// wrapped as DataLayer_CommitTransactionError, and that, like any other error, is wrapped
        /// again as DataLayer_SavingObjectError. The files are not touched and ValidateCommit is
        /// not called.
        /// </summary>
        internal void DeleteFileRelation(FileRelation relation)
        {
            try
            {
                using (TransactionManager manager = new StandardTransactionManager())
                {
                    DeleteFileRelation(relation, manager);
                    try
                    {
                        manager.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                        throw new DataLayerException(Messages.DataLayer_CommitTransactionError, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                throw new DataLayerException(Messages.DataLayer_SavingObjectError, ex);
            }
        }
        /// <summary>
        /// Removes the row matching the child, parent and relation-type triple. The keys come from
        /// FileA.Id and FileB.Id, never from NewTemporaryId, so the files' Id values must already
        /// hold their database keys. The ExecuteNonQuery result is not inspected, so deleting a
        /// relation that does not exist raises nothing.
        /// </summary>
        private void DeleteFileRelation(FileRelation relation, TransactionManager manager)
        {
            try
            {
                // The key order must match the insert: FileA is the child column and FileB the
                // parent.
                string sql = "delete from DAT_FILE_RELATIONS where ID_FILE = @FileA and ID_FILE_PARENT = @FileB and ID_FILE_RELATION_TYPE = @RelationType";
                Log4NetLogger.Instance.LogDebug(sql, GetType());
                try
                {
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;

                        command.AddParameter("@FileA", relation.FileA.Id);
                        command.AddParameter("@FileB", relation.FileB.Id);
                        command.AddParameter("@RelationType", relation.RelationType.Id);

                        manager.ExecuteNonQuery(command, _databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    // This SqlException skips the inner wrapper, but the outer catch below still
                    // logs it and wraps it.
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                    throw new DataLayerException(Messages.FileRelation_DeletingError, ex);
                }
            }
            catch (Exception ex)
            {
                Log4NetLogger.Instance.LogError(ex.ToString(), GetType());
                // Any exception reaching here is logged and wrapped again, so a non-SQL failure
                // arrives as a DataLayerException nested inside another DataLayerException, both
                // using FileRelation_DeletingError.
                throw new DataLayerException(Messages.FileRelation_DeletingError,ex);
            }
        }

        #endregion
    }
}
