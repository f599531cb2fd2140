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

-- Registries of environment monitors, factors, face devices, plate cameras, plate white list, video devices
CREATE TABLE IF NOT EXISTS `emdevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `Type` INT NOT NULL DEFAULT 0,
  `IPAddress` VARCHAR(64) NOT NULL DEFAULT '',
  `PortNumber` INT NOT NULL DEFAULT 0,
  `SlaveAddress` TINYINT UNSIGNED NOT NULL DEFAULT 0,
  `Address` INT NOT NULL DEFAULT 0,
  `Period` FLOAT NOT NULL DEFAULT 0,
  `Subdomain` VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `emfactor` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Ip` VARCHAR(64) NOT NULL DEFAULT '',
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `Address` INT NOT NULL DEFAULT 0,
  `Length` INT NULL,
  `Color` VARCHAR(32) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `facedevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `SerialNumber` VARCHAR(128) NOT NULL DEFAULT '',
  `IP` VARCHAR(64) NOT NULL DEFAULT '',
  `Port` INT NOT NULL DEFAULT 0,
  `Type` VARCHAR(64) NOT NULL DEFAULT '',
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `CDkey` VARCHAR(255) NOT NULL DEFAULT '',
  `State` VARCHAR(64) NOT NULL DEFAULT '',
  `Version` VARCHAR(64) NOT NULL DEFAULT '',
  `Area` VARCHAR(255) NOT NULL DEFAULT '',
  `Direction` VARCHAR(32) NOT NULL DEFAULT '',
  `Location` FLOAT NOT NULL DEFAULT 0,
  `CoordinateX` FLOAT NOT NULL DEFAULT 0,
  `CoordinateY` FLOAT NOT NULL DEFAULT 0,
  `CoordinateZ` FLOAT NOT NULL DEFAULT 0,
  `Subdomain` VARCHAR(255) NOT NULL DEFAULT '',
  `Mode` VARCHAR(32) NOT NULL DEFAULT '',
  `RepeatEntrance` TINYINT NOT NULL DEFAULT 0,
  `TimeSync` TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `lprdevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `Ip` VARCHAR(64) NOT NULL DEFAULT '',
  `Port` INT NOT NULL DEFAULT 0,
  `Area` VARCHAR(255) NOT NULL DEFAULT '',
  `Subdomain` VARCHAR(255) NOT NULL DEFAULT '',
  `Location` FLOAT NOT NULL DEFAULT 0,
  `Direction` VARCHAR(32) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `lprwhitelist` (
  `Id` INT NOT NULL PRIMARY KEY,
  `PlateNumber` VARCHAR(32) NOT NULL DEFAULT '',
  `Name` VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `videodevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `DeviceId` VARCHAR(128) NOT NULL DEFAULT '',
  `ChannelId` VARCHAR(128) NOT NULL DEFAULT '',
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `Area` VARCHAR(255) NOT NULL DEFAULT '',
  `Location` FLOAT NOT NULL DEFAULT 0,
  `Ip` VARCHAR(64) NOT NULL DEFAULT '',
  `Port` INT NOT NULL DEFAULT 0,
  `Version` VARCHAR(64) NOT NULL DEFAULT '',
  `Account` VARCHAR(128) NOT NULL DEFAULT '',
  `Password` VARCHAR(128) NOT NULL DEFAULT '',
  `Platform` VARCHAR(64) NOT NULL DEFAULT '',
  `RtspUrl` VARCHAR(512) NOT NULL DEFAULT '',
  `VideoUrl` VARCHAR(512) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- persons and cars on site (PersonsStatistics, CarStatistics, SysInit.HistorySync; ExeDapper)
-- person access records (WorkerALLInfo: the record's JSON), read as the view PersonsAccessRecord
CREATE TABLE IF NOT EXISTS `personsaccessrecords` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `WorkerALLInfo` TEXT,
  `CameraType` VARCHAR(64) NOT NULL DEFAULT '',
  `CameraID` VARCHAR(64) NOT NULL DEFAULT '',
  `SnapTime` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `GateNo` VARCHAR(64) NOT NULL DEFAULT '',
  `Direction` VARCHAR(16) NOT NULL DEFAULT '',
  `State` VARCHAR(64) NOT NULL DEFAULT '',
  `Flag` INT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;
CREATE OR REPLACE VIEW `PersonsAccessRecord` AS SELECT * FROM `personsaccessrecords`;

-- car access records (CarAccessRecordBasic: the record's JSON)
CREATE TABLE IF NOT EXISTS `CarsAccessRecord` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CarAccessRecordBasic` TEXT,
  `CameraType` VARCHAR(64) NOT NULL DEFAULT '',
  `CameraID` VARCHAR(64) NOT NULL DEFAULT '',
  `SnapTime` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `GateNo` VARCHAR(64) NOT NULL DEFAULT '',
  `CarOutput` VARCHAR(16) NOT NULL DEFAULT '',
  `Flag` INT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- online persons saved for the next start (Info: the OnlinePeopleInfo JSON)
CREATE TABLE IF NOT EXISTS `onlinepersons` (
  `CardId` INT NOT NULL PRIMARY KEY,
  `Info` LONGTEXT NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- the secondary database's copies for the LED displays (SysInit.LedDataSync; Info: the JSON of the item)
CREATE TABLE IF NOT EXISTS `onlinecars` (
  `PlateNumber` VARCHAR(32) NOT NULL PRIMARY KEY,
  `Info` LONGTEXT NOT NULL
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `emfactorrealtimevalue` (
  `DeviceName` VARCHAR(64) NOT NULL PRIMARY KEY,
  `Info` LONGTEXT NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- day counts of entrances (IN) and exits (OUT) per card
CREATE TABLE IF NOT EXISTS `personentercount` (
  `CardId` INT NOT NULL,
  `Direction` VARCHAR(8) NOT NULL,
  `Count` INT NOT NULL DEFAULT 0,
  `Time` DATETIME NOT NULL,
  PRIMARY KEY (`CardId`, `Direction`)
) DEFAULT CHARSET=utf8mb4;

-- Positioning devices, step devices, virtual step devices, positions (job titles), safe-distance sections
CREATE TABLE IF NOT EXISTS `pointingdevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `CDkey` VARCHAR(255) NOT NULL DEFAULT '',
  `State` VARCHAR(64) NOT NULL DEFAULT '',
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `Version` VARCHAR(64) NOT NULL DEFAULT '',
  `Area` VARCHAR(255) NOT NULL DEFAULT '',
  `AppendArea` VARCHAR(255) NOT NULL DEFAULT '',
  `Ip` VARCHAR(64) NOT NULL DEFAULT '',
  `Port` INT NOT NULL DEFAULT 0,
  `Location` FLOAT NOT NULL DEFAULT 0,
  `CoordinateX` FLOAT NOT NULL DEFAULT 0,
  `CoordinateY` FLOAT NOT NULL DEFAULT 0,
  `CoordinateZ` FLOAT NOT NULL DEFAULT 0,
  `Subdomain` VARCHAR(255) NOT NULL DEFAULT '',
  `Entrance` TINYINT(1) NOT NULL DEFAULT 0,
  `Export` TINYINT(1) NOT NULL DEFAULT 0,
  `RanDomDis` INT NOT NULL DEFAULT 0,
  `RefAnchor` INT NOT NULL DEFAULT 0,
  `RefAnchorLocation` FLOAT NOT NULL DEFAULT 0,
  `TunnelLengthAnchor` INT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `stepdevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `CDkey` VARCHAR(255) NOT NULL DEFAULT '',
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `State` VARCHAR(64) NOT NULL DEFAULT '',
  `Area` VARCHAR(255) NOT NULL DEFAULT '',
  `Location` FLOAT NOT NULL DEFAULT 0,
  `Ip` VARCHAR(64) NOT NULL DEFAULT '',
  `Port` INT NOT NULL DEFAULT 0,
  `Version` VARCHAR(64) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- Read by SafeDistanceStatistics.Init (ExeDapper.SubnauticSearch, by column name)
CREATE TABLE IF NOT EXISTS `virtualstepdevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `State` VARCHAR(64) NOT NULL DEFAULT '',
  `Area` VARCHAR(255) NOT NULL DEFAULT '',
  `Location` FLOAT NOT NULL DEFAULT 0,
  `CoordinateX` FLOAT NOT NULL DEFAULT 0,
  `CoordinateY` FLOAT NOT NULL DEFAULT 0,
  `CoordinateZ` FLOAT NOT NULL DEFAULT 0,
  `Subdomain` VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `position` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Name` VARCHAR(255) NOT NULL DEFAULT '',
  `SuperiorBranch` VARCHAR(255) NOT NULL DEFAULT '',
  `TimeOut` INT NOT NULL DEFAULT 0,
  `Icon` MEDIUMTEXT NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- Read by SafeDistanceStatistics.Init (ExeDapper.SubnauticSearch, by column name)
CREATE TABLE IF NOT EXISTS `safedistancesection` (
  `Id` INT NOT NULL PRIMARY KEY,
  `BaseId` INT NOT NULL DEFAULT 0,
  `SectionStartCardId` INT NOT NULL DEFAULT 0,
  `SectionEndCardId` INT NOT NULL DEFAULT 0,
  `SectionStartLocation` FLOAT NOT NULL DEFAULT 0,
  `SectionEndLocation` FLOAT NOT NULL DEFAULT 0,
  `SectionWarnDistance` FLOAT NOT NULL DEFAULT 0,
  `SectionName` VARCHAR(255) NOT NULL DEFAULT '',
  `SectionEndName` VARCHAR(255) NOT NULL DEFAULT '',
  `SectionDistance` FLOAT NOT NULL DEFAULT 0,
  `SurroundingRock` VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- ExeDapper.SAFETY_WARNING_LEVEL_TABLE, used by SafeDistanceStatistics.Update
CREATE TABLE IF NOT EXISTS `safetywarninglevel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Area` VARCHAR(255) NOT NULL DEFAULT '',
  `MinDistance` FLOAT NOT NULL DEFAULT 0,
  `MaxDistance` FLOAT NOT NULL DEFAULT 0,
  `AlarmDistance` FLOAT NOT NULL DEFAULT 0,
  `State` VARCHAR(64) NOT NULL DEFAULT '',
  `SubtunnelName` VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

-- Map configuration, areas, subdomains, 3D map configuration (MapAreaModel, Map3DConfigModel)
CREATE TABLE IF NOT EXISTS `mapareaconfig` (
  `Id` int NOT NULL,
  `Data` longtext NOT NULL COMMENT '地图配置 JSON (MapAreaConfigData)',
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `area` (
  `Id` int NOT NULL,
  `Name` varchar(100) NOT NULL,
  `Length` float NOT NULL DEFAULT 0,
  `Location` int NOT NULL DEFAULT 0,
  `VirtualTrolley` tinyint(1) NOT NULL DEFAULT 0,
  `YangongLocation` float NOT NULL DEFAULT 0,
  `ErchenLocation` float NOT NULL DEFAULT 0,
  `FangshuiLocation` float NOT NULL DEFAULT 0,
  `KaiwaLocation` float NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `subdomain` (
  `Id` int NOT NULL,
  `Name` varchar(100) NOT NULL,
  `SuperiorArea` varchar(100) NOT NULL COMMENT '上级区域名称',
  `Start` float NOT NULL DEFAULT 0,
  `End` float NOT NULL DEFAULT 0,
  `MaxPersons` int NOT NULL DEFAULT 0,
  `MaxCars` int NOT NULL DEFAULT 0,
  `width` float NOT NULL DEFAULT 0,
  `startMileageX` float NOT NULL DEFAULT 0,
  `endMileageX` float NOT NULL DEFAULT 0,
  `mapPoint` longtext NULL COMMENT 'List<MapPoint> JSON',
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `map3dconfig` (
  `Id` int NOT NULL,
  `Config` longtext NOT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

-- subdomain of a person (PersonsStatistics reads PersonsInfo.Subdomain into the online list and records)
ALTER TABLE `Personnel` ADD COLUMN IF NOT EXISTS `Subdomain` VARCHAR(255) NOT NULL DEFAULT '';

-- personnel registry (PersonsModel, DataSyncModel): the record's own columns beside those above
ALTER TABLE `Personnel`
  ADD COLUMN IF NOT EXISTS `Id` INT NOT NULL DEFAULT 0 FIRST,
  ADD COLUMN IF NOT EXISTS `Age` INT NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS `Wno` VARCHAR(64) NOT NULL DEFAULT '',
  ADD COLUMN IF NOT EXISTS `IdCard` VARCHAR(32) NOT NULL DEFAULT '',
  ADD COLUMN IF NOT EXISTS `ContactWay` VARCHAR(64) NOT NULL DEFAULT '',
  ADD COLUMN IF NOT EXISTS `Exists` TINYINT(1) NOT NULL DEFAULT 1,
  ADD COLUMN IF NOT EXISTS `Picture` MEDIUMTEXT,
  ADD COLUMN IF NOT EXISTS `SignIn` TINYINT(1) NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS `Message` VARCHAR(255) NOT NULL DEFAULT '';

-- records, warnings and the operation log --------------------------------------------
-- (person and car access records: tables `personsaccessrecords` + view `PersonsAccessRecord`, and
-- `CarsAccessRecord`, in the on-site block above)

-- attendance access records by card (AccessRecordModel.QueryAttendancePersonsAccessRecord)
CREATE TABLE IF NOT EXISTS `accessmonstatistics` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CardId` INT NOT NULL DEFAULT 0,
  `AccessTime` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `GateNo` VARCHAR(64) NOT NULL DEFAULT '',
  `Direction` VARCHAR(16) NOT NULL DEFAULT '',
  `State` VARCHAR(64) NOT NULL DEFAULT '',
  `Flag` INT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- person position records (PersonsPointRecordModel, RemovePersonsPointRecord, ExportPersonsPointRecord)
CREATE TABLE IF NOT EXISTS `personspointrecords` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CardId` INT NOT NULL DEFAULT 0,
  `Name` VARCHAR(64) NOT NULL DEFAULT '',
  `Area` VARCHAR(64) NOT NULL DEFAULT '',
  `Subdomain` VARCHAR(64) NOT NULL DEFAULT '',
  `Distance` FLOAT NOT NULL DEFAULT 0,
  `Time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
) DEFAULT CHARSET=utf8mb4;

-- alarm notices (WarningNoticeModel); Dispose 0 open, 1 dealt with
CREATE TABLE IF NOT EXISTS `warningnotice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Type` VARCHAR(64) NOT NULL DEFAULT '',
  `Content` VARCHAR(512) NOT NULL DEFAULT '',
  `Time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `Dispose` INT NOT NULL DEFAULT 0,
  `DisposeTime` DATETIME NULL
) DEFAULT CHARSET=utf8mb4;

-- gas-monitor alarm notices (EMDWarningNoticeModel); Abnormal 0 ordinary, 1 abnormal
CREATE TABLE IF NOT EXISTS `emdwarningnotice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `DeviceName` VARCHAR(64) NOT NULL DEFAULT '',
  `Factor` VARCHAR(64) NOT NULL DEFAULT '',
  `Value` FLOAT NOT NULL DEFAULT 0,
  `Content` VARCHAR(512) NOT NULL DEFAULT '',
  `Abnormal` INT NOT NULL DEFAULT 0,
  `Time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `Dispose` INT NOT NULL DEFAULT 0,
  `DisposeTime` DATETIME NULL
) DEFAULT CHARSET=utf8mb4;

-- stored environment-factor values (EMFactorValueRecordModel)
CREATE TABLE IF NOT EXISTS `emfactorvaluerecord` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `DevId` INT NOT NULL DEFAULT 0,
  `DeviceName` VARCHAR(64) NOT NULL DEFAULT '',
  `FacId` INT NOT NULL DEFAULT 0,
  `Factor` VARCHAR(64) NOT NULL DEFAULT '',
  `Value` FLOAT NOT NULL DEFAULT 0,
  `Time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
) DEFAULT CHARSET=utf8mb4;

-- operation log (OperationLogModel, fed by UserApplication/OperationLog.Add)
CREATE TABLE IF NOT EXISTS `operationlog` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Api` VARCHAR(128) NOT NULL DEFAULT '',
  `ApiName` VARCHAR(128) NOT NULL DEFAULT '',
  `Success` INT NOT NULL DEFAULT 0,
  `Operation` VARCHAR(128) NOT NULL DEFAULT '',
  `Time` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
) DEFAULT CHARSET=utf8mb4;

-- access devices (AccessDeviceModel, SDSBfts)
CREATE TABLE IF NOT EXISTS `accessdevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Name` VARCHAR(64) NOT NULL DEFAULT '',
  `Place` VARCHAR(128) NOT NULL DEFAULT '',
  `DepartmentID` INT NOT NULL DEFAULT 0,
  `DepartmentName` VARCHAR(64) NOT NULL DEFAULT '',
  `LampAddress` INT NOT NULL DEFAULT 0,
  `LampArea` INT NOT NULL DEFAULT 0,
  `LowerLimit` INT NOT NULL DEFAULT 0,
  `UpperLimit` INT NOT NULL DEFAULT 0,
  `Flag` INT NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;

-- key-alarm devices (KeyAlarmDeviceModel, SDSBfts)
CREATE TABLE IF NOT EXISTS `keyalarmdevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Name` VARCHAR(64) NOT NULL DEFAULT '',
  `Place` VARCHAR(128) NOT NULL DEFAULT '',
  `DepartmentID` INT NOT NULL DEFAULT 0,
  `DepartmentName` VARCHAR(64) NOT NULL DEFAULT '',
  `LampAddress` INT NOT NULL DEFAULT 0,
  `LampArea` INT NOT NULL DEFAULT 0,
  `ResponseTime` INT NOT NULL DEFAULT 0,
  `ClosureTime` INT NOT NULL DEFAULT 0,
  `CloseWarning` VARCHAR(128) NOT NULL DEFAULT '',
  `OpenWarning` VARCHAR(128) NOT NULL DEFAULT '',
  `Error` VARCHAR(128) NOT NULL DEFAULT '',
  `Flag` INT NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;

-- Bluetooth beacon anchors (BeaconAnchorDeviceModel, SDBeaconAnchorDevice; the INSERT leaves Flag to its default)
CREATE TABLE IF NOT EXISTS `BluetoothBeaconAnchorDevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `Address` VARCHAR(64) NULL,
  `Server` VARCHAR(64) NULL,
  `Interval` INT NOT NULL DEFAULT 0,
  `Port` INT NOT NULL DEFAULT 0,
  `Name` VARCHAR(64) NOT NULL DEFAULT '',
  `Place` VARCHAR(128) NOT NULL DEFAULT '',
  `Description` VARCHAR(255) NOT NULL DEFAULT '',
  `DepartmentID` INT NOT NULL DEFAULT 0,
  `DepartmentName` VARCHAR(64) NOT NULL DEFAULT '',
  `Flag` INT NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;

-- GB28181 video devices (GB28181VideosModel, SDSGB28181VideosState)
CREATE TABLE IF NOT EXISTS `gb28181videodevice` (
  `Id` INT NOT NULL PRIMARY KEY,
  `DepartmentID` INT NOT NULL DEFAULT 0,
  `DepartmentName` VARCHAR(64) NOT NULL DEFAULT '',
  `DevUsername` VARCHAR(64) NULL,
  `DevPassword` VARCHAR(64) NULL,
  `LocalDomainID` VARCHAR(64) NULL,
  `ForeignDomainID` VARCHAR(64) NULL,
  `ForeignIP` VARCHAR(64) NULL,
  `Port` INT NOT NULL DEFAULT 0,
  `OutputURI` VARCHAR(255) NULL,
  `Flag` INT NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;

-- GB28181 SIP accounts (SIPSorceryGb28181.RegisterHandler: a camera's REGISTER is accepted only when its SIP user name is here and its digest matches sipPassword)
CREATE TABLE IF NOT EXISTS `t_db_security` (
  `sipUserName` VARCHAR(64) NOT NULL PRIMARY KEY,
  `sipPassword` VARCHAR(64) NULL,
  `IsNat` VARCHAR(8) NOT NULL DEFAULT '0',
  `isOnline` INT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- device addresses of the access and key-alarm devices (AccessDeviceInit, LC_KeyAlarm.Init)
ALTER TABLE `accessdevice` ADD COLUMN IF NOT EXISTS `SerialNo` VARCHAR(64) NOT NULL DEFAULT '',
  ADD COLUMN IF NOT EXISTS `Ip` VARCHAR(64) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS `Port` INT NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS `ConsoleIp` VARCHAR(64) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS `ConsolePort` INT NOT NULL DEFAULT 0;
ALTER TABLE `keyalarmdevice` ADD COLUMN IF NOT EXISTS `Ip` VARCHAR(64) NOT NULL DEFAULT '',
  ADD COLUMN IF NOT EXISTS `GroupNumber` INT NOT NULL DEFAULT 0;
