/*
 * Pairs the IDatabaseBackupCreator interface with a Code Contracts contract class whose member
 * bodies are empty, so neither backup nor restore gains any precondition or postcondition.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using draraLix.Data.Common;

namespace draraLix.Data.Common.Contracts
{
    [ContractClassFor(typeof(IDatabaseBackupCreator))]
    [ExcludeFromCodeCoverage]
    internal abstract class IDatabaseBackupCreatorContract : IDatabaseBackupCreator
    {
        /// <summary>
        /// The private constructor keeps this abstract contract class from being created or derived
        /// from outside itself.
        /// </summary>
        private IDatabaseBackupCreatorContract() { }

        #region IDatabaseBackupCreator Members

        public void BackupDatabase(DatabaseBackupOptions backupOptions)
        {
        }

        public void RestoreDatabase(DatabaseRestoreOptions restoreOptions)
        {
        }

        #endregion
    }
}
