/*
 * Opens the product's PostgreSQL database, loads the settings stored there, and offers helpers
 * that use them: an administrator check, an e-mail shape check, the session time zone, template
 * paths and SMTP mail. The instance methods query through the static QueryBuilder and
 * DataProvider, which LoadDatabaseSettings sets, so they need those set first; SendCustomMail and
 * SetTimeZone also read the loaded SystemSettings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Web;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The database, the settings kept in it, the e-mail and the session time zone.
    /// </summary>
    public partial class GlobalAppSettings
    {
        /// <summary>
        /// Rows are key/value pairs, read through the Key and Value columns in
        /// LoadDatabaseSettings.
        /// </summary>
        private const string SystemSettingsTable = "SyncDS_SystemSettings";
        internal const int AdministratorGroupId = 1;

        /// <summary>
        /// Null until set; the query methods here throw if called before then.
        /// </summary>
        public static IQueryBuilder QueryBuilder { get; set; }

        public static IDataProvider DataProvider { get; set; }

        /// <summary>The rows of the system settings table.</summary>
        public Result GetSystemSettings()
        {
            return DataProvider.ExecuteReaderQuery(QueryBuilder.SelectAllRecordsFromTable(SystemSettingsTable, null), null);
        }

        /// <summary>Whether the user is in the System Administrator group.</summary>
        public bool IsAdmin(int userId)
        {
            var result = DataProvider.ExecuteScalarQuery(
                "SELECT COUNT(*) FROM \"SyncDS_UserGroup\" WHERE \"UserId\" = @UserId AND \"GroupId\" = @GroupId",
                new Dictionary<string, object> { { "UserId", userId }, { "GroupId", AdministratorGroupId } });
            // A null ReturnValue converts to 0 and reads as not admin; duplicate membership rows
            // still count as admin.
            return Convert.ToInt32(result.ReturnValue) > 0;
        }

        public bool IsEmail(string value)
        {
            // Needs exactly one @ with non-empty, space-free text on both sides: "a@b" passes,
            // "a@b@c" and "a b@c" fail, and null is false.
            return value != null && Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+$");
        }

        /// <summary>Keeps in the session the user's time zone, else the server's.</summary>
        public void SetTimeZone(int userId)
        {
            // A userId of 0 or less skips the preference lookup.
            var timeZone = userId > 0 ? new UserManagement().GetUserPreferenceDetails(userId).TimeZone : null;
            // Falls back from the user's zone to the settings' zone to the server's local zone id;
            // needs a current request with session state.
            HttpContext.Current.Session["TimeZone"] = timeZone ?? SystemSettings.TimeZone ?? TimeZoneInfo.Local.Id;
        }

        public string GetEmailTemplatesPath(EmailTemplatePath template)
        {
            // For PermissionAssignedTemplate this gives the app base folder plus
            // EmailTemplates\PermissionAssignedTemplate.html; the file's existence is not checked.
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates", template + ".html");
        }

        /// <summary>Sends an HTML mail through the SMTP server of the settings.</summary>
        public void SendCustomMail(string toAddress, string body, string subject)
        {
            var settings = SystemSettings;
            using (var client = new SmtpClient(settings.MailSettingsHost, settings.MailSettingsPort) { EnableSsl = settings.MailSettingsIsSecureAuthentication })
            using (var message = new MailMessage(new MailAddress(settings.MailSettingsAddress, settings.MailSettingsSenderName), new MailAddress(toAddress)) { Subject = subject, Body = body, IsBodyHtml = true })
            {
                // With no user name the mail is sent without credentials.
                if (!string.IsNullOrEmpty(settings.MailSettingsUserName))
                {
                    client.Credentials = new NetworkCredential(settings.MailSettingsUserName, new TokenCryptography().Decrypt(settings.MailSettingsPassword, EncryptionKeyLength.Bit128));
                }
                // Sends synchronously; SMTP errors are not caught here and reach the caller.
                client.Send(message);
            }
        }

        /// <summary>
        /// With a PostgreSQL database in the configuration, opens it and puts the values of its
        /// system settings table into <see cref="SystemSettings" /> (each key is the property's name).
        /// </summary>
        private static void LoadDatabaseSettings()
        {
            var sql = SystemSettings == null ? null : SystemSettings.SqlConfiguration;
            // Any other database type, or a blank connection string, leaves the providers and
            // settings untouched.
            if (sql == null || sql.ServerType != DatabaseType.PostgreSQL || string.IsNullOrWhiteSpace(sql.ConnectionString))
            {
                return;
            }
            // Set before the query below, because GetSystemSettings reads these static properties.
            QueryBuilder = new PostgreSqlQueryBuilder();
            // The stored connection string uses the 128-bit key length; this decryption is outside
            // the try, so its failure reaches the caller.
            DataProvider = new PostgreSqlDataProvider(new TokenCryptography().Decrypt(sql.ConnectionString, EncryptionKeyLength.Bit128));
            try
            {
                // Starts from an empty instance so a missing or empty license key leaves it in
                // place.
                LicenseSettings = new LicenseSettings();
                // A null DataTable throws inside the try and is logged.
                foreach (var row in new GlobalAppSettings().GetSystemSettings().DataTable.AsEnumerable())
                {
                    // Keys match property names exactly; unknown keys give null and are skipped.
                    var property = typeof(SystemSettings).GetProperty(row.Field<string>("Key"));
                    // Null values are skipped, keeping what the configuration file set; enums
                    // parse from their number, strings, numbers and bools go through
                    // Convert.ChangeType, and class values are XML, with an empty string giving
                    // null.
                    var value = row.Field<string>("Value");
                    if (row.Field<string>("Key") == SystemSettingKey.LicenseSettings.ToString() && !string.IsNullOrEmpty(value))
                    {
                        LicenseSettings = (LicenseSettings)SettingXml.Deserialize(typeof(LicenseSettings), value);
                    }
                    else if (property != null && property.CanWrite && value != null)
                    {
                        // Enums are kept as their number, classes (the notification settings) as XML.
                        property.SetValue(SystemSettings, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, value)
                            : property.PropertyType != typeof(string) && property.PropertyType.IsClass ? (value.Length == 0 ? null : SettingXml.Deserialize(property.PropertyType, value))
                            : Convert.ChangeType(value, property.PropertyType));
                    }
                }
            }
            catch (Exception exception)
            {
                // Logged, not rethrown: rows applied before the failure stay, later ones are
                // unread.
                Logger.LogExtension.LogError("The system settings could not be read from the database", exception, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
