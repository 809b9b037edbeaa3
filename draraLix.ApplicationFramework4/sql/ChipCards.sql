-- The chip-card access database that PatriotChipAuthenticationProvider reads (its AccessDatabase
-- parameter names this database's alias): which person each chip card belongs to. CHIP_CODE is the
-- card's code after the configured transforms, as upper-case hex; ID_PERSON is USERS.ID_USER in the
-- Patriot database.
CREATE TABLE AS_CHIP_CARDS (
    CHIP_CODE nvarchar(64) NOT NULL PRIMARY KEY,
    ID_PERSON int NOT NULL
)
GO
