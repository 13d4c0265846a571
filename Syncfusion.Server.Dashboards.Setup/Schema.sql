-- The web app's tables (PostgreSQL). Table and column names are the ones of DBSchema.xml.
CREATE TABLE "SyncDS_User" (
    "Id" SERIAL PRIMARY KEY,
    "UserName" VARCHAR(100) NOT NULL UNIQUE,
    "FirstName" VARCHAR(255),
    "LastName" VARCHAR(255),
    "DisplayName" VARCHAR(512),
    "Email" VARCHAR(255),
    "Password" VARCHAR(1024),
    "Status" INT NOT NULL DEFAULT 1,                 -- 1 active, 2 pending activation
    "IsDeleted" BOOLEAN NOT NULL DEFAULT FALSE,
    "DirectoryTypeId" INT NOT NULL DEFAULT 0,        -- 0 server, 1 Active Directory, 2 Azure AD
    "AzureADObjectId" UUID,
    "ActivationCode" VARCHAR(255),
    "ActivationExpirationDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'),
    "ResetPasswordCode" VARCHAR(255),
    "LastLogin" TIMESTAMP,
    "ModifiedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));

CREATE TABLE "SyncDS_UserPreference" (
    "Id" SERIAL PRIMARY KEY,
    "UserId" INT NOT NULL UNIQUE REFERENCES "SyncDS_User" ("Id"),
    "Language" TEXT,
    "TimeZone" VARCHAR(100),
    "ModifiedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));

CREATE TABLE "SyncDS_UserToken" (
    "Id" SERIAL PRIMARY KEY,
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "IpAddress" VARCHAR(100),
    "Token" VARCHAR(4000),
    "CreatedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));

CREATE TABLE "SyncDS_Group" (
    "Id" SERIAL PRIMARY KEY,
    "Name" VARCHAR(255) NOT NULL,
    "IsActive" BOOLEAN NOT NULL DEFAULT TRUE);

CREATE TABLE "SyncDS_UserGroup" (
    "Id" SERIAL PRIMARY KEY,
    "GroupId" INT NOT NULL REFERENCES "SyncDS_Group" ("Id"),
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"));

CREATE TABLE "SyncDS_SystemSettings" (
    "Id" SERIAL PRIMARY KEY,
    "Key" VARCHAR(255) NOT NULL UNIQUE,
    "Value" TEXT,
    "ModifiedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));

-- Group 1: its members are the administrators.
INSERT INTO "SyncDS_Group" ("Name") VALUES ('System Administrator');

-- Administration settings: the values the settings pages read and save, beside the ones the setup
-- command writes. The notification settings are XML, written when first saved.
INSERT INTO "SyncDS_SystemSettings" ("Key", "Value") VALUES
    ('LoginLogo', ''), ('MainScreenLogo', ''), ('FavIcon', ''), ('WelcomeNoteText', ''),
    ('DateFormat', 'MM/dd/yyyy'), ('TimeFormat', 'False'), ('InstallationFolder', 'Dashboards'),
    ('CopyrightInformation', ''), ('IsEnableCopyrightInfo', 'False'), ('IsEnablePoweredBySyncfusion', 'False'),
    ('IsSecureConnection', 'False'), ('ActivationType', '0'), ('IsMarkItemsPublic', 'False'),
    ('MailSettingsUserName', ''), ('MailSettingsPassword', ''), ('MailSettingsAuthType', '0'),
    ('MailSettingsIsSecureAuthentication', 'False'), ('DefaultNotificationSettings', NULL), ('NotificationAdministration', NULL)
ON CONFLICT ("Key") DO NOTHING;

-- Items: dashboards, widgets, data sources and categories.
-- An item's files are kept under the app data folder's Items/<Id>/<VersionNumber>/.
CREATE TABLE "SyncDS_Item" (
    "Id" UUID PRIMARY KEY,
    "Name" VARCHAR(255) NOT NULL,
    "ItemTypeId" INT NOT NULL,                       -- ItemType: 1 category, 2 dashboard, 4 data source, 5 widget, ...
    "ParentId" UUID REFERENCES "SyncDS_Item" ("Id"), -- a dashboard's category; a tab's multi-tab dashboard
    "Description" TEXT,
    "Extension" VARCHAR(20),
    "IsPublic" BOOLEAN NOT NULL DEFAULT FALSE,
    "IsActive" BOOLEAN NOT NULL DEFAULT TRUE,
    "CreatedById" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "ModifiedById" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "CreatedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'),
    "ModifiedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));

CREATE TABLE "SyncDS_ItemVersion" (
    "Id" SERIAL PRIMARY KEY,
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    "VersionNumber" INT NOT NULL,
    "FileName" VARCHAR(300) NOT NULL,                -- the item's name and extension at that version
    "Comment" TEXT,
    "CreatedById" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "CreatedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'),
    UNIQUE ("ItemId", "VersionNumber"));

CREATE TABLE "SyncDS_FavoriteItem" (
    "Id" SERIAL PRIMARY KEY,
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    UNIQUE ("UserId", "ItemId"));

-- A dashboard's data source (by its name in the dashboard file) mapped to a shared data source item.
CREATE TABLE "SyncDS_DashboardDataSource" (
    "Id" SERIAL PRIMARY KEY,
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    "Name" VARCHAR(255) NOT NULL,
    "DataSourceId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    UNIQUE ("ItemId", "Name"));

-- Permissions. An entity (PermissionEntity) names the type of the items it grants on; a user's or
-- group's row grants access modes (PermissionAccess flags: 1 read, 2 write, 4 delete, 8 download,
-- 16 add) on one item, on the items of one category or multi-tab dashboard (ItemId is that
-- parent), or, with no ItemId, on every item of the entity's type. EntityType 1: item level.
CREATE TABLE "SyncDS_PermissionEntity" (
    "Id" INT PRIMARY KEY,
    "Name" VARCHAR(255) NOT NULL,
    "EntityType" INT NOT NULL,
    "ItemTypeId" INT);

CREATE TABLE "SyncDS_PermissionAccess" (
    "Id" SERIAL PRIMARY KEY,
    "PermissionEntityId" INT NOT NULL REFERENCES "SyncDS_PermissionEntity" ("Id"),
    "AccessId" INT NOT NULL,
    "Name" VARCHAR(255) NOT NULL);

CREATE TABLE "SyncDS_UserPermission" (
    "Id" SERIAL PRIMARY KEY,
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "PermissionEntityId" INT NOT NULL REFERENCES "SyncDS_PermissionEntity" ("Id"),
    "PermissionAccess" INT NOT NULL,
    "ItemId" UUID);

CREATE TABLE "SyncDS_GroupPermission" (
    "Id" SERIAL PRIMARY KEY,
    "GroupId" INT NOT NULL REFERENCES "SyncDS_Group" ("Id"),
    "PermissionEntityId" INT NOT NULL REFERENCES "SyncDS_PermissionEntity" ("Id"),
    "PermissionAccess" INT NOT NULL,
    "ItemId" UUID);

INSERT INTO "SyncDS_PermissionEntity" ("Id", "Name", "EntityType", "ItemTypeId") VALUES
    (1, 'Dashboard', 1, 2), (2, 'Data Source', 1, 4), (3, 'Widget', 1, 5), (4, 'Item View', 1, NULL),
    (5, 'Report', 1, 3), (6, 'Report Category', 1, 1), (7, 'Cube', 1, 6), (8, 'KPI', 1, 7), (9, 'KPI Category', 1, 8);

INSERT INTO "SyncDS_PermissionAccess" ("PermissionEntityId", "AccessId", "Name")
    SELECT e."Id", a."AccessId", a."Name" FROM "SyncDS_PermissionEntity" e,
    (VALUES (1, 'Read'), (3, 'Read, Write'), (7, 'Read, Write, Delete'), (9, 'Read, Download'),
            (11, 'Read, Write, Download'), (15, 'Read, Write, Delete, Download'), (16, 'Add')) AS a ("AccessId", "Name")
    ORDER BY e."Id", a."AccessId";

-- Homepages: a user's homepages. ItemInfo holds the layout and the pinned items as XML,
-- <HomepageInfo Layout="11"><Column><Item DashboardId=".." TabId=".." /></Column><Column /></HomepageInfo>:
-- one Column per digit of Layout; an Item has the WidgetId, DashboardId, TabId, WidgetName and
-- QueryString it was pinned with.
CREATE TABLE "SyncDS_Homepage" (
    "Id" UUID PRIMARY KEY,
    "Name" VARCHAR(255) NOT NULL,
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "ItemInfo" TEXT NOT NULL,
    "HomepageType" VARCHAR(50) NOT NULL,             -- the ItemType it was made for: Dashboard or Widget
    "IsDefaultHomepage" BOOLEAN NOT NULL DEFAULT FALSE);

-- Item operations: clones, saved views of dashboards, watches and the items' activity logs.
-- A clone is an item of its own (name, category, rights) that shows its source's versions and files:
-- CloneItemId is that source.
ALTER TABLE "SyncDS_Item" ADD COLUMN "CloneItemId" UUID REFERENCES "SyncDS_Item" ("Id");

-- A user's saved view (filter state) of a dashboard, or of one tab (ChildItemId) of a multi-tab
-- dashboard (ItemId). Its creator sees it; so do the users and groups holding an Item View (4)
-- permission row whose ItemId is the view's Id, and everyone when it is public.
CREATE TABLE "SyncDS_ItemView" (
    "Id" UUID PRIMARY KEY,
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    "ChildItemId" UUID REFERENCES "SyncDS_Item" ("Id"),
    "Name" VARCHAR(255) NOT NULL,
    "QueryString" TEXT,
    "IsPublic" BOOLEAN NOT NULL DEFAULT FALSE,
    "IsActive" BOOLEAN NOT NULL DEFAULT TRUE,
    "CreatedById" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "ModifiedById" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "CreatedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'),
    "ModifiedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));

-- Whether a user watches an item (for the notifications of its comments); written by the API
-- service's /api/items/watch and /api/items/un-watch.
CREATE TABLE "SyncDS_ItemWatch" (
    "Id" SERIAL PRIMARY KEY,
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "IsWatched" BOOLEAN NOT NULL,
    "ModifiedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'),
    UNIQUE ("ItemId", "UserId"));

-- What was done to an item, by whom: ItemLogTypeId is an ItemLogType (1 added, 2 new version,
-- 3 copied, 4 cloned, 5 moved, 6 deleted, 7 made public, 8 made private, 9 rolled back).
CREATE TABLE "SyncDS_ItemLog" (
    "Id" SERIAL PRIMARY KEY,
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    "ItemLogTypeId" INT NOT NULL,
    "Detail" TEXT,
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "CreatedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));

-- Viewing items: the comments, written by the API service's comment operations.
-- A comment is on the item ItemId (a dashboard or tab, or a widget item), or on one of that
-- dashboard's widgets (WidgetId); ItemTypeId tells which (2 dashboard, 5 widget). A reply has its
-- parent comment (ParentId); a deleted comment is kept inactive.
CREATE TABLE "SyncDS_Comment" (
    "Id" SERIAL PRIMARY KEY,
    "Comment" TEXT NOT NULL,
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    "WidgetId" UUID,
    "ItemTypeId" INT NOT NULL,
    "ParentId" INT REFERENCES "SyncDS_Comment" ("Id"),
    "CreatedById" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "ModifiedById" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "CreatedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'),
    "ModifiedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'),
    "IsActive" BOOLEAN NOT NULL DEFAULT TRUE);

-- Comments: the users a comment mentions (a mentioned group's members, each), and the
-- users' notifications of comments, both written by the API service's comment operations. A
-- notification is of a comment on an item the user watches, or mentioning the user (IsMention);
-- ItemId and ItemTypeId are the item whose page shows the comment (a dashboard, or a widget item;
-- of a clone, its source), Url the address of the page the comment was written on.
CREATE TABLE "SyncDS_CommentMention" (
    "Id" SERIAL PRIMARY KEY,
    "CommentId" INT NOT NULL REFERENCES "SyncDS_Comment" ("Id"),
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"));

CREATE TABLE "SyncDS_CommentLog" (
    "Id" SERIAL PRIMARY KEY,
    "CommentId" INT NOT NULL REFERENCES "SyncDS_Comment" ("Id"),
    "UserId" INT NOT NULL REFERENCES "SyncDS_User" ("Id"),
    "ItemId" UUID NOT NULL REFERENCES "SyncDS_Item" ("Id"),
    "ItemTypeId" INT NOT NULL,
    "Url" TEXT,
    "IsMention" BOOLEAN NOT NULL,
    "IsRead" BOOLEAN NOT NULL DEFAULT FALSE,
    "CreatedDate" TIMESTAMP NOT NULL DEFAULT (NOW() AT TIME ZONE 'utc'));
