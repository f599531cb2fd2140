-- 002_WEB schema (MariaDB, utf8mb4; server runs with lower_case_table_names=1).
-- Tables and columns the code reads and writes; column order matters where the code reads `SELECT *`.

-- users and their role flags (UserRolesModel, UserAuth, ApiAuthorize)
CREATE TABLE IF NOT EXISTS `userroles` (
  `UserName` VARCHAR(64) NOT NULL PRIMARY KEY,
  `PassWord` VARCHAR(128) NOT NULL DEFAULT '',
  `AdminRole` INT NOT NULL DEFAULT 0,
  `DeviceRole` INT NOT NULL DEFAULT 0,
  `PersonsRole` INT NOT NULL DEFAULT 0,
  `HistoryRole` INT NOT NULL DEFAULT 0,
  `NoticeDisposeRole` INT NOT NULL DEFAULT 0,
  `ReadRole` INT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- the administrator of a fresh install (README: admin / admin123)
INSERT IGNORE INTO `userroles` VALUES ('admin', 'admin123', 1, 1, 1, 1, 1, 1);

-- departments (BranchModel; read by SELECT *: Id, Name first)
CREATE TABLE IF NOT EXISTS `branch` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Name` VARCHAR(64) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- work crews' members by department name (BranchModel)
CREATE TABLE IF NOT EXISTS `work` (
  `Name` VARCHAR(64) NOT NULL DEFAULT '',
  `Branch` VARCHAR(64) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- personnel (BranchModel: Name, Branch; AccessRecordModel: the others)
CREATE TABLE IF NOT EXISTS `Personnel` (
  `Name` VARCHAR(64) NOT NULL DEFAULT '',
  `Sex` VARCHAR(8) NOT NULL DEFAULT '',
  `Position` VARCHAR(64) NOT NULL DEFAULT '',
  `CardId` INT NOT NULL DEFAULT 0,
  `Operating` VARCHAR(64) NOT NULL DEFAULT '',
  `PositionCategory` INT NOT NULL DEFAULT 0,
  `Branch` VARCHAR(64) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- settings document: the WebConfig JSON text and the user who saved it (ConfigSettingModel; one row)
CREATE TABLE IF NOT EXISTS `configsetting` (
  `Id` INT NOT NULL PRIMARY KEY,
  `ConfigText` LONGTEXT NOT NULL,
  `UserName` VARCHAR(64) NOT NULL DEFAULT '',
  `UpdateTime` DATETIME NOT NULL
) DEFAULT CHARSET=utf8mb4;
