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
