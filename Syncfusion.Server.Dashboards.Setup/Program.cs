/*
 * Sets up a new installation from name=value arguments laid over built-in defaults. Main checks
 * that an administrator password was given, then Install creates the PostgreSQL database and runs
 * Schema.sql in it. Install then adds the system settings rows, the administrator with its group
 * membership and a default category, and writes the configuration file with the encrypted
 * connection string. When StorageType is "1", WriteAzuriteSettings also writes the Azure Blob
 * settings file. The database must not already exist, because PostgreSQL rejects CREATE DATABASE
 * for an existing name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Npgsql;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;

namespace Syncfusion.Server.Dashboards.Setup
{
    /// <summary>
    /// Creates the web app's PostgreSQL database with its schema and settings, its first
    /// administrator and the configuration file in the app data folder, from name=value arguments.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Keys that begin with an uppercase letter become rows of the system settings table in
        /// Install; the lowercase ones only feed the connection and the administrator.
        /// </summary>
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "host", "127.0.0.1" }, { "port", "5432" }, { "database", "dashboards" }, { "user", "postgres" }, { "password", "" },
            { "admin", "admin" }, { "admin-email", "admin@localhost" }, { "admin-password", "" },
            { "BaseUrl", "http://127.0.0.1:8080" }, { "OrganizationName", "Dashboards" }, { "Language", "en-US" }, { "TimeZone", "Africa/Abidjan" },
            { "ActivationExpirationDays", "3" }, { "MailSettingsHost", "127.0.0.1" }, { "MailSettingsPort", "25" },
            { "MailSettingsAddress", "dashboards@localhost" }, { "MailSettingsSenderName", "Dashboards" }, { "StorageType", "0" }
        };

        public static int Main(string[] args)
        {
            var values = new Dictionary<string, string>(Defaults);
            // A limit of two keeps any later '=' in the value, so "password=a=b" gives "a=b". An
            // argument without '=' sets its name to an empty value.
            foreach (var arg in args.Select(a => a.Split(new[] { '=' }, 2)))
            {
                // Leading dashes are dropped, so "--port=5433" sets "port". A later argument
                // overrides an earlier one, and unknown names are kept but never read.
                values[arg[0].TrimStart('-')] = arg.Length > 1 ? arg[1] : string.Empty;
            }
            // The default admin-password is empty, so the only way past this check is an explicit
            // non-empty value.
            if (string.IsNullOrEmpty(values["admin-password"]))
            {
                Console.Error.WriteLine("usage: DashboardsSetup.exe admin-password=<password> [name=value ...] (names: " + string.Join(", ", Defaults.Keys) + ")");
                return 1;
            }
            Install(values);
            Console.WriteLine("Database " + values["database"] + " and " + new GlobalAppSettings().GetConfigFilePath() + ServerSetup.Configuration + " are ready; administrator: " + values["admin"]);
            return 0;
        }

        public static void Install(IDictionary<string, string> values)
        {
            // The target database does not exist yet, so the first connection goes to the server's
            // "postgres" database. A port that is not a number makes int.Parse throw.
            var server = new NpgsqlConnectionStringBuilder { Host = values["host"], Port = int.Parse(values["port"]), Username = values["user"], Password = values["password"], Database = "postgres" };
            // The name is pasted inside quotes into the CREATE DATABASE text, so only letters,
            // digits and underscores are accepted, and the first character must not be a digit.
            if (!Regex.IsMatch(values["database"], "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                throw new ArgumentException("Invalid database name: " + values["database"]);
            }
            using (var connection = new NpgsqlConnection(server.ConnectionString))
            {
                connection.Open();
                new NpgsqlCommand("CREATE DATABASE \"" + values["database"] + "\"", connection).ExecuteNonQuery();
            }
            // The same builder is pointed at the new database, so the schema, the rows and the
            // stored connection string all use it.
            server.Database = values["database"];
            var provider = new PostgreSqlDataProvider(server.ConnectionString);
            provider.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")), null);

            var builder = new PostgreSqlQueryBuilder();
            // Each uppercase default key becomes one row, holding either the argument's value or
            // the default, e.g. Language gives "en-US".
            foreach (var key in Defaults.Keys.Where(k => char.IsUpper(k[0])))
            {
                var setting = new Dictionary<string, object> { { "Key", key }, { "Value", values[key] } };
                provider.ExecuteNonQuery(builder.AddToTable("SyncDS_SystemSettings", setting.Keys), setting);
            }
            var user = new Dictionary<string, object>
            {
                { "UserName", values["admin"] }, { "DisplayName", values["admin"] }, { "Email", values["admin-email"] },
                { "Password", Convert.ToBase64String(new Cryptography().Encryption(values["admin-password"])) }
            };
            provider.ExecuteNonQuery(builder.AddToTable("SyncDS_User", user.Keys), user);
            // The insert returns no id, so the new user's Id is looked up by @UserName, which the
            // user dictionary binds. The user is then added to the group of id 1.
            provider.ExecuteNonQuery("INSERT INTO \"SyncDS_UserGroup\" (\"GroupId\", \"UserId\") SELECT 1, \"Id\" FROM \"SyncDS_User\" WHERE \"UserName\" = @UserName", user);

            // The category that uploads go to: the category manager is not in this code base.
            var category = new Dictionary<string, object> { { "Id", Guid.NewGuid() }, { "Name", "Default" }, { "ItemTypeId", (int)ItemType.Category }, { "UserName", values["admin"] } };
            // The admin's Id is found by the same lookup by user name and is used as both creator
            // and modifier.
            provider.ExecuteNonQuery("INSERT INTO \"SyncDS_Item\" (\"Id\", \"Name\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") SELECT @Id, @Name, @ItemTypeId, \"Id\", \"Id\" FROM \"SyncDS_User\" WHERE \"UserName\" = @UserName", category);

            var settings = new GlobalAppSettings();
            // An existing file is read so its other settings are kept; a missing or unreadable one
            // gives null and a fresh object. Only the organization name and the SQL configuration
            // are replaced.
            var configuration = new SystemSettingsSerializer().Deserialize(settings.GetConfigFilePath(false, true) + ServerSetup.Configuration) ?? new SystemSettings();
            configuration.OrganizationName = values["OrganizationName"];
            configuration.SqlConfiguration = new SqlConfiguration
            {
                ServerType = DatabaseType.PostgreSQL,
                DatabaseName = values["database"],
                ConnectionString = TokenCryptography.DoEncryption(server.ConnectionString, EncryptionKeyLength.Bit128)
            };
            new SystemSettingsSerializer().Serialize(configuration, settings.GetConfigFilePath(true) + ServerSetup.Configuration);
            // Only the exact value "1" writes the blob settings; any other value leaves the
            // storage on the file system.
            if (values["StorageType"] == "1")
            {
                WriteAzuriteSettings();
            }
        }

        /// <summary>
        /// Writes the Azure Blob storage settings (StorageType 1) for Azurite's blob service on
        /// 127.0.0.1:10000 and its development account, the items in the container "dashboards".
        /// </summary>
        public static void WriteAzuriteSettings()
        {
            var endpoint = "http://127.0.0.1:10000/devstoreaccount1";
            var azureBlob = new AzureBlobSettings
            {
                ConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;BlobEndpoint=" + endpoint + ";",
                ConnectionType = AzureBlobConnectionType.Http.ToString().ToLower(),
                AzureBlobStorageUri = endpoint,
                AzureBlobStorageContainerName = "dashboards"
            };
            // The settings file goes into the folder from GetConfigFilePath(true), the same folder
            // as the configuration file.
            using (var writer = new StreamWriter(new GlobalAppSettings().GetConfigFilePath(true) + GlobalAppSettings.AzureBlobSettingsFile))
            {
                new XmlSerializer(typeof(AzureBlobSettings)).Serialize(writer, azureBlob);
            }
        }
    }
}
