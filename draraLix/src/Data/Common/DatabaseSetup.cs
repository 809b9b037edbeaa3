using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using draraLix.Data.Resources;
using draraLix.Text;
using log4net;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Настройки подключения к источника данных
    /// </summary>
    public class DatabaseSetup : IDisposable, ICloneable, IExtensibleDatabaseSetup
    {
        /// <summary>
        /// Created on first use by GetLogger, not in the constructors.
        /// </summary>
        private ILog _log;
        /// <summary>
        /// Provider-specific builder that holds the connection string and does the
        /// database-specific work. It stays null after the parameterless constructor, so most
        /// members throw NullReferenceException on such an instance.
        /// </summary>
        private IDatabaseSetupBuilder _builder;

        #region Переменные

        /// <summary>
        /// Created on first access through IExtensibleDatabaseSetup.ExtensionData. Dispose disposes
        /// every value in it that implements IDisposable.
        /// </summary>
        private Dictionary<object, object> _extensionData;
        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Lazy logger. If two threads race, CompareExchange keeps the first one stored and both
        /// callers get that same instance.
        /// </summary>
        private ILog GetLogger()
        {
            if (_log == null)
            {
                ILog log = LogManager.GetLogger(GetType());
                System.Threading.Interlocked.CompareExchange(ref _log, log, null);
            }
            return _log;
        }
        #endregion

        #region Открытые свойства объекта

        /// <summary>
        /// Устанавливает или возвращает имя конфигурации подключения к базе данных.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Вовзращает интерфейс для создания и удаления базы данных.
        /// </summary>
        public IDatabaseCreator DatabaseCreator
        {
            get
            {
                // Null when the builder for this database type does not implement
                // IDatabaseCreator; callers must check.
                return _builder as IDatabaseCreator;
            }
        }

        /// <summary>
        /// Вовзращает интерфейс для создания резервной копии и восстановления базы данных.
        /// </summary>
        public IDatabaseBackupCreator DatabaseBackupCreator
        {
            get
            {
                // Null when the builder does not support backup and restore.
                return _builder as IDatabaseBackupCreator;
            }
        }

        /// <summary>
        /// Устанавлиает или возвращает значение строки, которая содержит параметры подключения к базе данных.
        /// </summary>
        public DbConnectionStringBuilder ConnectionString
        {
            get
            {
                // Returns the builder's own object, so changes made to it change this setup.
                return _builder.ConnectionStringBuilder;
            }
        }

        /// <summary>
        /// Возвращает анонимизированный (замаскированный) вариант строки подключения к базе данных.
        /// </summary>
        public string ObfuscatedConnectionString
        {
            get
            {
                // Parses the current string on each call, so later changes to the parameters show
                // up.
                return ObfuscateConnectionString(ConnectionString.ToString());
            }
        }

        /// <summary>
        /// Устанавливает или возвращает значение, определяющее тип базы данных.
        /// </summary>
        public DatabaseType DatabaseType
        {
            get
            {
                return _builder.Type;
            }
        }

        /// <summary>
        /// Возвращает имя базы данных.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                // Throws NullReferenceException if the builder returns null for "Database".
                return _builder.GetProperty("Database").ToString();
            }
        }

        /// <summary>
        /// Возвращает фабрику классов провайдера данных.
        /// </summary>
        public DbProviderFactory Factory
        {
            get
            {
                return _builder.Factory;
            }
        }

        /// <summary>
        /// Устанавливает или возвращает значение указанного параметра подключения.
        /// </summary>
        /// <param name="key">
        /// Имя параметра подключения.
        /// </param>
        public object this[string key]
        {
            get
            {
                return _builder.GetProperty(key);
            }
            set
            {
                // Writes into the builder's connection string, so later connections use the new
                // value.
                _builder.SetProperty(key, value);
            }
        }
        #endregion

        /// <summary>
        /// Объект для ограничения доступа к базе данных...
        /// </summary>
        object _locker = new object();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DatabaseSetup"/>.
        /// </summary>
        public DatabaseSetup()
        {
            _builder = null;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DatabaseSetup"/>
        /// с указанием имени конфигурации подключения и типа базы данных.
        /// </summary>
        /// <param name="name">
        /// Имя конфигурации подключения.
        /// </param>
        /// <param name="dbType">
        /// Тип базы данных.
        /// </param>
        public DatabaseSetup(string name, DatabaseType dbType)
        {
            // Name must be set before CreateBuilder, because a DatabaseSetupList keys its entries
            // by Name.
            Name = name;
            CreateBuilder(dbType);
        }

        private DatabaseSetup(string name, string dbType)
        {
            Name = name;
            // dbType here is either a DatabaseType name or a full type name containing a dot; see
            // CreateBuilder(string).
            CreateBuilder(dbType);
        }

        internal DatabaseSetup(DatabaseSetupElement element)
        {
            Name = element.Name;
            CreateBuilder(element.DatabaseType);
            foreach (var item in element.DatabaseParameters)
            {
                object v = item.Value;
                // Only a parameter named "password" (any case) is decoded. Other parameters, and
                // null values, are passed through unchanged.
                if ("password".Equals(item.Key, StringComparison.OrdinalIgnoreCase)
                    && element.PasswordFormat != Common.PasswordFormat.Clear
                    && v != null)
                {
                    // With PasswordFormat.Protected the stored text is Base64 of DPAPI data; any
                    // other non-Clear format throws ArgumentOutOfRangeException in
                    // UnscramblePassword.
                    v = UnscramblePassword(v.ToString(), element.PasswordFormat);
                }
                _builder.SetProperty(item.Key, v);
            }
        }

        /// <summary>
        /// The builder type is found by naming convention. For example, DatabaseType.MsSql resolves
        /// to "draraLix.Data.Common.MsSqlDatabaseSetupBuilder" in this assembly.
        /// </summary>
        private void CreateBuilder(DatabaseType dbType)
        {
            string builderClassName = string.Format("{0}.{1}DatabaseSetupBuilder",
                typeof(DatabaseSetup).Namespace, dbType.ToString());
            CreateBuilderFromTypeName(builderClassName);
        }

        /// <summary>
        /// A value containing a dot is taken as a type name, e.g. an assembly-qualified name
        /// written by ToString for Custom. Any other value must parse as a DatabaseType other than
        /// Default.
        /// </summary>
        private void CreateBuilder(string dbType)
        {
            // Contains throws NullReferenceException on null before the blank check below.
            if (dbType.Contains("."))
            {
                CreateBuilderFromTypeName(dbType);
            }
            else
            {
                if (String.IsNullOrWhiteSpace(dbType))
                {
                    throw new FormatException(Messages.DatabaseSetup_DatabaseTypeNotSpecified);
                }

                DatabaseType type;
                // Enum.TryParse also accepts numeric strings such as "1", and here it is
                // case-sensitive.
                if (!Enum.TryParse<DatabaseType>(dbType, out type) || type == DatabaseType.Default)
                {
                    throw new FormatException(string.Format(
                        Messages.DatabaseSetup_UnknownDatabaseType, dbType));
                }

                CreateBuilder(type);
            }
        }

        private void CreateBuilderFromTypeName(string builderClassName)
        {
            // Passing true makes an unknown type name throw TypeLoadException instead of returning
            // null.
            Type builderClass = Type.GetType(builderClassName, true);
            // The builder type must have a public parameterless constructor and implement
            // IDatabaseSetupBuilder, or an exception is thrown here.
            _builder = (IDatabaseSetupBuilder)Activator.CreateInstance(builderClass);
        }

        private byte[] GetProtectionEntropy()
        {
            return null;
        }

        /// <summary>
        /// Reverses ScramblePassword for the Protected format. Every failure, including bad Base64
        /// or data protected on another machine, becomes an ArgumentException with the original as
        /// inner exception.
        /// </summary>
        private string UnscramblePassword(string scrambled, PasswordFormat passwordFormat)
        {
            if (passwordFormat == PasswordFormat.Protected)
            {
                try
                {
                    byte[] data = System.Convert.FromBase64String(scrambled);
                    // LocalMachine scope: only a process on the same machine that protected the
                    // value can decrypt it.
                    byte[] clearData = ProtectedData.Unprotect(data, null, DataProtectionScope.LocalMachine);
                    string s = Encoding.UTF8.GetString(clearData);
                    return s;
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(Messages.DatabaseSetup_UnscramblePasswordFailure, ex);
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("passwordFormat");
            }
        }

        /// <summary>
        /// Сериализует пароль с учетом указанного способа обфускации.
        /// </summary>
        /// <param name="password">
        /// Открытый вариант пароля.
        /// </param>
        /// <param name="passwordFormat">
        /// Метод обфускации пароля.
        /// </param>
        public static string ScramblePassword(string password, PasswordFormat passwordFormat)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            if (passwordFormat == PasswordFormat.Clear)
            {
                return password;
            }
            else if (passwordFormat == PasswordFormat.Protected)
            {
                // hide an clear password
                byte[] clearData = Encoding.UTF8.GetBytes(password);
                // Protected with no extra entropy, which must match the null passed in
                // UnscramblePassword.
                byte[] encryptedData = ProtectedData.Protect(clearData, null, DataProtectionScope.LocalMachine);
                // Base64 without line breaks, so the value fits in a single attribute.
                string s = System.Convert.ToBase64String(encryptedData, Base64FormattingOptions.None);
                return s;
            }
            else
            {
                throw new ArgumentOutOfRangeException("passwordFormat");
            }
        }

        /// <summary>
        /// Masks one "key=value" fragment when its key is in keys, compared case-insensitively with
        /// no trimming. For example, "Password=x" becomes "Password=***", but " Password=x" is left
        /// as it is.
        /// </summary>
        private static string TryRemove(string part, string[] keys)
        {
            string[] keyValue = part.Split('=');
            // Split always returns at least one element, so keyValue[0] always exists.
            if (keyValue.Length > 0)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keyValue[0].Equals(keys[i], StringComparison.OrdinalIgnoreCase))
                    {
                        // Anything after a further '=' is dropped as well, so a password that
                        // contains '=' is still fully hidden.
                        part = keyValue[0] + "=***";
                        break;
                    }
                }
            }
            return part;
        }

        /// <summary>
        /// Splits a connection string on ';' outside quoted values.
        /// </summary>
        private static string[] SplitConnectionString(string s)
        {
            var parts = new List<string>();
            int start = 0;
            char quote = '\0';
            bool valueStart = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        if (i + 1 < s.Length && s[i + 1] == quote)
                        {
                            ++i;
                        }
                        else
                        {
                            quote = '\0';
                        }
                    }
                }
                else if (c == ';')
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                    valueStart = false;
                }
                else if (valueStart)
                {
                    if (c == '\'' || c == '"')
                    {
                        quote = c;
                        valueStart = false;
                    }
                    else if (!char.IsWhiteSpace(c))
                    {
                        valueStart = false;
                    }
                }
                else if (c == '=' && s.LastIndexOf('=', i - 1 < start ? start : i - 1, i - start) < 0)
                {
                    valueStart = true;
                }
            }
            parts.Add(s.Substring(start));
            return parts.ToArray();
        }

        private static readonly string[] _obfuscateKeys = new string[] {
            "pwd",
            "password"
        };

        /// <summary>
        /// Возвращает анонимизированную (замаскированную) версию строки подключения.
        /// </summary>
        /// <param name="connectionString">
        /// Строка подключения.
        /// </param>
        /// <returns>
        /// Возвращает анонимизированную (замаскированную) версию строки подключения.
        /// </returns>
        public static string ObfuscateConnectionString(string connectionString)
        {
            string[] parts = SplitConnectionString(connectionString);
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = TryRemove(parts[i], _obfuscateKeys);
            }
            return string.Join(";", parts);
        }

        #region Методы объекта
        /// <summary>
        /// Удаляет базу данных.
        /// </summary>
        /// <exception cref="DatabaseBackupException">
        /// При удалении базы данных возникло исключение.
        /// </exception>
        public void DropDatabase()
        {
            _builder.DropDatabase();
        }

        /// <summary>
        /// Создает и возвращает объект подключения к источнику данных.
        /// </summary>
        /// <returns>
        /// Объект подключения, обеспечивающий управляемый доступ к источнику данных.
        /// </returns>
        public DbConnection CreateConnection()
        {
            // Throws NullReferenceException if the provider factory returns null.
            DbConnection conn = Factory.CreateConnection();
            try
            {
                // If assigning the connection string fails, the connection is disposed here,
                // because the caller never receives it.
                conn.ConnectionString = _builder.ConnectionStringBuilder.ToString();
                return conn;
            }
            catch
            {
                conn.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Создает и открывает объект подключения к источнику данных.
        /// </summary>
        /// <returns>
        /// Открытый объект подключения, обеспечивающий управляемый доступ к источнику данных.
        /// </returns>
        public DbConnection OpenConnection()
        {
            DbConnection conn = CreateConnection();
            try
            {
                // The caller owns the returned open connection. On failure it is disposed here
                // before the exception is rethrown.
                conn.Open();
                return conn;
            }
            catch
            {
                conn.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Создает объект <see cref="DbCommand"/> для указанного запроса и инициализирует
        /// его с помощью текущей строки подключения к базе данных.
        /// </summary>
        /// <param name="query">
        /// Текст запроса.
        /// </param>
        public DbCommand CreateCommand(SqlQuery query)
        {
            return query.CreateCommandWithDatabase(this);
        }

        /// <summary>
        /// Выполняет запрос созданный с помощью метода <see cref="CreateCommand"/>,
        /// возвращая первый столбец в первой строке в наборе результатов, возвращенном
        /// запросом. Дополнительные столбцы или строки игнорируются.
        /// </summary>
        /// <param name="command">
        /// Объект <see cref="DbCommand"/> для выполнения.
        /// </param>
        /// <param name="useTransaction">
        /// Выполнить команду внутри транзакции.
        /// </param>
        /// <exception cref="Exception">
        /// Возникло исключение при выполнении команды.
        /// </exception>
        public object ExecuteScalar(DbCommand command, bool useTransaction = false)
        {
            // Each call opens its own connection and closes it on exit. The command keeps a
            // reference to the disposed connection and, when used, to the finished transaction.
            using (DbConnection conn = OpenConnection())
            {
                if (useTransaction)
                {
                    // The transaction has to exist before the command runs, and it belongs to this
                    // connection only.
                    command.Transaction = conn.BeginTransaction();
                }
                command.Connection = conn;

                try
                {
                    object o = command.ExecuteScalar();
                    // Commit happens before the connection is disposed. Disposing first would roll
                    // the work back.
                    if (useTransaction && command.Transaction != null)
                    {
                        command.Transaction.Commit();
                    }
                    return o;
                }
                catch
                {
                    if (useTransaction && command.Transaction != null)
                    {
                        // Explicit rollback before rethrowing, so a failed statement leaves no
                        // partial changes.
                        command.Transaction.Rollback();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Выполняет запрос созданный с помощью метода <see cref="CreateCommand"/>,
        /// возвращая первый столбец в первой строке в наборе результатов, возвращенном
        /// запросом. Дополнительные столбцы или строки игнорируются.
        /// </summary>
        /// <param name="query">
        /// Текст запроса
        /// </param>
        /// <param name="useTransaction">
        /// Выполнить команду внутри транзакции.
        /// </param>
        /// <exception cref="Exception">
        /// Возникло исключение при выполнении команды.
        /// </exception>
        public object ExecuteScalar(string query, bool useTransaction = false)
        {
            // The command is disposed when this method returns. Only the scalar result leaves the
            // method.
            using (DbCommand command = Factory.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = System.Data.CommandType.Text;
                return ExecuteScalar(command, useTransaction);
            }
        }

        /// <summary>
        /// Создает параметризованный запрос и выполняет его. Запрос должен возвращать
        /// одно единственное значение (скалярное значение). Этот метод создает объект-команду,
        /// устанавливает параметры, после чего выполняет запрос методом <see cref="ExecuteScalar"/>.
        /// </summary>
        /// <param name="query">
        /// Текст и параметры запроса.
        /// </param>
        public object ExecuteScalar(SqlQuery query)
        {
            return query.ExecuteScalarWithDatabase(this);
        }

        /// <summary>
        /// Выполняет запрос и возвращает число модифицированных строк. Если запрос не
        /// производит модификацию базы данных, возвращает -1.
        /// </summary>
        /// <param name="command">
        /// Объект <see cref="DbCommand"/> для выполнения.
        /// </param>
        /// <param name="useTransaction">
        /// Выполнить команду внутри транзакции.
        /// </param>
        /// <exception cref="DbException">
        /// При выполнении команды возникло исключение уровня ADO.NET.
        /// </exception>
        public int ExecuteNonQuery(DbCommand command, bool useTransaction = false)
        {
            // Same connection and transaction pattern as ExecuteScalar(DbCommand, bool). Commit
            // must happen before the using block disposes the connection.
            using (DbConnection conn = OpenConnection())
            {
                if (useTransaction)
                {
                    command.Transaction = conn.BeginTransaction();
                }
                command.Connection = conn;

                try
                {
                    int n = command.ExecuteNonQuery();
                    if (useTransaction && command.Transaction != null)
                    {
                        command.Transaction.Commit();
                    }
                    return n;
                }
                catch (System.Data.SqlClient.SqlException)
                {
                    if (useTransaction && command.Transaction != null)
                    {
                        command.Transaction.Rollback();
                    }
                    throw;
                }
                catch (Exception)
                {
                    if (useTransaction && command.Transaction != null)
                    {
                        command.Transaction.Rollback();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Выполняет запрос и возвращает число модифицированных строк. Если запрос не
        /// производит модификацию базы данных, возвращает -1.
        /// </summary>
        /// <param name="query">
        /// Текст запроса.
        /// </param>
        /// <exception cref="DbException">
        /// При выполнении команды возникло исключение уровня ADO.NET.
        /// </exception>
        public int ExecuteNonQuery(string query)
        {
            using (DbCommand command = Factory.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = System.Data.CommandType.Text;
                // This overload never uses a transaction.
                return ExecuteNonQuery(command, false);
            }
        }

        /// <summary>
        /// Выполняет запрос и заполняет набор данных в соответствии с запросом.
        /// </summary>
        /// <param name="command">
        /// Объект <see cref="DbCommand"/> для выполнения.
        /// </param>
        /// <param name="dataSet">
        /// Заполняемый набор данных.
        /// </param>
        public int ExecuteQuery(DbCommand command, DataSet dataSet)
        {
            // Fill runs on a connection that is already open, so the adapter leaves it open and
            // the using block closes it. This overload has no transaction option.
            using (DbConnection conn = OpenConnection())
            {
                command.Connection = conn;
                using (DbDataAdapter a = Factory.CreateDataAdapter())
                {
                    a.SelectCommand = command;
                    // Returns the number of rows added or refreshed in the DataSet.
                    return a.Fill(dataSet);
                }
            }
        }

        /// <summary>
        /// Выполняет запрос и заполняет набор данных в соответствии с запросом.
        /// </summary>
        /// <param name="query">
        /// Текст запроса.
        /// </param>
        /// <param name="dataSet">
        /// Заполняемый набор данных.
        /// </param>
        public int ExecuteQuery(string query, DataSet dataSet)
        {
            using (DbCommand command = Factory.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = System.Data.CommandType.Text;
                return ExecuteQuery(command, dataSet);
            }
        }

        /// <summary>
        /// Выполняет запрос и заполняет таблицу данных в соответствии с запросом. Запрос
        /// может возвращать только одну таблицу.
        /// </summary>
        /// <param name="command">
        /// Объект <see cref="DbCommand"/> для выполнения.
        /// </param>
        /// <param name="dataTable">
        /// Заполняемая таблица данных.
        /// </param>
        /// <param name="useTransaction">
        /// Выполнить команду внутри транзакции.
        /// </param>
        public int ExecuteQuery(DbCommand command, DataTable dataTable, bool useTransaction = false)
        {
            using (DbConnection conn = OpenConnection())
            {
                // The command is bound to the connection before the transaction is assigned. Both
                // must be in place before Fill runs.
                command.Connection = conn;

                if (useTransaction)
                {
                    command.Transaction = conn.BeginTransaction();
                }
                try
                {
                    using (DbDataAdapter a = Factory.CreateDataAdapter())
                    {
                        a.SelectCommand = command;
                        int n = a.Fill(dataTable);
                        if (useTransaction && command.Transaction != null)
                        {
                            // Commit happens inside the adapter's using block and before the
                            // connection is disposed.
                            command.Transaction.Commit();
                        }
                        return n;
                    }
                }
                catch
                {
                    if (useTransaction && command.Transaction != null)
                    {
                        command.Transaction.Rollback();
                        useTransaction = false;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Выполняет запрос и заполняет таблицу данных в соответствии с запросом. Запрос
        /// может возвращать только одну таблицу.
        /// </summary>
        /// <param name="query">
        /// Текст запроса.
        /// </param>
        /// <param name="dataTable">
        /// Заполняемая таблица данных.
        /// </param>
        /// <param name="useTransaction">
        /// Выполнить команду внутри транзакции.
        /// </param>
        public int ExecuteQuery(string query, DataTable dataTable, bool useTransaction = false)
        {
            using (DbCommand command = Factory.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = System.Data.CommandType.Text;
                return ExecuteQuery(command, dataTable, useTransaction);
            }
        }

        /// <summary>
        /// Выполняет запрос и создает набор данных с результатом выполнения запроса.
        /// </summary>
        /// <param name="command">
        /// Объект <see cref="DbCommand"/> для выполнения.
        /// </param>
        public DataSet FillDataSet(DbCommand command)
        {
            // The caller owns the returned DataSet. It is disposed here only when the query fails.
            DataSet ds = new DataSet();
            try
            {
                ExecuteQuery(command, ds);
                return ds;
            }
            catch
            {
                ds.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Выполняет запрос и создает таблицу данных с результатом выполнения запроса.
        /// Запрос может возвращать только одну таблицу.
        /// </summary>
        /// <param name="command">
        /// Объект <see cref="DbCommand"/> для выполнения.
        /// </param>
        /// <param name="useTransaction">
        /// Выполнить команду внутри транзакции.
        /// </param>
        public DataTable FillDataTable(DbCommand command, bool useTransaction = false)
        {
            // The caller owns the returned DataTable. It is disposed here only on failure.
            DataTable dt = new DataTable();
            try
            {
                ExecuteQuery(command, dt, useTransaction);
                return dt;
            }
            catch
            {
                dt.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Выполняет запрос и создает таблицу данных с результатом выполнения запроса.
        /// Запрос может возвращать только одну таблицу.
        /// </summary>
        /// <param name="query">
        /// Текст запроса.
        /// </param>
        /// <param name="useTransaction">
        /// Выполнить команду внутри транзакции.
        /// </param>
        public DataTable FillDataTable(string query, bool useTransaction = false)
        {
            using (DbCommand command = Factory.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = System.Data.CommandType.Text;
                return FillDataTable(command, useTransaction);
            }
        }

        /// <summary>
        /// Проверяет существует ли в базе данных указанная таблица.
        /// </summary>
        /// <param name="tableName">
        /// Имя проверяемой таблицы.
        /// </param>
        public bool TableExists(string tableName)
        {
            // Opens a connection just for this check and closes it afterwards.
            using (DbConnection connection = OpenConnection())
            {
                return TableExists(tableName, connection);
            }
        }

        /// <summary>
        /// Проверяет существует ли в базе данных указанная таблица.
        /// </summary>
        /// <param name="tableName">
        /// Имя проверяемой таблицы.
        /// </param>
        /// <param name="connection">
        /// Объект подключения к базе данных.
        /// </param>
        public bool TableExists(string tableName, DbConnection connection)
        {
            // The caller's connection must already be open, and it is not closed here. Existence
            // means the builder's query returned any non-null value.
            using (DbCommand command = _builder.CreateTableExistsCommand(tableName))
            {
                command.Connection = connection;
                // Only null counts as "not found". A DBNull result would count as found.
                return command.ExecuteScalar() != null;
            }
        }

        /// <summary>
        /// Проверяет существует ли в базе данных указанный триггер.
        /// </summary>
        /// <param name="triggerName">
        /// Имя проверяемого триггера.
        /// </param>
        public bool TriggerExists(string triggerName)
        {
            // The builder's command runs on a new connection opened by ExecuteScalar, with no
            // transaction.
            using (DbCommand command = _builder.CreateTriggerExistsCommand(triggerName))
            {
                return ExecuteScalar(command) != null;
            }
        }

        /// <summary>
        /// Проверяет существует ли в базе данных указанная процедура.
        /// </summary>
        /// <param name="procedureName">
        /// Имя проверяемой процедуры.
        /// </param>
        public bool StoredProcedureExists(string procedureName)
        {
            using (DbCommand command = _builder.CreateStoredProcedureExistsCommand(procedureName))
            {
                return ExecuteScalar(command) != null;
            }
        }

        /// <summary>
        /// Метод выделяет DatabaseTYpe.
        /// </summary>
        private static string CutDatabaseType(ref string s)
        {
            string dbType = null;
            // s is trimmed even when no prefix is found, so the caller always gets a trimmed
            // string back.
            s = s.Trim();
            if (!s.StartsWith("DatabaseType", StringComparison.OrdinalIgnoreCase))
            {
                dbType = string.Empty;
            }
            else
            {
                // Skip the 12 characters of "DatabaseType" and then optional whitespace before
                // '='.
                int i = 12; // length of "DatabaseType"
                while (i < s.Length && char.IsWhiteSpace(s[i]))
                {
                    ++i;
                }
                // A prefix not followed by '=' (for example "DatabaseTypeX=1") leaves dbType null,
                // which makes FromString fail.
                if (i != s.Length && s[i] == '=')
                {
                    ++i;
                    while (i < s.Length && char.IsWhiteSpace(s[i]))
                    {
                        ++i;
                    }
                    if (i != s.Length)
                    {
                        int dbstart = i;
                        while (i < s.Length && s[i] != ';')
                        {
                            ++i;
                        }
                        dbType = s.Substring(dbstart, i - dbstart).Trim();
                        if (dbType.Length == 0)
                        {
                            dbType = null;
                        }
                        else if (i >= s.Length)
                        {
                            // The type was the last entry, so nothing is left for the connection
                            // string.
                            s = string.Empty;
                        }
                        else
                        {
                            // Skips the ';' that ended the type value.
                            s = s.Substring(i + 1).Trim();
                        }
                    }
                }
            }
            return dbType;
        }

        /// <summary>
        /// Создает и инициализирует новый экземпляр класса <see cref="DatabaseSetup"/>.
        /// на основе строки подключения к БД.
        /// </summary>
        /// <param name="s">
        /// Строка подключения.
        /// </param>
        /// <param name="name">
        /// Имя сохраненной конфигурации подключения.
        /// </param>
        /// <param name="defaultType">
        /// Тип базы данных по умолчанию.
        /// </param>
        public static DatabaseSetup FromString(
            string s, string name,
            DatabaseType defaultType)
        {
            string dbType = CutDatabaseType(ref s);
            // Throws when the type entry is malformed, or when it is absent and defaultType is
            // Default. An explicit type always takes precedence over defaultType.
            if (dbType == null || dbType.Length == 0 && defaultType == DatabaseType.Default)
            {
                throw new FormatException(Messages.DatabaseSetup_DatabaseTypeNotSpecified);
            }
            DatabaseSetup data;
            if (dbType.Length == 0)
            {
                data = new DatabaseSetup(name, defaultType);
            }
            else
            {
                data = new DatabaseSetup(name, dbType);
            }
            // The rest of the string replaces the builder's whole connection string, so any values
            // set before this are lost.
            data.ConnectionString.ConnectionString = s;
            return data;
        }

        /// <summary>
        /// Создает и инициализирует новый экземпляр класса <see cref="DatabaseSetup"/>.
        /// на основе строки подключения к БД.
        /// </summary>
        /// <param name="s">
        /// Строка подключения.
        /// </param>
        public static DatabaseSetup FromString(string s)
        {
            // Strings without a DatabaseType prefix are treated as MsSql and given an empty name.
            return FromString(s, string.Empty, DatabaseType.MsSql);
        }

        /// <summary>
        /// Освобождает неуправляемые ресурсы и опционально освобождает управляемые ресурсы.
        /// </summary>
        /// <param name="disposing">
        /// Значение <b>true</b> освобождает управляемые и неуправляемые ресурсы; значение
        /// <b>false</b> - только неуправляемые ресурсы
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the extension values are disposed here. The builder is not touched, and the
            // disposing flag does not change what happens.
            if (_extensionData != null)
            {
                foreach (var item in _extensionData)
                {
                    IDisposable disposable = item.Value as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }
        #endregion

        #region Реализация IDisposable

        /// <summary>
        /// Освобождает неуправляемые ресурсы и вызывает переопределяемый метод <see cref="Dispose"/>
        /// для освобождения управляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Calls SuppressFinalize even though this class declares no finalizer, so a derived
            // class that adds one stays consistent.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Реализация ICloneable

        /// <summary>
        /// Создает копию текущего объекта.
        /// </summary>
        /// <returns>
        /// Клонированный объект.
        /// </returns>
        public object Clone()
        {
            // Copies only the six listed parameters. The name is reset to empty, and other
            // parameters and extension data are not copied.
            var item = DatabaseType == DatabaseType.Custom
                ? new DatabaseSetup(string.Empty, _builder.GetType().AssemblyQualifiedName)
                : new DatabaseSetup(string.Empty, DatabaseType);
            item["Server"] = this["Server"];
            item["User ID"] = this["User ID"];
            item["Password"] = this["Password"];
            item["Integrated Security"] = this["Integrated Security"];
            item["Data Source"] = this["Data Source"];
            item["Initial Catalog"] = this["Initial Catalog"];
            return item;
        }

        /// <summary>
        /// Создает копию текущего объекта с указанием имени базы данных отличным от исходного.
        /// </summary>
        /// <param name="databaseName">
        /// Имя целевой базы данных.
        /// </param>
        public DatabaseSetup Clone(string databaseName)
        {
            DatabaseSetup item = Clone() as DatabaseSetup;
            // The target database is set through "Initial Catalog"; all other copied values stay
            // the same.
            item["Initial Catalog"] = databaseName;
            return item;
        }

        #endregion

        #region Реализация IExtensibleDatabaseSetup

        /// <summary>
        /// Created lazily; CompareExchange keeps a single dictionary when threads race. The values
        /// are disposed together with this setup.
        /// </summary>
        IDictionary<object, object> IExtensibleDatabaseSetup.ExtensionData
        {
            get
            {
                if (_extensionData == null)
                {
                    var eD = new Dictionary<object, object>();
                    System.Threading.Interlocked.CompareExchange(
                        ref _extensionData, eD, null);
                }
                return _extensionData;
            }
        }
        #endregion

        #region Переопределенные методы

        /// <summary>
        /// Возвращает строку, отображающую значения пар параметров подключения, входящих
        /// в объект объект <see cref="DatabaseSetup"/>. Пароль подключения к базе данных
        /// заменяется на "***".
        /// </summary>
        public override string ToString()
        {
            // The default ToString masks the password, so its output can be written to logs.
            return ToString(DatabaseSetupStringFormat.HideSecurityInformation);
        }

        /// <summary>
        /// Возвращает строку, отображающую значения пар параметров подключения, входящих
        /// в объект объект <see cref="DatabaseSetup"/>.
        /// </summary>
        /// <param name="format">
        /// Формат строки с параметрами подключения.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Недопустимое значение параметра <paramref name="format"/>.
        /// </exception>
        public string ToString(DatabaseSetupStringFormat format)
        {
            string s;
            if (format == DatabaseSetupStringFormat.HideSecurityInformation)
            {
                s = ObfuscatedConnectionString;
            }
            else
            {
                s = ConnectionString.ToString();
            }
            // The extra 16 characters leave room for the "DatabaseType=" prefix and a short type
            // name.
            StringBuilder sb = new StringBuilder(s.Length + 16);
            sb.Append("DatabaseType=");
            // A Custom setup writes the builder's assembly-qualified type name. That name contains
            // a dot, so FromString turns it back into the same builder type.
            if (DatabaseType == DatabaseType.Custom)
            {
                sb.Append(_builder.GetType().AssemblyQualifiedName);
            }
            else
            {
                sb.Append(DatabaseType);
            }
            sb.Append(";");
            sb.Append(s);
            // Output looks like "DatabaseType=MsSql;Server=x;Password=***". With
            // HideSecurityInformation the masked password cannot be turned back into a working
            // setup.
            return sb.ToString();
        }

        #endregion
    }
}
