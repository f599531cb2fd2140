/*
 * Holds HotUpdateSql, an ordered list of MySQL statements that alter columns, create configuration
 * tables, seed rows and rebuild tables. Several tables are rebuilt in four steps: create a
 * `_copy1` table, copy rows into it with INSERT … SELECT, drop the old table, then rename the
 * copy. Those entries therefore depend on their order and on the old columns still existing. Some
 * strings hold several statements at once. Plain ADD COLUMN or CREATE TABLE entries raise
 * duplicate-column or existing-table errors when the schema already has them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace 隧道施工人员安全管理系统_WEB_.UserApplication
{
    /// <summary>
    /// 升级检查维护
    /// </summary>
    public class UpdateCheck
    {
        /// <summary>
        /// 热更新SQL文件
        /// </summary>
        public static List<string> HotUpdateSql = new()
            {
                "ALTER TABLE `gassoundlight` MODIFY COLUMN `Sound` text NULL DEFAULT NULL;",
                "ALTER TABLE `gassoundlight` MODIFY COLUMN `Light` text NULL DEFAULT NULL;",

                //增加发布区间
                "ALTER TABLE `smartrelease` ADD COLUMN `ReleaseArea` char(36) NULL AFTER `ShowTime`;",

                //增加区间名
                "ALTER TABLE `operationlog` ADD COLUMN `uname` text NULL AFTER `IsRead`;",
                //2022-08-31 11:12
                "alter table MonitorStation modify coordinate_x char(10)  null comment '区间化X坐标';",
                "alter table Base modify coordinate_x char(10)  null comment '区间化X坐标';",

                //增加视频兼容数据
                @"
DROP TABLE IF EXISTS `videomotaverify`;
CREATE TABLE `videomotaverify`  (
  `AppKey` char(36) NOT NULL,
  `AppSecret` char(50) NOT NULL,
  `Town` char(50) NULL DEFAULT NULL COMMENT '属地',
  PRIMARY KEY (`AppKey`)
) ENGINE = InnoDB;",

                //增加子域配置和子域区分配置
                @"
CREATE TABLE `workfaceareaconfig` (
  `area` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NOT NULL,
  `subdomain` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NOT NULL,
  `create_personnel` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `lead_in_the_community` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `create_dimission` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `restart_downloading_personnel_data` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `log_off` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `warehouse_entry` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `create_car` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `lead_in_car` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `create_downgrowth` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `restart_downloading_car_data` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  `warehouse_entry_car` tinyint(1) DEFAULT '1' COMMENT '1开启0关闭',
  PRIMARY KEY (`area`,`subdomain`) USING BTREE
) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_general_ci;

CREATE TABLE `subdomainconfig`  (
  `area` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NOT NULL,
  `subdomain` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NOT NULL,
  `subdomain_name` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NULL DEFAULT NULL COMMENT '区域名',

  PRIMARY KEY (`area`) USING BTREE
)",
                "INSERT INTO `subdomainconfig`(`area`, `subdomain`, `subdomain_name`) VALUES ('4月17日推广会议领导', '467d2432f5e11ee6bc4e005078109227', '4月17日推广会议领导');",
                "update person set area = '4月17日推广会议领导',subdomain = '467d2432f5e11ee6bc4e005078109227';",

                //增加历史高程显示以及排序
                "ALTER TABLE `mapdata` ADD COLUMN `display` varchar(255) NULL DEFAULT 'default' COMMENT '动态图片显示 default:默认显示,HighLevelDisplays:高程显示' AFTER `z_index`,ADD COLUMN `sorting` tinyint NULL COMMENT '排序' AFTER `display`;",
                "alter table smartrelease add column OpenSpeakers tinyint DEFAULT 0 COMMENT '喊话';",
                @"drop table if exists `warningdetails_copy1`;
CREATE TABLE `warningdetails_copy1` (
`Index`  int NOT NULL AUTO_INCREMENT ,
`AreaSubdomains`  varchar(72) NOT NULL COMMENT '所属子域' ,
`AlarmMessage`  varchar(255) NULL COMMENT '报警消息' ,
`Type`  int NULL ,
`GroupId`  varchar(36) NULL COMMENT '产生分组id，如果没有，则插入数据' ,
`Id`  int NULL COMMENT '报警内容' ,
`WarnCount`  int  NOT NULL COMMENT '报警次数' ,
`WorkNumber`  int  NOT NULL ,
`GroupWorkNumber`  varchar(80)  NOT NULL COMMENT '所属群组' ,
`IsHandle`  int NOT NULL COMMENT '是否已经处理过，0%0,1已处理' ,
`HandleUserName`  varchar(36) NULL COMMENT '处理人q' ,
`HandleUser`  varchar(36) NULL COMMENT '处理人id' ,
`HandleTime`  datetime NULL COMMENT '处理时间' ,
`HandleMessage`  varchar(500) NULL COMMENT '处理消息' ,
`CreationTime`  datetime NULL ,
PRIMARY KEY (`Index`)
) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COLLATE=utf8_general_ci;",
                "INSERT INTO `warningdetails_copy1` (`AreaSubdomains`, `AlarmMessage`, `Type`, `GroupId`, `Id`, `WarnCount`, `WorkNumber`, `GroupWorkNumber`, `IsHandle`, `HandleUserName`, `HandleUser`, `HandleTime`, `HandleMessage`, `CreationTime`) SELECT `AreaSubdomains`, `AlarmMessage`, `Type`, `GroupId`, `Id`, 0, `WorkNumber`, `GroupWorkNumber`, `IsHandle`, `HandleUserName`, `HandleUser`, `HandleTime`, `HandleMessage`, `CreationTime` FROM warningdetails;",
                "drop table if exists `warningdetails`;",
                "ALTER TABLE `warningdetails_copy1` RENAME TO `warningdetails`;",

                @"drop table if exists `typeinstruction_copy1`;
CREATE TABLE `typeinstruction_copy1` (
`Uuid`  int NOT NULL AUTO_INCREMENT COMMENT '文件指令' ,
`UserId`  int NULL COMMENT '操作人' ,
`Operation`  int NULL COMMENT '操作类型' ,
`InstructionId`  varchar(36) NULL COMMENT '下发指令ID' ,
`Instruction`  text NULL ,
`OperationTime`  datetime NULL ,
`OperationResultMassage`  text NULL COMMENT '操作结果' ,
PRIMARY KEY (`Uuid`)
) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COLLATE=utf8_general_ci comment='下发指令';",
                "INSERT INTO `typeinstruction_copy1` (`UserId`, `Operation`, `InstructionId`, `Instruction`, `OperationTime`, `OperationResultMassage`) SELECT `UserId`, `Operation`, `InstructionId`, `Instruction`, `OperationTime`, `OperationResultMassage` FROM `typeinstruction`;",
                "drop table if exists `typeinstruction`;",
                "ALTER TABLE `typeinstruction_copy1` RENAME TO `typeinstruction`;",

"drop table if exists `unknowncarinformation_copy1`;",
@"
CREATE TABLE `unknowncarinformation_copy1` (
`Uuid`  int NOT NULL AUTO_INCREMENT COMMENT '未知车辆表名' ,
`licenseplate_number`  varchar(36) NULL COMMENT '车牌号' ,
`Recordtime`  datetime NULL COMMENT '记录时间' ,
`Jurisdictionalarea`  varchar(36) NULL COMMENT '所属区域' ,
`Subdomain`  varchar(36) NULL COMMENT '所属子域' ,
`RoadCoordinates`  char(36) NULL COMMENT '所在坐标' ,
`Softwarename`  varchar(36) NULL COMMENT '来源软件名称' ,
`AlarmNoteTime`  int null comment '报警间隔时间',
CONSTRAINT `Key2` FOREIGN KEY (`Subdomain`) REFERENCES `subdomain` (`uuid`) ON DELETE CASCADE ON UPDATE RESTRICT,
PRIMARY KEY (`Uuid`)
) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COLLATE=utf8_general_ci comment='未知车辆表';


INSERT INTO `unknowncarinformation_copy1`(`licenseplate_number`, `Recordtime`, `Jurisdictionalarea`, `Subdomain`, `RoadCoordinates`, `Softwarename`)  
SELECT `licenseplate_number`, `Recordtime`, `Jurisdictionalarea`, `Subdomain`, `RoadCoordinates`, `Softwarename`
FROM `unknowncarinformation`;",
"drop table if exists `unknowncarinformation`;",
"ALTER TABLE `unknowncarinformation_copy1` RENAME TO `unknowncarinformation`;",


                //主板添加免唤醒配置
                "alter table MainBoard add column EventRecording tinyint DEFAULT 0 COMMENT '事件记录';",
                "alter table MainBoard add column AddressChange tinyint DEFAULT 0 COMMENT '地址修改';",
                "alter table MainBoard add column ExtremismRecording tinyint DEFAULT 0 COMMENT '极限记录';",
                "alter table MainBoard add column HearbeatRecording tinyint DEFAULT 0 COMMENT '心跳记录';",
                "alter table MainBoard add column SignalLevelQuality tinyint DEFAULT 0 COMMENT '信号强度';",
                "alter table MainBoard add column WorkmodeChange tinyint DEFAULT 0 COMMENT '工作模式';",


                "alter table `stepdistance` add column `LoRaChip` varchar(36) NULL COMMENT 'Lora芯片' AFTER `Momentum`,add column `device_uuid` char(36) NULL COMMENT '绑定的设备' AFTER `LoRaChip`;",
                "alter table `stepdistance` add column `MainBoard` char(36) NULL COMMENT '主板' AFTER `device_uuid`;",

                //新增区域化信息
                @"
DROP TABLE IF EXISTS `datasetarea`;
CREATE TABLE `datasetarea`  (
  `uuid` int NOT NULL AUTO_INCREMENT,
  `Line` int NULL DEFAULT NULL COMMENT '当前线路(用于设备、人员等类型)',
  `BeginArea` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NULL DEFAULT NULL COMMENT '人员设备报警的初始区间可以为空，人员3条线都得计算',
  `BeginSubdomain` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NULL DEFAULT NULL COMMENT '人员设备报警的初始子域可以为空',
  `AreaOrString` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NULL DEFAULT NULL COMMENT '自由文本(用于二维码关联、npc5级等文本)',
  `TypeRelevanceArea` int NOT NULL COMMENT '相关类型:\r\n1:人员、\r\n2:设备、\r\n3:组织结构、\r\n4:基站、\r\n5:npc文本、\r\n6:二维码ID(LC-001)',
  `TypeLevel` int NOT NULL COMMENT '具体区间样式\r\n\r\n类型为1:个人人员\r\n2:组织机构\r\n用于机器设备的有：\r\n基站:\r\n1:IsArea区域化\r\n2:SubdomainArea子域默认\r\n3:MichaelTunnel麦克尔隧道化\r\nNPC:\r\n4:NPC5级判断\r\n5:npc6级以及以下判断\r\n二维码:\r\n6:二维码区域化\r\n',
  `Operation` int NULL DEFAULT NULL COMMENT '逻辑运算符:\r\n1:小于,小于小于\r\n2:小于，小于等于\r\n3:小于等于，大于\r\n4:小于等于,大于等于\r\n5:大于,大于大于\r\n6:大于,大于等于',
  `EndArea` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NULL DEFAULT NULL COMMENT '如果不为空那么不存在当前线路',
  `EndSubdomain` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NULL DEFAULT NULL COMMENT '如果为空同区间判断',
  `TypeWarn` int NULL DEFAULT NULL,
  `Coordinate_X` int NULL DEFAULT NULL COMMENT '最小坐标',
  `Coordinate_Y` int NULL DEFAULT NULL COMMENT '最大坐标',
  `OpenTime` datetime NULL DEFAULT NULL,
  `QuitTime` datetime NULL DEFAULT NULL,
  `AlarmNoteTime` int NULL DEFAULT NULL COMMENT '用于对报警间隔短信发送的设定(部分活动有变，暂未启用)',
  PRIMARY KEY (`uuid`) USING BTREE
) comment='区间隔离配置';


truncate datasetarea;

#自由文本,TypeRelevanceArea:5:初始子域以及子域上限
INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 3, '1', NULL, '01', '室外调度区', '01', '人员', 6, 1, '', '室外调度区', 4, 0, 0, NULL, NULL, NULL;

#人员01＝人员 基站1＝基站2＝NPC5级3＝二维码4＝隧道5＝子域配置
INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 1, '1', NULL, null, null, null, '01', '人员', 1, 1, '', '区域化', 0, 0, 0, NULL, NULL, NULL;
INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 1, '2', NULL, null, null, null, '01', '人员', 1, 1, '', '子域默认', 0, 0, 0, NULL, NULL, NULL;
INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 1, '3', NULL, null, null, null, '01', '人员', 1, 1, '', '隧道化', 0, 0, 0, NULL, NULL, NULL;

INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 2, '1', NULL, null, null, null, '01', '基站', 1, 1, '', '区域化', 0, 0, 0, NULL, NULL, NULL;
INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 2, '2', NULL, null, null, null, '01', '基站', 1, 1, '', '子域默认', 0, 0, 0, NULL, NULL, NULL;
INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 2, '3', NULL, null, null, null, '01', '基站', 1, 1, '', '隧道化', 0, 0, 0, NULL, NULL, NULL;

INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 3, '4', NULL, null, null, null, '01', '人员', 1, 1, '', 'NPC5级', 0, 0, 0, NULL, NULL, NULL;
INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 3, '5', NULL, null, null, null, '01', '人员', 1, 1, '', '6级以及以下', 0, 0, 0, NULL, NULL, NULL;

INSERT INTO `datasetarea` SELECT 0, '01', '01', '室外调度区', NULL, 4, '6', NULL, null, null, null, '01', '人员', 1, 1, '', '区域化', 0, 0, 0, '2023-07-19 13:55:05', NULL, 5;
                ",


                //废弃
                //微信账单表
                @"drop table if exists `wechatuserinfo`;
                CREATE TABLE `wechatuserinfo` (
  `uuid` int(0) NOT NULL COMMENT '数据id',
  `unionid` varchar(255) COLLATE utf8_general_ci NOT NULL COMMENT '微信id',
  `nickname` varchar(255) COLLATE utf8_general_ci NOT NULL COMMENT '昵称',
  `subdomain` char(36) COLLATE utf8_general_ci NOT NULL COMMENT '管轄子域',
  `user_type` int(0) NOT NULL COMMENT '0普通用户，1管理员用户',
  `date_time` datetime(0) NOT NULL COMMENT '创建时间',
  PRIMARY KEY (`uuid`) USING BTREE
) ENGINE = InnoDB CHARACTER SET = utf8 COLLATE = utf8_general_ci COMMENT = '微信账号' ROW_FORMAT = Dynamic;
                ",

                //增加主板信号强度质量
                "alter table MainBoard add column signal_level int null comment '信号强度';",
                "alter table MainBoard add column signal_quality int null comment '信号质量';",


                //告警声光
                @"
DROP TABLE IF EXISTS `gassoundlight`;
CREATE TABLE `gassoundlight`  (
  `area` char(36) CHARACTER SET utf8 COLLATE utf8_general_ci NOT NULL,
	`type`INT(12) NOT NULL ,
  `sound` text,
	`amplitude` INT(12) NULL COMMENT '音浪' ,
	`voices` INT(12) NULL COMMENT '音调' ,
	`speed` INT(12) NULL COMMENT '语速',
	`volume` INT(12) NULL COMMENT '音量',
	`light` text NULL COMMENT 'json:第一个数字闪灯，后面四个数字LED样式，中间order数字显示顺序（desc 倒序红黄绿蓝，asc 正序蓝绿黄红）以=为分割',
  PRIMARY KEY (`area`,`type`) USING BTREE
) ENGINE = InnoDB CHARACTER SET = utf8 COLLATE = utf8_general_ci COMMENT = '告警推送';",

                //发布排序
                "alter table `smartrelease` ADD COLUMN `Order` int NOT NULL COMMENT '1存在;0删除' AFTER `OpenSpeakers`;",
                
                //日志更精细
                @"drop table if exists `operationlog_copy1`;
CREATE TABLE `operationlog_copy1` (
  `Id` int NOT NULL AUTO_INCREMENT COMMENT 'PRIMARY',
  `operation` text COMMENT '说明',
  `api` text COMMENT '请求api',
  `api_name` text COMMENT '请求api说明',
  `create_time` datetime,
  `success` tinyint,
  PRIMARY KEY (`Id`),
  UNIQUE KEY `Id_UNIQUE` (`Id`)
) ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COLLATE=utf8_general_ci;",
                "INSERT INTO `operationlog_copy1` ( `operation`, `api`, `api_name`, `success`, `create_time`) SELECT `operation`, `api`, `api_name`, `success`, `CreationTime` FROM `operationlog`;",
                "drop table if exists `operationlog`;",
                "ALTER TABLE `operationlog_copy1` RENAME TO `operationlog`;",
          
                //进出也兼容增加场次
                "alter table `person_feed_back` ADD COLUMN `ru_venue` char(36) NULL COMMENT '入场地id' AFTER `ChuInstructorId`,ADD COLUMN `chu_venue` char(36) NULL DEFAULT NULL COMMENT '人员入出场表\r\n\r\n可合并到job_ticket表里。\r\n\r\n增加:\r\nprimary key (id),\r\nkey device (device_uuid)' AFTER `ru_venue`;",
              
                //smartrelease增加发布类型
                "alter table `smartrelease` ADD COLUMN`ReleaseType`tinyint(1) NULL COMMENT '优先级' AFTER `Order`;",

                //diserve 兼容发布语间隔发布当次发布次数作为字段存储在数据库方便间隔上下位机语音
                "alter table `diserve` add column `tts_release_num` int(11) NULL AFTER `media1_id`;",


                //植草化学剂添加质量
                "alter table `equipmentconfiguration` add column `weight` int(11) NULL AFTER `factory_uuid`;",
	        };

        /// <summary>
        /// 热更新
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HotUpdate()
        {
        }

        /// <summary>
        /// 执行更新SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="ErrMessage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateSql(string sql, out string ErrMessage)
        {
            ErrMessage = string.Empty;
            return true;
        }
    }
}
