-- The draraLix data library's tables on SQLite, which the code cannot create itself there: the
-- GENERATORS table that PatriotGenerator reads and updates on every engine but SQL Server, and the
-- TLMTR_NODE table of DatabaseTelemetryServer (on SQL Server it creates that table itself).
CREATE TABLE GENERATORS (
    GEN_NAME nvarchar(64) NOT NULL PRIMARY KEY,
    GEN_VALUE bigint NOT NULL
);

CREATE TABLE TLMTR_NODE (
    ID_NODE integer PRIMARY KEY AUTOINCREMENT,
    ID_TREE int NOT NULL,
    ID_PARENT int NULL,
    NODE_KEY nvarchar(64) NULL,
    NODE_TITLE nvarchar(64) NULL,
    NODE_VALUE nvarchar(256) NOT NULL,
    NODE_CHANGED datetime NULL,
    NODE_SAVED datetime NOT NULL DEFAULT (strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')),
    NODE_TYPE nvarchar(64) NULL,
    NODE_SEVERITY int NOT NULL
);
CREATE INDEX Index_2 ON TLMTR_NODE (NODE_SAVED);
CREATE INDEX Index_3 ON TLMTR_NODE (NODE_KEY);
CREATE INDEX Index_4 ON TLMTR_NODE (ID_TREE);
