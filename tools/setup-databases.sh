#!/usr/bin/env bash
# Creates the BioWes databases (local storage, its file storage, central storage, its file storage)
# on a SQL Server or on the stand-in in stubs/SqlServer, dropping them first if they exist.
#   tools/setup-databases.sh [HOST] [PORT]        (default 127.0.0.1 14330)
# Optional environment: BIOWES_SQL_USER, BIOWES_SQL_PASSWORD (the SQL login, also written into the
# file-interface rows and the central connection string), BIOWES_LOCAL_DB, BIOWES_LOCAL_FILES_DB,
# BIOWES_CENTRAL_DB, BIOWES_CENTRAL_FILES_DB, BIOWES_FILES_DIR (the file-system storage folder).
# First user in both storages: admin@biowes.local / admin.
set -euo pipefail
cd "$(dirname "$0")/.."
server="${1:-127.0.0.1},${2:-14330}"
user="${BIOWES_SQL_USER:-sa}"
password="${BIOWES_SQL_PASSWORD:-BioWes.1}"
local_db="${BIOWES_LOCAL_DB:-BIOWES_LOCAL}"
local_files="${BIOWES_LOCAL_FILES_DB:-BIOWES_LOCAL_FILES}"
central_db="${BIOWES_CENTRAL_DB:-BIOWES_CENTRAL}"
central_files="${BIOWES_CENTRAL_FILES_DB:-BIOWES_CENTRAL_FILES}"
files_dir="${BIOWES_FILES_DIR:-$HOME/.biowes/files}"
mkdir -p "$files_dir"

tool=tools/DbSetup/bin/Debug/DbSetup.exe
[ -f "$tool" ] || dotnet build tools/DbSetup/DbSetup.csproj -nologo -v:q
sql=BioWes.DataLayer/sql
mono "$tool" --server "$server" --user "$user" --password "$password" \
  -v "LocalFilesDatabase=$local_files" -v "CentralDatabase=$central_db" \
  -v "CentralFilesDatabase=$central_files" -v "FileSystemPath=$files_dir" \
  "$local_files=$sql/FileStorage.sql" \
  "$central_files=$sql/FileStorage.sql" \
  "$central_db=$sql/BioWesStorage.sql,$sql/CentralSeed.sql" \
  "$local_db=$sql/BioWesStorage.sql,$sql/LocalSeed.sql"
