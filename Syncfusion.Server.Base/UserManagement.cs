/*
 * Reads and writes the user, user preference and user token tables through a query builder and
 * data provider, either passed in or taken from GlobalAppSettings. The queries go through three
 * helpers: Select returns the rows equal on each given column, Execute inserts one row, and Update
 * sets columns on the rows matching one integer key column and tells whether any row changed. The
 * lookups turn the first matching row into a User through ToUser, which decrypts the stored
 * password, and give null or 0 when no row matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Syncfusion.Server.Base.ActiveDirectory;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;

namespace Syncfusion.Server.Base
{
    public partial interface IUserManagement
    {
        User FindUserByUserName(string userName);

        int GetUserId(string userName);

        UserPreference GetUserPreferenceDetails(int userId);
    }

    /// <summary>
    /// The users, their preferences and sign-in tokens, in the server's database.
    /// </summary>
    public partial class UserManagement : IUserManagement
    {
        private const string UserTable = "SyncDS_User";
        private const string UserPreferenceTable = "SyncDS_UserPreference";
        private const string UserTokenTable = "SyncDS_UserToken";
        /// <summary>
        /// Values of the DirectoryTypeId column that IsADUser and IsAzureADUser compare with;
        /// DirectoryType gives 0 for a missing user, which matches neither.
        /// </summary>
        private const int ActiveDirectoryUser = 1;
        private const int AzureADUser = 2;

        private readonly IQueryBuilder _queryBuilder;
        private readonly IDataProvider _dataProvider;

        public UserManagement()
            : this(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider)
        {
        }

        public UserManagement(IQueryBuilder queryBuilder, IDataProvider dataProvider)
        {
            _queryBuilder = queryBuilder;
            _dataProvider = dataProvider;
        }

        public User FindUserByUserId(int userId)
        {
            return FindUser("Id", userId);
        }

        public User FindUserByUserName(string userName)
        {
            return FindUser("UserName", userName);
        }

        public User FindUserByEmail(string email)
        {
            return FindUser("Email", email);
        }

        public User FindUserByActivationCode(string activationCode, int userId)
        {
            // Both the code and the id must match, so a code given to another user finds nothing.
            var rows = Select(UserTable, new Dictionary<string, object> { { "ActivationCode", activationCode }, { "Id", userId } });
            return rows.Count == 0 ? null : ToUser(rows[0]);
        }

        public int GetUserId(string userName)
        {
            var user = FindUserByUserName(userName);
            // Gives 0 when no user has the name.
            return user == null ? 0 : user.UserId;
        }

        public int GetUserIdFromAzureAD(Guid objectId)
        {
            var rows = Select(UserTable, new Dictionary<string, object> { { "AzureADObjectId", objectId } });
            // When several rows share the object id, the id of the first is returned.
            return rows.Count == 0 ? 0 : Convert.ToInt32(rows[0]["Id"]);
        }

        public bool IsADUser(int userId)
        {
            return DirectoryType(userId) == ActiveDirectoryUser;
        }

        public bool IsAzureADUser(int userId)
        {
            return DirectoryType(userId) == AzureADUser;
        }

        public bool IsValidEmail(string email)
        {
            return new GlobalAppSettings().IsEmail(email);
        }

        /// <summary>The LDAP server of the directory users and its account, or null when none is set.</summary>
        public ActiveDirectoryDetail GetActiveDirectoryDetails()
        {
            // Loads every setting row into a dictionary keyed by Key; ToDictionary throws when two
            // rows share a key.
            var settings = new GlobalAppSettings().GetSystemSettings().DataTable.AsEnumerable()
                .ToDictionary(r => r.Field<string>("Key"), r => r.Field<string>("Value"));
            Func<SystemSettingKey, string> value = key => settings.ContainsKey(key.ToString()) ? settings[key.ToString()] : null;
            // Needs both the LdapUrl and PortNo rows. Other missing values come back null, and
            // EnableSsl is true only for the text "True", which bool.ToString writes in
            // SaveActiveDirectoryCredentials.
            return settings.ContainsKey("LdapUrl") && settings.ContainsKey("PortNo")
                ? new ActiveDirectoryDetail
                {
                    LdapUrl = settings["LdapUrl"], PortNo = Convert.ToInt32(settings["PortNo"]),
                    UserName = value(SystemSettingKey.ActiveDirectoryUserName), Password = Decrypt(value(SystemSettingKey.ActiveDirectoryPassword)),
                    DistinguishedName = value(SystemSettingKey.DistinguishedName), EnableSsl = value(SystemSettingKey.EnableSsl) == bool.TrueString
                }
                : null;
        }

        public void AddUserToken(int userId, string ipAddress, string token)
        {
            // Inserts a new row on every call; the user's earlier tokens stay in place.
            Execute(UserTokenTable, new Dictionary<string, object> { { "UserId", userId }, { "IpAddress", ipAddress }, { "Token", token }, { "CreatedDate", DateTime.UtcNow } });
        }

        public void UpdateLoginTime(int userId, DateTime loginTime)
        {
            Update(UserTable, new Dictionary<string, object> { { "LastLogin", loginTime } }, "Id", userId);
        }

        public bool UpdateUserProfileDetails(List<UpdateColumn> columns, int userId)
        {
            // Each UpdateColumn becomes one column to set; two with the same ColumnName make
            // ToDictionary throw. False when no user has the id.
            return Update(UserTable, columns.ToDictionary(c => c.ColumnName, c => c.Value), "Id", userId);
        }

        /// <summary>Gives the user a new reset code, valid for the activation expiry days.</summary>
        public DataResponse SetResetPasswordForUser(int userId)
        {
            var code = GenerateRandomCode(12);
            // Without loaded system settings the expiry adds zero days, so the expiry date is the
            // current time.
            var days = GlobalAppSettings.SystemSettings == null ? 0 : GlobalAppSettings.SystemSettings.ActivationExpirationDays;
            var updated = Update(UserTable, new Dictionary<string, object>
            {
                { "ResetPasswordCode", code },
                { "ActivationExpirationDate", DateTime.UtcNow.AddDays(days) }
            }, "Id", userId);
            // The code is returned even when no row changed, so Success has to be checked before
            // the code is used.
            return new DataResponse { Success = updated, Value = code };
        }

        /// <summary>Sets the first password (already encrypted) and makes the account active.</summary>
        public bool ActivateUser(int userId, string password)
        {
            return Update(UserTable, new Dictionary<string, object>
            {
                { "Password", password },
                { "Status", (int)UserStatus.Active },
                { "ModifiedDate", DateTime.UtcNow }
            }, "Id", userId);
        }

        public string GenerateRandomCode(int length)
        {
            const string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            // Each random byte picks a character by its remainder modulo 62; for example, byte 65
            // gives index 3, which is 'D'.
            return new string(bytes.Select(b => characters[b % characters.Length]).ToArray());
        }

        /// <summary>The user's language choice; without one, a choice older than any system setting.</summary>
        public UserPreference GetUserPreferenceDetails(int userId)
        {
            var rows = Select(UserPreferenceTable, new Dictionary<string, object> { { "UserId", userId } });
            var language = rows.Count == 0 ? null : rows[0].Field<string>("Language");
            // With no saved language the modified date is DateTime.MinValue, so the system
            // language's date, stamped by UpdateModifiedDate, is always newer and wins.
            return new UserPreference
            {
                LanguageSettings = string.IsNullOrEmpty(language)
                    ? new LanguageSettings { ModifiedDate = DateTime.MinValue }
                    : LanguageSettingSerializer.LanguageSettingsXmlDeserializer(language),
                TimeZone = rows.Count == 0 ? null : rows[0].Field<string>("TimeZone")
            };
        }

        public void UpdateUserPreferenceDetails(List<UpdateColumn> columns, int userId)
        {
            // Makes sure a row exists first, since Update only changes existing rows; the insert
            // holds just the user id, and the update fills the columns.
            if (Select(UserPreferenceTable, new Dictionary<string, object> { { "UserId", userId } }).Count == 0)
            {
                Execute(UserPreferenceTable, new Dictionary<string, object> { { "UserId", userId } });
            }
            Update(UserPreferenceTable, columns.ToDictionary(c => c.ColumnName, c => c.Value), "UserId", userId);
        }

        public void UpdateUserLanguagePreference(string language, int userId)
        {
            // The column names come from GlobalAppSettings.DBColumns instead of being written out
            // here.
            var columns = GlobalAppSettings.DBColumns.DB_UserPreference;
            UpdateUserPreferenceDetails(new List<UpdateColumn>
            {
                new UpdateColumn { ColumnName = columns.Language, Value = LanguageSettingSerializer.LanguageSettingsXmlSerializer(new LanguageSettings { Language = language, ModifiedDate = DateTime.UtcNow }) },
                new UpdateColumn { ColumnName = columns.ModifiedDate, Value = DateTime.UtcNow }
            }, userId);
        }

        private User FindUser(string column, object value)
        {
            // Matches on one column and takes the first row; if several match, the database's row
            // order decides which one.
            var rows = Select(UserTable, new Dictionary<string, object> { { column, value } });
            return rows.Count == 0 ? null : ToUser(rows[0]);
        }

        private int DirectoryType(int userId)
        {
            var rows = Select(UserTable, new Dictionary<string, object> { { "Id", userId } });
            return rows.Count == 0 ? 0 : Convert.ToInt32(rows[0]["DirectoryTypeId"]);
        }

        private static User ToUser(DataRow row)
        {
            // A null or empty stored password becomes null without being decrypted.
            var password = row.Field<string>("Password");
            return new User
            {
                UserId = Convert.ToInt32(row["Id"]),
                UserName = row.Field<string>("UserName"),
                FirstName = row.Field<string>("FirstName"),
                LastName = row.Field<string>("LastName"),
                DisplayName = row.Field<string>("DisplayName"),
                Email = row.Field<string>("Email"),
                Password = string.IsNullOrEmpty(password) ? null : new Cryptography().Decryption(password),
                Status = (UserStatus)Convert.ToInt32(row["Status"]),
                IsDeleted = row.Field<bool>("IsDeleted"),
                ActivationExpirationDate = row.Field<DateTime>("ActivationExpirationDate"),
                ResetPasswordCode = row.Field<string>("ResetPasswordCode")
            };
        }

        private List<DataRow> Select(string table, Dictionary<string, object> where)
        {
            // Each key of the where dictionary becomes an equality condition, with its value
            // passed as the parameter of the same name.
            var result = _dataProvider.ExecuteReaderQuery(_queryBuilder.SelectAllRecordsFromTable(table, where.Keys), where);
            return result.DataTable.AsEnumerable().ToList();
        }

        private void Execute(string table, Dictionary<string, object> values)
        {
            _dataProvider.ExecuteNonQuery(_queryBuilder.AddToTable(table, values.Keys), values);
        }

        private bool Update(string table, Dictionary<string, object> values, string keyColumn, int key)
        {
            // The key column is added after the values, so it must not also be one of the columns
            // to set, or the dictionary's Add throws.
            var parameters = new Dictionary<string, object>(values) { { keyColumn, key } };
            var result = _dataProvider.ExecuteNonQuery(_queryBuilder.UpdateRowInTable(table, values.Keys, new[] { keyColumn }), parameters);
            // ReturnValue is read as the count of changed rows; anything above zero is success.
            return Convert.ToInt32(result.ReturnValue) > 0;
        }
    }
}
