-- Generators of the draraLix data library (PatriotGenerator): one row per generator name and the
-- GEN_ID procedure that SQL Server connections call. GEN_ID adds @GenIncr to the named generator,
-- returns the new value in @GenValue and also selects it, because PatriotGenerator reads it with
-- ExecuteScalar. Other engines use the GENERATORS table directly.
CREATE TABLE GENERATORS (
    GEN_NAME nvarchar(64) NOT NULL PRIMARY KEY,
    GEN_VALUE bigint NOT NULL
)
GO

CREATE PROCEDURE GEN_ID
    @GenName nvarchar(64),
    @GenIncr int,
    @GenValue bigint OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRANSACTION;
    UPDATE GENERATORS SET GEN_VALUE = GEN_VALUE + @GenIncr WHERE GEN_NAME = @GenName;
    SET @GenValue = (SELECT GEN_VALUE FROM GENERATORS WHERE GEN_NAME = @GenName);
    COMMIT TRANSACTION;
    SELECT @GenValue AS GEN_VALUE;
END
GO
