-- BioWes protocol storage: the schema used by both the local and the central storage, with the
-- lookup rows that must carry the same ids in every storage (replication and download copy these
-- ids from one storage into the other). Tables, columns, types and nullability follow the SQL of
-- BioWes.DataLayer (DatabaseCommunicator*.cs, IdentityLoader.cs): bit is read as bool, smallint as
-- short, bigint as long, float as double; a column read without a DBNull check is NOT NULL; a
-- column an insert leaves out is nullable. Ids read back through "select @@IDENTITY" are identities.
-- Run it in an empty database, then LocalSeed.sql or CentralSeed.sql.

-- Users and system -------------------------------------------------------------------------------

CREATE TABLE SYS_USERS (
    ID_USER int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_ORGANISATION_UNIT int NULL,
    U_EMAIL nvarchar(128) NOT NULL UNIQUE,           -- the login name
    U_FIRST_NAME nvarchar(128) NOT NULL,
    U_LAST_NAME nvarchar(128) NOT NULL,
    U_UPLOADS_PROTOCOLS bit NOT NULL,
    U_READS_PROTOCOLS bit NOT NULL,
    U_IS_ADMIN bit NOT NULL,
    U_PASSWORD nvarchar(64) NOT NULL                 -- lower-case hex MD5 of the UTF-8 password
)
GO

CREATE TABLE SYS_GLOBAL_PARAMS (
    GP_KEY nvarchar(64) NOT NULL PRIMARY KEY,
    GP_VALUE nvarchar(2000) NOT NULL
)
GO

CREATE TABLE SYS_ACCESS_PERMISSION_LEVELS (
    ID_ACCESS_PERMISSION_LEVEL smallint NOT NULL PRIMARY KEY,   -- equals the Permission enum
    AL_NAME nvarchar(64) NOT NULL
)
GO

-- AP_OBJECT_TYPE: 'D' template, 'P' protocol; AP_SUBJECT_TYPE: 'U' user, 'G' group.
CREATE TABLE SYS_ACCESS_PERMISSIONS (
    ID_OBJECT int NOT NULL,
    ID_SUBJECT int NOT NULL,
    AP_OBJECT_TYPE char(1) NOT NULL,
    AP_SUBJECT_TYPE char(1) NOT NULL,
    AP_ACCESS_LEVEL smallint NOT NULL,
    PRIMARY KEY (ID_OBJECT, AP_OBJECT_TYPE, ID_SUBJECT, AP_SUBJECT_TYPE)
)
GO

-- One row per object and user with the highest level granted to that user. Only user rows ('U'):
-- nothing in the data layer names a user-group membership table, so group rows ('G') are not
-- expanded here.
CREATE VIEW VIEW_ACCESS_PERMISSIONS_USERS AS
    SELECT ID_OBJECT, ID_SUBJECT, AP_OBJECT_TYPE, MAX(AP_ACCESS_LEVEL) AS AP_ACCESS_LEVEL
    FROM SYS_ACCESS_PERMISSIONS
    WHERE AP_SUBJECT_TYPE = 'U'
    GROUP BY ID_OBJECT, ID_SUBJECT, AP_OBJECT_TYPE
GO

-- Templates --------------------------------------------------------------------------------------

CREATE TABLE DEF_PROTOCOL_HEAD_GROUPS (
    ID_PROTOCOL_HEAD_GROUP int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_PROTOCOL_HEAD_GROUP_PARENT int NULL,
    PHG_NAME nvarchar(2000) NOT NULL,
    PHG_DESCRIPTION nvarchar(max) NULL,
    PHG_SYSTEM bit NOT NULL
)
GO

CREATE TABLE DEF_VALUE_TYPES (
    ID_VALUE_TYPE smallint NOT NULL PRIMARY KEY,
    VT_NAME nvarchar(64) NOT NULL,
    VT_FROM_TYPE nvarchar(128) NOT NULL,
    VT_UNIT nvarchar(64) NULL,
    VT_DESCRIPTION nvarchar(2000) NULL
)
GO

