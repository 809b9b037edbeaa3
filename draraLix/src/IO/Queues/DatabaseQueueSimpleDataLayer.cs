using System;
using System.Data.Common;
using System.Configuration;
using System.Globalization;
using draraLix.Data.Resources;
using draraLix.Data.Common;

namespace draraLix.IO.Queues
{
    /// <summary>
    /// Pro přístup k databázové frontě používající uložené procedury.
    /// </summary>
    public class DatabaseQueueSimpleDataLayer : DatabaseQueueDataLayer
    {
        #region Properties

        // nastavení
        private string _countProcName;
        /// <summary>
        /// Every procedure name and the table name are required; ValidateSettings throws
        /// ConfigurationErrorsException when any of them is missing.
        /// </summary>
        private string _removeProcName;
        private string _purgeProcName;
        private string _enqueueProcName;
        private string _dequeueProcName;
        private string _tableName;

        #endregion 

        #region Constructors

        /// <summary>
        /// .konstruktor.
        /// </summary>
        /// <param name="database">Nastavení databáze.</param>
        /// <param name="options">Nastveni.</param>
        public DatabaseQueueSimpleDataLayer(DatabaseSetup database, DatabaseQueueSimpleDataLayerOptions options)
            : base(database)
        {
            // Options are copied into fields first so ValidateSettings can check them. A bad
            // configuration therefore fails at construction, before any command is built.
            _countProcName = options.CountProcedureName;
            _removeProcName = options.RemoveProcedureName;
            _purgeProcName = options.PurgeProcedureName;
            _enqueueProcName = options.EnqueueProcedureName;
            _dequeueProcName = options.DequeueProcedureName;
            _tableName = options.TableName;
            // Runs after all fields are assigned, because it reads every one of them.
            ValidateSettings();
        }

        #endregion 

        #region Methods

        /// <summary>
        /// Provede validace nastavení.
        /// </summary>
        protected override void SetReadOnly()
        {
            // Validation runs again when the object becomes read-only, so settings changed between
            // construction and that point are also checked.
            base.SetReadOnly();
            ValidateSettings();
        }

