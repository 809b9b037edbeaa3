/*
 * Stores telemetry node trees in the TLMTR_NODE table through a DatabaseSetup and reads them back
 * as DataTables. CreateFileTelemetryDatabase creates the database, then the table and its indexes.
 * SaveTelemetryData writes a whole tree in one transaction under a new ID_TREE, recursing through
 * SaveNodeData. DeleteOldTelemetryData removes rows by NODE_SAVED, and the LoadTelemetry overloads
 * select by tree id or save-date range. For SQLite and MsSqlCe one connection is opened once and
 * kept in _fileConnection until Dispose; for other types each operation opens its own connection
 * and ProcessUsedConnection closes it. Failures reach callers as TelemetryException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using draraLix.Telemetry.Nodes;
using draraLix.Telemetry;
using draraLix.Data.Common;
using draraLix.IO;

namespace draraLix.Data.Telemetry
{
    /// <summary>
    /// Telemtrický server pro ukládání stavových informací aplikace v databázi.
    /// </summary>
    public class TelemetryServerDatabase : IDisposable
    {
        private const string TlmtrNodeTable = "TLMTR_NODE";

        /// <summary>
        /// ID_TREE groups the rows of one saved snapshot; ID_PARENT holds the parent row's ID_NODE
        /// and is null for the root. NODE_SAVED defaults to insert time and is the column that
        /// deletion and the date-range load compare against.
        /// </summary>
        private const string CreateTableSqlCommand =
            "CREATE TABLE TLMTR_NODE (" +
            " ID_NODE int identity not null," +
            " ID_TREE int not null," +
            " ID_PARENT int null," +
            "NODE_KEY nvarchar(64) null," +
            "NODE_TITLE nvarchar(64) null," +
            "NODE_VALUE nvarchar(256) not null," +
            "NODE_CHANGED datetime null," +
            "NODE_SAVED datetime not null default getdate()," +
            "NODE_TYPE nvarchar(64) null," +
            "NODE_SEVERITY int not null," +
            "constraint PK_TLMTR_NODE primary key (ID_NODE));";

        /// <summary>
        /// ID_NODE orders the loads, NODE_SAVED serves deletes and date loads, and ID_TREE serves
        /// tree loads and the MAX lookups.
        /// </summary>
        private const string CreateIndex1SqlCommand = "create index Index_1 on TLMTR_NODE (ID_NODE ASC);";
        private const string CreateIndex2SqlCommand = "create index Index_2 on TLMTR_NODE (NODE_SAVED ASC);";
        private const string CreateIndex3SqlCommand = "create index Index_3 on TLMTR_NODE (NODE_KEY ASC);";
        private const string CreateIndex4SqlCommand = "create index Index_4 on TLMTR_NODE (ID_TREE ASC);";

        /// <summary>
        /// Owned by this instance: Dispose disposes it.
        /// </summary>
        private readonly DatabaseSetup _databaseSetup;
        /// <summary>
        /// Used only for SQLite and MsSqlCe; stays null for other database types.
        /// </summary>
        private DbConnection _fileConnection;

        /// <summary>
        /// Vytvoří novou instanci třídy <see cref="TelemetryServerDatabase"/>.
        /// </summary>
        /// <param name="databaseSetup">Nastavení databáze.</param>
        public TelemetryServerDatabase(DatabaseSetup databaseSetup)
        {
            _databaseSetup = databaseSetup;
        }

        /// <summary>
        /// Throws NotSupportedException rather than returning false when the setup has no creator;
        /// DatabaseTelemetryServer catches that case.
        /// </summary>
        internal bool FileDatabaseExist()
        {
            if (_databaseSetup.DatabaseCreator == null)
            {
                throw new NotSupportedException(
                    String.Format("{0} nepodporuje rozhraní IDatabaseCreator.", _databaseSetup.GetType()));
            }

            return _databaseSetup.DatabaseCreator.DatabaseExists();
        }

        /// <summary>
        /// Does nothing when the database already exists, so the table check below runs only right
        /// after the database is created.
        /// </summary>
        internal void CreateFileTelemetryDatabase()
        {
            if (!FileDatabaseExist())
            {
                try
                {
                    _databaseSetup.DatabaseCreator.CreateDatabase();
                }
                catch (Exception ex)
                {
                    // The message names the "Data Source" value of the connection string.
                    throw new TelemetryException(
                        String.Format(@"Nepodařilo se vytvořit novou souborovou databázi: {0}",
                            _databaseSetup.ConnectionString["Data Source"]), ex);
                }

                if (!_databaseSetup.TableExists(TlmtrNodeTable))
                {
                    // vytvoření nové tabulky
                    try
                    {
                        // One command is reused: the table must exist before its indexes, so the
                        // statements run in this order, each replacing CommandText.
                        using (var cmd = _databaseSetup.Factory.CreateCommand())
                        {
                            cmd.CommandText = CreateTableSqlCommand;
                            _databaseSetup.ExecuteNonQuery(cmd);

                            cmd.CommandText = CreateIndex1SqlCommand;
                            _databaseSetup.ExecuteNonQuery(cmd);

                            cmd.CommandText = CreateIndex2SqlCommand;
                            _databaseSetup.ExecuteNonQuery(cmd);

                            cmd.CommandText = CreateIndex3SqlCommand;
                            _databaseSetup.ExecuteNonQuery(cmd);
                            
                            cmd.CommandText = CreateIndex4SqlCommand;
                            _databaseSetup.ExecuteNonQuery(cmd);
                            
                        }                     
                    }
                    catch (DbException ex)
                    {
                        // Only DbException is wrapped here; other exceptions from the DDL
                        // propagate unchanged.
                        throw new TelemetryException(string.Format(@"Nepodařilo se vytvořit novou tabulku: {0}", TlmtrNodeTable), ex);
                    }
                }
            }
        }

        internal void SaveTelemetryData(ITelemetryNode root)
        {
            DbConnection connection = null;
            DbCommand cmd = null;

            try
            {
                // cmd is assigned by the using statement so the catch blocks can reach its
                // transaction.
                using (cmd = _databaseSetup.Factory.CreateCommand())
                {
                    connection = GetConnection();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = connection;

                    // zjištění maximálního ID jako pořadový číslo stromu
                    cmd.CommandText =
                        "SELECT (MAX(ID_TREE) +1) FROM TLMTR_NODE";
                    // MAX over an empty table is NULL and NULL + 1 stays NULL, so the scalar is
                    // DBNull and the first tree gets id 1; with a highest ID_TREE of 7 the new
                    // tree gets 8.
                    var idTree = cmd.ExecuteScalar();
                    if (idTree is DBNull)
                    {
                        idTree = 1;
                    }

                    // The transaction starts after the id is read; all inserts for the tree run
                    // under it, so any failure rolls back the whole tree.
                    cmd.Transaction = connection.BeginTransaction();

                    // uložímě data
                    SaveNodeData(root, cmd.Transaction, Convert.ToInt32(idTree), null);

                    cmd.Transaction.Commit();
                    
                    ProcessUsedConnection(connection);
                }
            }
            catch (DbException ex)
            {
                // Rolls back before wrapping so no partial tree is committed.
                if (cmd != null && cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }

                throw new TelemetryException(string.Format(@"Při provádění [{0}] se vyskytla chyba.", "SaveNodeData"), ex);
            }
            catch (Exception ex)
            {
                if (cmd != null && cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }

                throw new TelemetryException(string.Format(@"Při provádění [{0}] se vyskytla chyba.", "SaveNodeData"), ex);
            }
            finally
            {
                // For SQLite and MsSqlCe this leaves the shared connection open; for other types
                // it closes and disposes it.
                ProcessUsedConnection(connection);
            }
        }

        /// <summary>
        /// Depth-first: a node is inserted before its children, so each child receives its parent's
        /// new ID_NODE as idParent.
        /// </summary>
        private void SaveNodeData(ITelemetryNode node, DbTransaction transaction, int idTree, int? idParent)
        {
            using (var cmd = _databaseSetup.Factory.CreateCommand())
            {
                cmd.CommandText =
                    "INSERT INTO TLMTR_NODE (ID_TREE,ID_PARENT,NODE_KEY,NODE_TITLE,NODE_VALUE,NODE_CHANGED,NODE_TYPE,NODE_SEVERITY)"
                    + " VALUES (@idTree,@idParent,@key,@title,@value,@changeTime,@type,@severity)";

                // Every insert uses the transaction's connection, so all of a tree's rows share
                // it.
                cmd.Connection = transaction.Connection;
                cmd.Transaction = transaction;
                
                this.AddParameter(cmd, @"@idTree", idTree);
                this.AddParameter(cmd, "@idParent", idParent ?? (object)DBNull.Value);
                this.AddParameter(cmd, @"@key", (object)node.Key ?? DBNull.Value);
                this.AddParameter(cmd, @"@title", (object)node.Title ?? DBNull.Value);
                // NODE_VALUE is not null, so a null value is stored as an empty string and any
                // other value as its ToString().
                this.AddParameter(cmd, @"@value", node.Value == null ? string.Empty : node.Value.ToString());
                // DateTime.MinValue counts as no change time and is stored as NULL.
                this.AddParameter(cmd, "@changeTime", node.ChangeTime == DateTime.MinValue ? (object)DBNull.Value : (object)node.ChangeTime);
                this.AddParameter(cmd, @"@type", (object)node.Unit ?? DBNull.Value);
                // Severity is stored as a byte in the int NODE_SEVERITY column.
                this.AddParameter(cmd, @"@severity", (byte)node.Severity);

                // Children are saved only when the insert reports affected rows.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    // The new row's id is read as the highest ID_NODE within this tree, which
                    // depends on identity values growing; AddParameter replaces @idTree, and the
                    // insert's other parameters stay unused on the command.
                    cmd.CommandText = "SELECT MAX(ID_NODE) FROM TLMTR_NODE WHERE ID_TREE=@idTree";
                    this.AddParameter(cmd, "@idTree", idTree);
                    var id = Convert.ToInt32(cmd.ExecuteScalar());

                    foreach (var n in node.Children)
                    {
                        this.SaveNodeData(n, transaction, idTree, id);
                    }
                }
            }            
        }
        
        /// <summary>
        /// Smaže starý telemetrický záznam.
        /// </summary>
        /// <param name="maxAgeOfData">Maximální stáří v dnech.</param>
        internal void DeleteOldTelemetryData(double maxAgeOfData)
        {
            DbConnection connection = null;
            DbCommand cmd = null;

            try
            {
                using (cmd = _databaseSetup.Factory.CreateCommand())
                {
                    connection = this.GetConnection();
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "DELETE FROM TLMTR_NODE WHERE NODE_SAVED < @maxAgeOfData";

                    var param = _databaseSetup.Factory.CreateParameter();
                    param.ParameterName = "@maxAgeOfData";
                    // Cutoff is local now minus the age in days; with 30, a row saved 31 days ago
                    // is deleted and one saved 29 days ago is kept.
                    param.Value = DateTime.Now.AddDays(-maxAgeOfData);
                    cmd.Parameters.Add(param);

                    cmd.Transaction = cmd.Connection.BeginTransaction();
                    cmd.ExecuteNonQuery();
                    cmd.Transaction.Commit();

                    ProcessUsedConnection(connection);
                }
            }
            catch (DbException ex)
            {
                if (cmd != null && cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }

                // The message quotes the SQL text of the delete.
                throw new TelemetryException(string.Format(@"Při provádění příkazu [{0}] se vyskytla chyba.", "DELETE FROM TLMTR_NODE WHERE NODE_SAVED < @maxAgeOfData"), ex);
            }
            catch (Exception ex)
            {
                if (cmd != null && cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }

                throw new TelemetryException(string.Format(@"Při provádění příkazu [{0}] se vyskytla chyba.", "DELETE FROM TLMTR_NODE WHERE NODE_SAVED < @maxAgeOfData"), ex);
            }
            finally
            {
                ProcessUsedConnection(connection);
            }
        }

        /// <summary>
        /// An existing parameter of the same name is removed first, so calling again with one name
        /// replaces its value instead of adding a duplicate.
        /// </summary>
        private void AddParameter(DbCommand cmd, string parameterName, object value)
        {
            DbParameter parameter = _databaseSetup.Factory.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = value;

            if (cmd.Parameters.Contains(parameterName))
            {
                cmd.Parameters.RemoveAt(parameterName);
            }

            cmd.Parameters.Add(parameter);
        }

        /// <summary>
        /// File databases reuse one connection opened on first use; other types get a fresh open
        /// connection that the caller must pass to ProcessUsedConnection.
        /// </summary>
        private DbConnection GetConnection()
        {
            // v případě SQLite a SqlCe se spojení neuzavírá
            if (_databaseSetup.DatabaseType == DatabaseType.MsSqlCe
                || _databaseSetup.DatabaseType == DatabaseType.SQLite)
            {
                if (_fileConnection == null)
                {
                    _fileConnection = _databaseSetup.OpenConnection();
                }
                
                return _fileConnection;
            }
            
            return _databaseSetup.OpenConnection();
        }

        /// <summary>
        /// Does nothing for SQLite, MsSqlCe or a null connection, so the shared file connection
        /// survives until Dispose.
        /// </summary>
        private void ProcessUsedConnection(DbConnection connection)
        {
            if (_databaseSetup.DatabaseType != DatabaseType.MsSqlCe
                && _databaseSetup.DatabaseType != DatabaseType.SQLite &&
                connection != null)
            {
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }

                connection.Dispose();
            }
        }

        /// <summary>
        /// Načte datové položky pro zadaný strom.
        /// </summary>
        /// <param name="idTree">Id stromu.</param>
        /// <returns>Tabulka telemetrických položek.</returns>
        public DataTable LoadTelemetry(int idTree)
        {
            // Ordered by ID_NODE, so within a tree each parent row comes before its children.
            const string sqlCommand =
                "SELECT ID_NODE,ID_TREE,ID_PARENT,NODE_KEY,NODE_TITLE,NODE_VALUE,NODE_CHANGED,NODE_TYPE,NODE_SEVERITY,NODE_SAVED"
                + " FROM TLMTR_NODE WHERE ID_TREE=@idTree ORDER BY ID_NODE, ID_TREE";
            var tableColumnsSource = this.RunLoadCommand(sqlCommand, new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(@"@idTree", idTree) });
            return tableColumnsSource;
        }

        /// <summary>
        /// Načte datové položky pro zadané datum.
        /// </summary>
        /// <param name="dateFrom">Datum od.</param>
        /// <param name="dateTo">Datum do.</param>
        /// <returns>Tabulka telemetrických položek.</returns>
        public DataTable LoadTelemetry(DateTime dateFrom, DateTime dateTo)
        {
            // Both bounds are inclusive against NODE_SAVED.
            const string sqlCommand =
                "SELECT ID_NODE,ID_TREE,ID_PARENT,NODE_KEY,NODE_TITLE,NODE_VALUE,NODE_CHANGED,NODE_TYPE,NODE_SEVERITY,NODE_SAVED"
                + " FROM TLMTR_NODE WHERE NODE_SAVED >= @dateFrom AND NODE_SAVED <= @dateTo ORDER BY ID_NODE, ID_TREE";
            var tableColumnsSource = this.RunLoadCommand(sqlCommand, new List<KeyValuePair<string, object>>
                                                                         {
                                                                             new KeyValuePair<string, object>(@"@dateFrom", dateFrom),
                                                                             new KeyValuePair<string, object>(@"@dateTo", dateTo)
                                                                         });
            return tableColumnsSource;
        }

        /// <summary>
        /// The command gets no connection here; it is handed to DatabaseSetup.FillDataTable with
        /// parameters added in list order.
        /// </summary>
        private DataTable RunLoadCommand(string sqlCommand, IList<KeyValuePair<string, object>> paramsInfo)
        {
            try
            {
                using (var cmd = _databaseSetup.Factory.CreateCommand())
                {
                    cmd.CommandText = sqlCommand;
                    foreach (var param in paramsInfo)
                    {
                        this.AddParameter(cmd, param.Key, param.Value);
                    }

                    return _databaseSetup.FillDataTable(cmd);
                }
            }
            catch (DbException ex)
            {
                // Both branches wrap the failure in TelemetryException with the same message.
                throw new TelemetryException("Chyba při načítání telemetrických dat z databáze", ex);
            }
            catch (Exception ex)
            {
                throw new TelemetryException("Chyba při načítání telemetrických dat z databáze", ex);
            }
        }

        /// <summary>
        /// Uvolní všechny zdroje.
        /// </summary>
        public void Dispose()
        {
            // The shared connection is closed and disposed only while it is not already closed.
            if (_fileConnection != null && _fileConnection.State != ConnectionState.Closed)
            {
                _fileConnection.Close();
                _fileConnection.Dispose();
            }

            // Disposes the setup passed to the constructor.
            _databaseSetup.Dispose();
        }
    }
}
