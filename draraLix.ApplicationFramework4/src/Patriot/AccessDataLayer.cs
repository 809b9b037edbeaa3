using System.Text;
using System.Collections.Generic;
using System.Data.Common;

using log4net;

using draraLix.Data.Common;

namespace draraLix.ApplicationFramework4.Patriot {
    partial class AccessDataLayer {
        public ChipToUserMapping LoadChipToUserMapping(string chipCode) {
            return this.LoadChipToUserMapping(new string[] { chipCode });
        }

        /// <summary>
        /// Each code gets its own numbered parameter, p0, p1, and so on, joined with "or". With an
        /// empty sequence nothing is queried and the mapping stays empty. Only the first matching
        /// row is returned, and its order is not defined.
        /// </summary>
        public ChipToUserMapping LoadChipToUserMapping(IEnumerable<string> chipCodes) {
            StringBuilder query = new StringBuilder(128);
            ChipToUserMapping mapping = new ChipToUserMapping();

            query.Append("select CHIP_CODE, ID_PERSON from AS_CHIP_CARDS where ");
            using (DbConnection connection = _database.OpenConnection()) {
                using (DbCommand cmd = connection.CreateCommand()) {
                    foreach (string chipCode in chipCodes) {
                        if (cmd.Parameters.Count > 0) {
                            query.Append(" or ");
                        }
                        query.AppendFormat("CHIP_CODE=@p{0}", cmd.Parameters.Count);
                        cmd.AddParameter(string.Format("p{0}", cmd.Parameters.Count), chipCode);
                    }
                    if (cmd.Parameters.Count == 0) return mapping;
                    cmd.CommandText = query.ToString();

                    using (DbDataReader reader = cmd.ExecuteReader()) {
                        if (reader.Read()) {
                            mapping.ChipCode = DbConversion.ToString(reader[0]);
                            mapping.UserId = DbConversion.ToInt32(reader[1]);
                        }
                    }
                }
            }

            return mapping;
        }
    }
}