CREATE TABLE DEF_PROTOCOL_HEADS (
    ID_DEF_PROTOCOL_HEAD int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_DEF_PROTOCOL_HEAD_PARENT int NULL,
    ID_PROTOCOL_HEAD_GROUP int NOT NULL,
    PH_ARCHIVE_TIME datetime NULL,
    PH_ARCHIVE_AUTHOR nvarchar(128) NULL,
    PH_ARCHIVE_AUTHOR_ID int NULL,
    PH_CONFIRM_TIME datetime NULL,
    PH_CONFIRM_AUTHOR nvarchar(128) NULL,
    PH_CONFIRM_AUTHOR_ID int NULL,
    PH_REPLICATE_REPLICATED smallint NOT NULL,
    PH_PUBLICATE_ANNOTATION nvarchar(max) NULL,
    PH_PUBLICATE_KEYWORDS nvarchar(2000) NULL,
    PH_PUBLICATE_PUBLIC_FROM datetime NULL,
    PH_PUBLICATE_PUBLIC_UNTIL datetime NULL,
    PH_REPLICATE_TIME datetime NULL,
    PH_CREATE_TIME datetime NOT NULL,
    PH_CREATE_AUTHOR nvarchar(128) NOT NULL,
    PH_CREATE_AUTHOR_ID int NULL,
    PH_UPDATE_TIME datetime NOT NULL,
    PH_UPDATE_AUTHOR nvarchar(128) NOT NULL,
    PH_UPDATE_AUTHOR_ID int NULL,
    PH_NAME nvarchar(128) NOT NULL,
    PH_DESCRIPTION nvarchar(max) NULL,
    PH_AMBIENT_CONDITIONS nvarchar(2000) NULL,
    PH_VALID bit NOT NULL,
    PH_RECORD_VERSION int NOT NULL,
    PH_RELEASED bit NOT NULL,
    ID_DEF_PROTOCOL_HEAD_SUPERIOR int NULL,          -- id of the same template in the other storage
    PH_PUBLIC bit NOT NULL,
    PH_DELETE_TIME datetime NULL
)
GO

CREATE TABLE DEF_PROTOCOL_VALUES (
    ID_DEF_PROTOCOL_VALUE int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_VALUE_TYPE smallint NOT NULL,
    ID_DEF_PROTOCOL_HEAD int NOT NULL,
    PV_REPLICATE_TIME datetime NULL,
    PV_DESCRIPTION nvarchar(2000) NULL,
    PV_NAME nvarchar(64) NOT NULL,
    PV_MANDATORY bit NOT NULL,
    PV_MULTIPLICITY_MIN smallint NULL,
    PV_MULTIPLICITY_MAX smallint NULL,
    ID_DEF_PROTOCOL_VALUE_SUPERIOR int NULL          -- id of the same value template in the other storage
)
GO

CREATE TABLE DEF_PROTOCOL_HEAD_FILES (
    ID_FILE int NOT NULL,
    ID_DEF_PROTOCOL_HEAD int NOT NULL,
    ID_FILE_CATEGORY int NOT NULL,
    PRIMARY KEY (ID_DEF_PROTOCOL_HEAD, ID_FILE)
)
GO

-- Protocols --------------------------------------------------------------------------------------

CREATE TABLE RTM_EXPERIMENT_PHASES (
    ID_EXPERIMENT_PHASE smallint NOT NULL PRIMARY KEY,
    EP_NAME nvarchar(128) NOT NULL
)
GO

