-- BioWes central storage: the rows that only the central storage holds. Run after
-- BioWesStorage.sql. Variables (sqlcmd style, filled in by tools/DbSetup): $(Server), $(SqlUser),
-- $(SqlPassword), $(CentralFilesDatabase), $(FileSystemPath).

-- File interfaces, with the same ids as in the local storage; the "DATABASE" one is the central
-- storage's own file-storage database. Values must not contain "|" or "=".
INSERT INTO DAT_FILE_INTERFACES (ID_FILE_INTERFACE, FI_NAME, FI_ACTIVE, FI_CONFIGURATION) VALUES
    (1, N'File storage database', 1,
     N'DATABASE|server=$(Server)|database=$(CentralFilesDatabase)|username=$(SqlUser)|password=$(SqlPassword)|storedprocedureread=BIOWES_STORAGE_READ|storedprocedurereadparam=@ID_FILE|storedprocedurewrite=BIOWES_STORAGE_WRITE|storedprocedurewriteparam=@ID_FILE|storedprocedurewriteparam2=@FS_DATA'),
    (2, N'File system', 1, N'FILESYSTEM|path=$(FileSystemPath)')
GO

-- The central user that replication and download log on as: admin@biowes.local, password "admin"
-- (lower-case hex MD5 of the UTF-8 password).
INSERT INTO SYS_USERS (ID_ORGANISATION_UNIT, U_EMAIL, U_FIRST_NAME, U_LAST_NAME, U_UPLOADS_PROTOCOLS, U_READS_PROTOCOLS, U_IS_ADMIN, U_PASSWORD)
    VALUES (NULL, N'admin@biowes.local', N'BioWes', N'Administrator', 1, 1, 1, N'21232f297a57a5a743894a0e4a801fc3')
GO
