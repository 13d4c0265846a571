/*
 * Drives the admin pages that test, save and schedule three user directories: an LDAP directory,
 * Azure AD, and an external user database reached through a data source name. The tests run
 * against services the test environment provides. Each test first tries wrong credentials and
 * checks that the system setting stays unset. It then tries the right ones and checks what was
 * stored. Finally it saves a synchronisation schedule through Schedule, which reads the schedule
 * back and compares its next run with a date counted from Today.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>
    /// The user directories and their synchronisation schedules, run in the hosted app against
    /// slapd, the Azure AD directory stand-in and MariaDB as .ci/run sets them up.
    /// </summary>
    [Collection("web app")]
    public class UserDirectoriesTests
    {
        /// <summary>
        /// Used both for the test-connection form and for the saved settings, and compared with the
        /// stored LdapUrl setting.
        /// </summary>
        private const string LdapUrl = "ldap://127.0.0.1/dc=example,dc=com";
        private const string BindAccount = "cn=admin,dc=example,dc=com";
        /// <summary>
        /// Captured once, when the type is initialised; every expected next run is counted from
        /// this date and the schedule's 00:00 start.
        /// </summary>
        private static readonly DateTime Today = DateTime.UtcNow.Date;
        private readonly WebAppFixture _app;

        public UserDirectoriesTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>Saves a schedule starting today at midnight (in the session's zone, the setup's UTC+0) and reads it back; checks its next run.</summary>
        private void Schedule(HttpClient admin, string page, string update, string info, DateTime nextRun, object recurrence)
        {
            // The settings page must render its schedule element before the schedule is posted.
            Assert.Contains("id=\"schedule\"", Text(_app.Get("/administration/user-directory-settings/" + page, admin)));
            // FromObject accepts both the anonymous objects and the JObject the tests pass, so
            // IsEnabled and StartDate can be added to either.
            var item = JObject.FromObject(recurrence);
            item.Add("IsEnabled", true);
            item.Add("StartDate", "00:00");
            // The item is posted as JSON under ScheduleItem. The save reply's nextSchedule string
            // is kept, to be compared with the read-back schedule.
            var saved = Json(Post(admin, "/administration/" + update, "scheduleSettingsData=" + JsonConvert.SerializeObject(new { ScheduleItem = item })));
            var schedule = Json(Post(admin, "/administration/" + info))["schedule"];
            Assert.Equal((string)item["RecurrenceType"], (string)schedule["RecurrenceType"]);
            Assert.True((bool)schedule["IsEnabled"]);
            // An exact match, so the app's next run must be midnight of the expected day.
            Assert.Equal(nextRun, (DateTime)schedule["NextSchedule"]);
            Assert.Equal((string)saved["nextSchedule"], (string)schedule["NextScheduleString"]);
        }

        [Fact]
        public void ActiveDirectoryIsTestedSavedSignsItsUsersInAndIsScheduled()
        {
            var admin = _app.Admin("admin15");
            // Builds the test-connection form fields for the bind account with the given password.
            Func<string, string[]> account = password => new[] { "userName=" + BindAccount, "password=" + password, "ldapUrl=" + LdapUrl, "portNo=389" };
            Assert.True((bool)Json(Post(admin, "/administration/activedirectorytestconnection", account("adminpass")))["connectionStatus"]);
            // A wrong password gives a false status, and the message carries the directory's error
            // text.
            var refused = Json(Post(admin, "/administration/activedirectorytestconnection", account("wrong")));
            Assert.False((bool)refused["connectionStatus"]);
            Assert.Contains("Invalid Credentials", (string)refused["connectionMessage"]);

            Func<string, string> settings = password => "adSettingsData=" + JsonConvert.SerializeObject(new { LdapUrl, PortNo = 389, UserName = BindAccount, Password = password, DistinguishedName = "dc=example,dc=com" });
            // A failed save stores nothing, so the LdapUrl setting has no row and reads as null.
            Assert.False((bool)Json(Post(admin, "/administration/updateactivedirectorysettings", settings("wrong")))["result"]);
            Assert.Null(Setting("LdapUrl"));
            Assert.True((bool)Json(Post(admin, "/administration/updateactivedirectorysettings", settings("adminpass")))["result"]);
            Assert.Equal(LdapUrl, Setting("LdapUrl"));

            // A user of the directory signs in with the directory's password only.
            _app.AddUser("ldapuser", directoryType: 1);
            Assert.NotEqual(HttpStatusCode.Redirect, Post(_app.Browser(), "/login", "userName=ldapuser", "password=" + Password).StatusCode);
            _app.SignedIn("ldapuser", "LdapUser1");

            var names = Json(Post(admin, "/administration/getrecurrencetype"));
            Assert.Contains("MonthlyDOW", names["recurrenceType"].Values<string>());
            Assert.Contains("Last", names["weekOfMonth"].Values<string>());
            // Only tomorrow's weekday is enabled, so the first run after today's 00:00 start is
            // tomorrow. For example, if today is a Monday, only Tuesday is true and the next run
            // is Tuesday at midnight.
            var tomorrow = Today.AddDays(1);
            var weekly = new JObject { ["RecurrenceType"] = "Weekly", ["RecurrenceInterval"] = "1" };
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                weekly[day.ToString()] = day == tomorrow.DayOfWeek;
            }
            Schedule(admin, "schedule-synchronization", "updateactivedirectoryschedule", "getscheduleinfo", tomorrow, weekly);
        }

        [Fact]
        public void AzureADIsTestedThroughTheStandInSavedAndScheduled()
        {
            var admin = _app.Admin("admin15");
            // Builds the test-connection form fields for the directory application with the given
            // key.
            Func<string, string[]> application = key => new[] { "tenantName=example.onmicrosoft.com", "clientId=dashboards-directory", "clientKey=" + key };
            Assert.True((bool)Json(Post(admin, "/administration/azureadtestconnection", application("DirectoryKey1")))["connectionStatus"]);
            Assert.False((bool)Json(Post(admin, "/administration/azureadtestconnection", application("wrong")))["connectionStatus"]);

            Func<string, string> settings = key => "adSettingsData=" + JsonConvert.SerializeObject(new { TenantName = "example.onmicrosoft.com", ClientId = "dashboards-directory", ClientKey = key });
            // A rejected key stores nothing, so the tenant name setting stays unset.
            Assert.False((bool)Json(Post(admin, "/administration/updateazureadsettings", settings("wrong")))["result"]);
            Assert.Null(Setting("AzureADTenantName"));
            Assert.True((bool)Json(Post(admin, "/administration/updateazureadsettings", settings("DirectoryKey1")))["result"]);
            // After saving, the settings page shows the saved client id as an input value.
            Assert.Contains("value=\"dashboards-directory\"", Text(_app.Get("/administration/user-directory-settings", admin)));

            // Daily with an interval of 2 from today's 00:00 start puts the expected next run two
            // days after today.
            Schedule(admin, "schedule-azure-synchronization", "updateazureadschedule", "getazurescheduleinfo", Today.AddDays(2),
                new { RecurrenceType = "Daily", RecurrenceInterval = "2" });
        }

        [Fact]
        public void ExternalDatabaseIsSavedOnlyWithItsUserTableAndScheduled()
        {
            var admin = _app.Admin("admin15");
            var connection = "connection=" + JsonConvert.SerializeObject(new { DSN = "DashboardsUsers", UserName = "dashboards_users", Password = "dashboards_users" });
            // Builds the user-table mapping, with only the email column varying between the two
            // saves.
            Func<string, string> schema = emailColumn => "schemaInfo=" + JsonConvert.SerializeObject(new { TableName = "users", UserNameColumn = "user_name", EmailColumn = emailColumn, FirstNameColumn = "first_name", LastNameColumn = "last_name" });
            // With EmailColumn "mail" the save fails and the DatabaseSettings setting stays unset;
            // with "email" it succeeds.
            Assert.False((bool)Json(Post(admin, "/administration/savedatabasesettings", connection, schema("mail"), "activeStatus=true"))["result"]);
            Assert.Null(Setting("DatabaseSettings"));
            Assert.True((bool)Json(Post(admin, "/administration/savedatabasesettings", connection, schema("email"), "activeStatus=true"))["result"]);
            // The mapping is stored as XML in the settings table.
            Assert.Contains("<EmailColumn>email</EmailColumn>", Setting("DatabaseSettings"));
            // The settings page preselects the saved data source name.
            Assert.Contains("<option selected=\"selected\">DashboardsUsers</option>", Text(_app.Get("/administration/user-directory-settings", admin)));

            // The 1st of the following month. For example, a today of the 15th expects the 1st of
            // the next month, and AddMonths(1) rolls December into January of the next year.
            var nextMonth = new DateTime(Today.Year, Today.Month, 1).AddMonths(1);
            Schedule(admin, "schedule-database-synchronization", "updatedatabaseschedule", "getdatabasescheduleinfo", nextMonth,
                new { RecurrenceType = "Monthly", RecurrenceInterval = "1", DaysOfMonth = "1" });
        }
    }
}
