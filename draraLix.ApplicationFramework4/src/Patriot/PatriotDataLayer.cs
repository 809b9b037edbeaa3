/*
 * Reads and writes users, their module access, modules, user types and per-form access rights
 * through the DatabaseSetup it is given, using parameterized ADO.NET commands. User queries are
 * assembled by BuildUserInfoQuery from the shared _userColumns list, and FetchUserInfo and
 * BindUserInfoParams read and bind those columns by position, so the three must keep the same
 * order. Single-user loads run one select, then LoadUserInfoModuleAccess on the same connection to
 * fill the identity's ModuleAccess list. SaveUserInfo inserts when the identity's Id is 0, taking
 * a new id from a generator inside a transaction, and updates otherwise.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.Common;

using log4net;

using draraLix.Data.Common;
using draraLix.Data.Common.Generators;
using draraLix.Security.Cryptography;

using draraLix.ApplicationFramework4.Modules;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Patriot {
    /// <exclude />
    struct ModuleAccess : IEquatable<ModuleAccess> {
        /// <summary>
        /// One MODULES_ACCESS row for a user; two values are equal when UserId and ModuleId match,
        /// whatever the other fields hold, which is the same key SaveModuleAccess deletes by.
        /// </summary>
        internal int UserId {
            get;
            set;
        }

        internal short ModuleId {
            get;
            set;
        }

        /// <summary>
        /// Filled from and saved to the ACCESS_POSSIBLE column.
        /// </summary>
        internal short UserType {
            get;
            set;
        }

        internal bool IsModuleAdmin {
            get;
            set;
        }

        internal bool IsStartupModule {
            get;
            set;
        }

        internal string StartupForm {
            get;
            set;
        }

        public override bool Equals(object obj) {
            return obj is ModuleAccess && Equals((ModuleAccess)obj);
        }

        public bool Equals(ModuleAccess other) {
            return other.UserId == UserId && other.ModuleId == ModuleId;
        }

        /// <summary>
        /// ModuleId is shifted into the upper 16 bits and ORed with UserId, e.g. UserId 5 and
        /// ModuleId 2 give 5 | 131072 = 131077; user ids above 65535 share bits with the module
        /// part, which only adds hash collisions because Equals decides equality.
        /// </summary>
        public override int GetHashCode() {
            return UserId | (ModuleId << 16);
        }
    }

    /// <summary>
    /// Per-user access to one form, with the three rights kept as PatriotAccessFlags bits in
    /// _accessFlags.
    /// </summary>
    struct AccessUserToForm {
        int _userId;
        string _form;
        int _accessFlags;
        int _favoriteIndex;

        internal int UserId {
            get {
                return _userId;
            }
        }

        internal string Form {
            get {
                return _form;
            }
        }

        internal PatriotPrincipal.PatriotAccessFlags AccessFlags {
            get {
                return (PatriotPrincipal.PatriotAccessFlags)_accessFlags;
            }
        }

        internal bool CanRead {
            get {
                return (_accessFlags & (int)PatriotPrincipal.PatriotAccessFlags.CanRead) != 0;
            }
        }

        internal bool CanWrite {
            get {
                return (_accessFlags & (int)PatriotPrincipal.PatriotAccessFlags.CanWrite) != 0;
            }
        }

        internal bool ShowInMenu {
            get {
                return (_accessFlags & (int)PatriotPrincipal.PatriotAccessFlags.ShowInMenu) != 0;
            }
        }

        internal int FavoriteIndex {
            get {
                return _favoriteIndex;
            }
        }

        /// <summary>
        /// Takes the negative column values and sets each flag only when its argument is false,
        /// e.g. cannotRead false, cannotWrite true, hideInMenu false give CanRead | ShowInMenu.
        /// </summary>
        internal AccessUserToForm(int userId, string form, bool cannotRead, bool cannotWrite, bool hideInMenu, int favoriteIndex) {
            _userId = userId;
            _form = form;
            _accessFlags = cannotRead ? 0 : (int)PatriotPrincipal.PatriotAccessFlags.CanRead;
            _accessFlags |= cannotWrite ? 0 : (int)PatriotPrincipal.PatriotAccessFlags.CanWrite;
            _accessFlags |= hideInMenu ? 0 : (int)PatriotPrincipal.PatriotAccessFlags.ShowInMenu;
            _favoriteIndex = favoriteIndex;
        }
    }

    /// <summary>
    /// Per-user-type counterpart of AccessUserToForm, without a favorite index.
    /// </summary>
    struct AccessUserTypeToForm {
        int _userType;
        string _form;
        int _accessFlags;

        internal int UserType
        {
            get
            {
                return _userType;
            }
        }

        internal string Form
        {
            get
            {
                return _form;
            }
        }

        internal PatriotPrincipal.PatriotAccessFlags AccessFlags
        {
            get
            {
                return (PatriotPrincipal.PatriotAccessFlags)_accessFlags;
            }
        }

        internal bool CanRead
        {
            get
            {
                return (_accessFlags & (int)PatriotPrincipal.PatriotAccessFlags.CanRead) != 0;
            }
        }

        internal bool CanWrite
        {
            get
            {
                return (_accessFlags & (int)PatriotPrincipal.PatriotAccessFlags.CanWrite) != 0;
            }
        }

        internal bool ShowInMenu
        {
            get
            {
                return (_accessFlags & (int)PatriotPrincipal.PatriotAccessFlags.ShowInMenu) != 0;
            }
        }

        /// <summary>
        /// Unlike AccessUserToForm, the arguments are positive, so each true argument sets its flag
        /// directly.
        /// </summary>
        internal AccessUserTypeToForm(int userType, string form, bool canRead, bool canWrite, bool showInMenu)
        {
            _userType = userType;
            _form = form;
            _accessFlags = canRead ? (int)PatriotPrincipal.PatriotAccessFlags.CanRead : 0;
            _accessFlags |= canWrite ? (int)PatriotPrincipal.PatriotAccessFlags.CanWrite : 0;
            _accessFlags |= showInMenu ? (int)PatriotPrincipal.PatriotAccessFlags.ShowInMenu : 0;
        }
    }

    class PatriotDataLayer {
        /// <summary>
        /// Used to warn about start-mode text that LoadModules cannot parse.
        /// </summary>
        static readonly ILog _log = LogManager.GetLogger(typeof(PatriotDataLayer));

        /// <summary>
        /// Order matters: BuildUserInfoQuery treats every value from Select onward as a select.
        /// </summary>
        enum UserInfoQueryType {
            Insert,
            Update,
            Select,
            SelectSingle
        }

        /// <summary>
        /// Column list shared by every USERS query. FetchUserInfo reads by these positions,
        /// BindUserInfoParams binds by them, and insert and update placeholders use these names, so
        /// reordering or adding a column needs all three changed together.
        /// </summary>
        static readonly string[] _userColumns = new string[] { 
            "ID_USER",
            "USER_NAME",
            "USER_FIRST_NAME",
            "USER_SURNAME",
            "USER_PASSWORD",
            "USER_EMAIL",
            "USER_PHONE_NO",
            "USER_MOBILE_NO",
            "USER_BLOCKED",
            "USER_LAST_LOGIN",
            "USER_IP_NO",
            "USER_INSERT_DATE"
        };

        /// <summary>
        /// Source of every connection and of the DatabaseType, Factory and TableExists used below.
        /// </summary>
        DatabaseSetup _database;

        public PatriotDataLayer(DatabaseSetup database) {
            _database = database;
        }

        /// <summary>
        /// The caller owns the returned connection and must dispose it.
        /// </summary>
        internal DbConnection OpenConnection() {
            return _database.OpenConnection();
        }

        string BuildUserInfoQuery(string whereClause, UserInfoQueryType queryType) {
            StringBuilder sb = new StringBuilder(256);

            if (queryType == UserInfoQueryType.Insert) {
                sb.Append("insert USERS (");
            } else if (queryType == UserInfoQueryType.Update) {
                sb.Append("update USERS set ");
            } else {
                sb.Append("select ");
                // Only MsSql gets "top 1"; on other databases every match comes back, and
                // QueryUserInfoSingle keeps only the first row it reads.
                if (queryType == UserInfoQueryType.SelectSingle &&
                    _database.DatabaseType == DatabaseType.MsSql) {
                    sb.Append("top 1 ");
                }
            }

            for (int i = 0; i < _userColumns.Length; i++) {
                if (i != 0) sb.Append(",");
                sb.Append(_userColumns[i]);
                if (queryType == UserInfoQueryType.Update) {
                    sb.AppendFormat("=@{0}", _userColumns[i]);
                }
            }

            if (queryType == UserInfoQueryType.Insert) {
                sb.Append(") values (");

                for (int i = 0; i < _userColumns.Length; i++) {
                    if (i != 0) sb.Append(",");
                    sb.AppendFormat("@{0}", _userColumns[i]);
                }

                sb.Append(")");
            }

            // Relies on the enum order, so this branch covers both Select and SelectSingle.
            if (queryType >= UserInfoQueryType.Select) {
                sb.Append(" from USERS");
            }

            if (!String.IsNullOrEmpty(whereClause)) {
                sb.Append(" where ");
                sb.Append(whereClause);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Supplies the ids for new users in InsertUserInfo.
        /// </summary>
        Generator CreateGenerator() {
            return new PatriotGenerator(_database);
        }

        /// <summary>
        /// Reads one USERS row in _userColumns order. Columns 0, 1, 4 and 8 use typed getters, so
        /// they must not be null, while the rest go through DbConversion. The password text is
        /// parsed into a hash of PatriotSetup.PasswordHashAlgorithm, and any nonzero USER_BLOCKED
        /// short means blocked.
        /// </summary>
        PatriotIdentity FetchUserInfo(System.Data.Common.DbDataReader reader) {
            PatriotIdentity id = new PatriotIdentity(_database, reader.GetInt32(0));
            id.LoadName(reader.GetString(1));
            id.LoadFirstName(DbConversion.ToString(reader[2]));
            id.LoadLastName(DbConversion.ToString(reader[3]));
            CryptographicHash hash = new CryptographicHash(PatriotSetup.PasswordHashAlgorithm);
            hash.FromString(reader.GetString(4));
            id.LoadPassword(hash);
            id.LoadEmail(DbConversion.ToString(reader[5]));
            id.LoadPhoneNo(DbConversion.ToString(reader[6]));
            id.LoadCellPhoneNo(DbConversion.ToString(reader[7]));
            id.LoadBlocked(reader.GetInt16(8) != 0);
            id.LoadLastLogonDate(DbConversion.ToDateTime(reader[9]));
            id.LoadLastLogonAddress(DbConversion.ToString(reader[10]));
            id.LoadInsertDate(DbConversion.ToDateTime(reader[11]));

            return id;
        }

        /// <summary>
        /// Binds every USERS column under its own name, matching the @ placeholders that
        /// BuildUserInfoQuery writes for Insert and Update; the password is written as BinHex and
        /// Blocked as short 1 or 0, mirroring FetchUserInfo.
        /// </summary>
        void BindUserInfoParams(System.Data.Common.DbCommand cmd, PatriotIdentity identity) {
            cmd.AddParameter(_userColumns[0], identity.Id);
            cmd.AddParameter(_userColumns[1], identity.Name);
            cmd.AddParameter(_userColumns[2], identity.FirstName);
            cmd.AddParameter(_userColumns[3], identity.LastName);
            cmd.AddParameter(_userColumns[4], identity.Password.ToString(HashEncoding.BinHex));
            cmd.AddParameter(_userColumns[5], identity.Email);
            cmd.AddParameter(_userColumns[6], identity.PhoneNo);
            cmd.AddParameter(_userColumns[7], identity.CellPhoneNo);
            cmd.AddParameter(_userColumns[8], identity.Blocked ? (short)1 : (short)0);
            cmd.AddParameter(_userColumns[9], identity.LastLogonDate);
            cmd.AddParameter(_userColumns[10], identity.LastLogonAddress);
            cmd.AddParameter(_userColumns[11], identity.InsertDate);
        }

        /// <summary>
        /// Returns null when no row matches. Otherwise the first row becomes the identity, and its
        /// module access is then loaded on the same connection.
        /// </summary>
        PatriotIdentity QueryUserInfoSingle(string query, DbParameter[] parameters) {
            PatriotIdentity ret = null;

            using (DbConnection connection = _database.OpenConnection()) {
                using (DbCommand cmd = connection.CreateCommand()) {
                    cmd.CommandText = query;
                    cmd.Parameters.AddRange(parameters);

                    using (DbDataReader reader = cmd.ExecuteReader()) {
                        if (reader.Read()) {
                            ret = FetchUserInfo(reader);
                        }
                    }
                }
                // Runs after the first command and its reader are disposed, so the connection has
                // no open reader when the second command executes.
                if (ret != null) {
                    LoadUserInfoModuleAccess(connection, ret);
                }
            }

            return ret;
        }

        /// <summary>
        /// Appends one ModuleAccess per MODULES_ACCESS row of the user to identity.ModuleAccess
        /// without clearing the list first. The connection belongs to the caller and stays open.
        /// </summary>
        void LoadUserInfoModuleAccess(DbConnection connection, PatriotIdentity identity) {
            const string query = @"select
    ID_MODULE,
    ACCESS_POSSIBLE,
    IS_STARTUP_MODULE,
    IS_MODULE_ADMIN,
    ID_STARTUP_GUI_FORM
from
    MODULES_ACCESS
where
    ID_USER=@CID_USER";

            using (DbCommand cmd = connection.CreateCommand()) {
                cmd.CommandText = query;
                cmd.AddParameter("CID_USER", identity.Id);

                using (DbDataReader reader = cmd.ExecuteReader()) {
                    while (reader.Read()) {
                        ModuleAccess ret = new ModuleAccess();
                        ret.UserId = identity.Id;
                        ret.ModuleId = reader.GetInt16(0);
                        // ACCESS_POSSIBLE is kept as UserType, and SaveModuleAccess writes it back
                        // to the same column.
                        ret.UserType = reader.GetInt16(1);
                        ret.IsStartupModule = DbConversion.ToBoolean(reader[2]);
                        ret.IsModuleAdmin = DbConversion.ToBoolean(reader[3]);
                        ret.StartupForm = DbConversion.ToString(reader[4]);
                        identity.ModuleAccess.Add(ret);
                    }
                }
            }
        }

        public PatriotIdentity LoadUserInfo(int userId) {
            string query = BuildUserInfoQuery("ID_USER=@CID_USER", UserInfoQueryType.SelectSingle);

            // The parameters are built through the provider factory because QueryUserInfoSingle
            // adds them to its own command with AddRange.
            DbParameter userIdParam = _database.Factory.CreateParameter();
            userIdParam.ParameterName = "CID_USER";
            userIdParam.Value = userId;

            return QueryUserInfoSingle(query, new DbParameter[] { userIdParam });
        }

        public PatriotIdentity LoadUserInfo(string userName) {
            string query = BuildUserInfoQuery("USER_NAME=@CUSER_NAME", UserInfoQueryType.SelectSingle);

            DbParameter userNameParam = _database.Factory.CreateParameter();
            userNameParam.ParameterName = "CUSER_NAME";
            userNameParam.Value = userName;

            return QueryUserInfoSingle(query, new DbParameter[] { userNameParam });
        }

        /// <summary>
        /// Name and password text must both match; otherwise the result is null.
        /// </summary>
        public PatriotIdentity LoadUserInfo(string userName, CryptographicHash passwordHash) {
            string query = BuildUserInfoQuery("USER_NAME=@CUSER_NAME AND USER_PASSWORD=@CPASSWORD", UserInfoQueryType.SelectSingle);

            DbParameter userNameParam = _database.Factory.CreateParameter();
            userNameParam.ParameterName = "CUSER_NAME";
            userNameParam.Value = userName;

            DbParameter passwordParam = _database.Factory.CreateParameter();
            passwordParam.ParameterName = "CPASSWORD";
            passwordParam.Value = passwordHash.ToString();
        
            return QueryUserInfoSingle(query, new DbParameter[] { userNameParam, passwordParam });
        }

        /// <summary>
        /// Loads every user, then each user's module access on the same connection: one select for
        /// USERS plus one query per user. Returns an empty list when USERS has no rows.
        /// </summary>
        public IList<PatriotIdentity> LoadAllUserInfos() {
            string query = BuildUserInfoQuery(String.Empty, UserInfoQueryType.Select);

            List<PatriotIdentity> ret = new List<PatriotIdentity>();
            using (DbConnection connection = _database.OpenConnection()) {
                using (DbCommand cmd = connection.CreateCommand()) {
                    cmd.CommandText = query;

                    using (DbDataReader reader = cmd.ExecuteReader()) {
                        while (reader.Read()) {
                            PatriotIdentity identity = FetchUserInfo(reader);
                            ret.Add(identity);
                        }
                    }
                }
                // Runs after the reader is closed, because these queries reuse the same
                // connection.
                for (int i = 0; i < ret.Count; i++) {
                    LoadUserInfoModuleAccess(connection, ret[i]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds one PatriotModuleInfo per row, with its DatabaseInfo and, where a StartMode rule
        /// is joined, its start mode.
        /// </summary>
        public IList<PatriotModuleInfo> LoadModules() {
            List<PatriotModuleInfo> ret = new List<PatriotModuleInfo>();

            // The left joins keep modules that have no rule rows, with START_MODE null; rows
            // joined to rule keys with other names are dropped by the where.
            const string query = @"select
    m.ID_MODULE,
    m.ID_MODULE_STATE,
    m.MODULE_CONST,
    m.MODULE_TITLE,
    m.MODULE_VERSION,
    m.MODULE_START_PATH,
    m.MODULE_DB_ID,
    m.MODULE_DB_MACHINE_IP,
    m.MODULE_DB_NAME,
    m.MODULE_DB_USER_NAME,
    m.MODULE_DB_USER_PASSWORD,
    m.MODULE_DB_CHARSET,
    m.MODULE_DB_TYPE,
    r1.KEY_VALUE START_MODE
from
    MODULES m
left outer join
    MODULE_RULES r1 on r1.ID_MODULE=m.ID_MODULE
left outer join
    RULE_KEYS rk1 on rk1.ID_RULE_KEY=r1.ID_RULE_KEY
where
    rk1.RULE_KEY_NAME_L1='StartMode' or rk1.RULE_KEY_NAME_L1 is null";

            using (DbConnection connection = _database.OpenConnection()) {
                using (DbCommand cmd = connection.CreateCommand()) {
                    cmd.CommandText = query;

                    using (DbDataReader reader = cmd.ExecuteReader()) {
                        while (reader.Read()) {
                            // Columns 0 to 12 use typed getters, so a null in any of them makes
                            // the read fail.
                            var module = new PatriotModuleInfo(reader.GetInt16(0));
                            module.StateId = reader.GetInt16(1);
                            module.Name = reader.GetString(2);
                            module.Title = reader.GetString(3);
                            module.Version = reader.GetString(4);
                            module.ActivatorClass = reader.GetString(5);

                            var db = new DatabaseInfo();
                            db.Alias = reader.GetString(6);
                            db.Server = reader.GetString(7);
                            db.Path = reader.GetString(8);
                            db.User = reader.GetString(9);
                            db.Password = reader.GetString(10);
                            db.Charset = reader.GetString(11);
                            db.Type = reader.GetInt16(12);

                            module.DatabaseInfo = db;

                            object startModeVal = reader[13];
                            // A null START_MODE leaves module.StartMode unset.
                            if (!Object.Equals(startModeVal, DBNull.Value)) {
                                string startModeString = (string)startModeVal;
                                StartMode startMode;
                                // Enum.TryParse here is case-sensitive and also accepts numeric
                                // text. Text that fails logs a warning with the module name and
                                // the value, and the module is still added.
                                if (Enum.TryParse<StartMode>(startModeString, out startMode)) {
                                    module.StartMode = startMode;
                                } else {
                                    _log.WarnFormat(Messages.Patriot_UnknownStartMode, module.Name, startModeString);
                                }
                            }

                            ret.Add(module);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Runs on the caller's open connection and leaves it open.
        /// </summary>
        internal IList<UserType> LoadUserTypes(DbConnection connection) {
            List<UserType> ret = new List<UserType>();

            const string query = @"select
    ID_USER_TYPE,
    USER_TYPE_NAME
from
    USER_TYPES";

            using (DbCommand cmd = connection.CreateCommand()) {
                cmd.CommandText = query;

                using (DbDataReader reader = cmd.ExecuteReader()) {
                    while (reader.Read()) {
                        UserType accessType = new UserType(reader.GetInt32(0), reader.GetString(1));
                        ret.Add(accessType);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Opens its own connection and disposes it once the list is built.
        /// </summary>
        public IList<UserType> LoadUserTypes() {
            using (DbConnection connection = _database.OpenConnection()) {
                return LoadUserTypes(connection);
            }
        }

        /// <summary>
        /// Returns an empty list without querying when ACCESS_USERS_TO_FORMS does not exist. The
        /// favorite index is always 0 from here.
        /// </summary>
        internal IList<AccessUserToForm> LoadUserAccessToForms(DbConnection connection, string moduleName) {
            List<AccessUserToForm> ret = new List<AccessUserToForm>();

            const string query = @"select
    af.ID_PATRIOT_USER,
    af.ID_GUI_FORM,
    af.CANT_READ,
    af.CANT_WRITE,
    af.HIDE_IN_MENU,
    af.FAVORITE_INDEX
from
    ACCESS_USERS_TO_FORMS af
join
    GUI_FORMS gf on gf.ID_GUI_FORM=af.ID_GUI_FORM
where
    gf.GUI_FORM_MODULE_CONST=@CMODULE_CONST";

            if (_database.TableExists("ACCESS_USERS_TO_FORMS", connection)) {
                using (System.Data.Common.DbCommand cmd = connection.CreateCommand()) {
                    cmd.CommandText = query;
                    cmd.AddParameter("CMODULE_CONST", moduleName);

                    using (DbDataReader reader = cmd.ExecuteReader()) {
                        while (reader.Read()) {
                            // The three flag columns are negative (cannot read, cannot write, hide
                            // in menu), and the constructor inverts them into flags.
                            AccessUserToForm access = new AccessUserToForm(
                                reader.GetInt32(0),
                                reader.GetString(1),
                                DbConversion.ToBoolean(reader[2]),
                                DbConversion.ToBoolean(reader[3]),
                                DbConversion.ToBoolean(reader[4]),
                                0
                                );
                            ret.Add(access);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the same table-existence guard as LoadUserAccessToForms, but reads the positive
        /// CAN_* and SHOW_IN_MENU columns.
        /// </summary>
        internal IList<AccessUserTypeToForm> LoadUserTypeAccessToForms(DbConnection connection, string moduleName)
        {
            List<AccessUserTypeToForm> ret = new List<AccessUserTypeToForm>();

            const string query = @"select
    af.ID_USER_TYPE,
    af.ID_GUI_FORM,
    af.CAN_READ,
    af.CAN_WRITE,
    af.SHOW_IN_MENU
from
    ACCESS_USER_TYPES_TO_FORMS af
join
    GUI_FORMS gf on gf.ID_GUI_FORM=af.ID_GUI_FORM
where
    gf.GUI_FORM_MODULE_CONST=@CMODULE_CONST";

            if (_database.TableExists("ACCESS_USER_TYPES_TO_FORMS", connection))
            {
                using (System.Data.Common.DbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = query;
                    cmd.AddParameter("CMODULE_CONST", moduleName);

                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            AccessUserTypeToForm access = new AccessUserTypeToForm(
                                reader.GetInt32(0),
                                reader.GetString(1),
                                DbConversion.ToBoolean(reader[2]),
                                DbConversion.ToBoolean(reader[3]),
                                DbConversion.ToBoolean(reader[4])
                                );
                            ret.Add(access);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Takes a new id from GEN_USERS_ID and inserts the row, both within one transaction.
        /// </summary>
        void InsertUserInfo(PatriotIdentity identity) {
            string query = BuildUserInfoQuery(String.Empty, UserInfoQueryType.Insert);

            using (var connection = _database.OpenConnection()) {
                using (var transaction = connection.BeginTransaction()) {
                    var gen = CreateGenerator();
                    int userId = Convert.ToInt32(gen.Generate("GEN_USERS_ID", transaction));

                    using (var cmd = connection.CreateCommand()) {
                        cmd.CommandText = query;
                        cmd.Transaction = transaction;

                        // The id is set before binding because BindUserInfoParams reads
                        // identity.Id for the ID_USER column.
                        identity.LoadId(userId);
                        try {
                            BindUserInfoParams(cmd, identity);

                            cmd.ExecuteNonQuery();
                            transaction.Commit();
                        } catch {
                            // Any failure puts the id back to 0 so that SaveUserInfo treats the
                            // identity as new again; the transaction is then disposed without
                            // Commit.
                            identity.LoadId(0);
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites every column of the row with the identity's Id, without a transaction. ID_USER
        /// is set to its current value, and the where clause uses the separate CID_USER parameter.
        /// </summary>
        void UpdateUserInfo(PatriotIdentity identity) {
            string query = BuildUserInfoQuery("ID_USER=@CID_USER", UserInfoQueryType.Update);

            using (var connection = _database.OpenConnection()) {
                using (var cmd = connection.CreateCommand()) {
                    cmd.CommandText = query;

                    BindUserInfoParams(cmd, identity);
                    // The where placeholder needs its own name, distinct from @ID_USER, which the
                    // set list already uses.
                    cmd.AddParameter("CID_USER", identity.Id);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Id 0 marks an identity that has not been stored yet.
        /// </summary>
        public void SaveUserInfo(PatriotIdentity identity) {
            if (identity.Id == 0) {
                InsertUserInfo(identity);
                return;
            }

            UpdateUserInfo(identity);
        }

        /// <summary>
        /// Replaces the row for this user and module with a delete and then an insert in one
        /// transaction, so once committed only one row remains per pair.
        /// </summary>
        public void SaveModuleAccess(ModuleAccess moduleAccess) {
            using (DbConnection connection = _database.OpenConnection()) {
                using (DbTransaction transaction = connection.BeginTransaction()) {
                    using (DbCommand cmd = connection.CreateCommand()) {
                        cmd.Transaction = transaction;

                        cmd.CommandText = "delete MODULES_ACCESS where ID_USER=@CID_USER and ID_MODULE=@CID_MODULE";
                        cmd.AddParameter("CID_USER", moduleAccess.UserId);
                        cmd.AddParameter("CID_MODULE", moduleAccess.ModuleId);
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "insert MODULES_ACCESS (ID_USER, ID_MODULE, ACCESS_POSSIBLE, IS_STARTUP_MODULE, IS_MODULE_ADMIN, ID_STARTUP_GUI_FORM) VALUES (@ID_USER, @ID_MODULE, @ACCESS_POSSIBLE, @IS_STARTUP_MODULE, @IS_MODULE_ADMIN, @ID_STARTUP_GUI_FORM)";
                        // Cleared so that the delete's CID_ parameters are not sent with the
                        // insert, whose placeholders use other names.
                        cmd.Parameters.Clear();
                        cmd.AddParameter("ID_USER", moduleAccess.UserId);
                        cmd.AddParameter("ID_MODULE", moduleAccess.ModuleId);
                        // UserType goes back to ACCESS_POSSIBLE, the column
                        // LoadUserInfoModuleAccess reads it from.
                        cmd.AddParameter("ACCESS_POSSIBLE", moduleAccess.UserType);
                        // Booleans are stored as short 1 or 0, as USER_BLOCKED is.
                        cmd.AddParameter("IS_STARTUP_MODULE", moduleAccess.IsStartupModule ? (short)1 : (short)0);
                        cmd.AddParameter("IS_MODULE_ADMIN", moduleAccess.IsModuleAdmin ? (short)1 : (short)0);
                        cmd.AddParameter("ID_STARTUP_GUI_FORM", moduleAccess.StartupForm);
                        cmd.ExecuteNonQuery();

                        transaction.Commit();
                    }
                }
            }
        }
    }
}
