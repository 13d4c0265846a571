using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>The administration settings and the file upload handler, run in the hosted app.</summary>
    [Collection("web app")]
    public class AdministrationTests
    {
        private readonly WebAppFixture _app;

        public AdministrationTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>A browser of an administrator of this file's own (the setup's one is left to the other tests).</summary>

        private static string SystemSettings(string organization, string timeZone, string baseUrl, int port, string userName = "", string password = "", string host = "127.0.0.1", bool timeFormat = false, string dateFormat = "MM/dd/yyyy")
        {
            // All settings go as one JSON form field. Every field is sent, with the logos and
            // texts as empty strings. An empty host is how the mail settings are cleared below.
            return "systemSettingsData=" + JsonConvert.SerializeObject(new
            {
                OrganizationName = organization, TimeZone = timeZone, BaseUrl = baseUrl, Language = "en-US", DateFormat = dateFormat, TimeFormat = timeFormat,
                MailSettingsHost = host, MailSettingsPort = port, MailSettingsSenderName = "Dashboards", MailSettingsAddress = "dashboards@localhost",
                MailSettingsUserName = userName, MailSettingsPassword = password, LoginLogo = "", MainScreenLogo = "", FavIcon = "", WelcomeNoteText = "", CopyrightInformation = ""
            });
        }

        [Fact]
        public void NonAdministratorIsRefused()
        {
            _app.AddUser("user14");
            var browser = _app.SignedIn("user14");
            Assert.Contains("Permission denied", Text(_app.Get("/administration", browser)));
            Assert.Contains("Permission denied", Text(Post(browser, "/administration/updatedashboardsettings", "IsMarkItemsPublic=true")));
            // The refused post left the stored setting unchanged.
            Assert.Equal("False", Setting("IsMarkItemsPublic"));
        }

        [Fact]
        public void SiteAndMailSettingsAreSavedReadBackAndUsed()
        {
            var admin = _app.Admin("admin14");
            // A second capture server on its own port, so only this test's mails reach it.
            var mailServer = new SmtpServer();
            try
            {
                // The setup leaves mail settings in place, so the check passes before anything is
                // changed.
                Assert.Equal("success", (string)Json(Post(admin, "/administration/checkmailsettingsexist"))["result"]);
                Assert.True((bool)Json(Post(admin, "/administration/updatesystemsettings", SystemSettings("Dashboards", "Africa/Abidjan", "http://127.0.0.1:8080", 25, host: "")))["result"]);
                Assert.Equal("failure", (string)Json(Post(admin, "/administration/checkmailsettingsexist"))["result"]);

                Assert.True((bool)Json(Post(admin, "/administration/updatesystemsettings", SystemSettings("Org14", "Asia/Kolkata", "http://127.0.0.1:8114", mailServer.Port, "mailer", "Secret14", timeFormat: true, dateFormat: "dd.MM.yyyy")))["result"]);
                Assert.Equal("success", (string)Json(Post(admin, "/administration/checkmailsettingsexist"))["result"]);
                var page = Text(_app.Get("/administration/e-mail-settings", admin));
                foreach (var value in new[] { "value=\"Org14\"", "value=\"dd.MM.yyyy\"", "value=\"http://127.0.0.1:8114\"", "value=\"" + mailServer.Port + "\"", "value=\"mailer\"", "<option selected=\"selected\" value=\"Asia/Kolkata\">" })
                {
                    Assert.Contains(value, page);
                }

                // The new time zone is the session's of a new sign-in; the 24-hour form is used.
                var kolkata = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Kolkata"));
                // The time is read from a new sign-in, because the session of the browser already
                // signed in keeps its old zone.
                var currentTime = (string)Json(Post(_app.SignedIn("admin14"), "/administration/getrecurrencetype"))["currentTime"];
                // The two-minute margin covers a minute boundary passing between the two readings.
                // ParseExact with "HH:mm" fails on a 12-hour answer.
                Assert.True(Math.Abs((DateTime.ParseExact(currentTime, "HH:mm", null).TimeOfDay - kolkata.TimeOfDay).TotalMinutes) < 2, currentTime);

                _app.AddUser("mail14");
                Post(_app.Browser(), "/accounts/forgot-password", "key=mail14");
                // Exactly one mail went to the new server, so the app switched servers at once.
                Assert.Single(mailServer.Mails);
                Assert.Contains("Subject: Org14: Reset password", mailServer.Mails[0]);
                // Soft line breaks are dropped first. The link starts with the saved base URL.
                Assert.Contains("http://127.0.0.1:8114/accounts/forgot-password/change-password", mailServer.Mails[0].Replace("=\r\n", string.Empty));
                // The last word of the AUTH PLAIN line is the base64 form of an empty
                // authorization name, then the user name and the password, each after a NUL.
                Assert.Equal("\0mailer\0Secret14", Encoding.UTF8.GetString(Convert.FromBase64String(mailServer.Logins.Single().Split(' ').Last())));

                // A blank port is read as the default one.
                Query("UPDATE \"SyncDS_SystemSettings\" SET \"Value\" = '' WHERE \"Key\" = 'MailSettingsPort'");
                // With a blank port, the page shows 25.
                Assert.Contains("value=\"25\"", Text(_app.Get("/administration/e-mail-settings", admin)));
            }
            finally
            {
                // The setup's site values are restored, with mail back on the fixture's capture
                // server, even when an assertion fails, so that later tests still get their mails.
                Post(admin, "/administration/updatesystemsettings", SystemSettings("Dashboards", "Africa/Abidjan", "http://127.0.0.1:8080", _app.Smtp.Port));
                mailServer.Dispose();
            }
        }

        [Fact]
        public void TheSiteSettingsPageSelectsTheSetupsTimeZoneSoThatSavingItUnchangedKeepsIt()
        {
            // The site and mail test restores this same zone in its finally, so this holds in
            // either order.
            Assert.Equal("Africa/Abidjan", Setting("TimeZone"));
            Assert.Contains("<option selected=\"selected\" value=\"Africa/Abidjan\">", Text(_app.Get("/administration", _app.Admin("admin14"))));
        }

        [Fact]
        public void KerberosSettingsAreSavedAndTheScriptHoldsTheSanitisedNames()
        {
            var admin = _app.Admin("admin14");
            Post(admin, "/administration/updatekerberossettings", "systemSettingsData={\"MachineName\":\"web14\",\"HostDomain\":\"dash14.example.com\"}");
            var page = Text(_app.Get("/administration/user-directory-settings/kerberos", admin));
            Assert.Contains("value=\"web14\"", page);
            Assert.Contains("value=\"dash14.example.com\"", page);

            // The machine name is posted with spaces and an "&" in it.
            var script = _app.Get("/administration/downloadbatfile?machineName=" + WebUtility.UrlEncode("web14 & del x") + "&hostDomain=dash14.example.com", admin);
            Assert.Equal("DashboardServer.bat", script.Content.Headers.ContentDisposition.FileName);
            // The script holds the name with them stripped: "web14 & del x" becomes "web14delx".
            Assert.Contains("setspn -a http/dash14.example.com web14delx >>", Text(script));
        }

        [Fact]
        public void SamlSettingsAreReadBackAfterTheAppServesAgain()
        {
            var admin = _app.Admin("admin14");
            Assert.Equal("true", Text(Post(admin, "/administration/updatesamlsettings", "IsEnabled=true", "MetadataUrl=http://idp14/metadata", "EntityId=dashboards14")));
            // A SAML save unloads the app, so the page is read only once the app serves again.
            _app.AwaitReload(() => true);
            var page = Text(_app.Get("/administration/saml-settings", admin));
            Assert.Contains("checked=\"checked\" id=\"IsEnabled\"", page);
            Assert.Contains("value=\"http://idp14/metadata\"", page);
            Assert.Contains("value=\"dashboards14\"", page);
        }

        [Fact]
        public void NotificationSettingsAreSavedAndTheApiServiceRefreshes()
        {
            var admin = _app.Admin("admin14");
            // Each refresh of the API service writes one such line to its log.
            var apiLog = Path.Combine(_app.AppData, "run", "api.log");
            Func<int> refreshes = () => Regex.Matches(File.ReadAllText(apiLog), "System settings refreshed").Count;
            // Earlier saves in the run may already have logged refreshes, so only the difference
            // is checked.
            var before = refreshes();
            var saved = Post(admin, "/administration/savenotificationsettings",
                "notificationSettings={\"EnableSystemNotification\":true,\"EnableMailNotification\":false}",
                "notificationAdministration={\"EnableSystemNotification\":false,\"EnableMailNotification\":true}");
            Assert.True((bool)Json(saved)["result"]);
            var page = Text(_app.Get("/administration/notification-settings", admin));
            Assert.Matches("name=\"notificationAdministration.EnableMailNotification\" checked", page);
            Assert.DoesNotMatch("name=\"notificationAdministration.EnableSystemNotification\" checked", page);
            Assert.Matches("name=\"notificationSettings.EnableSystemNotification\" checked", page);
            Assert.DoesNotMatch("name=\"notificationSettings.EnableMailNotification\" checked", page);
            Assert.Contains("<EnableMailNotification>true</EnableMailNotification>", Setting("NotificationAdministration"));
            // Stored, the posted true of the default settings reads as Inherit.
            Assert.Contains("<EnableSystemNotification>Inherit</EnableSystemNotification>", Setting("DefaultNotificationSettings"));
            // One save causes exactly one refresh.
            Assert.Equal(before + 1, refreshes());
        }

        [Fact]
        public void ActivationTypeIsSavedAndReadBack()
        {
            var admin = _app.Admin("admin14");
            try
            {
                Assert.True((bool)Json(Post(admin, "/administration/saveusersettings", "ActivationType=Admin"))["result"]);
                // Admin is stored as "1".
                Assert.Equal("1", Setting("ActivationType"));
                Assert.Contains("<option selected=\"selected\">Admin</option>", Text(_app.Get("/administration/user-settings", admin)));
                Assert.Equal(1, (int)Json(Post(admin, "/administration/checkmailsettingsexist"))["activation"]);
            }
            finally
            {
                // Self is restored for the other tests even if an assertion fails.
                Post(admin, "/administration/saveusersettings", "ActivationType=Self");
            }
        }

        [Fact]
        public void MarkItemsPublicIsSavedAndReadBack()
        {
            var admin = _app.Admin("admin14");
            try
            {
                Assert.True((bool)Json(Post(admin, "/administration/updatedashboardsettings", "IsMarkItemsPublic=true"))["result"]);
                Assert.Equal("True", Setting("IsMarkItemsPublic"));
                Assert.Contains("checked=\"checked\" id=\"IsMarkItemsPublic\"", Text(_app.Get("/administration/dashboard-settings", admin)));
            }
            finally
            {
                Post(admin, "/administration/updatedashboardsettings", "IsMarkItemsPublic=false");
            }
            // The restore is checked on the page, after the finally has run.
            Assert.DoesNotContain("checked=\"checked\" id=\"IsMarkItemsPublic\"", Text(_app.Get("/administration/dashboard-settings", admin)));
        }

        [Fact]
        public void LicenceUsageCountsTheUsersAndShowsThatNoLicenceIsInstalled()
        {
            var page = Text(_app.Get("/administration/license-settings", _app.Admin("admin14")));
            // The count is read after the page. Tests of one xUnit collection never run at the
            // same time, so no user is added in between.
            var used = Convert.ToInt32(GlobalAppSettings.DataProvider.ExecuteScalarQuery("SELECT COUNT(*) FROM \"SyncDS_User\" WHERE NOT \"IsDeleted\"", null).ReturnValue);
            Assert.Contains("No user licence is installed.", page);
            Assert.Contains("<td id=\"user-count\">0</td>", page);
            Assert.Contains("<td id=\"used-count\">" + used + "</td>", page);
            // With no licence the limit is 0, so the remainder is minus the users in use; for
            // example, 12 users show -12.
            Assert.Contains("<td id=\"remaining-count\">" + -used + "</td>", page);
        }

        [Fact]
        public void SetLanguageSetsTheCookieAndAnswersTheUrlInTheNewerLanguage()
        {
            var response = Post(_app.Admin("admin14"), "/administration/setlanguage", "langTag=fr-FR", "returnUrl=/administration");
            Assert.Equal("/en-US/administration", (string)Json(response)["returnUrl"]);
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith("i18n.langtag=fr-FR"));
        }

        [Fact]
        public void UploadKeepsThePostedFileAndAnswersItsName()
        {
            var content = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "logo14.png" } };
            // The upload needs no sign-in.
            var response = _app.Browser().PostAsync("/fileupload/upload", content).Result;
            // The answer is the name under which the file is kept in UploadedFiles, ending in the
            // posted extension.
            var name = Text(response).Trim();
            Assert.EndsWith(".png", name);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_app.AppData, "UploadedFiles", name)));

            // A post with no file is refused with 400 and "No file".
            var empty = Post(_app.Browser(), "/fileupload/upload");
            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
            Assert.Equal("No file", Text(empty));
        }
    }
}
