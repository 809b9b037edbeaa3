-- BioWes local storage: the rows that only the local storage holds. Run after BioWesStorage.sql.
-- Variables (sqlcmd style, filled in by tools/DbSetup): $(Server), $(SqlUser), $(SqlPassword),
-- $(LocalFilesDatabase), $(CentralDatabase), $(FileSystemPath).

-- File interfaces: new files go to the "DATABASE" one (this storage's own file-storage database,
-- see FileStorage.sql); files picked from disk start on the "FILESYSTEM" one. Values must not
-- contain "|" or "=".
INSERT INTO DAT_FILE_INTERFACES (ID_FILE_INTERFACE, FI_NAME, FI_ACTIVE, FI_CONFIGURATION) VALUES
    (1, N'File storage database', 1,
     N'DATABASE|server=$(Server)|database=$(LocalFilesDatabase)|username=$(SqlUser)|password=$(SqlPassword)|storedprocedureread=BIOWES_STORAGE_READ|storedprocedurereadparam=@ID_FILE|storedprocedurewrite=BIOWES_STORAGE_WRITE|storedprocedurewriteparam=@ID_FILE|storedprocedurewriteparam2=@FS_DATA'),
    (2, N'File system', 1, N'FILESYSTEM|path=$(FileSystemPath)')
GO

-- The central storage that templates and protocols are replicated to and downloaded from.
INSERT INTO SYS_GLOBAL_PARAMS (GP_KEY, GP_VALUE) VALUES
    (N'ParentDatabaseType', N'MsSql'),
    (N'ParentDatabaseConnectionString',
     N'Server=$(Server);Initial Catalog=$(CentralDatabase);User ID=$(SqlUser);Password=$(SqlPassword)')
GO

-- First user: admin@biowes.local, password "admin" (U_PASSWORD = lower-case hex MD5 of the UTF-8
-- password, as IdentityLoader computes it). Objects he creates get his owner rights rows from the
-- data layer itself.
INSERT INTO SYS_USERS (ID_ORGANISATION_UNIT, U_EMAIL, U_FIRST_NAME, U_LAST_NAME, U_UPLOADS_PROTOCOLS, U_READS_PROTOCOLS, U_IS_ADMIN, U_PASSWORD)
    VALUES (NULL, N'admin@biowes.local', N'BioWes', N'Administrator', 1, 1, 1, N'21232f297a57a5a743894a0e4a801fc3')
GO
