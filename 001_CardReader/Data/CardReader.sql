-- Schema of the CardReader database: every table, column and procedure that 001_CardReader and
-- 004_WebPatrolServer use, and the rows a fresh install needs. Run on an empty database
-- (sqlcmd -i CardReader.sql). IDs are assigned by the program (TOP 1 ... DESC + 1) except where
-- a column is IDENTITY. Program.CheckNewDB finds its tables and columns here and skips them.

-- People, spots, routes, devices

CREATE TABLE [Users] (
    [UserID] [numeric](18, 0) NOT NULL,
    [UserName] [nvarchar](50) NULL,
    [CardID] [nvarchar](50) NULL,
    [TeamID] [int] NULL DEFAULT (0),
    [Remark] [nvarchar](200) NULL,
    [Orders] [int] NULL,
    [Removed] [int] NOT NULL DEFAULT (0),
    CONSTRAINT [PK_Users] PRIMARY KEY CLUSTERED ([UserID] ASC)
)
GO

CREATE TABLE [Cards] (
    [ID] [numeric](18, 0) NOT NULL,
    [CardID] [nvarchar](50) NULL,
    [Name] [nvarchar](50) NULL,
    [Type] [int] NULL,
    [Orders] [int] NULL,
    [TeamID] [int] NULL,
    [Removed] [int] NOT NULL DEFAULT (0),
    [Comments] [nvarchar](200) NULL,
    CONSTRAINT [PK_Cards] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO

CREATE TABLE [Route] (
    [RouteID] [numeric](18, 0) NOT NULL,
    [Name] [nvarchar](50) NULL,
    [ParentID] [numeric](18, 0) NOT NULL DEFAULT (0),
    [Comments] [nvarchar](200) NULL,
    CONSTRAINT [PK_Route] PRIMARY KEY CLUSTERED ([RouteID] ASC)
)
GO

CREATE TABLE [RouteSetting] (
    [SetID] [int] NOT NULL,
    [RouteID] [numeric](18, 0) NULL,
    [LocusID] [numeric](18, 0) NULL,
    [Orders] [int] NULL,
    [ArriaveTime] [int] NULL,
    [isFingerCheck] [int] NOT NULL DEFAULT (0),
    CONSTRAINT [PK_RouteSetting] PRIMARY KEY CLUSTERED ([SetID] ASC)
)
GO

CREATE TABLE [Meters] (
    [ID] [int] NOT NULL,
    [MeterID] [numeric](18, 0) NULL,
    [RouteID] [numeric](18, 0) NULL,
    [SN] [nvarchar](50) NULL,
    [Comments] [nvarchar](200) NULL,
    [MeterType] [int] NULL,
    [TimeZone] [int] NULL,
    CONSTRAINT [PK_Meters] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO

-- Patrol records

CREATE TABLE [Origin] (
    [OriginID] [numeric](18, 0) NOT NULL,
    [UserID] [numeric](18, 0) NULL,
    [CardID] [nvarchar](50) NULL,
    [PatrolMan] [nvarchar](50) NULL,
    [Time] [datetime] NULL,
    [MeterID] [numeric](18, 0) NULL,
    [RouteID] [numeric](18, 0) NULL,
    [isAgent] [int] NULL DEFAULT (0),
    [ExceptionID] [numeric](18, 0) NULL,
    [Comments] [nvarchar](500) NULL,
    CONSTRAINT [PK_Origin] PRIMARY KEY CLUSTERED ([OriginID] ASC)
)
GO

CREATE TABLE [OriginData] (
    [OriginDataID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
    [OriginID] [numeric](18, 0) NULL,
    [RouteID] [numeric](18, 0) NULL,
    [ItemID] [int] NULL,
    [PatrolData] [numeric](18, 4) NULL,
    CONSTRAINT [PK_OriginData] PRIMARY KEY CLUSTERED ([OriginDataID] ASC)
)
GO

CREATE TABLE [SGROriginData] (
    [OriginID] [numeric](18, 0) NULL,
    [BreadID] [int] NULL,
    [AreaID] [int] NULL,
    [CheckValue] [float] NULL,
    [RecordValue] [float] NULL
)
GO

CREATE TABLE [Photos] (
    [OriginID] [numeric](18, 0) NULL,
    [SpotCard] [nvarchar](50) NULL,
    [UserCard] [nvarchar](50) NULL,
    [CameraTime] [datetime] NULL,
    [SourceName] [nvarchar](100) NULL,
    [FileName] [nvarchar](260) NULL,
    [DeviceID] [numeric](18, 0) NULL,
    [RouteID] [numeric](18, 0) NULL
)
GO

CREATE TABLE [FingerData] (
    [FingerDataID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
    [FingerData] [image] NULL,
    [MeterID] [numeric](18, 0) NULL,
    [FingerListID] [int] NULL,
    [UserID] [numeric](18, 0) NULL DEFAULT (0),
    [FingerHexID] [nvarchar](50) NULL,
    [CanUse] [int] NOT NULL DEFAULT (1),
    CONSTRAINT [PK_FingerData] PRIMARY KEY CLUSTERED ([FingerDataID] ASC)
)
GO

CREATE TABLE [CrashLog] (
    [DeviceID] [bigint] NULL,
    [CrashTime] [bigint] NULL
)
GO

-- Teams and operators

CREATE TABLE [PatrolTeam] (
    [TeamID] [int] NOT NULL,
    [TeamName] [nvarchar](20) NULL,
    [ParentID] [int] NOT NULL DEFAULT (0),
    CONSTRAINT [PK_PatrolTeam] PRIMARY KEY CLUSTERED ([TeamID] ASC)
)
GO

CREATE TABLE [PatrolTeamMember] (
    [PatrolTeamID] [int] NOT NULL,
    [MemberID] [numeric](18, 0) NOT NULL,
    [Orders] [int] NULL
)
GO

CREATE TABLE [ManageGroup] (
    [ManageGroupID] [int] NOT NULL,
    [ManageGroupName] [nvarchar](50) NULL,
    [Description] [nvarchar](200) NULL,
    CONSTRAINT [PK_ManageGroup] PRIMARY KEY CLUSTERED ([ManageGroupID] ASC)
)
GO

-- RouteID holds a PatrolTeam.TeamID when RouteType is 1.
CREATE TABLE [Manage] (
    [ManageGroupID] [int] NOT NULL,
    [RouteID] [numeric](18, 0) NOT NULL,
    [AllowAccess] [int] NOT NULL DEFAULT (1),
    [RouteType] [int] NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [Operator] (
    [ID] [int] NOT NULL,
    [Name] [nvarchar](50) NULL,
    [PWD] [nvarchar](255) NULL,
    [Mark] [nvarchar](200) NULL,
    [ManageGroupID] [int] NULL,
    [Download] [bit] NOT NULL DEFAULT (0),
    [Upload] [bit] NOT NULL DEFAULT (0),
    [Init] [bit] NOT NULL DEFAULT (0),
    [AddUser] [bit] NOT NULL DEFAULT (0),
    [ClearMeter] [bit] NOT NULL DEFAULT (0),
    [ExportFile] [bit] NOT NULL DEFAULT (0),
    [Plan] [bit] NOT NULL DEFAULT (0),
    [CardManage] [bit] NOT NULL DEFAULT (0),
    [EditCheckItem] [bit] NOT NULL DEFAULT (0),
    [BaseData] [bit] NOT NULL DEFAULT (0),
    [SystemSetting] [bit] NOT NULL DEFAULT (0),
    [SetRoute] [bit] NOT NULL DEFAULT (0),
    [SetTeam] [bit] NOT NULL DEFAULT (0),
    [UpdateFinger] [bit] NOT NULL DEFAULT (0),
    CONSTRAINT [PK_Operator] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO

-- Check items, options, units, exceptions

CREATE TABLE [ItemType] (
    [ItemTypeID] [int] NOT NULL,
    [ItemTypeName] [nvarchar](50) NULL,
    CONSTRAINT [PK_ItemType] PRIMARY KEY CLUSTERED ([ItemTypeID] ASC)
)
GO

CREATE TABLE [ItemTable] (
    [ItemID] [int] NOT NULL,
    [ItemName] [nvarchar](50) NULL,
    [ItemType] [int] NULL DEFAULT (0),
    [Comments] [nvarchar](200) NULL,
    CONSTRAINT [PK_ItemTable] PRIMARY KEY CLUSTERED ([ItemID] ASC)
)
GO

-- CheckTableID, RouteLogicItemID and RouteUnitID are per-route slots taken from IDT.
CREATE TABLE [CheckTable] (
    [CheckTableID] [int] NOT NULL,
    [RouteID] [numeric](18, 0) NOT NULL,
    [ItemID] [int] NULL
)
GO

-- ItemID is the route's CheckTable.CheckTableID.
CREATE TABLE [RouteCheckItem] (
    [RouteCheckItemID] [int] NOT NULL,
    [RouteID] [numeric](18, 0) NULL,
    [LocusID] [numeric](18, 0) NULL,
    [ItemID] [int] NULL,
    [ItemType] [int] NULL,
    [DefaultValue] [numeric](18, 4) NULL,
    [MaxValue] [numeric](18, 4) NULL,
    [MinValue] [numeric](18, 4) NULL,
    [RouteUnitID] [int] NULL,
    [Orders] [int] NULL,
    CONSTRAINT [PK_RouteCheckItem] PRIMARY KEY CLUSTERED ([RouteCheckItemID] ASC)
)
GO

CREATE TABLE [LogicTable] (
    [LogicID] [int] NOT NULL,
    [LogicName] [nvarchar](50) NULL,
    CONSTRAINT [PK_LogicTable] PRIMARY KEY CLUSTERED ([LogicID] ASC)
)
GO

CREATE TABLE [RouteLogicItems] (
    [RouteLogicItemID] [int] NOT NULL,
    [RouteID] [numeric](18, 0) NOT NULL,
    [LogicID] [int] NULL
)
GO

CREATE TABLE [UnitTable] (
    [UnitID] [int] NOT NULL,
    [UnitName] [nvarchar](50) NULL,
    CONSTRAINT [PK_UnitTable] PRIMARY KEY CLUSTERED ([UnitID] ASC)
)
GO

CREATE TABLE [RouteUnit] (
    [RouteUnitID] [int] NOT NULL,
    [UnitID] [int] NULL,
    [RouteID] [numeric](18, 0) NOT NULL
)
GO

CREATE TABLE [SpotOptionItemGroup] (
    [SpotOptionItemGroupID] [int] NOT NULL,
    [ItemID] [int] NULL,
    [SpotID] [numeric](18, 0) NULL,
    [RouteID] [numeric](18, 0) NOT NULL,
    [LogicOptionID] [int] NULL,
    [Orders] [int] NULL
)
GO

CREATE TABLE [IDT] (
    [tid] [int] NOT NULL,
    CONSTRAINT [PK_IDT] PRIMARY KEY CLUSTERED ([tid] ASC)
)
GO

-- ExceptionID is written with the InnerID value.
CREATE TABLE [ExceptionTable] (
    [InnerID] [numeric](18, 0) NOT NULL,
    [ExceptionID] [numeric](18, 0) NULL,
    [ExceptionName] [nvarchar](50) NULL,
    CONSTRAINT [PK_ExceptionTable] PRIMARY KEY CLUSTERED ([InnerID] ASC)
)
GO

-- The next seven tables are those Program.CheckNewDB creates, with its own definitions;
-- RouteExceptions also has the Orders column the code writes and sorts by.
CREATE TABLE [RouteExceptions] (
    [RouteExceptionID] [int] NULL,
    [RouteID] [numeric](18, 0) NULL,
    [ExceptionID] [numeric](18, 0) NULL,
    [Orders] [int] NULL
)
GO

CREATE TABLE [SpotExceptions] (
    [RouteID] [numeric](18, 0) NULL,
    [SpotID] [numeric](18, 0) NULL,
    [RouteExceptionID] [int] NULL,
    [Orders] [int] NULL
)
GO

-- Plans

CREATE TABLE [PlanCollections] (
    [PlanID] [numeric](18, 0) NOT NULL,
    [RouteID] [numeric](18, 0) NOT NULL,
    [ExecuteDate] [datetime] NOT NULL,
    [PlanType] [int] NOT NULL CONSTRAINT [DF_PlanCollections_PlanType] DEFAULT ((0)),
    [PlantID] [numeric](18, 0) NULL,
    [MinDelay] [int] NULL CONSTRAINT [DF_PlanCollections_MinDelay] DEFAULT ((0)),
    [MaxDelay] [int] NULL CONSTRAINT [DF_PlanCollections_MaxDelay] DEFAULT ((0)),
    CONSTRAINT [PK_PlanCollections] PRIMARY KEY CLUSTERED ([PlanID] ASC)
)
GO

CREATE TABLE [PlanDayCollections] (
    [PlanDayListID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
    [Day] [int] NULL,
    [PlanID] [numeric](18, 0) NOT NULL,
    CONSTRAINT [PK_PlanDayCollections] PRIMARY KEY CLUSTERED ([PlanDayListID] ASC)
)
GO

CREATE TABLE [PlanInspectorCollections] (
    [PlanInspID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
    [PlanID] [numeric](18, 0) NOT NULL,
    [InspectID] [numeric](18, 0) NULL,
    [Orders] [int] NULL,
    CONSTRAINT [PK_PlanInspectorCollections] PRIMARY KEY CLUSTERED ([PlanInspID] ASC)
)
GO

CREATE TABLE [PlanStationSpaceCollections] (
    [PlanStationID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
    [PlanID] [numeric](18, 0) NOT NULL,
    [SpotID] [numeric](18, 0) NOT NULL,
    [Spacing] [int] NULL,
    [Orders] [int] NULL,
    CONSTRAINT [PK_PlanStationSpaceCollections] PRIMARY KEY CLUSTERED ([PlanStationID] ASC)
)
GO

CREATE TABLE [PlanTimeCollections] (
    [PlanTimeListID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
    [PlanID] [numeric](18, 0) NOT NULL,
    [FromTime] [datetime] NULL,
    [ToTime] [datetime] NULL,
    CONSTRAINT [PK_PlanTimeCollections] PRIMARY KEY CLUSTERED ([PlanTimeListID] ASC)
)
GO

CREATE TABLE [Plan] (
    [PlanID] [numeric](18, 0) NOT NULL,
    [RouteID] [numeric](18, 0) NULL,
    [PlanName] [nvarchar](50) NULL,
    [BeginTime] [datetime] NULL,
    [EndTime] [datetime] NULL,
    [NextDay] [bit] NOT NULL DEFAULT (0),
    [NextDay1] [bit] NOT NULL DEFAULT (0),
    [InspectorMode] [int] NULL DEFAULT (0),
    [DayMode] [int] NULL DEFAULT (0),
    [FromDate] [datetime] NULL,
    [ToDate] [datetime] NULL,
    CONSTRAINT [PK_Plan] PRIMARY KEY CLUSTERED ([PlanID] ASC)
)
GO

CREATE TABLE [PlanSpot] (
    [PlanSpotID] [numeric](18, 0) NOT NULL,
    [RouteID] [numeric](18, 0) NULL,
    [SpotID] [numeric](18, 0) NULL,
    [PlanID] [numeric](18, 0) NULL,
    [FromTime] [datetime] NULL,
    [ToTime] [datetime] NULL,
    [NextDay] [bit] NOT NULL DEFAULT (0),
    [IspectorID] [numeric](18, 0) NULL,
    CONSTRAINT [PK_PlanSpot] PRIMARY KEY CLUSTERED ([PlanSpotID] ASC)
)
GO

CREATE TABLE [PlanDetails] (
    [PlanDetailsID] [numeric](18, 0) NOT NULL,
    [PlanID] [numeric](18, 0) NULL,
    [RouteID] [numeric](18, 0) NULL,
    [LocusID] [numeric](18, 0) NULL,
    [PatrolManID] [numeric](18, 0) NULL,
    [BTime] [datetime] NULL,
    [ETime] [datetime] NULL,
    [PlanMonth] [int] NULL,
    CONSTRAINT [PK_PlanDetails] PRIMARY KEY CLUSTERED ([PlanDetailsID] ASC)
)
GO

CREATE TABLE [PlanDayList] (
    [PlanID] [numeric](18, 0) NOT NULL,
    [Day] [int] NULL
)
GO

CREATE TABLE [PlanInspecterList] (
    [PlanID] [numeric](18, 0) NOT NULL,
    [InspectID] [numeric](18, 0) NULL,
    [Orders] [int] NULL
)
GO

-- FromTime and ToTime are written as times of day only.
CREATE TABLE [PlanTemplates] (
    [FromTime] [datetime] NULL,
    [ToTime] [datetime] NULL,
    [NextDay] [int] NULL DEFAULT (0),
    [PatrolDateMode] [int] NULL,
    [InspectorMode] [int] NULL,
    [TemplateName] [nvarchar](50) NULL,
    [UserID] [int] NULL,
    [RouteID] [numeric](18, 0) NULL,
    [CreateTime] [datetime] NULL
)
GO

-- WeekDay as .NET DayOfWeek (0 = Sunday).
CREATE TABLE [WorkDayList] (
    [WeekDay] [int] NOT NULL,
    [isWorkDay] [int] NOT NULL DEFAULT (1),
    CONSTRAINT [PK_WorkDayList] PRIMARY KEY CLUSTERED ([WeekDay] ASC)
)
GO

-- Minutes of tolerance before (Permit) and after (Miss) a planned visit; one row.
CREATE TABLE [System] (
    [Permit] [int] NOT NULL DEFAULT (0),
    [Miss] [int] NOT NULL DEFAULT (0)
)
GO

-- WebPatrolServer (004)

CREATE TABLE [rcData] (
    [DeviceID] [numeric](18, 0) NULL,
    [CardID] [nvarchar](50) NULL,
    [InspCard] [nvarchar](50) NULL,
    [cTime] [nvarchar](50) NULL,
    [isAgent] [int] NULL,
    [rcData] [image] NULL
)
GO

CREATE TABLE [rcOrigin] (
    [OriginID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
    [CardID] [nvarchar](50) NULL,
    [PatrolMan] [nvarchar](50) NULL,
    [Time] [datetime] NULL,
    [MeterID] [numeric](18, 0) NULL,
    [RouteID] [numeric](18, 0) NULL,
    [isAgent] [int] NULL,
    [Comments] [nvarchar](500) NULL,
    CONSTRAINT [PK_rcOrigin] PRIMARY KEY CLUSTERED ([OriginID] ASC)
)
GO

CREATE TABLE [ReceiveEvent] (
    [ReceiveID] [numeric](18, 0) NOT NULL,
    [ReceiveTime] [datetime] NULL,
    [OriginID] [numeric](18, 0) NULL,
    [DeviceID] [numeric](18, 0) NULL,
    [EventType] [int] NULL,
    CONSTRAINT [PK_ReceiveEvent] PRIMARY KEY CLUSTERED ([ReceiveID] ASC)
)
GO

-- Stored procedures

-- The check items of one spot (@ItemID is the spot, RouteSetting.LocusID) on a route.
CREATE PROCEDURE [GetRouteCheckItem]
    @RouteID int,
    @ItemID int
AS
SELECT ItemTable.ItemName, RouteCheckItem.RouteCheckItemID, RouteCheckItem.ItemType,
    ItemType.ItemTypeName, RouteCheckItem.DefaultValue
FROM RouteCheckItem
    INNER JOIN CheckTable ON RouteCheckItem.RouteID = CheckTable.RouteID AND RouteCheckItem.ItemID = CheckTable.CheckTableID
    INNER JOIN ItemTable ON CheckTable.ItemID = ItemTable.ItemID
    LEFT OUTER JOIN ItemType ON RouteCheckItem.ItemType = ItemType.ItemTypeID
WHERE RouteCheckItem.RouteID = @RouteID AND RouteCheckItem.LocusID = @ItemID
ORDER BY RouteCheckItem.Orders, RouteCheckItem.RouteCheckItemID
GO

-- The records of a route between two times, one row per check value.
CREATE PROCEDURE [GetOriginData]
    @RouteID numeric(18, 0),
    @FromTime datetime,
    @ToTime datetime
AS
SELECT Origin.OriginID, Origin.CardID, Cards1.Name AS SpotName, Origin.PatrolMan, Users1.UserName,
    Origin.[Time], Origin.MeterID, Origin.RouteID, Origin.isAgent, OriginData.ItemID, ItemTable.ItemName,
    OriginData.PatrolData, LogicTable.LogicName, UnitTable.UnitName
FROM Origin
    LEFT OUTER JOIN (SELECT ID, CardID, Name FROM Cards WHERE Removed = 0) AS Cards1 ON Origin.CardID = Cards1.CardID
    LEFT OUTER JOIN (SELECT CardID, UserName FROM Users WHERE Removed = 0) AS Users1 ON Origin.PatrolMan = Users1.CardID
    LEFT OUTER JOIN OriginData ON Origin.OriginID = OriginData.OriginID
    LEFT OUTER JOIN CheckTable ON Origin.RouteID = CheckTable.RouteID AND OriginData.ItemID = CheckTable.CheckTableID
    LEFT OUTER JOIN ItemTable ON CheckTable.ItemID = ItemTable.ItemID
    LEFT OUTER JOIN RouteLogicItems ON ItemTable.ItemType = 1 AND Origin.RouteID = RouteLogicItems.RouteID AND OriginData.PatrolData = RouteLogicItems.RouteLogicItemID
    LEFT OUTER JOIN LogicTable ON RouteLogicItems.LogicID = LogicTable.LogicID
    LEFT OUTER JOIN RouteCheckItem ON Origin.RouteID = RouteCheckItem.RouteID AND Cards1.ID = RouteCheckItem.LocusID AND OriginData.ItemID = RouteCheckItem.ItemID
    LEFT OUTER JOIN RouteUnit ON RouteCheckItem.RouteID = RouteUnit.RouteID AND RouteCheckItem.RouteUnitID = RouteUnit.RouteUnitID
    LEFT OUTER JOIN UnitTable ON RouteUnit.UnitID = UnitTable.UnitID
WHERE Origin.RouteID = @RouteID AND Origin.[Time] BETWEEN @FromTime AND @ToTime
ORDER BY Origin.[Time], OriginData.ItemID
GO

-- Seed rows

-- Group 1 is the system group; operator 1 is the built-in administrator with every right.
INSERT INTO [ManageGroup] ([ManageGroupID], [ManageGroupName], [Description]) VALUES (1, 'Administrators', 'System group')
GO

-- PWD holds RijndaelCrypto.Encrypto(RijndaelCrypto.Encrypto("admin")).
INSERT INTO [Operator] ([ID], [Name], [PWD], [Mark], [ManageGroupID], [Download], [Upload], [Init], [AddUser], [ClearMeter],
    [ExportFile], [Plan], [CardManage], [EditCheckItem], [BaseData], [SystemSetting], [SetRoute], [SetTeam], [UpdateFinger])
VALUES (1, 'admin', 'fGp4tSSDKvkcY8n+np5SQC9kbjdIri3dWiXBziNyK7c=', '', 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1)
GO

-- Reserved rows 1 (lists skip ID 1 and the clear-data job keeps it); new rows start at 2.
INSERT INTO [Users] ([UserID], [UserName], [CardID], [TeamID], [Remark], [Orders], [Removed]) VALUES (1, 'System', '', 0, '', 0, 1)
GO

INSERT INTO [Cards] ([ID], [CardID], [Name], [Type], [Orders], [TeamID], [Removed], [Comments]) VALUES (1, '', 'System', NULL, 0, 0, 1, '')
GO

INSERT INTO [ItemType] ([ItemTypeID], [ItemTypeName]) VALUES (0, 'Numeric'), (1, 'Option')
GO

INSERT INTO [WorkDayList] ([WeekDay], [isWorkDay]) VALUES (0, 0), (1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 0)
GO

INSERT INTO [System] ([Permit], [Miss]) VALUES (0, 0)
GO

INSERT INTO [IDT] ([tid]) VALUES
(1),(2),(3),(4),(5),(6),(7),(8),(9),(10),(11),(12),(13),(14),(15),
(16),(17),(18),(19),(20),(21),(22),(23),(24),(25),(26),(27),(28),(29),(30),(31),
(32),(33),(34),(35),(36),(37),(38),(39),(40),(41),(42),(43),(44),(45),(46),(47),
(48),(49),(50),(51),(52),(53),(54),(55),(56),(57),(58),(59),(60),(61),(62),(63),
(64),(65),(66),(67),(68),(69),(70),(71),(72),(73),(74),(75),(76),(77),(78),(79),
(80),(81),(82),(83),(84),(85),(86),(87),(88),(89),(90),(91),(92),(93),(94),(95),
(96),(97),(98),(99),(100),(101),(102),(103),(104),(105),(106),(107),(108),(109),(110),(111),
(112),(113),(114),(115),(116),(117),(118),(119),(120),(121),(122),(123),(124),(125),(126),(127),
(128),(129),(130),(131),(132),(133),(134),(135),(136),(137),(138),(139),(140),(141),(142),(143),
(144),(145),(146),(147),(148),(149),(150),(151),(152),(153),(154),(155),(156),(157),(158),(159),
(160),(161),(162),(163),(164),(165),(166),(167),(168),(169),(170),(171),(172),(173),(174),(175),
(176),(177),(178),(179),(180),(181),(182),(183),(184),(185),(186),(187),(188),(189),(190),(191),
(192),(193),(194),(195),(196),(197),(198),(199),(200),(201),(202),(203),(204),(205),(206),(207),
(208),(209),(210),(211),(212),(213),(214),(215),(216),(217),(218),(219),(220),(221),(222),(223),
(224),(225),(226),(227),(228),(229),(230),(231),(232),(233),(234),(235),(236),(237),(238),(239),
(240),(241),(242),(243),(244),(245),(246),(247),(248),(249),(250),(251),(252),(253),(254),(255)
GO
