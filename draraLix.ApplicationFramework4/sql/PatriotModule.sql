-- A Patriot module's own database (or the Patriot database for a module whose MODULE_DB_ID is "."):
-- the module's user types and which forms each user type and each user may read, write and see in
-- the menu. Columns and types follow PatriotDataLayer.cs; the two access tables are optional (the
-- framework checks that they exist). Empty; the module fills them. PatriotModule.MySql.sql is the
-- same for a module database on MySQL or MariaDB.

CREATE TABLE USER_TYPES (
    ID_USER_TYPE int NOT NULL PRIMARY KEY,             -- MODULES_ACCESS.ACCESS_POSSIBLE
    USER_TYPE_NAME nvarchar(64) NOT NULL
)
GO

-- GUI_FORM_MODULE_CONST: the module (MODULES.MODULE_CONST) that owns the form.
CREATE TABLE GUI_FORMS (
    ID_GUI_FORM nvarchar(64) NOT NULL PRIMARY KEY,
    GUI_FORM_MODULE_CONST nvarchar(64) NOT NULL
)
GO

-- One user's own access to a form, overriding his user type's: 1 takes the right away.
CREATE TABLE ACCESS_USERS_TO_FORMS (
    ID_PATRIOT_USER int NOT NULL,                      -- USERS.ID_USER in the Patriot database
    ID_GUI_FORM nvarchar(64) NOT NULL,
    CANT_READ smallint NOT NULL,
    CANT_WRITE smallint NOT NULL,
    HIDE_IN_MENU smallint NOT NULL,
    FAVORITE_INDEX int NULL,
    PRIMARY KEY (ID_PATRIOT_USER, ID_GUI_FORM)
)
GO

-- A user type's access to a form: 1 grants the right.
CREATE TABLE ACCESS_USER_TYPES_TO_FORMS (
    ID_USER_TYPE int NOT NULL,
    ID_GUI_FORM nvarchar(64) NOT NULL,
    CAN_READ smallint NOT NULL,
    CAN_WRITE smallint NOT NULL,
    SHOW_IN_MENU smallint NOT NULL,
    PRIMARY KEY (ID_USER_TYPE, ID_GUI_FORM)
)
GO
