using System.Data.Common;
using draraLix.Data.Common;
using System;
using System.Collections.Generic;

namespace BioWes.DataLayer.Transactions
{
    /// <summary>
    /// Base class for system database transaction management. Use  
    /// command objects created via BioWes methods, since there 
    /// they receive query parameters in specific system format.
    /// </summary>
    public abstract class TransactionManager : IDisposable
    {		
		#region Abstract Methods

		/// <summary>
		/// Each call runs the command inside the one transaction kept for that database, so work on
		/// several databases commits or rolls back together.
		/// </summary>
		public abstract int ExecuteNonQuery(DbCommand cmd, DatabaseSetup database);
        public abstract DbDataReader ExecuteReader(DbCommand cmd, DatabaseSetup database);
        public abstract object ExecuteScalar(DbCommand cmd, DatabaseSetup database);

        /// <summary>
        /// Commits all database operations executed after last
        /// call to Commit/Rollback.
        /// </summary>
        public abstract void Commit();

        /// <summary>
        /// Rollbacks all database operations executed after last
        /// call to Commit/Rollback.
        /// </summary>
        public abstract void Rollback();

        #endregion
        #region Dispose

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Calls Dispose(true); and GC.SupressFinalize(this);
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    
    /// <summary>
    /// Standard TransactionManager implementation via System.Data.Common classes.
    /// </summary>
    public class StandardTransactionManager : TransactionManager
	{
		// private:
		private Dictionary<DatabaseSetup, DbConnection> _connectionMap;
		private Dictionary<DbConnection, DbTransaction> _transactionMap;

		// ctor:
		public StandardTransactionManager()
		{
			_connectionMap = new Dictionary<DatabaseSetup, DbConnection>();
			_transactionMap = new Dictionary<DbConnection, DbTransaction>();
		}

		// private: Methods:

		private DbConnection EnsureConnection(DatabaseSetup database)
		{
			// One connection and one transaction per DatabaseSetup; later commands on the same
			// setup reuse them until Commit or Rollback.
			if (_connectionMap.ContainsKey(database))
				return _connectionMap[database];

			// create new connection & transaction.
			DbConnection conn = database.OpenConnection();
			// The transaction starts as soon as the connection opens, so every command sent on it
			// is enlisted.
			DbTransaction trans = conn.BeginTransaction();

			// insert in Maps:
			_connectionMap.Add(database, conn);
			_transactionMap.Add(conn, trans);

			return conn;
		}

		/// <summary>
		/// Cleanup the class resources.
		/// </summary>
		private void Finalize()
		{
			// dispose all the transaction and connections:
			foreach (KeyValuePair<DbConnection, DbTransaction> kvp in _transactionMap)
			{
				// The transaction is disposed before its connection.
				kvp.Value.Dispose();
				kvp.Key.Dispose();
			}

			// After clearing, the next command opens a fresh connection and transaction.
			_connectionMap.Clear();
			_transactionMap.Clear();
		}

		// overridden methods

		public override int ExecuteNonQuery(DbCommand cmd, DatabaseSetup database)
		{
			// The command's connection and transaction are overwritten, so any it carried before
			// are ignored.
			DbConnection conn = EnsureConnection(database);
			cmd.Connection = conn;
			cmd.Transaction = _transactionMap[conn];
			return cmd.ExecuteNonQuery();
		}

		public override DbDataReader ExecuteReader(DbCommand cmd, DatabaseSetup database)
		{
			DbConnection conn = EnsureConnection(database);
			cmd.Connection = conn;
			cmd.Transaction = _transactionMap[conn];
			// The reader's connection stays open until Commit or Rollback, which dispose it.
			return cmd.ExecuteReader();
		}

		public override object ExecuteScalar(DbCommand cmd, DatabaseSetup database)
		{
			DbConnection conn = EnsureConnection(database);
			cmd.Connection = conn;
			cmd.Transaction = _transactionMap[conn];
			return cmd.ExecuteScalar();
		}

		public override void Commit()
		{
			// Each database is committed in turn; if one commit throws, the ones before it stay
			// committed and Finalize still runs.
			try
			{
				foreach (KeyValuePair<DbConnection, DbTransaction> kvp in _transactionMap)
				       kvp.Value.Commit();
			}
			finally
			{
				Finalize();
			}
		}

		public override void Rollback()
		{
			try
			{
				foreach (KeyValuePair<DbConnection, DbTransaction> kvp in _transactionMap)
						kvp.Value.Rollback();
			}
			finally
			{
				Finalize();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Dispose rolls back anything not yet committed; after Commit the maps are empty, so
			// this does nothing.
			try
			{
				Rollback();
			}
			catch (Exception)
			{
				// Rollback errors are not raised from Dispose; Finalize has already run.
			}
		}		
	}
}
