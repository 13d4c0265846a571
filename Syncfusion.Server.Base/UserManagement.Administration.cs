/*
 * Keeps the settings of the user directories (LDAP, Azure AD and an external database) as key and
 * value rows of the system settings table, and lists the users the licence counts. Every setting
 * is written through SaveSetting, which updates the row of the key or adds one, and read through
 * ReadSetting. Passwords and client keys go through Encrypt before saving and Decrypt after
 * reading; both pass null and empty strings through unchanged, so an unset secret stays unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.Server.Base.ActiveDirectory;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The users counted by the licence, and the user directories' settings (the secrets encrypted)
    /// in the system settings table.
    /// </summary>
    public partial class UserManagement
    {
        /// <summary>The users that are not deleted, active or not.</summary>
        public List<User> GetAllActiveInactiveUsers()
        {
            // Filters on IsDeleted only, so users of every status come back, unlike GetAllUsers,
            // which also asks for Status Active.
            return Select(UserTable, new Dictionary<string, object> { { "IsDeleted", false } }).Select(ToUser).ToList();
        }

        /// <summary>
        /// Saves six rows one after another, each its own query. The port and SSL flag are stored
        /// as text, which GetActiveDirectoryDetails reads back with Convert.ToInt32 and a
        /// comparison to bool.TrueString.
        /// </summary>
        public void SaveActiveDirectoryCredentials(ActiveDirectoryDetail detail)
        {
            SaveSetting(SystemSettingKey.LdapUrl, detail.LdapUrl);
            SaveSetting(SystemSettingKey.PortNo, detail.PortNo.ToString());
            SaveSetting(SystemSettingKey.ActiveDirectoryUserName, detail.UserName);
            SaveSetting(SystemSettingKey.ActiveDirectoryPassword, Encrypt(detail.Password));
            SaveSetting(SystemSettingKey.DistinguishedName, detail.DistinguishedName);
            SaveSetting(SystemSettingKey.EnableSsl, detail.EnableSsl.ToString());
        }

        /// <summary>The Azure AD application of the directory, or null when none is set.</summary>
        public AzureADDetail GetAzureADDetails()
        {
            // The tenant row alone decides whether a directory is set: without it the result is
            // null, even when the client id and key rows exist.
            var tenant = ReadSetting(SystemSettingKey.AzureADTenantName);
            return tenant == null ? null : new AzureADDetail
            {
                TenantName = tenant,
                ClientId = ReadSetting(SystemSettingKey.AzureADClientId),
                ClientKey = Decrypt(ReadSetting(SystemSettingKey.AzureADClientKey))
            };
        }

        public void SaveAzureADCredentials(AzureADDetail detail)
        {
            SaveSetting(SystemSettingKey.AzureADTenantName, detail.TenantName);
            SaveSetting(SystemSettingKey.AzureADClientId, detail.ClientId);
            SaveSetting(SystemSettingKey.AzureADClientKey, Encrypt(detail.ClientKey));
        }

        /// <summary>The connection of the external database directory, or null when none is set.</summary>
        public DatabaseConfiguration GetDatabaseDetails()
        {
            // The whole DbSettings, schema and status included, is kept as XML in one row; only
            // its connection is returned.
            var xml = ReadSetting(SystemSettingKey.DatabaseSettings);
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            var connection = ((DbSettings)SettingXml.Deserialize(typeof(DbSettings), xml)).Connection;
            connection.Password = Decrypt(connection.Password);
            return connection;
        }

        /// <summary>The directory settings to save: the connection with its password encrypted.</summary>
        public DbSettings DatabaseSettingsConfiguration(ImportUserQuerySchema schema, DatabaseConfiguration configuration, string activeStatus)
        {
            // Builds a new connection instead of changing the given one, so the caller's
            // configuration keeps its plain password while the copy holds the encrypted one.
            return new DbSettings
            {
                Connection = new DatabaseConfiguration
                {
                    DSN = configuration.DSN, ServerName = configuration.ServerName, DatabaseName = configuration.DatabaseName, Port = configuration.Port,
                    UserName = configuration.UserName, Password = Encrypt(configuration.Password), AuthenticationType = configuration.AuthenticationType
                },
                Schema = schema,
                ActiveStatus = activeStatus
            };
        }

        /// <summary>Saves the settings when the database has the user table and columns of their schema.</summary>
        public bool SaveDatabaseSettings(DbSettings settings)
        {
            // The test carries only the DSN, user name and decrypted password, so the settings'
            // password must already be encrypted, as DatabaseSettingsConfiguration leaves it.
            var connection = new DatabaseConfiguration { DSN = settings.Connection.DSN, UserName = settings.Connection.UserName, Password = Decrypt(settings.Connection.Password) };
            // The && short-circuits: when the connection test fails, nothing is saved and the
            // result is false.
            return new ImportUsersFromDatabase().TestDatabaseConnection(connection, settings.Schema).Success
                && SaveSetting(SystemSettingKey.DatabaseSettings, SettingXml.Serialize(settings));
        }

        private static string Encrypt(string value)
        {
            // Uses the fixed 128-bit key length, which Decrypt must match for the stored values to
            // read back.
            return string.IsNullOrEmpty(value) ? value : TokenCryptography.DoEncryption(value, EncryptionKeyLength.Bit128);
        }

        private static string Decrypt(string value)
        {
            return string.IsNullOrEmpty(value) ? value : new TokenCryptography().Decrypt(value, EncryptionKeyLength.Bit128);
        }

        /// <summary>
        /// Reads the whole settings table on each call and takes the first row whose Key equals the
        /// enum's name; a missing key gives null.
        /// </summary>
        private static string ReadSetting(SystemSettingKey key)
        {
            var row = new GlobalAppSettings().GetSystemSettings().DataTable.AsEnumerable().FirstOrDefault(r => r.Field<string>("Key") == key.ToString());
            return row == null ? null : row.Field<string>("Value");
        }

        /// <summary>
        /// Upsert by key: the existence check and the write are separate queries, and the result is
        /// the update's or the insert's.
        /// </summary>
        private static bool SaveSetting(SystemSettingKey key, string value)
        {
            var systemManagement = new SystemManagement();
            return systemManagement.IsSystemSettingsExists(key.ToString())
                ? systemManagement.UpdateSystemSetting(value, key.ToString())
                : systemManagement.AddSystemSetting(key.ToString(), value);
        }
    }
}
