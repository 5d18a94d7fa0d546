-- Users, roles, membership and map/add-in permissions of the ASP.NET Identity stores
-- (Talbenor.Web.Security.ClaimsAware.Identity.Models.ApplicationUserStore / ApplicationRoleStore).
-- Run against the configuration database (webMapLayersConfig.db) after webMapLayersConfig.sql.

CREATE TABLE IF NOT EXISTS Users (
    UserId TEXT NOT NULL PRIMARY KEY,
    UserName TEXT NOT NULL,
    LoweredUserName TEXT NOT NULL UNIQUE,
    Email TEXT,
    LoweredEmail TEXT,
    PasswordHash TEXT,
    SecurityStamp TEXT,
    IsApproved INTEGER NOT NULL DEFAULT 0,
    IsLockedOut INTEGER NOT NULL DEFAULT 0,
    CreateDate TEXT,
    LastActivityDate TEXT,
    LastPasswordChangeDate TEXT,
    Comment TEXT
);

CREATE TABLE IF NOT EXISTS Roles (
    RoleId TEXT NOT NULL PRIMARY KEY,
    RoleName TEXT NOT NULL,
    LoweredRoleName TEXT NOT NULL UNIQUE,
    Description TEXT
);

CREATE TABLE IF NOT EXISTS UsersInRoles (
    UserId TEXT NOT NULL,
    RoleId TEXT NOT NULL,
    PRIMARY KEY (UserId, RoleId)
);

-- Allowed = 1 allows, 0 denies; no row leaves the map or add-in unset.
CREATE TABLE IF NOT EXISTS UserMapPermissions (
    UserId TEXT NOT NULL,
    MapId INTEGER NOT NULL,
    MapName TEXT,
    Allowed INTEGER NOT NULL,
    PRIMARY KEY (UserId, MapId)
);

CREATE TABLE IF NOT EXISTS UserAddInPermissions (
    UserId TEXT NOT NULL,
    AddInId INTEGER NOT NULL,
    AddInName TEXT,
    Allowed INTEGER NOT NULL,
    PRIMARY KEY (UserId, AddInId)
);

CREATE TABLE IF NOT EXISTS RoleMapPermissions (
    RoleId TEXT NOT NULL,
    MapId INTEGER NOT NULL,
    MapName TEXT,
    Allowed INTEGER NOT NULL,
    PRIMARY KEY (RoleId, MapId)
);

CREATE TABLE IF NOT EXISTS RoleAddInPermissions (
    RoleId TEXT NOT NULL,
    AddInId INTEGER NOT NULL,
    AddInName TEXT,
    Allowed INTEGER NOT NULL,
    PRIMARY KEY (RoleId, AddInId)
);
