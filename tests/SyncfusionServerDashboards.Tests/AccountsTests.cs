/*
 * Exercises the account endpoints of the hosted web app through the shared WebAppFixture. The
 * endpoints covered are login, external directory sign-in, token login, logout, password reset,
 * activation, language choice, template download and the user and group list. Every test in the
 * web app collection shares one app, database and mail capture, so users persist between tests and
 * each test adds users under its own names. Browser() gives a client whose cookies carry over
 * between requests, and Post, Text and Location turn form posts, bodies and redirect targets into
 * values to assert on. A sign-in is judged by a .MONOAUTH cookie that has a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Syncfusion.Server.Base;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>The account jobs, each run in the hosted app on the database of the setup command.</summary>
    [Collection("web app")]
    public class AccountsTests
    {
        private readonly WebAppFixture _app;

        public AccountsTests(WebAppFixture app)
        {
            _app = app;
        }

        private static bool HasSignInCookie(HttpResponseMessage response)
        {
            // A Set-Cookie of .MONOAUTH with an empty value clears the sign-in, so only a cookie
            // that has a value counts.
            return response.Headers.TryGetValues("Set-Cookie", out var cookies) && cookies.Any(c => c.StartsWith(".MONOAUTH=") && !c.StartsWith(".MONOAUTH=;"));
        }

        [Fact]
        public void LoginPageIsServed()
        {
            var page = Text(_app.Get("/login"));
            Assert.Contains("<form method=\"post\" action=\"/login\">", page);
            Assert.DoesNotContain("[[[", page);
        }

        [Fact]
        public void LoginByUserNameOrEmailSetsTheCookieAndRedirects()
        {
            _app.AddUser("ann");
            foreach (var name in new[] { "ann", "ann@example.com" })
            {
                var browser = _app.Browser();
                var response = Post(browser, "/login", "userName=" + name, "password=" + Password);
                // A fresh sign-in redirects with the en-US culture prefix, while an already
                // signed-in visit to /login redirects to /homepages without it.
                Assert.Equal("/en-US/homepages", _app.Location(response).AbsolutePath);
                Assert.True(HasSignInCookie(response));
                Assert.Equal("/homepages", _app.Location(_app.Get("/login", browser)).AbsolutePath);
            }

            // A return URL of another site is not followed, when signing in nor when signed in.
            var signedIn = _app.Browser();
            // A return URL on another host is ignored, and the redirect falls back to the
            // homepages.
            Assert.Equal("/en-US/homepages", _app.Location(Post(signedIn, "/login", "userName=ann", "password=" + Password, "returnUrl=http://example.org/")).AbsolutePath);
            Assert.Equal("/homepages", _app.Location(_app.Get("/login?returnUrl=http://example.org/", signedIn)).AbsolutePath);
        }

        [Theory]
        [InlineData("bob", "wrong", "Invalid password")]
        [InlineData("bob", "", "Invalid password")]
        [InlineData("nobody", "wrong", "Invalid username")]
        [InlineData("", Password, "Invalid username")]
        [InlineData("nobody@example.com", "wrong", "Invalid Email Address")]
        [InlineData("pending", Password, "Invalid user")]
        public void FailedLoginShowsItsMessage(string userName, string password, string message)
        {
            // The theory rows share the database, so the users are added only when a row finds bob
            // missing.
            if (new UserManagement().GetUserId("bob") == 0)
            {
                _app.AddUser("bob");
                _app.AddUser("pending", status: 2);
            }
            var response = Post(_app.Browser(), "/login", "userName=" + userName, "password=" + password);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Only whitespace may separate the message from the tags around it; the messages hold
            // no regex special characters, so they match as written.
            Assert.Matches(">\\s*" + message + "\\s*<", Text(response));
            Assert.False(HasSignInCookie(response));
        }

        [Fact]
        public void AzureADSignInHandsTheCallbackItsUser()
        {
            var objectId = Guid.NewGuid();
            var userId = _app.AddUser("carol", directoryType: 2, azureId: objectId);
            var browser = _app.Browser();
            // The challenge redirects to the sign-in page, with the callback URL, which carries
            // the return URL, in its redirectUri query.
            var challenge = _app.Get("/accounts/externallogin?provider=Azure%20ADFS&returnUrl=/dashboards", browser);
            Assert.Equal("/azure-ad-sign-in", _app.Location(challenge).AbsolutePath);
            // Strips the query prefix and decodes the rest to get the callback URL.
            var redirectUri = WebUtility.UrlDecode(_app.Location(challenge).Query.Substring("?redirectUri=".Length));
            Assert.StartsWith("/accounts/logincallbackazureadfs?", redirectUri);
            // Posting the object identifier of the added user signs in and redirects to the
            // callback.
            var signedIn = Post(browser, "/azure-ad-sign-in", "redirectUri=" + redirectUri, "objectidentifier=" + objectId);
            var callback = _app.Get(_app.Location(signedIn).PathAndQuery, browser);
            // The callback signs the user in and redirects to the original return URL.
            Assert.Equal("/dashboards", callback.Headers.Location.OriginalString);
            Assert.True(HasSignInCookie(callback));
            Assert.Equal("/homepages", _app.Location(_app.Get("/login", browser)).AbsolutePath);

            // The same callback URL requested without this client's cookies leads to the login
            // page.
            Assert.Equal("/login", _app.Location(_app.Get(redirectUri)).AbsolutePath);
        }

        [Fact]
        public void EmbeddedLoginSignsInTheTokensUser()
        {
            var userId = _app.AddUser("dave");
            // Registers a token for the user; posting it signs in, and the JSON reply names that
            // user.
            new UserManagement().AddUserToken(userId, "127.0.0.1", "dave-token");
            var response = Post(_app.Browser(), "/accounts/embeddedlogin", "token=dave-token", "itemPath=/dashboards");
            Assert.Contains("\"Status\":true,\"UserId\":\"" + userId + "\"", Text(response));
            Assert.True(HasSignInCookie(response));

            // An unknown token gets Status false and no cookie.
            response = Post(_app.Browser(), "/accounts/embeddedlogin", "token=other-token", "itemPath=/dashboards");
            Assert.Contains("\"Status\":false", Text(response));
            Assert.False(HasSignInCookie(response));
        }

        [Fact]
        public void LogoutSignsOut()
        {
            _app.AddUser("erin");
            var browser = _app.SignedIn("erin");
            Assert.Equal("/login", _app.Location(_app.Get("/accounts/logout", browser)).AbsolutePath);
            // The login page answering OK instead of redirecting shows the session has ended.
            Assert.Equal(HttpStatusCode.OK, _app.Get("/login", browser).StatusCode);
            // A second logout while signed out still redirects to login.
            Assert.Equal("/login", _app.Location(_app.Get("/accounts/logout", browser)).AbsolutePath);
        }

        private string ResetLink(int count)
        {
            Assert.Equal(count, _app.Smtp.Mails.Count);
            // Undoes the quoted-printable encoding of the last mail: soft line breaks are removed
            // and =3D becomes =, so the link sits on one line.
            var mail = _app.Smtp.Mails.Last().Replace("=\r\n", string.Empty).Replace("=3D", "=");
            // Takes the reset link and turns the HTML-escaped &amp; back into & so the link can be
            // requested.
            return Regex.Match(mail, @"/accounts/forgot-password/change-password\?userid=\d+&amp;recoverycode=\w+").Value.Replace("&amp;", "&");
        }

        [Fact]
        public void ForgottenPasswordIsResetThroughTheMailedLink()
        {
            var userId = _app.AddUser("fred");
            var browser = _app.Browser();
            // The mail capture is shared, so counts are taken relative to the mails already sent.
            var mails = _app.Smtp.Mails.Count;
            var sent = Post(browser, "/accounts/forgot-password", "key=fred@example.com");
            Assert.Equal("/accounts/forgot-password/code-confirmation?userId=" + userId, _app.Location(sent).PathAndQuery);
            Assert.Contains("fred@example.com", Text(_app.Get(_app.Location(sent).PathAndQuery, browser)));
            Assert.StartsWith("/accounts/forgot-password/change-password?userid=" + userId, ResetLink(mails + 1));

            // Resending produces a second mail, and the link from that mail is the one used.
            Assert.Equal("/accounts/forgot-password/code-confirmation", _app.Location(_app.Get("/accounts/resend-forgot-password-mail?userId=" + userId, browser)).AbsolutePath);
            var link = ResetLink(mails + 2);
            Assert.Contains("name=\"recoveryCode\"", Text(_app.Get(link, browser)));
            // The recovery code is the text after the last =, the final query value.
            var code = link.Split('=').Last();
            var changed = Post(browser, "/accounts/updatepassword", "userId=" + userId, "recoveryCode=" + code, "password=NewPass1");
            Assert.Equal("/login?Message=success", _app.Location(changed).PathAndQuery);
            Assert.Contains("Password has been changed successfully.", Text(_app.Get("/login?Message=success", browser)));
            _app.SignedIn("fred", "NewPass1");
            // After the password change, the same link is refused.
            Assert.Contains("This link is invalid.", Text(_app.Get(link)));
        }

        [Theory]
        [InlineData("nobody", "Invalid username or email address")]
        [InlineData("gina", "Account not yet activated. Please contact the system administrator.")]
        [InlineData("hank", "Please contact the Active Directory administrator to change your AD account password")]
        [InlineData("ivy", "No email address is set for this account.")]
        public void ForgotPasswordRefusesWhatItCannotReset(string key, string message)
        {
            // Added on the first row only, as the theory rows share the database.
            if (new UserManagement().GetUserId("gina") == 0)
            {
                _app.AddUser("gina", status: 2);
                _app.AddUser("hank", directoryType: 1);
                _app.AddUser("ivy", withEmail: false);
            }
            Assert.Contains(message, Text(Post(_app.Browser(), "/accounts/forgot-password", "key=" + key)));
        }

        [Fact]
        public void ExpiredResetLinkIsRefused()
        {
            var userId = _app.AddUser("jack");
            var code = new UserManagement().SetResetPasswordForUser(userId).Value;
            // Back-dates the expiration directly in the user table so the code is expired without
            // waiting.
            GlobalAppSettings.DataProvider.ExecuteNonQuery("UPDATE \"SyncDS_User\" SET \"ActivationExpirationDate\" = @Date WHERE \"Id\" = @Id",
                new Dictionary<string, object> { { "Date", DateTime.UtcNow.AddDays(-1) }, { "Id", userId } });
            Assert.Contains("This link has expired.", Text(_app.Get("/accounts/forgot-password/change-password?userid=" + userId + "&recoverycode=" + code)));
            Post(_app.Browser(), "/accounts/updatepassword", "userId=" + userId, "recoveryCode=" + code, "password=NewPass1");
            // An OK answer rather than a redirect means the login failed, so the expired code did
            // not change the password.
            Assert.Equal(HttpStatusCode.OK, Post(_app.Browser(), "/login", "userName=jack", "password=NewPass1").StatusCode);
        }

        [Fact]
        public void AccountIsActivatedByItsLinkWithAFirstPassword()
        {
            var userId = _app.AddUser("kate", status: 2, activationCode: "kate-code");
            // A matching code shows the password form; a different one shows the invalid-link
            // message.
            Assert.Contains("name=\"Password\"", Text(_app.Get("/accounts/activate?activationCode=kate-code&userId=" + userId)));
            Assert.Contains("This activation link is invalid", Text(_app.Get("/accounts/activate?activationCode=other-code&userId=" + userId)));

            Assert.Contains("name=\"ActivationCode\" value=\"kate-code\"", Text(_app.Get("/accounts/activate?activationCode=kate-code&userId=" + userId)));
            // Saving needs the matching activation code: none or a wrong one answers Failure, the
            // right one answers True, and the new password then signs in.
            Assert.Equal("Failure", Text(Post(_app.Browser(), "/accounts/savepasswordactivate", "UserId=" + userId, "Password=First1")));
            Assert.Equal("Failure", Text(Post(_app.Browser(), "/accounts/savepasswordactivate", "UserId=" + userId, "ActivationCode=other-code", "Password=First1")));
            Assert.Equal("True", Text(Post(_app.Browser(), "/accounts/savepasswordactivate", "UserId=" + userId, "ActivationCode=kate-code", "Password=First1")));
            _app.SignedIn("kate", "First1");
        }

        [Fact]
        public void SetLanguageKeepsItInTheCookieAndTheUsersPreference()
        {
            var userId = _app.AddUser("liam");
            var browser = _app.SignedIn("liam");
            // With isLoginUrl set, the redirect goes to the return URL under the chosen culture
            // prefix.
            var response = _app.Get("/accounts/setlanguage?langTag=fr-FR&returnUrl=/login&isLoginUrl=true", browser);
            Assert.Equal("/fr-FR/login", response.Headers.Location.OriginalString);
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith("i18n.langtag=fr-FR"));
            // The choice is stored both in the i18n.langtag cookie and in the user's language
            // preference.
            Assert.Equal("fr-FR", new UserManagement().GetUserPreferenceDetails(userId).LanguageSettings.Language);
            Assert.Equal(HttpStatusCode.OK, _app.Get("/fr-FR/accounts/forgot-password").StatusCode);

            // An external return URL is replaced by the culture root.
            Assert.Equal("/fr-FR/", _app.Get("/accounts/setlanguage?langTag=fr-FR&returnUrl=http://example.org/", browser).Headers.Location.OriginalString);
            // For an anonymous client, the tag none clears the language cookie.
            response = _app.Get("/accounts/setlanguage?langTag=none&returnUrl=/login");
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith("i18n.langtag=;"));
        }

        [Fact]
        public void EmailTemplateDownloadGivesTheFile()
        {
            var path = _app.AppFolder + "/EmailTemplates/ForgotPasswordTemplate.html";
            var response = _app.Get("/accounts/emailtemplatedownload?path=" + WebUtility.UrlEncode(path));
            // The file name in Content-Disposition may be quoted, hence the Trim.
            Assert.Equal("ForgotPasswordTemplate.html", response.Content.Headers.ContentDisposition.FileName.Trim('"'));
            Assert.Contains("{{ResetPasswordCode}}", Text(response));
            // No other file of the server is served.
            response = _app.Get("/accounts/emailtemplatedownload?path=" + WebUtility.UrlEncode(_app.AppFolder + "/EmailTemplates/../Web.config"));
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            Assert.DoesNotContain("machineKey", Text(response));
        }

        [Fact]
        public void ActiveGroupsAndUsersAreListed()
        {
            _app.AddUser("mia");
            // An anonymous post with no fields returns JSON that lists the new user and the System
            // Administrator entry.
            var json = Text(Post(_app.Browser(), "/accounts/getallactivegroupsandusers"));
            Assert.Contains("\"Value\":\"mia\"", json);
            Assert.Contains("\"Value\":\"System Administrator\"", json);
        }
    }
}