CREATE TABLE RTM_PROTOCOL_HEADS (
    ID_RTM_PROTOCOL_HEAD int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_DEF_PROTOCOL_HEAD int NULL,
    ID_EXPERIMENT_PHASE smallint NULL,
    PH_ARCHIVE_TIME datetime NULL,
    PH_ARCHIVE_AUTHOR nvarchar(128) NULL,
    PH_ARCHIVE_AUTHOR_ID int NULL,
    PH_CONFIRM_TIME datetime NULL,
    PH_CONFIRM_AUTHOR nvarchar(128) NULL,
    PH_CONFIRM_AUTHOR_ID int NULL,
    PH_REPLICATE_REPLICATED smallint NOT NULL,
    PH_PUBLICATE_ANNOTATION nvarchar(max) NULL,
    PH_PUBLICATE_KEYWORDS nvarchar(2000) NULL,
    PH_PUBLICATE_PUBLIC_FROM datetime NULL,
    PH_PUBLICATE_PUBLIC_UNTIL datetime NULL,
    PH_REPLICATE_TIME datetime NULL,
    PH_CREATE_TIME datetime NOT NULL,
    PH_CREATE_AUTHOR nvarchar(128) NOT NULL,
    PH_CREATE_AUTHOR_ID int NULL,
    PH_UPDATE_TIME datetime NOT NULL,
    PH_UPDATE_AUTHOR nvarchar(128) NOT NULL,
    PH_UPDATE_AUTHOR_ID int NULL,
    PH_NAME nvarchar(128) NOT NULL,
    PH_DESCRIPTION nvarchar(max) NULL,
    PH_EXPERIMENT_STATE nvarchar(64) NULL,
    PH_AMBIENT_CONDITIONS nvarchar(2000) NULL,
    PH_BEGIN_TIME datetime NULL,
    PH_FINISH_TIME datetime NULL,
    PH_RECORD_VERSION int NOT NULL,
    ID_RTM_PROTOCOL_HEAD_SUPERIOR int NULL,          -- id of the same protocol in the other storage
    PH_PUBLIC bit NOT NULL,
    PH_RELEASED bit NOT NULL,
    PH_DELETE_TIME datetime NULL
)
GO

CREATE TABLE RTM_SOURCE_PROTOCOL_HEADS (
    ID_RTM_PROTOCOL_HEAD int NOT NULL,
    ID_RTM_PROTOCOL_HEAD_PARENT int NOT NULL,
    PRIMARY KEY (ID_RTM_PROTOCOL_HEAD, ID_RTM_PROTOCOL_HEAD_PARENT)
)
GO

CREATE TABLE RTM_PROTOCOL_HEAD_FILES (
    ID_FILE int NOT NULL,
    ID_RTM_PROTOCOL_HEAD int NOT NULL,
    ID_FILE_CATEGORY int NOT NULL,
    PRIMARY KEY (ID_RTM_PROTOCOL_HEAD, ID_FILE)
)
GO

CREATE TABLE RTM_ADDITIONAL_INFO_CATEGORIES (
    ID_ADDITIONAL_INFO_CATEGORY int NOT NULL PRIMARY KEY,
    AIC_NAME nvarchar(128) NOT NULL
)
GO

CREATE TABLE RTM_PROTOCOL_ADDITIONAL_INFOS (
    ID_PROTOCOL_ADDITIONAL_INFO int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_RTM_PROTOCOL_HEAD int NULL,
    ID_ADDITIONAL_INFO_CATEGORY int NULL,
    PAI_TEXT nvarchar(max) NOT NULL,
    PAI_URL nvarchar(2000) NULL
)
GO

-- PV_NUMERIC also holds the id of a linked protocol (ProtocolLink values).
CREATE TABLE RTM_PROTOCOL_VALUES (
    ID_RTM_PROTOCOL_VALUE bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_RTM_PROTOCOL_HEAD int NOT NULL,
    ID_DEF_PROTOCOL_VALUE int NOT NULL,
    PV_REPLICATE_TIME datetime NULL,
    PV_STRING nvarchar(2000) NULL,
    PV_NUMERIC float NULL,
    PV_TEXT nvarchar(max) NULL,
    PV_CREATE_TIME datetime NOT NULL
)
GO

