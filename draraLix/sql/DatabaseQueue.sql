-- Database queue of the draraLix data library (DatabaseQueue with DatabaseQueueSimpleDataLayer).
-- The data layer calls five procedures named in its configuration and passes the queue table as
-- @tableName, so the procedures build their statements for that table; values stay parameters.
-- Configuration: CountProcedureName=QUEUE_COUNT, RemoveProcedureName=QUEUE_REMOVE,
-- PurgeProcedureName=QUEUE_PURGE, EnqueueProcedureName=QUEUE_ENQUEUE,
-- DequeueProcedureName=QUEUE_DEQUEUE, TableName=QUEUE_ITEMS (or another table of this shape).
CREATE TABLE QUEUE_ITEMS (
    ID_ITEM int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ITEM_NAME nvarchar(256) NOT NULL,
    ITEM_DATA nvarchar(max) NOT NULL,
    ITEM_CREATED datetime NOT NULL DEFAULT GETDATE()
)
GO

-- The number of items, as int.
CREATE PROCEDURE QUEUE_COUNT
    @tableName sysname
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @sql nvarchar(max) = N'SELECT COUNT(*) FROM ' + QUOTENAME(@tableName);
    EXEC sp_executesql @sql;
END
GO

-- Removes one item; the row count (1) tells the caller it was there.
CREATE PROCEDURE QUEUE_REMOVE
    @tableName sysname,
    @id int
AS
BEGIN
    DECLARE @sql nvarchar(max) = N'DELETE FROM ' + QUOTENAME(@tableName) + N' WHERE ID_ITEM = @id';
    EXEC sp_executesql @sql, N'@id int', @id = @id;
END
GO

-- Removes all items; the row count is the number removed.
CREATE PROCEDURE QUEUE_PURGE
    @tableName sysname
AS
BEGIN
    DECLARE @sql nvarchar(max) = N'DELETE FROM ' + QUOTENAME(@tableName);
    EXEC sp_executesql @sql;
END
GO

-- Adds an item and selects its new id.
CREATE PROCEDURE QUEUE_ENQUEUE
    @tableName sysname,
    @itemName nvarchar(256),
    @itemData nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @sql nvarchar(max) = N'INSERT INTO ' + QUOTENAME(@tableName) + N' (ITEM_NAME, ITEM_DATA) VALUES (@itemName, @itemData); '
        + N'SELECT CAST(SCOPE_IDENTITY() AS int) AS ID_ITEM';
    EXEC sp_executesql @sql, N'@itemName nvarchar(256), @itemData nvarchar(max)', @itemName = @itemName, @itemData = @itemData;
END
GO

-- Selects the oldest item (id, data); with @remove = 1 it is deleted in the same statement.
CREATE PROCEDURE QUEUE_DEQUEUE
    @tableName sysname,
    @remove bit
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @sql nvarchar(max) = N'SELECT TOP 1 ID_ITEM, ITEM_DATA FROM ' + QUOTENAME(@tableName) + N' ORDER BY ID_ITEM';
    IF @remove = 1
        SET @sql = N'DELETE FROM ' + QUOTENAME(@tableName) + N' OUTPUT DELETED.ID_ITEM, DELETED.ITEM_DATA '
            + N'WHERE ID_ITEM = (SELECT MIN(ID_ITEM) FROM ' + QUOTENAME(@tableName) + N')';
    EXEC sp_executesql @sql;
END
GO
