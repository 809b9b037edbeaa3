using System.Data.Common;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Rozhraní pro vytvoření databáze.
    /// </summary>
    public interface IDatabaseCreator
    {
        /// <summary>
        /// Zkontroluje existenci databáze.
        /// </summary>
        /// <returns>True pokud databáze existuje.</returns>
        bool DatabaseExists();

        /// <summary>
        /// Vytvoří databázi.
        /// </summary>
        void CreateDatabase();
    }

    /// <summary>
    /// Povolené formáty názvu databáze, target databáze.
    /// </summary>
    public enum DatabaseFormatOption
    {
        /// <summary>
        /// Žádný formát.
        /// </summary>
        None = 0,

        /// <summary>
        /// DatabaseName nebo pokud je null, použije se connectionString formát.
        /// </summary>
        PreferAlias = 1,

        /// <summary>
        /// Použíté connectionString formát.
        /// </summary>
        UseConnectionString = 2
    }

    /// <summary>
    /// Povolené formáty typu příkazu.
    /// </summary>
    public enum CommandTypeFormatOption
    {
        /// <summary>
        /// Žádný formát.
        /// </summary>
        None = 0,

        /// <summary>
        /// Není uveden pokud může být brán jako ekvivalentní k výchozímu provedení.
        /// </summary>
        Default = 1,

        /// <summary>
        /// Je vždy uveden.
        /// </summary>
        Always = 2
    }

    /// <summary>
    /// Povolené formáty textu příkazu.
    /// </summary>
    public enum CommandTextFormatOption
    {
        /// <summary>
        /// Žádný formát.
        /// </summary>
        None = 0,

        /// <summary>
        /// Výstup je vhodný pro vykonání příkazu.
        /// </summary>
        Executable = 1,

        /// <summary>
        /// Výstup je vhodný pro parsování.
        /// </summary>
        Parsable = 2,
        
        /// <summary>
        /// Parametry jsou zobrazeny jako text.
        /// </summary>
        InlineParameters = 3
    }

    /// <summary>
    /// Druh DatabaseSetup StringFormat.
    /// </summary>
    public enum DatabaseSetupStringFormat
    {
        /// <summary>
        /// Výchozí.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Skryje uživatele a heslo z výsledného stringu.
        /// </summary>
        HideSecurityInformation = 1,

        /// <summary>
        /// Same as <see cref="HideSecurityInformation"/>.
        /// </summary>
        RemoveSecurityInformation = HideSecurityInformation
    }

    /// <summary>
    /// Rozhraní pro zálohu a obnovení databáze.
    /// </summary>
    public interface IDatabaseBackupCreator
    {
        /// <summary>
        /// Provede zálohu databáze.
        /// </summary>
        /// <param name="backupOptions">Nastavení zálohy.</param>
        void BackupDatabase(DatabaseBackupOptions backupOptions);

        /// <summary>
        /// Obnoví databázi ze zálohy.
        /// </summary>
        /// <param name="restoreOptions">Nastavení pro obnovení.</param>
        void RestoreDatabase(DatabaseRestoreOptions restoreOptions);
    }

    /// <summary>
    /// Typy databází.
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// Typ není definován.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// No default type: a database setup string must name its type (same as <see cref="Undefined"/>).
        /// </summary>
        Default = Undefined,

        /// <summary>
        /// Oracle.
        /// </summary>
        Oracle = 1,

        /// <summary>
        /// Interbase.
        /// </summary>
        Interbase = 2,

        /// <summary>
        /// MySql (MariaDB).
        /// </summary>
        MySql = 3,

        /// <summary>
        /// MsSql.
        /// </summary>
        MsSql = 4,

        /// <summary>
        /// SQLite.
        /// </summary>
        SQLite = 5,

        /// <summary>
        /// MsSqlCe.
        /// </summary>
        MsSqlCe = 6,

        /// <summary>
        /// Vlastní typ, databáze není interně podporována.
        /// </summary>
        Custom = -1
    }
}