CREATE TABLE RTM_PROTOCOL_VALUE_FILES (
    ID_RTM_PROTOCOL_VALUE bigint NOT NULL,
    ID_FILE int NOT NULL,
    PRIMARY KEY (ID_RTM_PROTOCOL_VALUE, ID_FILE)
)
GO

-- Files ------------------------------------------------------------------------------------------

-- FI_CONFIGURATION is "DATABASE|key=value|..." (DatabaseFileManager) or "FILESYSTEM|path=..."
-- (FileSystemFileManager); the rows differ per storage, see LocalSeed.sql and CentralSeed.sql.
CREATE TABLE DAT_FILE_INTERFACES (
    ID_FILE_INTERFACE int NOT NULL PRIMARY KEY,
    FI_NAME nvarchar(128) NOT NULL,
    FI_ACTIVE bit NOT NULL,
    FI_CONFIGURATION nvarchar(2000) NOT NULL
)
GO

CREATE TABLE DAT_FILE_KINDS (
    ID_FILE_KIND smallint NOT NULL PRIMARY KEY,
    FK_NAME nvarchar(128) NOT NULL
)
GO

-- FT_EXTENSION is stored without the dot.
CREATE TABLE DAT_FILE_TYPES (
    ID_FILE_TYPE int NOT NULL PRIMARY KEY,
    ID_FILE_KIND smallint NULL,
    FT_EXTENSION nvarchar(32) NOT NULL UNIQUE,
    FT_MIME_TYPE nvarchar(128) NOT NULL
)
GO

CREATE TABLE DAT_FILE_CATEGORIES (
    ID_FILE_CATEGORY int NOT NULL PRIMARY KEY,
    ID_FILE_INTERFACE int NULL,
    FC_REPLICATE_REPLICATED smallint NOT NULL,
    FC_NAME nvarchar(128) NOT NULL
)
GO

CREATE TABLE DAT_FILES (
    ID_FILE int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID_FILE_INTERFACE int NULL,
    ID_FILE_TYPE int NULL,
    F_PUBLICATE_ANNOTATION nvarchar(max) NULL,
    F_PUBLICATE_KEYWORDS nvarchar(2000) NULL,
    F_PUBLICATE_PUBLIC_FROM datetime NULL,
    F_PUBLICATE_PUBLIC_UNTIL datetime NULL,
    F_REPLICATE_TIME datetime NULL,
    F_CREATE_TIME datetime NOT NULL,
    F_CREATE_AUTHOR nvarchar(128) NOT NULL,
    F_CREATE_AUTHOR_ID int NULL,
    F_UPDATE_TIME datetime NOT NULL,
    F_UPDATE_AUTHOR nvarchar(128) NOT NULL,
    F_UPDATE_AUTHOR_ID int NULL,
    F_NAME nvarchar(256) NOT NULL,
    F_SIZE int NOT NULL,
    F_DESCRIPTION nvarchar(max) NULL,
    F_PATH nvarchar(512) NULL,                       -- virtual path, "/" separated
    F_DELETE_TIME datetime NULL
)
GO

CREATE TABLE DAT_FILE_RELATION_TYPES (
    ID_FILE_RELATION_TYPE smallint NOT NULL PRIMARY KEY,
    FRT_NAME nvarchar(128) NOT NULL
)
GO

-- ID_FILE extends or replaces ID_FILE_PARENT.
CREATE TABLE DAT_FILE_RELATIONS (
    ID_FILE int NOT NULL,
    ID_FILE_PARENT int NOT NULL,
    ID_FILE_RELATION_TYPE smallint NOT NULL,
    PRIMARY KEY (ID_FILE, ID_FILE_PARENT, ID_FILE_RELATION_TYPE)
)
GO

-- Lookup rows (same ids in every storage) --------------------------------------------------------

