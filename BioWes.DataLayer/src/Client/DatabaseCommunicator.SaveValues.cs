/*
 * Saves protocol values and value templates through a shared TransactionManager, choosing between
 * insert and update for each row by first counting rows that already carry the object's Id.
 * SaveValue walks the current items of a Value and writes each into RTM_PROTOCOL_VALUES, putting
 * the payload into one of three columns by data type. It links File payloads through
 * RTM_PROTOCOL_VALUE_FILES and then deletes the rows of removed items. SaveValueTemplate runs the
 * same check and insert-or-update for one row of DEF_PROTOCOL_VALUES. After each insert, the value
 * from Connection.SelectLastIdentity is stored as the object's NewTemporaryId, which later
 * statements use as a foreign key while the object is not marked saved.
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
    internal partial class DatabaseCommunicator
    {
        /// <summary>
        /// Saves every item in value.Data.ValueItems, then deletes the rows of
        /// value.Data.RemovedItems, all through the given manager. alreadyIteratedFiles is only
        /// handed on to SaveFile for file payloads. A parent Protocol or ValueTemplate that is not
        /// saved must already hold a NewTemporaryId from an earlier insert, because the insert
        /// below binds that id directly.
        /// </summary>
        private void SaveValue(Value value, TransactionManager manager, List<File> alreadyIteratedFiles)
        {
            // Taken once for the whole call, so every item inserted or updated here gets the same
            // PV_CREATE_TIME. An update overwrites the row's earlier creation time with this
            // value.
            var now = DateTime.Now;

            // value.Data is used outside any try block, so a null Data throws
            // NullReferenceException unwrapped instead of a data-layer exception.
            foreach (var item in value.Data.ValueItems)
            {
                // Becomes true only when a row with this item's Id already exists, and that
                // selects the update path over the insert path.
                bool result = false;
                string select = "select count(ID_RTM_PROTOCOL_VALUE) from RTM_PROTOCOL_VALUES " +
                                "where ID_RTM_PROTOCOL_VALUE = @Id";

                Log4NetLogger.Instance.LogDebug(select, typeof(DatabaseCommunicator));
                try
                {
                    // Each statement gets its own command, disposed when the block ends. The
                    // reader is likewise closed before the insert or update runs on the same
                    // manager.
                    using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = select;
                        command.CommandType = CommandType.Text;
                        // Example: an item with Id 42 that already has a row gives a count of 1
                        // and takes the update path; an Id with no matching row gives 0 and takes
                        // the insert path.
                        command.AddParameter("@Id", item.Id);
                        using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
                        {
                            // A count query returns one row, but if the reader reports none,
                            // result stays false and the item is inserted.
                            if (reader.HasRows)
                            {
                                reader.Read();
                                // The cast assumes the provider boxes the count as a 32-bit int;
                                // any other boxed type throws InvalidCastException, which the
                                // general handler below logs and wraps.
                                var number = (int)reader[0];
                                if (number > 0)
                                {
                                    result = true;
                                }
                            }
                        }
                    }
                }
                catch (SqlException)
                {
                    // Database errors propagate as the provider's own exception without being
                    // logged here. Only other failures are logged and wrapped.
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerSelectionException(typeof(Value), ex);
                }



                if (!result)
                {
                    //INSERT

                    string sql =
                        "insert into RTM_PROTOCOL_VALUES " +
                        "(ID_RTM_PROTOCOL_HEAD, ID_DEF_PROTOCOL_VALUE, PV_STRING, PV_NUMERIC, PV_TEXT, PV_CREATE_TIME) " +
                        "values (@idProtocol,@idTemplate,@StrValue,@DoubleValue,@TextValue,@CreationTime)";
                    Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
                    try
                    {
                        using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                        {
                            command.CommandText = sql;
                            command.CommandType = CommandType.Text;
                            // For an unsaved protocol, its NewTemporaryId is bound, so the new
                            // value row points at the head row inserted earlier in the same
                            // transaction. A null protocol passes null for the column.
                            if (value.Protocol != null)
                            {
                                if (value.Protocol.IsSaved)
                                {
                                    command.AddParameter("@idProtocol", value.Protocol.Id);
                                }
                                else
                                {
                                    command.AddParameter("@idProtocol", value.Protocol.NewTemporaryId);
                                }
                            }
                            else
                            {
                                command.AddParameter("@idProtocol", null);
                            }

                            if (value.ValueTemplate != null)
                            {
                                // Same rule for the template: its stored Id once saved, otherwise
                                // the NewTemporaryId from its own insert.
                                command.AddParameter("@idTemplate", value.ValueTemplate.IsSaved ? value.ValueTemplate.Id : value.ValueTemplate.NewTemporaryId);
                            }
                            else
                            {
                                command.AddParameter("@idTemplate", null);
                            }

                            // The payload goes into exactly one column. Numeric and ProtocolLink
                            // use PV_NUMERIC, SmallText uses PV_STRING and LargeText uses PV_TEXT.
                            // Every other type, File included, passes null for all three and
                            // records its payload through the link table written further down.
                            if (value.DataType == ValueDataType.Numeric)
                            {
                                command.AddParameter("@DoubleValue", item.Data);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", null);
                            }
                            else if (value.DataType == ValueDataType.SmallText)
                            {
                                command.AddParameter("@DoubleValue", null);
                                command.AddParameter("@StrValue", item.Data);
                                command.AddParameter("@TextValue", null);
                            }
                            else if (value.DataType == ValueDataType.LargeText)
                            {
                                command.AddParameter("@DoubleValue", null);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", item.Data);
                            }
                            else if (value.DataType == ValueDataType.ProtocolLink)
                            {
                                // item.Data is bound as it is for a protocol link; any conversion
                                // into the numeric column is left to the parameter and the
                                // database.
                                command.AddParameter("@DoubleValue", item.Data);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", null);
                            }
                            else
                            {
                                command.AddParameter("@DoubleValue", null);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", null);
                            }
                            command.AddParameter("@CreationTime", now);
                            manager.ExecuteNonQuery(command, this._databaseSetup);
                        }
                    }
                    catch (SqlException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                        throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, ex);
                    }

                    // Called right after the insert, before any other statement on the manager.
                    // The decimal is narrowed to int, which truncates a fraction and throws
                    // OverflowException outside the int range.
                    decimal temporaryId = this.Connection.SelectLastIdentity(manager);
                    // The item's Id is left as it was. Later statements, such as the file link
                    // below, use NewTemporaryId while item.IsSaved is false.
                    item.NewTemporaryId = (int)(temporaryId);
                }
                else
                {
                    //UPDATE
                    string update =
                        "update RTM_PROTOCOL_VALUES " +
                        "set PV_STRING = @StrValue, PV_NUMERIC = @DoubleValue, PV_TEXT = @TextValue, " +
                        "PV_CREATE_TIME = @CreationTime, ID_RTM_PROTOCOL_HEAD = @idProtocol, ID_DEF_PROTOCOL_VALUE = @idTemplate " +
                        "where ID_RTM_PROTOCOL_VALUE = @Id";
                    // Every column is rewritten from the object's current state, including both
                    // foreign keys and the creation time. The update therefore also moves the row
                    // to whatever protocol and template the value now has.
                    Log4NetLogger.Instance.LogDebug(update, typeof(DatabaseCommunicator));

                    try
                    {
                        using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                        {
                            command.CommandText = update;
                            command.CommandType = CommandType.Text;

                            if (value.Protocol != null)
                            {
                                command.AddParameter("@idProtocol", value.Protocol.Id);
                            }
                            else
                            {
                                command.AddParameter("@idProtocol", null);
                            }

                            if (value.ValueTemplate != null)
                            {
                                command.AddParameter("@idTemplate", value.ValueTemplate.Id);
                            }
                            else
                            {
                                command.AddParameter("@idTemplate", null);
                            }

                            if (value.DataType == ValueDataType.Numeric)
                            {
                                command.AddParameter("@DoubleValue", item.Data);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", null);
                            }
                            else if (value.DataType == ValueDataType.SmallText)
                            {
                                command.AddParameter("@DoubleValue", null);
                                command.AddParameter("@StrValue", item.Data);
                                command.AddParameter("@TextValue", null);
                            }
                            else if (value.DataType == ValueDataType.LargeText)
                            {
                                command.AddParameter("@DoubleValue", null);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", item.Data);
                            }
                            else if (value.DataType == ValueDataType.ProtocolLink)
                            {
                                command.AddParameter("@DoubleValue", item.Data);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", null);
                            }
                            else
                            {
                                command.AddParameter("@DoubleValue", null);
                                command.AddParameter("@StrValue", null);
                                command.AddParameter("@TextValue", null);
                            }

                            command.AddParameter("@CreationTime", now);
                            // The row is found by the item's stored Id, which is the same Id the
                            // existence check matched.
                            command.AddParameter("@Id", item.Id);
                            manager.ExecuteNonQuery(command, this._databaseSetup);
                        }
                    }
                    catch (SqlException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                        throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, ex);
                    }
                }

                // File linking runs after the value row is written, so the item already has a
                // stored Id or a fresh NewTemporaryId to link to.
                if (value.DataType == ValueDataType.File)
                {
                    // A File-typed item whose Data is not a File, for example null, keeps a value
                    // row with all payload columns null and gets no link.
                    var file = item.Data as File;
                    if (file != null)
                    {
                        // SaveFile runs first, so an unsaved file has its NewTemporaryId before
                        // the id is chosen below.
                        SaveFile(file, manager, alreadyIteratedFiles);
                        var link = false;
                        decimal idFile;
                        decimal idValueItem;
                        if (file.IsSaved)
                        {
                            idFile = file.Id;
                        }
                        else
                        {
                            idFile = file.NewTemporaryId;
                        }

                        // Same rule as for the file: the stored Id once saved, otherwise the
                        // NewTemporaryId set right after the insert above.
                        if (item.IsSaved)
                        {
                            idValueItem = item.Id;
                        }
                        else
                        {
                            idValueItem = item.NewTemporaryId;
                        }

                        // Checks for the exact value–file pair, so saving the same value again
                        // does not add a duplicate link row. Links to other files are not removed
                        // on this path, so a value can gain more links.
                        select = "select count(*) from RTM_PROTOCOL_VALUE_FILES where ID_RTM_PROTOCOL_VALUE = @valueId and ID_FILE = @fileId";
                        Log4NetLogger.Instance.LogDebug(select, typeof(DatabaseCommunicator));
                        try
                        {
                            using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                            {
                                command.CommandText = select;
                                command.CommandType = CommandType.Text;
                                command.AddParameter("@valueId", idValueItem);
                                command.AddParameter("@fileId", idFile);
                                using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
                                {
                                    if (reader.HasRows)
                                    {
                                        reader.Read();
                                        // As above, the count is read as an int, and no returned
                                        // row counts as no link.
                                        var number = (int)reader[0];
                                        if (number > 0)
                                        {
                                            link = true;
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
                            Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                            throw new DataLayerSelectionException(typeof(File), ex);
                        }

                        // The link row is inserted only when the pair is missing. Example: value
                        // 10 already linked to file 3 skips this step, while value 10 with file 4
                        // inserts a new row.
                        if (!link)
                        {
                            string sql = "insert into RTM_PROTOCOL_VALUE_FILES (ID_RTM_PROTOCOL_VALUE, ID_FILE) values (@valueId,@fileId)";
                            Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
                            try
                            {
                                using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                                {
                                    command.CommandText = sql;
                                    command.CommandType = CommandType.Text;
                                    command.AddParameter("@valueId", idValueItem);
                                    command.AddParameter("@fileId", idFile);
                                    manager.ExecuteNonQuery(command, this._databaseSetup);
                                }
                            }
                            catch (SqlException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                                throw new DataLayerSelectionException(typeof(File), ex);
                            }
                        }
                    }
                }
            }

            // Removed items are handled only after all current items are saved. For each one, its
            // link rows are deleted first and then the value row, so no link row is left pointing
            // at a deleted value.
            foreach (ValueItem item in value.Data.RemovedItems)
            {
                //File
                string sqlFileDelete = "delete from RTM_PROTOCOL_VALUE_FILES where ID_RTM_PROTOCOL_VALUE = @valueId";
                Log4NetLogger.Instance.LogDebug(sqlFileDelete, typeof(DatabaseCommunicator));
                try
                {
                    using (var command = this._databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlFileDelete;
                        command.CommandType = CommandType.Text;
                        // Only item.Id is used, so a removed item that never got a row deletes
                        // nothing; both deletes then affect zero rows without error.
                        command.AddParameter("@valueId", item.Id);
                        manager.ExecuteNonQuery(command, this._databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerSelectionException(typeof(File), ex);
                }

                string sqlDelete = "delete from RTM_PROTOCOL_VALUES where ID_RTM_PROTOCOL_VALUE = @valueId";
                Log4NetLogger.Instance.LogDebug(sqlDelete, typeof(DatabaseCommunicator));
                try
                {
                    using (var command = this._databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sqlDelete;
                        command.CommandType = CommandType.Text;
                        // Runs after the link delete above for the same Id; if that delete throws,
                        // this statement is never reached.
                        command.AddParameter("@valueId", item.Id);
                        manager.ExecuteNonQuery(command, this._databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerSelectionException(typeof(File), ex);
                }
            }
        }
        
        /// <summary>
        /// Saves one value template row, deciding between insert and update by whether a row with
        /// valueTemplate.Id exists, in the same way SaveValue does for items.
        /// </summary>
        private void SaveValueTemplate(ValueTemplate valueTemplate, TransactionManager manager)
        {
            // Runs before any field is read, so the multiplicity bounds written below are the ones
            // this call leaves on the object.
            valueTemplate.CheckMultiplicityCorrection();

            string select;
            // Set to true only when the count is above zero; otherwise the template is inserted.
            bool update = false;
            select = "select count(ID_DEF_PROTOCOL_VALUE) from DEF_PROTOCOL_VALUES " +
                     "where ID_DEF_PROTOCOL_VALUE = @Id";


            Log4NetLogger.Instance.LogDebug(select, typeof(DatabaseCommunicator));
            try
            {
                using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                {
                    command.CommandText = select;
                    command.CommandType = CommandType.Text;
                    command.AddParameter("@Id", valueTemplate.Id);
                    using (DbDataReader reader = manager.ExecuteReader(command, this._databaseSetup))
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // The same int cast and empty-reader rule as in SaveValue apply here.
                            var number = (int)reader[0];
                            if (number > 0)
                            {
                                update = true;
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
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                throw new DataLayerSelectionException(typeof(Value), ex);
            }
            if (!update)
            {
                //INSERT
                string sql =
                    "insert into DEF_PROTOCOL_VALUES " +
                    "(ID_VALUE_TYPE, ID_DEF_PROTOCOL_HEAD, PV_REPLICATE_TIME, PV_DESCRIPTION, PV_NAME, PV_MANDATORY, " +
                    "PV_MULTIPLICITY_MIN, PV_MULTIPLICITY_MAX,ID_DEF_PROTOCOL_VALUE_SUPERIOR) " +
                    "values (@ValueTypeId,@ProtocolTemplateId,@ReplicationTime,@Description,@Name,@IsMandatory," +
                    "@MultiplicityMin,@MultiplicityMax,@IdSuperior)";
                Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
                try
                {
                    using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;
                        // ValueType and ProtocolTemplate are used without null checks. A null for
                        // either throws NullReferenceException inside the try block, and the
                        // general handler logs it and rethrows it as DataLayerException.
                        command.AddParameter("@ValueTypeId", valueTemplate.ValueType.Id);
                        // -1 is only a starting value, because both branches below overwrite it.
                        decimal protocolTemplateId = -1;
                        // An unsaved protocol template contributes the NewTemporaryId from its own
                        // insert. It must therefore be saved before its value templates in the
                        // same transaction.
                        if (valueTemplate.ProtocolTemplate.IsSaved)
                        {
                            protocolTemplateId = valueTemplate.ProtocolTemplate.Id;
                        }
                        else
                        {
                            protocolTemplateId = valueTemplate.ProtocolTemplate.NewTemporaryId;
                        }

                        command.AddParameter("@ProtocolTemplateId", protocolTemplateId);
                        command.AddParameter("@ReplicationTime", valueTemplate.ReplicationTime);
                        command.AddParameter("@Description", valueTemplate.Description);
                        command.AddParameter("@Name", valueTemplate.Name);
                        command.AddParameter("@IsMandatory", valueTemplate.IsMandatory);
                        command.AddParameter("@MultiplicityMin", valueTemplate.MultiplicityMin);
                        command.AddParameter("@MultiplicityMax", valueTemplate.MultiplicityMax);
                        // An IdSuperior of -1 means there is no superior template and is written
                        // as null rather than -1. Example: IdSuperior 7 stores 7, while -1 leaves
                        // ID_DEF_PROTOCOL_VALUE_SUPERIOR null.
                        if (valueTemplate.IdSuperior != -1)
                        {
                            command.AddParameter("@IdSuperior", valueTemplate.IdSuperior);
                        }
                        else
                        {
                            command.AddParameter("@IdSuperior", null);
                        }

                        manager.ExecuteNonQuery(command, this._databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, ex);
                }

                // As in SaveValue, the value returned after the insert is narrowed to int and kept
                // as NewTemporaryId. Value rows inserted later in the transaction then bind this
                // id while the template is unsaved.
                decimal temporaryId = this.Connection.SelectLastIdentity(manager);
                valueTemplate.NewTemporaryId = (int)(temporaryId);
            }
            else
            {
                //UPDATE
                string sql =
                    "update DEF_PROTOCOL_VALUES " +
                    "set ID_VALUE_TYPE = @ValueTypeId, ID_DEF_PROTOCOL_HEAD = @ProtocolTemplateId, " +
                    "PV_REPLICATE_TIME = @ReplicationTime, PV_DESCRIPTION = @Description, PV_NAME = @Name, " +
                    "PV_MANDATORY = @IsMandatory, PV_MULTIPLICITY_MIN = @MultiplicityMin, PV_MULTIPLICITY_MAX = @MultiplicityMax, " +
                    "ID_DEF_PROTOCOL_VALUE_SUPERIOR = @IdSuperior " +
                    "where ID_DEF_PROTOCOL_VALUE = @Id";

                // The update rewrites every column from the template's current state, including
                // its protocol template and superior link, and finds the row by valueTemplate.Id.
                Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));
                try
                {
                    using (DbCommand command = this._databaseSetup.Factory.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.CommandType = CommandType.Text;
                        command.AddParameter("@ValueTypeId", valueTemplate.ValueType.Id);
                        command.AddParameter("@ProtocolTemplateId", valueTemplate.ProtocolTemplate.Id);
                        command.AddParameter("@ReplicationTime", valueTemplate.ReplicationTime);
                        command.AddParameter("@Description", valueTemplate.Description);
                        command.AddParameter("@Name", valueTemplate.Name);
                        command.AddParameter("@IsMandatory", valueTemplate.IsMandatory);
                        command.AddParameter("@MultiplicityMin", valueTemplate.MultiplicityMin);
                        command.AddParameter("@MultiplicityMax", valueTemplate.MultiplicityMax);
                        command.AddParameter("@Id", valueTemplate.Id);

                        // The same -1 rule applies on update, so clearing a superior sets the
                        // column back to null.
                        if (valueTemplate.IdSuperior != -1)
                        {
                            command.AddParameter("@IdSuperior", valueTemplate.IdSuperior);
                        }
                        else
                        {
                            command.AddParameter("@IdSuperior", null);
                        }

                        manager.ExecuteNonQuery(command, this._databaseSetup);
                    }
                }
                catch (SqlException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseCommunicator));
                    throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, ex);
                }
            }
        }
    }
}
