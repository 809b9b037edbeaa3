/*
 * Reads, writes and deletes file contents held in a SQL Server database. The constructor parses
 * the configuration string once, into connection settings and the names of a read procedure and a
 * write procedure with their parameters, and every later call depends on that parsed state. Each
 * operation opens its own connection and transaction through DatabaseSetup, runs one command, logs
 * it, and turns any failure into a data-layer exception after logging the full error. Reading
 * returns the first column of the first row, or null when the procedure returns no rows; deletion
 * runs a direct delete statement instead of a configured procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using draraLix.Data;
using draraLix.Data.Common;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Logs;

namespace BioWes.DataLayer.Files
{
    /// <summary>
    /// One instance serves one configuration string; FileManagerProvider caches instances keyed by
    /// that string, so the parsed fields are never changed after construction.
    /// </summary>
    internal class DatabaseFileManager : IFileManager
    {
        /// <summary>
        /// A configuration that begins with this prefix is routed here, and Initialize cuts exactly
        /// this many characters off the front before parsing the rest.
        /// </summary>
        internal const string ConfigurationPrefix = "DATABASE";

        /// <summary>
        /// Every instance passes this same alias to DatabaseSetup, whatever server its
        /// configuration names.
        /// </summary>
        private const string _dbAlias = "FILE_STORAGE";

        /// <summary>
        /// Kept exactly as given, because the provider compares it with the interface's
        /// configuration to find a cached manager.
        /// </summary>
        private string _configuration;
        private DatabaseSetup _databaseSetup;
        
        /// <summary>
        /// Set only by Initialize; after it runs, each parameter name starts with "@".
        /// </summary>
        private string _readProcedureName;
        private string _readProcedureParamName;
        private string _writeProcedureName;
        private string _writeProcedureParamName1;
        private string _writeProcedureParamName2;

        public string Configuration
        {
            get
            {
                return _configuration;
            }
        }

        /// <summary>
        /// If the configuration cannot be parsed, Initialize logs the error and rethrows it, so
        /// construction fails.
        /// </summary>
        internal DatabaseFileManager(string configuration)
        {
            _configuration = configuration;
            Initialize();
        }

        #region IFileManager members

        /// <summary>
        /// The configuration is upper-cased before the comparison, so "database|..." also matches.
        /// Only the prefix is checked; the provider's cache also requires the whole string to be
        /// equal.
        /// </summary>
        public bool SupportsInterface(FileInterface iface)
        {
            if (iface.Configuration.ToUpper().StartsWith(ConfigurationPrefix))
            {
                return true;
            }
            return false;
        }

        public byte[] GetDataOfFileAsByteArray(File file)
        {
            try
            {
                // The connection is opened fresh for each call and disposed by the using block
                // whether the method returns or throws.
                using (DbConnection conn = _databaseSetup.OpenConnection())
                {
                    using (DbTransaction transaction = conn.BeginTransaction())
                    {
                        //Provedení uloženého postupu
                        Log4NetLogger.Instance.LogDebug(_readProcedureName, typeof(DatabaseFileManager));
                        // The command gets the pending transaction on the next lines because
                        // SqlClient refuses to run a command without it while its connection has
                        // an open transaction; this read transaction is disposed without a commit.
                        using (DbCommand command = transaction.Connection.CreateCommand())
                        {
                            command.CommandText = _readProcedureName;
                            command.Transaction = transaction;
                            command.CommandType = CommandType.StoredProcedure;

                            // The file id is bound under the configured read parameter name, which
                            // Initialize has already prefixed with "@".
                            command.AddParameter(_readProcedureParamName, file.Id);

                            using (DbDataReader reader = command.ExecuteReader())
                            {
                                // An empty result gives null instead of an exception. Only the
                                // first column of the first row is used, and the cast to byte[]
                                // throws when that value is DBNull, which the catch below wraps.
                                if (reader.HasRows)
                                {
                                    reader.Read();

                                    byte[] data = (byte[])reader[0];
                                    return data;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, from opening the connection to the cast, is logged in full and
                // rethrown as FileDataObtainFailedException with the original as inner exception.
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseFileManager));
                throw new FileDataObtainFailedException(ex);
            }
        }

        /// <summary>
        /// Passes on the file's Id and Data, so both must be set before the call.
        /// </summary>
        public void SaveFileData(File file)
        {
            SaveFileData(file.Id, file.Data);
        }

        public void SaveFileData(int fileId, byte[] data)
        {
            try
            {
                using (DbConnection conn = _databaseSetup.OpenConnection())
                {
                    //Transaction required
                    using (DbTransaction transaction = conn.BeginTransaction())
                    {
                        Log4NetLogger.Instance.LogDebug(string.Format("Called procedure: {0}", _writeProcedureName), typeof(DatabaseFileManager));
                        using (DbCommand command = transaction.Connection.CreateCommand())
                        {
                            command.CommandText = _writeProcedureName;
                            command.Transaction = transaction;
                            command.CommandType = CommandType.StoredProcedure;

                            // The data parameter on the next line is added through SqlCommand so
                            // it can be typed VarBinary with size -1, which SqlClient sends as
                            // varbinary(max); the cast requires the command to be a SqlCommand.
                            command.AddParameter(_writeProcedureParamName1, fileId);
                            ((SqlCommand)command).Parameters.Add(_writeProcedureParamName2, SqlDbType.VarBinary, -1).Value = data;

                            // The count returned by the procedure is only logged; no value of it
                            // is treated as a failure.
                            int result = command.ExecuteNonQuery();
                            Log4NetLogger.Instance.LogDebug(string.Format("Procedure result: {0}", result), typeof(DatabaseFileManager));
                            // The commit comes only after the procedure succeeds; if
                            // ExecuteNonQuery throws, the transaction is disposed uncommitted and
                            // so rolled back.
                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log4NetLogger.Instance.LogError(e.ToString(), typeof(DatabaseFileManager));
                throw new FileDataSaveFailedException(e);
            }
        }

        /// <summary>
        /// All saved files in the list are removed with one delete statement in one transaction;
        /// files whose IsSaved is false are left out.
        /// </summary>
        public void DeleteFiles(IList<File> files)
        {
            if (files == null || files.Count == 0)
            {
                return;
            }
            try
            {
                using (DbConnection conn = _databaseSetup.OpenConnection())
                {
                    //Transaction required
                    using (DbTransaction transaction = conn.BeginTransaction())
                    {
                        // Example: saved files with ids 1, 2 and 3 build "1,2,3,", the trailing
                        // comma is stripped, and the brackets give "(1,2,3)".
                        string inCriteria = string.Empty;
                        foreach (File f in files)
                        {
                            if (f.IsSaved)
                            {
                                inCriteria = string.Format("{0}{1},", inCriteria, f.Id);
                            }
                        }
                        // When no file is saved, the method returns before any command runs, and
                        // the using blocks dispose the unused transaction and connection.
                        if (inCriteria.Length == 0)
                        {
                            return;
                        }
                        //Strip last character.
                        inCriteria = inCriteria.Substring(0, inCriteria.Length - 1);
                        inCriteria = "(" + inCriteria + ")";

                        //DELETE FROM DAT_FILES_STORAGE WHERE ID_FILE_STORAGE IN (1,2,3)
                        string deleteCommand = "delete from DAT_FILES_STORAGE where ID_FILE_STORAGE in " + inCriteria;
                        // Deletion names a fixed table and column instead of using the configured
                        // procedures, so it works only against that schema.
                        Log4NetLogger.Instance.LogDebug(deleteCommand, typeof(DatabaseFileManager));
                        using (DbCommand command = transaction.Connection.CreateCommand())
                        {
                            command.CommandText = deleteCommand;
                            command.Transaction = transaction;
                            command.CommandType = CommandType.Text;

                            int result = command.ExecuteNonQuery();
                            Log4NetLogger.Instance.LogDebug(string.Format("Deletion result: {0}", result), typeof(DatabaseFileManager));
                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log4NetLogger.Instance.LogError(e.ToString(), typeof(DatabaseFileManager));
                // Delete failures are reported with the same exception type as save failures.
                throw new FileDataSaveFailedException(e);
            }
        }

        #endregion

        private bool Initialize()
        {
            try
            {
                string conf = _configuration.Substring(ConfigurationPrefix.Length);
                // RemoveEmptyEntries drops the empty segment left by the "|" right after the
                // prefix, and the ones left by doubled separators.
                string[] parts = conf.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                
                string server = string.Empty;
                string database = string.Empty;
                string databaseType = string.Empty;
                string userName = string.Empty;
                string password = string.Empty;
                string storedProcedureRead = string.Empty;
                string storedProcedureReadParam = string.Empty;
                string storedProcedureWrite = string.Empty;
                string storedProcedureWriteParam = string.Empty;
                string storedProcedureWriteParam2 = string.Empty;

                // When a key appears twice, the later value wins.
                for (int i = 0; i < parts.Length; i++)
                {
                    // A segment with no value, such as "server=", leaves only one element. kv[1]
                    // then throws and the constructor fails.
                    // A value that itself contains "=" is kept whole.
                    string[] kv = parts[i].Split(new string[] { "=" }, 2, StringSplitOptions.RemoveEmptyEntries);
                    // Keys are lower-cased before matching, so "StoredProcedureRead" and
                    // "storedprocedureread" are the same key; values keep their case.
                    string key = kv[0].ToLower();
                    switch (key)
                    {
                        case "server":
                            server = kv[1];
                            break;
                        case "database":
                            database = kv[1];
                            break;
                        case "databasetype":
                            databaseType = kv[1];
                            break;
                        case "username":
                            userName = kv[1];
                            break;
                        case "password":
                            password = kv[1];
                            break;
                        case "storedprocedureread":
                            storedProcedureRead = kv[1];
                            break;
                        case "storedprocedurereadparam":
                            storedProcedureReadParam = kv[1];
                            break;
                        case "storedprocedurewrite":
                            storedProcedureWrite = kv[1];
                            break;
                        case "storedprocedurewriteparam":
                            storedProcedureWriteParam = kv[1];
                            break;
                        case "storedprocedurewriteparam2":
                            storedProcedureWriteParam2 = kv[1];
                            break;
                    }
                }
                
                //Hard-coded
                DatabaseType dbType = DatabaseType.MsSql;
                _databaseSetup = new DatabaseSetup(_dbAlias, dbType);

                // These are SQL Server connection-string keywords; a value missing from the
                // configuration is added as an empty string.
                _databaseSetup.ConnectionString.Add("Server", server);
                _databaseSetup.ConnectionString.Add("Initial Catalog", database);
                _databaseSetup.ConnectionString.Add("User ID", userName);
                _databaseSetup.ConnectionString.Add("Password", password);

                _readProcedureName = storedProcedureRead;
                _readProcedureParamName = storedProcedureReadParam;
                // A bare name such as "id" becomes "@id", the form SqlClient uses for parameter
                // names, while "@id" stays as it is; an empty name becomes just "@".
                if (!_readProcedureParamName.StartsWith("@"))
                {
                    _readProcedureParamName = "@" + _readProcedureParamName;
                }

                _writeProcedureName = storedProcedureWrite;
                _writeProcedureParamName1 = storedProcedureWriteParam;
                if (!_writeProcedureParamName1.StartsWith("@"))
                {
                    _writeProcedureParamName1 = "@" + _writeProcedureParamName1;
                }
                _writeProcedureParamName2 = storedProcedureWriteParam2;
                if (!_writeProcedureParamName2.StartsWith("@"))
                {
                    _writeProcedureParamName2 = "@" + _writeProcedureParamName2;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Two entries are logged, a formatted message built with the configuration text
                // and then the full exception.
                Log4NetLogger.Instance.LogError(string.Format(Messages.DatabaseFileManager_ErrorCreatingInstance, _configuration), typeof(DatabaseFileManager));
                Log4NetLogger.Instance.LogError(ex.ToString(), typeof(DatabaseFileManager));
                // A bad configuration is logged and the exception is passed on to the caller.
                throw;
            }
        }
    }
}
