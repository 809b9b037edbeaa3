/*
 * Deletes protocol templates and protocols by removing their dependent rows before the head row,
 * and saves protocol template groups by inserting or updating them. Each step builds a
 * parameterized text command, logs its SQL at debug level and runs it through a
 * TransactionManager. A SqlException passes through unchanged, while any other exception is logged
 * and wrapped in a DataLayerException with the general database message. Files attached to a
 * deleted object are collected into a list and deleted through the same manager. The public
 * DeleteProtocol owns its transaction and commits it; the private delete helpers and the group
 * save leave commit to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using draraLix.Data.Common;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Transactions;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Provides methods for data layer's communication with the database.
	/// </summary>
	/// <remarks>
	/// This class provides methods for creating, deletion and data synchronization with the underlying database.
	/// </remarks>
	internal partial class DatabaseCommunicator
	{
	    /// <summary>
	    /// Deletes a protocol template through the caller's transaction and fails early if any
	    /// protocol head still references it. Otherwise it detaches child templates, then deletes
	    /// the template values, file links, the collected files, access permissions and finally the
	    /// head row. The caller's deletedFiles list receives the template's files.
	    /// </summary>
	    private void DeleteProtocolTemplate(ProtocolTemplate protocolTemplate, TransactionManager manager, List<File> deletedFiles)
		{
			String sql;

			// Names of protocols that were created from this template; a non-empty list blocks the
			// deletion.
			var userNames = new List<String>();

			sql = "select PH_NAME from RTM_PROTOCOL_HEADS where ID_DEF_PROTOCOL_HEAD = @protocolTemplateId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
				using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;				

					command.AddParameter("@protocolTemplateId", protocolTemplate.Id);					

                    using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
					{
						while (reader.Read())
						{
							// A null PH_NAME comes back as DBNull, and the cast then throws
							// InvalidCastException, which the general catch below logs and wraps.
							var userName = (String)reader[0];
							userNames.Add(userName);
						}
					}
				}
			}
			catch (SqlException)
			{
				// Rethrown as is so callers still see the provider's SqlException rather than the
				// wrapped general error.
				throw;
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));

				throw new DataLayerException(Messages.DataLayer_GeneralDatabaseException, exception);
			}

			// This check runs before any modifying statement, so a blocked deletion has not
			// changed any rows yet.
			if (userNames.Count > 0)
			{
				var names = String.Empty;

				foreach (var userName in userNames)
				{
					// Each name is appended with a trailing comma. For protocols "A" and "B" the
					// loop builds "A,B,", and the Substring below trims it to "A,B".
					names = String.Format("{0}{1},", names, userName);
				}

				// Safe on length because the count check guarantees at least one name, and so at
				// least one trailing comma.
				names = names.Substring(0, names.Length - 1);

				throw new DataLayerException(String.Format(Messages.DataLayer_ProtocolTemplateCannotBeDeletedDueToProtocolConstraint, names));
			}

			// Child templates are detached rather than deleted, so no template row still points at
			// this one when its head row is removed at the end.
			sql = "update DEF_PROTOCOL_HEADS set ID_DEF_PROTOCOL_HEAD_PARENT = null where ID_DEF_PROTOCOL_HEAD_PARENT = @protocolTemplateId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolTemplateId", protocolTemplate.Id);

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

			sql = "delete from DEF_PROTOCOL_VALUES where ID_DEF_PROTOCOL_HEAD = @protocolTemplateId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolTemplateId", protocolTemplate.Id);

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

			// The files are collected before their link rows are removed, while
			// protocolTemplate.Files still lists them.
			foreach (File file in protocolTemplate.Files)
			{
				deletedFiles.Add(file);
			}

			sql = "delete from DEF_PROTOCOL_HEAD_FILES where ID_DEF_PROTOCOL_HEAD = @protocolTemplateId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolTemplateId", protocolTemplate.Id);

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

			// Every entry in the list is deleted, including any the caller added before this call.
			// The link rows are already gone at this point.
			if (deletedFiles.Count > 0)
			{
				foreach (File file in deletedFiles)
				{
					file.Delete(manager);
				}
			}

			// Access permissions for templates use object type 'D'; protocols use 'P'.
			sql = "delete from SYS_ACCESS_PERMISSIONS where ID_OBJECT = @protocolTemplateId and AP_OBJECT_TYPE = 'D'";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolTemplateId", protocolTemplate.Id);							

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

			// The head row is deleted last, after every dependent row above has been removed.
			sql = "delete from DEF_PROTOCOL_HEADS where ID_DEF_PROTOCOL_HEAD = @protocolTemplateId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolTemplateId", protocolTemplate.Id);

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
		}

		/// <summary>
		/// Deletes a protocol in its own transaction. DeleteFilesInInterface runs after the commit, so
		/// a failed commit leaves the files in place. Any failure, including a commit error, reaches
		/// the caller wrapped as DataLayer_DeletingObjectError.
		/// </summary>
		internal void DeleteProtocol(Protocol protocol)
		{
			try
			{
				var deletedFiles = new List<File>();

				// The manager exists only for this call; everything done by the private overload
				// runs in it and is committed once.
				using (TransactionManager manager = new StandardTransactionManager())
				{
					DeleteProtocol(protocol, manager, deletedFiles);

					try
					{
						// A commit failure is wrapped as DataLayer_CommitTransactionError. The
						// outer catch then wraps it again, so it ends up as the inner exception.
						manager.Commit();
					}
					catch (Exception exception)
					{
						Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));

						throw new DataLayerException(Messages.DataLayer_CommitTransactionError, exception);
					}

					DeleteFilesInInterface(deletedFiles);

					// Cached protocols that list the deleted protocol as a source are reloaded,
					// because their RTM_SOURCE_PROTOCOL_HEADS rows were removed in the
					// transaction.
					foreach (var item in _protocols)
					{
						if (item.Value.HasSourceProtocol(protocol))
						{
							item.Value.Reload();
						}
					}
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));

				throw new DataLayerException(Messages.DataLayer_DeletingObjectError, exception);
			}
		}

		/// <summary>
		/// Deletes a protocol inside the caller's transaction. It removes the source links in both
		/// directions, additional infos, head file links, value file links, values, the collected
		/// files, access permissions and finally the head row. Files from the head and from
		/// file-typed values go into deletedFiles.
		/// </summary>
		private void DeleteProtocol(Protocol protocol, TransactionManager manager, List<File> deletedFiles)
		{
			String sql = "delete from RTM_SOURCE_PROTOCOL_HEADS where ID_RTM_PROTOCOL_HEAD = @protocolId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolId", protocol.Id);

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

			// This removes the rows where this protocol is the parent source of another protocol.
			// The statement above covered the rows where it is the child.
			sql = "delete from RTM_SOURCE_PROTOCOL_HEADS where ID_RTM_PROTOCOL_HEAD_PARENT = @protocolId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolId", protocol.Id);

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

			sql = "delete from RTM_PROTOCOL_ADDITIONAL_INFOS where ID_RTM_PROTOCOL_HEAD = @protocolId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolId", protocol.Id);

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

			// The head's files are collected before their link rows are deleted.
			foreach (File file in protocol.Files)
			{
				deletedFiles.Add(file);
			}

			sql = "delete from RTM_PROTOCOL_HEAD_FILES where ID_RTM_PROTOCOL_HEAD = @protocolId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolId", protocol.Id);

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

			// A file-typed value contributes its single file from GetFile. Every value, whatever
			// its type, then has its value-file link rows cleared per value item.
			foreach (Value value in protocol.Values)
			{
				if (value.DataType == ValueDataType.File)
				{
					File file = value.GetFile();

					deletedFiles.Add(file);
				}

				// One delete runs per value item, keyed by the item's Id. A value with three items
				// issues three statements.
				foreach (ValueItem item in value.Data.ValueItems)
				{
					sql = "delete from RTM_PROTOCOL_VALUE_FILES where ID_RTM_PROTOCOL_VALUE = @valueId";

					Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

					try
					{
                        using (DbCommand command = _databaseSetup.Factory.CreateCommand())
						{
							command.CommandText = sql;

							command.CommandType = CommandType.Text;

							command.AddParameter("@valueId", item.Id);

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
				}
			}

			// Values are deleted only after the value-file link rows that reference them have been
			// removed.
			sql = "delete from RTM_PROTOCOL_VALUES where ID_RTM_PROTOCOL_HEAD = @protocolId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolId", protocol.Id);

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

			// Deletes every file in the list, including entries added before this call, through
			// the same manager, so they commit or fail with the rest of the deletion.
			if (deletedFiles.Count > 0)
			{
				foreach (File file in deletedFiles)
				{
					file.Delete(manager);
				}
			}	

			// Object type 'P' marks protocol permissions; templates use 'D'.
			sql = "delete from SYS_ACCESS_PERMISSIONS where ID_OBJECT = @protocolId and AP_OBJECT_TYPE = 'P'";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolId", protocol.Id);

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
			

			// The head row goes last, after all rows that depend on it.
			sql = "delete from RTM_PROTOCOL_HEADS where ID_RTM_PROTOCOL_HEAD = @protocolId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@protocolId", protocol.Id);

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
		}

		/// <summary>
		/// Removes a file's DAT_FILES row in the caller's transaction. A file that was never saved
		/// has no row, so the method returns without any database call.
		/// </summary>
		internal void DeleteFile(File file, TransactionManager manager)
		{
			if (file.IsSaved == false)
			{
				return;
			}

			String sql = "delete from DAT_FILES where ID_FILE = @fileId";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@fileId", file.Id);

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
		}

		/// <summary>
		/// Inserts or updates a protocol template group in the caller's transaction, depending on
		/// whether a row with group.Id already exists. After an insert, the database-assigned id is
		/// stored in group.NewTemporaryId; group.Id is not changed here.
		/// </summary>
		internal void SaveProtocolTemplateGroup(ProtocolTemplateGroup group, TransactionManager manager)
		{
			String sql;

			Boolean isExisting = false;

			sql = "select count(ID_PROTOCOL_HEAD_GROUP) from DEF_PROTOCOL_HEAD_GROUPS where ID_PROTOCOL_HEAD_GROUP = @Id";

			Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

			try
			{
                using (DbCommand command = _databaseSetup.Factory.CreateCommand())
				{
					command.CommandText = sql;

					command.CommandType = CommandType.Text;

					command.AddParameter("@Id", group.Id);

                    using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
					{
						// A count query returns exactly one row. SQL Server's COUNT returns int,
						// which matches the Int32 cast.
						if (reader.HasRows)
						{
							reader.Read();

							Int32 count = (Int32)reader[0];

							if (count > 0)
							{
								isExisting = true;
							}
						}
					}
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

			if (isExisting == false)
			{
				// ID_PROTOCOL_HEAD_GROUP is left out of the insert, so the database assigns the
				// new id.
				sql = "insert into DEF_PROTOCOL_HEAD_GROUPS(ID_PROTOCOL_HEAD_GROUP_PARENT, PHG_NAME, PHG_DESCRIPTION, PHG_SYSTEM) values (@ParentGroupId,@Name,@Description,@IsSystem)";

				Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

				try
				{
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
					{
						command.CommandText = sql;

						command.CommandType = CommandType.Text;
						
						// A group without a parent is saved as a root group.
						if (group.ParentGroup != null)
						{
							command.AddParameter("@ParentGroupId", group.ParentGroup.Id);
						}
						else
						{
							command.AddParameter("@ParentGroupId", null);
						}

						command.AddParameter("@Name", group.Name);

						command.AddParameter("@Description", group.Description);

						command.AddParameter("@IsSystem", group.IsSystem);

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
				{
					// The identity is read through the same manager right after the insert. This
					// sits outside the try blocks, so its exceptions are not wrapped. The explicit
					// Decimal-to-Int32 cast throws OverflowException for values outside the Int32
					// range.
					Decimal newId = Connection.SelectLastIdentity(manager);
					group.NewTemporaryId = (Int32)newId;
				}
			}
			else
			{
				// The existing row is updated in place, keyed by group.Id. All four columns are
				// overwritten, so a null parent turns the group into a root group.
				sql = "update DEF_PROTOCOL_HEAD_GROUPS set ID_PROTOCOL_HEAD_GROUP_PARENT = @ParentGroupId, PHG_NAME = @Name, PHG_DESCRIPTION = @Description, PHG_SYSTEM = @IsSystem where ID_PROTOCOL_HEAD_GROUP = @Id";

				Log4NetLogger.Instance.LogDebug(sql, typeof(DatabaseCommunicator));

				try
				{
                    using (DbCommand command = _databaseSetup.Factory.CreateCommand())
					{
						command.CommandText = sql;

						command.CommandType = CommandType.Text;

						if (group.ParentGroup != null)
						{
							command.AddParameter("@ParentGroupId", group.ParentGroup.Id);
						}
						else
						{
							command.AddParameter("@ParentGroupId", null);
						}

						command.AddParameter("@Name", group.Name);

						command.AddParameter("@Description", group.Description);

						command.AddParameter("@IsSystem", group.IsSystem);

						command.AddParameter("@Id", group.Id);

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
			}
		}

	}
}
