/*
 * Hands out per-name identifiers from a counter row in a GENERATORS table. There are two
 * strategies: SQL Server calls the GEN_ID stored procedure, and every other database runs an
 * UPDATE followed by a SELECT. One of them is picked once and stored in a delegate. The public
 * constructors pick it from the configured DatabaseType. The internal constructors leave it unset,
 * so the internal Generate(entity, connection) picks it from the connection's type on its first
 * call. Each strategy uses the caller's transaction if one is passed. Otherwise it opens and
 * commits its own.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using draraLix.Data.Common;
using draraLix.Data.Resources;

namespace draraLix.Data.Common.Generators
{
    /// <summary>
    /// Generates sequential identifiers, using the GEN_ID stored procedure on Microsoft SQL Server
    /// and the GENERATORS table on other databases.
    /// </summary>
    public class PatriotGenerator : Generator
    {
        /// <summary>
        /// Every strategy has the same signature, so the Generate overloads call whichever one was
        /// chosen without checking the database type again.
        /// </summary>
        private delegate object GenerateIdentifier(object entity, DbConnection connection, DbTransaction transaction);
        private GenerateIdentifier _generateIdentifier;
        /// <summary>
        /// Set by the constructor; each instance keeps its own setting.
        /// </summary>
        private bool _createGeneratorIfDoesNotExists;

        internal PatriotGenerator() {}
        /// <summary>
        /// No strategy is chosen here. The internal Generate(entity, connection) has to run before
        /// the public Generate, or the delegate is still null.
        /// </summary>
        internal PatriotGenerator(bool createGeneratorIfDoesNotExists)
        {
            _createGeneratorIfDoesNotExists = createGeneratorIfDoesNotExists;
        }

        public PatriotGenerator(DatabaseSetup database) : base(database)
        {
            _generateIdentifier = DetermineGeneratorMethod(database.DatabaseType);
        }

        public PatriotGenerator(DatabaseSetup database, bool createGeneratorIfDoesNotExists) : base(database)
        {
            _generateIdentifier = DetermineGeneratorMethod(database.DatabaseType);
            _createGeneratorIfDoesNotExists = createGeneratorIfDoesNotExists;
        }

        /// <summary>
        /// Only MsSql selects the stored-procedure path. Every other DatabaseType value falls
        /// through to the generic UPDATE/SELECT path.
        /// </summary>
        private GenerateIdentifier DetermineGeneratorMethod(DatabaseType databaseType)
        {
            if (databaseType == DatabaseType.MsSql) {
                return GenerateMsSql;
            } else {
                return GenerateGeneric;
            }
        }
        private GenerateIdentifier DetermineGeneratorMethod(System.Data.Common.DbConnection connection)
        {            
            // Any connection that is not a SqlConnection counts as Interbase, which leads to the
            // generic path.
            DatabaseType databaseType = connection is SqlConnection ? DatabaseType.MsSql : DatabaseType.Interbase;
            return DetermineGeneratorMethod(databaseType);
        }

        /// <summary>
        /// When _createGeneratorIfDoesNotExists is set, the GENERATORS row is ensured and committed
        /// before GEN_ID is called. In a caller-supplied transaction the row is only ensured; the
        /// caller commits it.
        /// </summary>
        private object GenerateMsSql(object entity, DbConnection connection, DbTransaction transaction)
        {
            if (_createGeneratorIfDoesNotExists)
            {
                bool createdTransaction = false;
                try
                {
                    // A missing transaction means the GENERATORS row is ensured in a short
                    // transaction of its own, committed before GEN_ID runs.
                    if (ReferenceEquals(transaction, null))
                    {
                        transaction = connection.BeginTransaction();
                        createdTransaction = true;
                    }
                    TryCreateEntityName(entity.ToString(), transaction);
                    if (createdTransaction) transaction.Commit();
                }
                catch (Exception ex)
                {
                    // The ensure step rolls back whichever transaction it used, the caller's
                    // included, and then rethrows.
                    if (!ReferenceEquals(transaction, null)) transaction.Rollback();
                    throw ex;
                }
                finally
                {
                    // Only a transaction created here is disposed. Nulling it makes GEN_ID run
                    // with no transaction rather than on a disposed one.
                    if (createdTransaction)
                    {
                        if (!ReferenceEquals(transaction, null)) transaction.Dispose();
                        transaction = null;
                    }
                }
            }
            
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "GEN_ID";
                command.CommandType = CommandType.StoredProcedure;
                // The counter name is entity.ToString(), and each call advances it by 1.
                command.Parameters.Add(new SqlParameter("@GenName", entity.ToString()));
                command.Parameters.Add(new SqlParameter("@GenIncr", 1));
                command.Parameters.Add(new SqlParameter("@GenValue", SqlDbType.BigInt) { Direction = ParameterDirection.Output });
                if (transaction != null) command.Transaction = transaction;
                return command.ExecuteScalar();
            }
        }
        
        /// <summary>
        /// This must run inside a transaction so that the increment and read form one unit. The
        /// increment comes first, so its row lock keeps a concurrent caller from reading the same
        /// value. For example, GEN_VALUE 41 is written as 42, and then 42 is returned.
        /// </summary>
        private object GenerateGenericInTransaction(object entity, DbTransaction transaction)
        {
            if (_createGeneratorIfDoesNotExists) TryCreateEntityName(entity.ToString(), transaction);
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "UPDATE GENERATORS SET GEN_VALUE=GEN_VALUE +1 WHERE GEN_NAME=@genName";
                command.AddParameter("@genName", entity.ToString());
                // When no row exists for the name, the UPDATE matches nothing and the SELECT
                // returns null.
                command.ExecuteNonQuery();
                command.CommandText = "SELECT GEN_VALUE FROM GENERATORS WHERE GEN_NAME=@genName";
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Looks up the row first and inserts it only when nothing is found, starting at 0. On the
        /// generic path the first id for a new name is therefore 1: the insert writes 0, the UPDATE
        /// makes it 1, and the SELECT returns 1.
        /// </summary>
        private static void TryCreateEntityName(string entityName, DbTransaction transaction)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT 1 FROM GENERATORS WHERE GEN_NAME=@genName";
                command.AddParameter("@genName", entityName);
                if (command.ExecuteScalar() == null)
                {
                    command.CommandText = "INSERT INTO GENERATORS (GEN_NAME, GEN_VALUE) VALUES (@genName, 0)";
                    command.ExecuteNonQuery();
                }
            }
        }

        private object GenerateGeneric(object entity, DbConnection connection, DbTransaction transaction)
        {
            object id;
            // With no caller transaction, a local one covers both the increment and the read and
            // is committed before the id is returned.
            if (transaction == null)
            {
                using (transaction = connection.BeginTransaction())
                {
                    id = GenerateGenericInTransaction(entity, transaction);
                    transaction.Commit();
                }
            }
            else
            {
                id = GenerateGenericInTransaction(entity, transaction);
            }
            return id;
        }

        /// <summary>
        /// Called with an already-open connection and never with a transaction, so each strategy
        /// manages its own transaction here.
        /// </summary>
        internal object Generate(object entity, DbConnection connection)
        {
            if (this._generateIdentifier == null)
            {
                _generateIdentifier = DetermineGeneratorMethod(connection);
            }
            return this._generateIdentifier(entity, connection, null);
        }

        #region Generator Members

        /// <summary>
        /// A null entity throws before any database work. With a transaction, its connection is
        /// reused. Without one, a connection is opened from Database and disposed once the id has
        /// been read.
        /// </summary>
        public override object Generate(object entity, DbTransaction transaction)
        {
            if (entity == null)
                throw new ArgumentNullException(Messages.Generator_EntityMustNotBeNull);
                        
            if (transaction != null)
            {
                return this._generateIdentifier(entity, transaction.Connection, transaction);
            }
            else
            {
                using (DbConnection connection = this.Database.OpenConnection())
                {
                    return this._generateIdentifier(entity, connection, null);
                }
            }
        }

        #endregion
    }
}