-- The level is cast straight to the Permission enum (None, L1..L8, with Read = 1, ReadDownload = 6
-- and ReadReplication = 8); 8 is what a creator gets.
INSERT INTO SYS_ACCESS_PERMISSION_LEVELS (ID_ACCESS_PERMISSION_LEVEL, AL_NAME) VALUES
    (0, N'None'),
    (1, N'Read'),
    (2, N'Read details'),
    (3, N'Read files'),
    (4, N'Edit description'),
    (5, N'Edit content'),
    (6, N'Data files and download'),
    (7, N'Level 7'),
    (8, N'Owner')
GO

-- VT_NAME must be exactly one of the names ValueType and Value map to a data type.
INSERT INTO DEF_VALUE_TYPES (ID_VALUE_TYPE, VT_NAME, VT_FROM_TYPE, VT_UNIT, VT_DESCRIPTION) VALUES
    (1, N'Numeric', N'System.Double', NULL, N'Number'),
    (2, N'SmallString', N'System.String', NULL, N'Short text, up to 2000 characters'),
    (3, N'LargeString', N'System.String', NULL, N'Long text'),
    (4, N'File', N'System.Int32', NULL, N'Attached file'),
    (5, N'ProtocolLink', N'System.Double', NULL, N'Link to another protocol')
GO

INSERT INTO RTM_EXPERIMENT_PHASES (ID_EXPERIMENT_PHASE, EP_NAME) VALUES
    (1, N'Design'),
    (2, N'Planning'),
    (3, N'Execution'),
    (4, N'Evaluation'),
    (5, N'Finished')
GO

INSERT INTO RTM_ADDITIONAL_INFO_CATEGORIES (ID_ADDITIONAL_INFO_CATEGORY, AIC_NAME) VALUES
    (1, N'Note'),
    (2, N'Publication'),
    (3, N'Link')
GO

-- Kind 1 is the one FileType.Unknown names.
INSERT INTO DAT_FILE_KINDS (ID_FILE_KIND, FK_NAME) VALUES
    (1, N'Other'),
    (2, N'Text'),
    (3, N'Image'),
    (4, N'Document')
GO

INSERT INTO DAT_FILE_TYPES (ID_FILE_TYPE, ID_FILE_KIND, FT_EXTENSION, FT_MIME_TYPE) VALUES
    (1, 1, N'bin', N'application/octet-stream'),
    (2, 2, N'txt', N'text/plain'),
    (3, 2, N'csv', N'text/csv'),
    (4, 2, N'xml', N'application/xml'),
    (5, 2, N'xsd', N'application/xml'),
    (6, 3, N'png', N'image/png'),
    (7, 3, N'jpg', N'image/jpeg'),
    (8, 4, N'pdf', N'application/pdf')
GO

-- 1 = data file (File.IsDataFile, AddDataFile), 2 = XSD / XML layout (FileCategory.IdData, IdXsd).
INSERT INTO DAT_FILE_CATEGORIES (ID_FILE_CATEGORY, ID_FILE_INTERFACE, FC_REPLICATE_REPLICATED, FC_NAME) VALUES
    (1, NULL, 1, N'Data file'),
    (2, NULL, 1, N'XML layout'),
    (3, NULL, 1, N'Other file')
GO

-- FileRelation.RelationExtendsId = 1, RelationReplacesId = 2.
INSERT INTO DAT_FILE_RELATION_TYPES (ID_FILE_RELATION_TYPE, FRT_NAME) VALUES
    (1, N'Extends'),
    (2, N'Replaces')
GO

-- The default group: a template without a group is saved with group id 1. The table is new, so
-- this first row gets identity 1.
INSERT INTO DEF_PROTOCOL_HEAD_GROUPS (ID_PROTOCOL_HEAD_GROUP_PARENT, PHG_NAME, PHG_DESCRIPTION, PHG_SYSTEM)
    VALUES (NULL, N'Default', N'Templates without a group', 1)
GO
