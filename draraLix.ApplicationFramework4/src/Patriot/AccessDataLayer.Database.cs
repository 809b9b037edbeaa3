/*
 * Holds the DatabaseSetup that AccessDataLayer opens connections from for its chip-card lookups.
 */
using System.Data.Common;

using draraLix.Data.Common;

namespace draraLix.ApplicationFramework4.Patriot {
    partial class AccessDataLayer {

        DatabaseSetup _database;

        public AccessDataLayer(DatabaseSetup database) {
            _database = database;
        }
    }
}