        /// <summary>
        /// Validuje nastavení procedury.
        /// </summary>
        /// <param name="value">Název procedury.</param>
        /// <param name="name">Název nastavení.</param>
        private void ValidateProcedure(string value, string name)
        {
            // Procedure names are rejected only when null or empty. Whitespace-only names pass
            // here, unlike the table name below.
            if (string.IsNullOrEmpty(value))
            {
                // The message names the setting ("Count", "Remove", ...), not the value, so the
                // operator sees which entry to fix.
                throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture, Messages.DatabaseQueueSimpleDataLayer_ProcedureNameInvalid, name));
            }
        }

        /// <summary>
        /// Validuje nastavení frontu.
        /// </summary>
        private void ValidateSettings()
        {
            this.ValidateProcedure(_countProcName, "Count");
            this.ValidateProcedure(_removeProcName, "Remove");
            this.ValidateProcedure(_purgeProcName, "Purge");
            this.ValidateProcedure(_enqueueProcName, "Enqueue");
            this.ValidateProcedure(_dequeueProcName, "Dequeue");
            // The table name is also rejected when it is whitespace only, because it is passed to
            // every procedure as @tableName.
            if (string.IsNullOrWhiteSpace(_tableName))
            {
                throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture, Messages.DatabaseQueueSimpleDataLayer_TableNameInvalid));
            }
        }

        /// <summary>
        /// Připraví příkaz pro zjištění počtu prvků ve frontě.
        /// </summary>
        /// <param name="cmd">Příkaz.</param>
        protected virtual void PrepareCountCommand(DbCommand cmd)
        {
            // Each Prepare* method is virtual so a subclass can change parameters. It must still
            // set CommandText, CommandType and @tableName, which every procedure receives.
            cmd.CommandText = _countProcName;
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.AddParameter("@tableName", _tableName);
        }

        /// <summary>
        /// Zjistí počet prvků ve frontě.
        /// </summary>
        /// <returns>Počet prvků.</returns>
        public override int GetCount()
        {
            using (var cmd = Database.Factory.CreateCommand())
            {
                this.PrepareCountCommand(cmd);
                // The direct cast requires the procedure to return an int. A null result, or
                // another numeric type such as long or decimal, throws InvalidCastException or
                // NullReferenceException.
                return (int)Database.ExecuteScalar(cmd);
            }
        }

        /// <summary>
        /// Připraví příkaz pro odstranění prvku z fronty.
        /// </summary>
        /// <param name="cmd">Příkaz.</param>
        /// <param name="id">Id prvku.</param>
        protected virtual void PrepareRemoveCommand(DbCommand cmd, object id)
        {
            cmd.CommandText = _removeProcName;
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.AddParameter("@tableName", _tableName);
            cmd.AddParameter("@id", id);
        }

        /// <summary>
        /// Odstraní prvek s daným id z fronty.
        /// </summary>
        /// <param name="id">Identifikátor.</param>
        /// <returns>Zda byl prvek odstraněn.</returns>
        public override bool Remove(object id)
        {
            // Null is rejected here instead of being sent to the procedure as an empty @id.
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            using (var cmd = Database.Factory.CreateCommand())
            {
                this.PrepareRemoveCommand(cmd, id);
                // True only when exactly one row is affected. Zero rows (unknown id) and more than
                // one row both give false.
                return Database.ExecuteNonQuery(cmd) == 1;
            }
        }
        
        /// <summary>
        /// Připraví příkaz pro odstranění prvků ve frontě.
        /// </summary>
        /// <param name="cmd">Příkaz.</param>
        protected virtual void PreparePurgeCommand(DbCommand cmd)
        {
            cmd.CommandText = _purgeProcName;
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.AddParameter("@tableName", _tableName);
        }

        /// <summary>
        /// Odstraní všechny prvky ve frontě.
        /// </summary>
        /// <returns>Počet odstraněných prvků.</returns>
        public override int Purge()
        {
            using (var cmd = Database.Factory.CreateCommand())
            {
                this.PreparePurgeCommand(cmd);
                // Returns the affected-row count reported by the procedure, which is 0 for an
                // empty queue.
                return Database.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Připraví příkaz pro vložení prvku do fronty.
        /// </summary>
        /// <param name="cmd">Příkaz.</param>
        /// <param name="item">Položka.</param>
        protected virtual void PrepareEnqueueCommand(DbCommand cmd, object item)
        {
            cmd.CommandText = _enqueueProcName;
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.AddParameter("@tableName", _tableName);
            // Each item gets a unique generated name of the form "sms-<guid>.xml", so two enqueues
            // of equal data never share a name.
            cmd.AddParameter("@itemName", "sms-" + Guid.NewGuid() + ".xml");
            cmd.AddParameter("@itemData", item);
        }
        
        /// <summary>
        /// Přidá položku do fronty a vrací jeho id.
        /// </summary>
        /// <param name="item">Položka.</param>
        /// <returns>Identifikátor položky.</returns>
        public override object Enqueue(object item)
        {
            using (var cmd = Database.Factory.CreateCommand())
            {
                this.PrepareEnqueueCommand(cmd, item);
                // Returns whatever the procedure selects as its scalar, normally the new item id.
                // It is null if the procedure selects nothing.
                return Database.ExecuteScalar(cmd);
            }
        }

        /// <summary>
        /// Připraví příkaz pro odebrání položky z fronty.
        /// </summary>
        /// <param name="cmd">Příkaz.</param>
        /// <param name="remove">Zda má být položka odstraněna.</param>
        protected virtual void PrepareDequeueCommand(DbCommand cmd, bool remove)
        {
            cmd.CommandText = _dequeueProcName;
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.AddParameter("@tableName", _tableName);
            // When @remove is false, the procedure is expected to leave the item in place, so
            // Dequeue works as a peek.
            cmd.AddParameter("@remove", remove);
        }

        /// <summary>
        /// Odbere ze fronty první položku.
        /// </summary>
        /// <param name="remove">Zda má být položka z fronty při odebrání odstraněna.</param>
        /// <param name="item">Odebráná položka.</param>
        /// <returns>Identifikátor odebrané položky nebo null.</returns>
        public override object Dequeue(bool remove, out object item)
        {
            using (var cmd = Database.Factory.CreateCommand())
            {
                this.PrepareDequeueCommand(cmd, remove);
                // Dequeue needs a reader, so it opens its own connection instead of using the
                // Database helpers. The using block disposes the connection, which also closes the
                // reader's source.
                cmd.Connection = Database.CreateConnection();
                using (var connection = cmd.Connection)
                {
                    cmd.Connection.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        // HasRows is checked first so that an empty result returns null without
                        // advancing the reader.
                        if (!reader.HasRows || !reader.Read())
                        {
                            item = null;
                            return null; // není dostupný prvek
                        }

                        // Column order is fixed by the procedure: column 0 is the id and column 1
                        // is the item data. Only the first row is read.
                        item = reader[1];
                        return reader[0];
                    }
                }   
            }
            
            
        }
        #endregion
    }
}
