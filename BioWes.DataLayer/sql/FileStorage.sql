-- BioWes file storage: the database a "DATABASE|..." file interface (DAT_FILE_INTERFACES) points
-- at. DatabaseFileManager calls the read and write procedures named in the interface row and
-- deletes rows of DAT_FILES_STORAGE directly. ID_FILE_STORAGE is the ID_FILE of the storage that
-- owns the interface, so every storage needs its own file-storage database.

CREATE TABLE DAT_FILES_STORAGE (
    ID_FILE_STORAGE int NOT NULL PRIMARY KEY,
    FS_DATA varbinary(max) NULL
)
GO

-- Returns one row whose first column is the file's contents; no row for an unknown id.
CREATE PROCEDURE BIOWES_STORAGE_READ
    @ID_FILE int
AS
    SELECT FS_DATA FROM DAT_FILES_STORAGE WHERE ID_FILE_STORAGE = @ID_FILE
GO

-- Stores the contents of a file: updates its row, or inserts it when there is none.
CREATE PROCEDURE BIOWES_STORAGE_WRITE
    @ID_FILE int,
    @FS_DATA varbinary(max)
AS
    UPDATE DAT_FILES_STORAGE SET FS_DATA = @FS_DATA WHERE ID_FILE_STORAGE = @ID_FILE;
    INSERT INTO DAT_FILES_STORAGE (ID_FILE_STORAGE, FS_DATA)
        SELECT @ID_FILE, @FS_DATA
        WHERE NOT EXISTS (SELECT 1 FROM DAT_FILES_STORAGE WHERE ID_FILE_STORAGE = @ID_FILE);
GO
