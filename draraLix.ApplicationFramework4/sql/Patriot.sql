-- Patriot database of the application framework (003 Patriot/): users, the modules and their
-- start-mode rules, and each user's access to the modules. Run it after draraLix/sql/Generators.sql
-- (GENERATORS and GEN_ID, which hand out the user ids). Columns and types follow the framework's SQL
-- (PatriotDataLayer.cs): GetInt16 reads smallint, GetInt32 int; a column read without a DBNull check
-- is NOT NULL. A module whose MODULE_DB_ID is "." keeps its user types and form access here: run
-- PatriotModule.sql in this database as well.

-- USER_PASSWORD: unsalted SHA-1 of the UTF-8 password as 40 lower-case hex digits. Every save writes
-- both dates back as they were read, so they are never NULL (a new user takes the time of creation).
CREATE TABLE USERS (
    ID_USER int NOT NULL PRIMARY KEY,                  -- from the generator GEN_USERS_ID
    USER_NAME nvarchar(64) NOT NULL UNIQUE,
    USER_FIRST_NAME nvarchar(64) NULL,
    USER_SURNAME nvarchar(64) NULL,
    USER_PASSWORD nvarchar(40) NOT NULL,
    USER_EMAIL nvarchar(128) NULL,
    USER_PHONE_NO nvarchar(32) NULL,
    USER_MOBILE_NO nvarchar(32) NULL,
    USER_BLOCKED smallint NOT NULL,
    USER_LAST_LOGIN datetime NOT NULL,
    USER_IP_NO nvarchar(64) NULL,
    USER_INSERT_DATE datetime NOT NULL
)
GO

-- MODULE_CONST: the module's name; MODULE_START_PATH: its .NET type; MODULE_DB_ID: the alias of its
-- database in the framework's database list ("." = this database); MODULE_DB_TYPE: 3 MySql,
-- 4 SQL Server, 6 SQL Server Compact (DatabaseProviderType). The database password is kept in clear.
CREATE TABLE MODULES (
    ID_MODULE smallint NOT NULL PRIMARY KEY,
    ID_MODULE_STATE smallint NOT NULL,
    MODULE_CONST nvarchar(64) NOT NULL UNIQUE,
    MODULE_TITLE nvarchar(128) NOT NULL,
    MODULE_VERSION nvarchar(32) NOT NULL,
    MODULE_START_PATH nvarchar(256) NOT NULL,
    MODULE_DB_ID nvarchar(64) NOT NULL,
    MODULE_DB_MACHINE_IP nvarchar(128) NOT NULL,
    MODULE_DB_NAME nvarchar(128) NOT NULL,
    MODULE_DB_USER_NAME nvarchar(64) NOT NULL,
    MODULE_DB_USER_PASSWORD nvarchar(64) NOT NULL,
    MODULE_DB_CHARSET nvarchar(32) NOT NULL,
    MODULE_DB_TYPE smallint NOT NULL
)
GO

CREATE TABLE RULE_KEYS (
    ID_RULE_KEY int NOT NULL PRIMARY KEY,
    RULE_KEY_NAME_L1 nvarchar(64) NOT NULL UNIQUE
)
GO

-- KEY_VALUE of the StartMode key: StartImmediately or StartOnRequest (the default without a row).
CREATE TABLE MODULE_RULES (
    ID_MODULE smallint NOT NULL,
    ID_RULE_KEY int NOT NULL,
    KEY_VALUE nvarchar(256) NULL,
    PRIMARY KEY (ID_MODULE, ID_RULE_KEY)
)
GO

-- ACCESS_POSSIBLE: the user's user type (USER_TYPES.ID_USER_TYPE in the module's database).
CREATE TABLE MODULES_ACCESS (
    ID_USER int NOT NULL,
    ID_MODULE smallint NOT NULL,
    ACCESS_POSSIBLE smallint NOT NULL,
    IS_STARTUP_MODULE smallint NULL,
    IS_MODULE_ADMIN smallint NULL,
    ID_STARTUP_GUI_FORM nvarchar(64) NULL,
    PRIMARY KEY (ID_USER, ID_MODULE)
)
GO

INSERT INTO RULE_KEYS (ID_RULE_KEY, RULE_KEY_NAME_L1) VALUES (1, N'StartMode')
GO

-- The first user: admin, password "admin"; the generator goes on from its id.
INSERT INTO USERS (ID_USER, USER_NAME, USER_FIRST_NAME, USER_SURNAME, USER_PASSWORD, USER_BLOCKED, USER_LAST_LOGIN, USER_INSERT_DATE)
    VALUES (1, N'admin', NULL, N'Administrator', N'd033e22ae348aeb5660fc2140aec35850c4da997', 0, GETDATE(), GETDATE())
GO
INSERT INTO GENERATORS (GEN_NAME, GEN_VALUE) VALUES (N'GEN_USERS_ID', 1)
GO
