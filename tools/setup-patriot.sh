#!/usr/bin/env bash
# Creates the Patriot databases of the application framework on a SQL Server or on the
# stand-in in stubs/SqlServer, dropping them first if they exist: the Patriot database (users,
# modules, module access, generators, and the user types and form access of modules whose database
# is "."), and the chip-card access database.
#   tools/setup-patriot.sh [HOST] [PORT]        (default 127.0.0.1 14330)
# Optional environment: PATRIOT_SQL_USER, PATRIOT_SQL_PASSWORD, PATRIOT_DB, PATRIOT_ACCESS_DB.
# First user: admin / admin.
set -euo pipefail
cd "$(dirname "$0")/.."
tool=tools/DbSetup/bin/Debug/DbSetup.exe
[ -f "$tool" ] || dotnet build tools/DbSetup/DbSetup.csproj -nologo -v:q
sql=draraLix.ApplicationFramework4/sql
mono "$tool" --server "${1:-127.0.0.1},${2:-14330}" \
  --user "${PATRIOT_SQL_USER:-sa}" --password "${PATRIOT_SQL_PASSWORD:-Patriot.1}" \
  "${PATRIOT_DB:-PATRIOT}=draraLix/sql/Generators.sql,$sql/Patriot.sql,$sql/PatriotModule.sql" \
  "${PATRIOT_ACCESS_DB:-PATRIOT_ACCESS}=$sql/ChipCards.sql"
