/*
 * Finds one user row in SYS_USERS and turns it into a BioWesIdentity named by the row's U_EMAIL.
 * The public TryLoad overloads build provider-specific parameters from the DatabaseSetup factory,
 * either by user ID or by e-mail plus password hash. They hand a WHERE fragment to the private
 * TryLoad, which opens its own connection, runs the select and maps the first row. A null result
 * means no row matched.
 */
using System.Data.Common;
using System.Text;
using draraLix.Data.Common;
using draraLix.Security.Cryptography;

namespace BioWes.DataLayer.Client.Authentication
{
    /// <summary>
    /// Loader pro <see cref="BaseBioWesIdentity"/>.
    /// </summary>
    internal sealed class IdentityLoader
    {
        private DatabaseSetup _database;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="database"><see cref="DatabaseSetup"/>, ktery se pouzije pro nacteni.</param>
        public IdentityLoader(DatabaseSetup database)
        {
            _database = database;
        }

        private BaseBioWesIdentity TryLoad(string sqlWhereClause, params DbParameter[] dbParams)
        {
            using (DbConnection dbConnection = _database.OpenConnection())
            using (DbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = "select ID_USER, ID_ORGANISATION_UNIT, U_EMAIL,"
                    + " U_FIRST_NAME, U_LAST_NAME, U_UPLOADS_PROTOCOLS, U_READS_PROTOCOLS, U_IS_ADMIN"
                    + " from SYS_USERS where " + sqlWhereClause;
                dbCommand.Parameters.AddRange(dbParams);

                using (DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    // Only the first matching row is read; any further rows are ignored.
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        // Columns are read by their position in the select list: 0 is ID_USER and
                        // 2 is U_EMAIL, which becomes the identity name.
                        int id = (int) dbReader[0];
                        string userName = (string) dbReader[2];
                        string firstName = (string) dbReader[3];
                        string lastName = (string) dbReader[4];

                        return new BioWesIdentity(userName, id, true);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Nacte identitu dle ID.
        /// </summary>
        /// <param name="id">ID identity.</param>
        /// <returns>Nactena identita. Null v pripade, ze nebyl nalezen.</returns>
        public BaseBioWesIdentity TryLoad(int id)
        {
            DbParameter dbParamId = _database.Factory.CreateParameter();
            dbParamId.ParameterName = "@id";
            dbParamId.DbType = System.Data.DbType.Int32;
            dbParamId.Value = id;

            return TryLoad("ID_USER=@id", dbParamId);
        }

        /// <summary>
        /// Nacte identitu dle uziv. jmena a hesla.
        /// </summary>
        /// <param name="name">Uziv. jmeno.</param>
        /// <param name="password">Heslo.</param>
        /// <returns>Nactena identita. Null v pripade, ze nebyl nalezen.</returns>
        public BaseBioWesIdentity TryLoad(string name, string password)
        {
            DbParameter dbParamName = _database.Factory.CreateParameter();
            dbParamName.ParameterName = "@name";
            dbParamName.DbType = System.Data.DbType.String;
            dbParamName.Value = name;

            CryptographicHash hash = CreatePasswordHash();
            // The password is hashed from its UTF-8 bytes and compared as a BinHex string, so
            // U_PASSWORD must hold a value produced the same way, with the algorithm chosen in
            // CreatePasswordHash.
            hash.ComputeHash(password, Encoding.UTF8);
            DbParameter dbParamPass = _database.Factory.CreateParameter();
            dbParamPass.ParameterName = "@pwd";
            dbParamPass.DbType = System.Data.DbType.String;
            dbParamPass.Value = hash.ToString(HashEncoding.BinHex);

            return TryLoad("U_EMAIL=@name and U_PASSWORD=@pwd", dbParamName, dbParamPass);
        }

        /// <summary>
        /// Each call returns a new MD5 hash object, so no hashing state is shared between logons.
        /// </summary>
        private static CryptographicHash CreatePasswordHash()
        {
            CryptographicHash result = new CryptographicHash(HashAlgorithmType.MD5);
            return result;
        }
    }
}
