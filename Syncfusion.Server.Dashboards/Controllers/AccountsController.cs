/*
 * Runs the account pages of an ASP.NET MVC site: password sign-in through an account API, Azure AD
 * FS sign-in through OWIN, sign-out, account activation, forgot-password and reset by e-mailed
 * code, language choice, and token sign-in for embedding. A successful sign-in writes a
 * forms-authentication cookie whose name is the numeric user id, fills the session, and picks a
 * language that goes into the "i18n.langtag" cookie or the return URL. The reset flow runs in
 * order: ForgotPassword (POST) stores a code and mails it, CodeConfirmation is shown,
 * ChangePassword (GET) checks the link, and UpdatePassword checks it again and saves the new
 * password. Activation runs the same way, with AccountActivation rendering the page and
 * SavePasswordActivate repeating its checks before storing the password. Results reach the views
 * through TempData and ViewBag keys that each action sets.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using System.Data.OleDb;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Utilities;
using Syncfusion.Server.Dashboards.Models;
using Newtonsoft.Json;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Base.Encryption;
using System.Text;
using Syncfusion.Server.Base.Dashboards.Scheduler;
using System.Web.Security;
using System.Security.Principal;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using Syncfusion.Server.ActiveDirectory.Base;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.IO;
using Syncfusion.Server.Base.Collaboration;
using Microsoft.Owin;
using Syncfusion.Server.Base.Notification;
using i18n;
using i18n.Domain;
using i18n.Helpers;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// MVC builds one controller per request, so the instance fields below are never shared between
    /// requests.
    /// </summary>
    public class AccountsController : BaseController
    {
        #region Properties

        /// <summary>
        /// Built in the constructor and used for time zones, the system settings table, e-mail
        /// template paths and the admin check; it is settable so another instance can be swapped
        /// in.
        /// </summary>
        public GlobalAppSettings GlobalSettings { get; set; }
        /// <summary>
        /// Turns a password into bytes, which callers Base64-encode before sending or storing it;
        /// used by both Login actions, SavePasswordActivate and UpdatePassword.
        /// </summary>
        public Cryptography Cryptography { get; set; }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Used for the LogOn API call and for recording Azure AD FS logins; session setup goes
        /// through the static AccountModel.UpdateSession instead.
        /// </summary>
        private readonly AccountModel accountModel = new AccountModel();
        /// <summary>
        /// Shared helper for user lookups and updates; a few actions still create a separate
        /// UserManagement for single calls.
        /// </summary>
        private readonly UserManagement _userManagement = new UserManagement();

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountsController"/> class.
        /// </summary>
        public AccountsController()
        {
            // Both properties get fresh default instances, so no shared settings object carries
            // over from one request to the next.
            GlobalSettings = new GlobalAppSettings();
            Cryptography = new Cryptography();
        }

        #endregion

        #region HttpGetMethods

        /// <summary>
        /// Activation/Confirmation of the user.
        /// </summary>
        /// <param name="activationCode">The activation code.</param>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public ActionResult AccountActivation(string activationCode, int userId)
        {
            // Any existing session and forms cookie are dropped first, so a signed-in user who
            // opens an activation link sees the page signed out.
            Session.Abandon();
            FormsAuthentication.SignOut();
            try
            {
                // Stays false unless the code belongs to a live user, is not "default" and has not
                // expired; the view uses this flag to decide whether to offer the activation form.
                ViewBag.AccountPresentDetails = false;
                // The lookup needs both the code and the user id to match; null means no user
                // matches.
                var userDetail = _userManagement.FindUserByActivationCode(activationCode, userId);
                // Unknown or deleted users get InvalidCode "true" and none of the details below.
                if (userDetail == null || userDetail.IsDeleted)
                {
                    TempData["InvalidCode"] = "true";
                    return View();
                }
                // A null code or the literal "default" never turns the details on, but still falls
                // through to InvalidCode "false".
                if (activationCode != null && activationCode != "default")
                {
                    // Only the date parts are compared, so the link works for the whole UTC expiry
                    // day: an expiry of 10 March 08:00 still passes a request at 10 March 23:59
                    // UTC.
                    if (DateTime.UtcNow.Date <= userDetail.ActivationExpirationDate.Date)
                    {
                        ViewBag.AccountPresentDetails = true;
                        ViewBag.Userid = userDetail.UserId;
                    }
                }
                // A known user with an expired code also reaches this line, with
                // AccountPresentDetails left false.
                TempData["InvalidCode"] = "false";
                return View();
            }
            catch (HttpException exception)
            {
                // Builds a new HttpException with the same status code and message, so the HTTP
                // status survives the other catch block below.
                throw new HttpException(exception.GetHttpCode(), exception.Message);
            }
            catch (Exception exception)
            {
                // Any other failure is logged and the page still renders, with the details flag
                // false.
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error occured while finding user by account activation code", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                // A blank User supplies the default UserId for the view.
                var userDetail = new User();
                ViewBag.AccountPresentDetails = false;
                ViewBag.Userid = userDetail.UserId;
                return View();
            }
        }

        /// <summary>
        /// Change Password page for forgot password.
        /// </summary>
        /// <returns></returns>
        public ActionResult ChangePassword()
        {
            try
            {
                // Signs out first, as AccountActivation does, so the reset page never runs under
                // an existing login.
                Session.Abandon();
                FormsAuthentication.SignOut();
                // Both query values must be present; otherwise the action falls through to "This
                // link is invalid."
                if (Request["userid"] != null && Request["recoverycode"] != null)
                {
                    int Userid = Convert.ToInt32(Request["userid"]);
                    var userDetails = _userManagement.FindUserByUserId(Userid);

                    // Only spaces at either end of the request code are trimmed; the comparison is
                    // otherwise exact and case-sensitive.
                    if (userDetails.ResetPasswordCode == Request["recoverycode"].Trim(' '))
                    {
                        // The reset flow stores its expiry in ActivationExpirationDate and
                        // compares the full timestamp here, unlike the date-only check in
                        // AccountActivation.
                        if (DateTime.UtcNow <= userDetails.ActivationExpirationDate)
                        {
                            return View();
                        }
                        else
                        {
                            // Text inside [[[ ]]] is an i18n nugget that the i18n library
                            // translates in the response; this message has no markers and appears
                            // as written.
                            ViewBag.ValidationMessage = "This link has expired.";
                            return View("ResetPasswordLinkMessage");
                        }
                    }
                }
                // Reached when a parameter is missing or the code does not match.
                ViewBag.ValidationMessage = "This link is invalid.";
                return View("ResetPasswordLinkMessage");
            }
            catch (ApiException exception)
            {
                //Exceptions in api should be captured here, api exceptions can be enhanced to send more error details and can be logged here
                Syncfusion.Server.Base.Logger.LogExtension.LogError("error while changing password", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                // Every outcome of this action except the valid link uses the same
                // ResetPasswordLinkMessage view with a different message.
                ViewBag.ValidationMessage = "[[[Internal server error occurs. Please try again.]]]";
                return View("ResetPasswordLinkMessage");
            }
        }

        /// <summary>
        /// Shows the code confirmation page.
        /// </summary>
        /// <returns></returns>
        public ActionResult CodeConfirmation()
        {
            // The redirects that lead here put either the e-mail address or a resent notice in
            // TempData["message"], and pass userId as a route value.
            return View();
        }

        /// <summary>
        /// Action for performing authentication with an external provider
        /// </summary>
        /// <param name="provider">indicates which authentication method user have opted to login</param>
        /// <param name="returnUrl">The URL to return to after login.</param>
        /// <returns></returns>
        [AllowAnonymous]
        public ActionResult ExternalLogin(string provider, string returnUrl)
        {
            // Stores a placeholder object under "DashboardServer" in the session before the
            // external redirect.
            Session.Add("DashboardServer", new object());
            var ctx = HttpContext.Request.GetOwinContext();

            // Reads the provider straight from the request; when it is "azure adfs" in any case
            // and a returnUrl is present, the name is normalised to "Azure ADFS" as the challenge
            // expects.
            if (Request["provider"].ToLowerInvariant() == "azure adfs" && returnUrl != null)
            {
                provider = "Azure ADFS";
            }

            // Only this provider triggers a challenge; any other provider name just gets the 401
            // below.
            if (provider.Equals("Azure ADFS", StringComparison.OrdinalIgnoreCase))
            {
                // The OWIN middleware for this authentication type turns the 401 into a redirect
                // to the identity provider; RedirectUri sends the user back to
                // LoginCallbackAzureADFS with provider and returnUrl.
                ctx.Authentication.Challenge(
                    new Microsoft.Owin.Security.AuthenticationProperties { RedirectUri = Url.Action("LoginCallbackAzureADFS", "Accounts", new { provider = provider, returnUrl = returnUrl }) },
                        new string[] { provider });
            }
            // Stops forms authentication from turning the 401 into a redirect to its own login
            // page, which would replace the OWIN challenge.
            HttpContext.Response.SuppressFormsAuthenticationRedirect = true;
            return new HttpUnauthorizedResult();
        }

        /// <summary>
        /// Gets the forgot password page
        /// </summary>
        /// <returns> forgot password page if user is non-ad and reset password option if user is ad/azure user</returns>
        public ActionResult ForgotPassword()
        {
            // Carries the username query value to the view through TempData.
            TempData["username"] = Request.QueryString["username"];
            FormsAuthentication.SignOut();
            Session.Abandon();
            // Defaults to true; only the POST action sets it false, when the account has no e-mail
            // address.
            ViewBag.IsEmailPresent = true;
            return View();
        }

        /// <summary>
        /// Checks run in a fixed order: blank key, unknown user, pending activation, Active
        /// Directory user, Azure AD user, and only then a local account that can be reset here.
        /// </summary>
        [HttpPost]
        public ActionResult ForgotPassword(string key)
        {
            try
            {
                ViewBag.IsEmailPresent = true;
                // A blank or whitespace key re-renders the page with no message.
                if (string.IsNullOrWhiteSpace(key))
                {
                    return View();
                }
                // A value that passes the e-mail check is looked up as an e-mail, anything else as
                // a username.
                User user = _userManagement.IsValidEmail(key) ? _userManagement.FindUserByEmail(key) : _userManagement.FindUserByUserName(key);
                if (user == null)
                {
                    TempData["errorMessage"] = "[[[Invalid username or email address]]]";
                }
                else if (user.Status == UserStatus.UserPendingActivation)
                {
                    TempData["errorMessage"] = "[[[Account not yet activated. Please contact the system administrator.]]]";
                }
                else if (_userManagement.IsADUser(user.UserId))
                {
                    TempData["userValidationMessage"] =
                        "[[[Please contact the Active Directory administrator to change your AD account password]]]";
                }
                else if (_userManagement.IsAzureADUser(user.UserId))
                {
                    TempData["userValidationMessage"] =
                    "[[[Please contact the Azure Active Directory administrator to change your Azure AD account password]]]";
                }
                else
                {
                    // With no e-mail address there is nowhere to send the code, so the view is
                    // told and the page re-renders.
                    if (string.IsNullOrWhiteSpace(user.Email))
                    {
                        ViewBag.IsEmailPresent = false;
                    }
                    else
                    {
                        // On success the response's Value holds the new reset code.
                        var response = _userManagement.SetResetPasswordForUser(user.UserId);
                        if (response.Success)
                        {
                            string resetPasswordCode = response.Value.ToString();
                            // The user's language preference goes into the template model.
                            UserPreference userPreferenceDetails = _userManagement.GetUserPreferenceDetails(user.UserId);
                            // Uses the forgot-password template; ResendForgotPasswordMail uses a
                            // separate resend template.
                            var filepath = GlobalSettings.GetEmailTemplatesPath(EmailTemplatePath.ForgotPasswordTemplate);
                            var emailTemplate = new EmailTemplateModel
                            {
                                BaseUrl = GlobalAppSettings.SystemSettings.BaseUrl,
                                OrganizationName = GlobalAppSettings.SystemSettings.OrganizationName,
                                Language = userPreferenceDetails.LanguageSettings.Language,
                                DisplayName = user.DisplayName,
                                UserId = user.UserId,
                                ResetPasswordCode = resetPasswordCode
                            };

                            var builder = new TemplateEngine<EmailTemplateModel>();
                            // The model carries the user id and reset code, the two values
                            // ChangePassword reads as "userid" and "recoverycode".
                            var body = builder.BuildHtmlUsingTemplate(filepath, emailTemplate);

                            // The subject is the organization name followed by ": Reset password".
                            new GlobalAppSettings().SendCustomMail(user.Email, body, GlobalAppSettings.SystemSettings.OrganizationName + ": Reset password");

                            // The confirmation page gets the e-mail address through TempData, and
                            // the userId route value is what ResendForgotPasswordMail reads from
                            // the request.
                            TempData["message"] = user.Email;
                            return RedirectToAction("CodeConfirmation", "Accounts", new { userId = user.UserId });
                        }
                        // The code could not be stored, so no mail is sent.
                        TempData["errorMessage"] = "[[[Internal server error. Please try again.]]]";
                        return View();
                    }
                }
            }
            catch (ApiException exception)
            {
                //Exceptions in api should be captured here, api exceptions can be enhanced to send more error details and can be logged here
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error occured while giving forgot password", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                // API errors are shown to the user as an invalid username or e-mail rather than as
                // a server error.
                TempData["errorMessage"] = "[[[Invalid username or email address]]]";
            }
            return View();
        }

        /// <summary>
        /// Gets the login page.
        /// </summary>
        /// <returns></returns>
        public ActionResult Login()
        {
            // A user who is already signed in is redirected to returnUrl only when Url.IsLocalUrl
            // accepts it, otherwise to the homepages action.
            if (HttpContext.User.Identity.IsAuthenticated)
            {
                GlobalSettings.SetTimeZone(0);
                if (Request["returnUrl"] != null && Url.IsLocalUrl(Request["returnUrl"]))
                {
                    return new RedirectResult(Request["returnUrl"]);
                }
                return RedirectToAction("homepages", "homepages");
            }

            // Reads the server configuration file; without a SQL connection string the server is
            // taken as not set up and the user is sent to the startup page.
            var systemSettings = new SystemSettingsSerializer().Deserialize(GlobalSettings.GetConfigFilePath(false, false) + ServerSetup.Configuration, false);

            if (systemSettings == null || systemSettings.SqlConfiguration == null || string.IsNullOrWhiteSpace(systemSettings.SqlConfiguration.ConnectionString))
            {
                return RedirectToAction("startup", "ServerConfiguration");
            }

                string message = Request.QueryString["Message"];
            // Both keys are seeded with "none" before the view renders.
            TempData["password"] = "none";
            TempData["username"] = "none";
            // UpdatePassword redirects here with Message=success after a reset, which shows the
            // password-changed notice.
            if (message == "success")
            {
                TempData["changePasswordStatus"] = "[[[Password has been changed successfully.]]]";
            }
            // The return URL comes from the request, else from the mobile_cookie value in the
            // response cookies, else is empty.
            ViewBag.ReturnURL = Request["returnUrl"] ?? (HttpContext.Response.Cookies["mobile_cookie"] != null ? HttpContext.Response.Cookies["mobile_cookie"].Value : string.Empty);
            return View();
        }

        /// <summary>
        /// Sends a file from the EmailTemplates folder under the application base directory as a
        /// download.
        /// </summary>
        public ActionResult EmailTemplateDownload(string path)
        {
            string fileFullName = string.Empty;
            try
            {
                string mimeType = "application/octet-stream";
                // GetFullPath resolves ".." segments, so the check compares the real target:
                // "EmailTemplates\..\web.config" resolves outside the folder and gets a 404, and
                // the appended separator stops a sibling folder such as "EmailTemplatesOld" from
                // matching the prefix.
                fileFullName = Path.GetFullPath(path);
                // Only the e-mail templates are served: a path outside their folder is refused.
                if (!fileFullName.StartsWith(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates")) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    return HttpNotFound();
                }
                string fileName = Path.GetFileName(path);
                // Passing a file name to File makes MVC send the file as an attachment under that
                // name.
                return mimeType == "application/octet-stream" ? File(fileFullName, mimeType, fileName) : File(fileFullName, mimeType);
            }
            catch (Exception exception)
            {
                // A null or malformed path, or a missing file, ends here; the action returns null,
                // which MVC renders as an empty response.
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error while fetching downloadable email content link", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                return null;
            }
        }

        #endregion HttpGetMethods

        #region HttpPostMethods

        /// <summary>
        /// Login Method
        /// </summary>
        /// <param name="userName">The user name or email address</param>
        /// <param name="password">The password</param>
        /// <param name="remember">Whether the login is remembered</param>
        /// <param name="returnUrl">The URL to return to after login</param>
        /// <returns>If success, redirects to homepage. If fails, returns to login page with error message</returns>
        [HttpPost]
        public ActionResult Login(string userName, string password, string remember, string returnUrl)
        {
            // TokenCryptography is given the client's host address on every call below, and the
            // same address is sent to LogOn.
            var tokenCryptography = new TokenCryptography();
            // Without both a username and a password no API call is made and the page re-renders.
            if (userName != null && password != null)
            {
                var userHostAddress = Request.UserHostAddress;
                // The username is encrypted with the client's host address.
                var encryptedActualUserName = tokenCryptography.Encrypt(userName, userHostAddress);
                // The password is wrapped in double quotes before Cryptography.Encryption, so
                // "abc" becomes the seven-character string "\"abc\"", then Base64-encoded and
                // encrypted again with the host address.
                var encryptedActualPassword = Convert.ToBase64String(Cryptography.Encryption("\"" + password + "\""));
                var encryptedPassword = tokenCryptography.Encrypt(encryptedActualPassword, userHostAddress);
                LogExtension.LogInfo("Login Encryption done", System.Reflection.MethodBase.GetCurrentMethod(), " UserName - " + userName + " Remember - " + remember + " ReturnUrl - " + returnUrl);
                // call API for login
                var customHeaders = new Dictionary<string, object>();
                // Holds the same Base64 credential string that is passed to LogOn below, keyed
                // "APILoginAu".
                customHeaders.Add("APILoginAu", Convert.ToBase64String(Encoding.UTF8.GetBytes(encryptedActualUserName + ":" + encryptedPassword)));
                LogExtension.LogInfo("Login API requested", System.Reflection.MethodBase.GetCurrentMethod(), "");
                // The credentials go in basic-auth shape: Base64 of the UTF-8 bytes of
                // encryptedUser + ":" + encryptedPassword.
                var result = accountModel.LogOn(Convert.ToBase64String(Encoding.UTF8.GetBytes(encryptedActualUserName + ":" + encryptedPassword)), userHostAddress, null);

                if (result != null)
                {
                    // These lines only log whether the response and its Data were present.
                    LogExtension.LogInfo("Response is not null", System.Reflection.MethodBase.GetCurrentMethod(), "");
                    if (result.Data != null)
                    {
                        LogExtension.LogInfo("Data in Response is not null", System.Reflection.MethodBase.GetCurrentMethod(), "");
                    }
                    else
                    {
                        LogExtension.LogInfo("Data in Response is null", System.Reflection.MethodBase.GetCurrentMethod(), "");
                    }
                }

                // The API result's StatusText picks one of the branches below, compared in lower
                // case, and Message supplies the text for the error views.
                var apiResponse = result.Data as ApiData;
                LogExtension.LogInfo("Login Data received", System.Reflection.MethodBase.GetCurrentMethod(), " UserName - " + userName + " Remember - " + remember + " ReturnUrl - " + returnUrl);
                // from the response get the result
                LogExtension.LogInfo("Login result is " + apiResponse.StatusText, System.Reflection.MethodBase.GetCurrentMethod(), " UserName - " + userName + " Remember - " + remember + " ReturnUrl - " + returnUrl);

                switch (apiResponse.StatusText.ToLower())
                {
                    case "valid":
                        // The user is loaded by e-mail or by name, matching the form of what was
                        // typed.
                        var user = !new GlobalAppSettings().IsEmail(userName) ? _userManagement.FindUserByUserName(userName) : _userManagement.FindUserByEmail(userName);
                        // The cookie name is the numeric user id; it persists only when remember
                        // is "true" in any case, after trimming.
                        FormsAuthentication.SetAuthCookie(user.UserId.ToString(), remember != null && (remember.ToLower().Trim() == "true"));
                        // Fills the session for the signed-in user.
                        AccountModel.UpdateSession(user);

                        // The user's stored language settings and their timestamp are read to
                        // compare with the system "Language" row loaded next.
                        UserPreference userPreference = new UserManagement().GetUserPreferenceDetails(user.UserId);

                        //check whether both local and cookie timestamp are same are not, if not same, set language from the latest one
                        var systemKeyValue =
                                GlobalSettings.GetSystemSettings().DataTable.AsEnumerable().Select(
                                    a =>
                                    new
                                    {
                                        Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                        Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                                        ModifiedDate = a.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings.ModifiedDate)
                                    })
                                      .Where(a => a.Key == "Language")
                                      .ToList();

                        // The Request indexer checks the query string, form, cookies and server
                        // variables, so "cookieLanguage" can come from any of them.
                        var cookieLangTag = string.IsNullOrWhiteSpace(Request["cookieLanguage"]) ? string.Empty : Request["cookieLanguage"];
                        LanguageTag lang;
                        // A language sent with the request wins and is saved to the user's
                        // preferences with the current time, which makes it the newest setting at
                        // later logins.
                        if (!string.IsNullOrWhiteSpace(cookieLangTag))
                        {
                            lang = LanguageTag.GetCachedInstance(cookieLangTag);

                            // The language and timestamp are stored as serialized XML in the
                            // Language column.
                            var languageSetting = LanguageSettingSerializer.LanguageSettingsXmlSerializer(new LanguageSettings
                            {
                                Language = cookieLangTag,
                                ModifiedDate = DateTime.UtcNow
                            });

                            var updateColumns = new List<UpdateColumn>()
                                                {
                                                    new UpdateColumn()
                                                        {
                                                            ColumnName = GlobalAppSettings.DBColumns.DB_UserPreference.Language,
                                                            Value = languageSetting
                                                        },
                                                    new UpdateColumn()
                                                        {
                                                            ColumnName = GlobalAppSettings.DBColumns.DB_UserPreference.ModifiedDate,
                                                            Value = DateTime.UtcNow
                                                        }
                                                    };
                            _userManagement.UpdateUserPreferenceDetails(updateColumns, user.UserId);
                        }
                        else
                        {
                            // With no language in the request, the newer setting wins: a system
                            // language changed on 5 January beats a user choice saved on 1
                            // January. This needs at least one "Language" row in system settings.
                            lang = systemKeyValue[0].ModifiedDate > userPreference.LanguageSettings.ModifiedDate ?
                                                                        LanguageTag.GetCachedInstance(systemKeyValue[0].Value) :
                                                                        LanguageTag.GetCachedInstance(userPreference.LanguageSettings.Language);
                        }

                        // The cookie is skipped when the return URL already starts with a valid
                        // language segment, because the URL then sets the language.
                        var isLanguageCookieAssigned = false;
                        if (returnUrl != null)
                        {
                            // For "/fr-FR/dashboards" the parts are "", "fr-FR" and "dashboards",
                            // and element 1 is tested as a language tag; a URL without "/" gives
                            // one part and is not tested.
                            var strUrl = returnUrl.Split('/');

                            if (strUrl.Length != 1 && LanguageTag.GetCachedInstance(strUrl[1]).IsValid())
                            {
                                isLanguageCookieAssigned = true;
                            }
                        }

                        if (!isLanguageCookieAssigned)
                        {
                            // The chosen language is kept in an HttpOnly cookie for one year.
                            HttpContext.Response.Cookies.Add(new HttpCookie("i18n.langtag")
                            {
                                Value = lang.ToString(),
                                HttpOnly = true,
                                Expires = DateTime.UtcNow.AddYears(1)
                            });
                        }
                        // Applies the user's time zone and records the login time.
                        GlobalSettings.SetTimeZone(user.UserId);
                        _userManagement.UpdateLoginTime(user.UserId, DateTime.UtcNow);

                        // Matches a return URL that ends in a language segment such as
                        // "/dashboards/en-US"; IgnoreCase also accepts "/en-us".
                        var matchLanguage = Regex.Match(returnUrl != null ? returnUrl : string.Empty, @"/([a-z]{2}-[A-Z]{2})$", RegexOptions.IgnoreCase);

                        // A blank URL, the site root, a URL ending in a language tag, or a
                        // non-local URL is replaced by the homepage.
                        if (string.IsNullOrWhiteSpace(returnUrl) || returnUrl == Url.Content("~/") || matchLanguage.Success || !Url.IsLocalUrl(returnUrl))
                        {
                            // SetLangTagInUrlPath puts the chosen language tag into the homepage
                            // path, or none when lang is null.
                            returnUrl = i18n.LocalizedApplication.Current.UrlLocalizerForApp.SetLangTagInUrlPath(
                                                                            HttpContext,
                                                                            Url.Action("homepages", "homepages"),
                                                                            UriKind.RelativeOrAbsolute,
                                                                            lang == null ? null : lang.ToString()).ToString();
                        }

                        return new RedirectResult(returnUrl);
                    // The typed name is kept for the form and only the password error is shown;
                    // the style values toggle which error box is visible.
                    case "invalidpassword":
                        TempData["currentValue"] = userName;
                        TempData["errorUserName"] = string.Empty;
                        TempData["errorPassword"] = apiResponse.Message;
                        TempData["errorUserStatus"] = string.Empty;
                        TempData["errorPasswordStatus"] = "inline-block";
                        ViewBag.ReturnURL = returnUrl;
                        return View();
                    // The API's throttling message is shown under the "User" key.
                    case "throttleduser":
                        TempData["errorUserName"] = string.Empty;
                        TempData["errorPassword"] = string.Empty;
                        TempData["User"] = apiResponse.Message;
                        ViewBag.ReturnURL = returnUrl;
                        return View();
                    // Username and e-mail failures fill the same keys, with the message shown
                    // under the username field.
                    case "invalidusername":
                        TempData["currentValue"] = userName;
                        TempData["errorUserName"] = apiResponse.Message;
                        TempData["errorPassword"] = string.Empty;
                        TempData["errorUserStatus"] = "inline-block";
                        TempData["errorPasswordStatus"] = string.Empty;
                        ViewBag.ReturnURL = returnUrl;
                        return View();
                    case "invalidmailid":
                        TempData["currentValue"] = userName;
                        TempData["errorUserName"] = apiResponse.Message;
                        TempData["errorPassword"] = string.Empty;
                        TempData["errorUserStatus"] = "inline-block";
                        TempData["errorPasswordStatus"] = string.Empty;
                        ViewBag.ReturnURL = returnUrl;
                        return View();
                    // The API's deactivation message is shown under the "User" key, with the
                    // user-status box made visible.
                    case "deactivateduser":
                        TempData["errorUserName"] = string.Empty;
                        TempData["errorPassword"] = string.Empty;
                        TempData["errorUserStatus"] = "inline-block";
                        TempData["User"] = apiResponse.Message;
                        ViewBag.ReturnURL = returnUrl;
                        return View();
                    // Any other status shows the API message under the "Message" key.
                    default:
                        TempData["errorUserName"] = string.Empty;
                        TempData["errorPassword"] = string.Empty;
                        TempData["errorUserStatus"] = "inline-block";
                        TempData["Message"] = apiResponse.Message;
                        ViewBag.ReturnURL = returnUrl;
                        return View();
                }
            }

            // Reached only when the username or password is null.
            ViewBag.ReturnURL = returnUrl;
            return View();
        }

        /// <summary>
        /// Handles the Azure AD FS login callback.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="returnUrl">The return URL.</param>
        /// <returns></returns>
        public ActionResult LoginCallbackAzureADFS(string provider, string returnUrl)
        {
            var ipAddress = Request.UserHostAddress;
            // A null return URL becomes empty so the string checks below work.
            returnUrl = returnUrl ?? string.Empty;
            var owinContext = HttpContext.Request.GetOwinContext();
            // Blocks on the async call to read the identity that the external middleware stored
            // under "ExternalCookie" during the challenge.
            var result = owinContext.Authentication.AuthenticateAsync("ExternalCookie").Result;
            // The temporary external cookie is removed; the identity is signed in again below
            // under "ApplicationCookie".
            owinContext.Authentication.SignOut("ExternalCookie");

            if (result != null)
            {
                // The provider's claims are copied and an authentication-method claim naming the
                // provider is added.
                var claims = result.Identity.Claims.ToList();
                claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", provider));
                var id = new ClaimsIdentity(claims, "ApplicationCookie");

                // The Azure AD object identifier claim must be present and hold a GUID, as
                // Guid.Parse below requires.
                string azureADObjectId = id.FindFirst("http://schemas.microsoft.com/identity/claims/objectidentifier").Value;

                // Signs in through OWIN; the forms cookie is set separately once a local user is
                // found.
                owinContext.Authentication.SignIn(id);
                var userManagement = new UserManagement();
                // Maps the Azure AD object id to a local user; 0 means no local account, and the
                // action falls through to the Login page.
                int userId = userManagement.GetUserIdFromAzureAD(Guid.Parse(azureADObjectId));
                if (userId != 0)
                {
                    User user = new UserManagement().FindUserByUserId(userId);
                    // This forms cookie is never persistent; there is no remember option on this
                    // path.
                    FormsAuthentication.SetAuthCookie(userId.ToString(), false);

                    //check whether both local and cookie timestamp are same are not, if not same, set language from the latest one
                    UserPreference userPreference = new UserManagement().GetUserPreferenceDetails(user.UserId);
                    var systemKeyValue =
                       GlobalSettings.GetSystemSettings().DataTable.AsEnumerable().Select(
                           a =>
                           new
                           {
                               Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                               Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                               ModifiedDate = a.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings.ModifiedDate)
                           })
                             .Where(a => a.Key == "Language")
                             .ToList();

                    // From here the language choice repeats the Login action: a request value wins
                    // and is saved, otherwise the newer of the system and user settings is used.
                    var cookieLanguage = string.IsNullOrWhiteSpace(Request["cookieLanguage"]) ? string.Empty : Request["cookieLanguage"];
                    LanguageTag lang;
                    if (!string.IsNullOrWhiteSpace(cookieLanguage))
                    {
                        //Set Language
                        lang = LanguageTag.GetCachedInstance(cookieLanguage);

                        var languageSetting = LanguageSettingSerializer.LanguageSettingsXmlSerializer(new LanguageSettings
                        {
                            Language = cookieLanguage,
                            ModifiedDate = DateTime.UtcNow
                        });

                        var updateColumns = new List<UpdateColumn>()
                            {
                                new UpdateColumn()
                                    {
                                        ColumnName = GlobalAppSettings.DBColumns.DB_UserPreference.Language,
                                        Value = languageSetting
                                    },
                                new UpdateColumn()
                                    {
                                        ColumnName = GlobalAppSettings.DBColumns.DB_UserPreference.ModifiedDate,
                                        Value = DateTime.UtcNow
                                    }
                            };
                        _userManagement.UpdateUserPreferenceDetails(updateColumns, user.UserId);
                    }
                    else
                    {
                        lang = systemKeyValue[0].ModifiedDate > userPreference.LanguageSettings.ModifiedDate ?
                                                                        LanguageTag.GetCachedInstance(systemKeyValue[0].Value) :
                                                                        LanguageTag.GetCachedInstance(userPreference.LanguageSettings.Language);
                    }

                    var isLanguageCookieAssigned = false;
                    if (returnUrl != null)
                    {
                        var strUrl = returnUrl.Split('/');

                        if (strUrl.Length != 1 && LanguageTag.GetCachedInstance(strUrl[1]).IsValid())
                        {
                            isLanguageCookieAssigned = true;
                        }
                    }

                    if (!isLanguageCookieAssigned)
                    {
                        HttpContext.Response.Cookies.Add(new HttpCookie("i18n.langtag")
                        {
                            Value = lang.ToString(),
                            HttpOnly = true,
                            Expires = DateTime.UtcNow.AddYears(1)
                        });
                    }

                    GlobalSettings.SetTimeZone(user.UserId);
                    // The session is filled field by field here, where the password Login calls
                    // AccountModel.UpdateSession.
                    HttpContext.Session["displayname"] = user.DisplayName;
                    HttpContext.Session["firstname"] = user.FirstName;
                    HttpContext.Session["lastname"] = user.LastName;
                    HttpContext.Session["IsAdmin"] = GlobalSettings.IsAdmin(user.UserId);
                    _userManagement.UpdateLoginTime(user.UserId, DateTime.UtcNow);
                    // Records the login through the account model with the username and client
                    // address.
                    accountModel.UpdateUserLogin(user.UserName, ipAddress);

                    var matchLanguage = Regex.Match(returnUrl != null ? returnUrl : string.Empty, @"/([a-z]{2}-[A-Z]{2})$", RegexOptions.IgnoreCase);

                    // Unlike the password Login, this check does not include Url.IsLocalUrl; only
                    // a blank URL, the root or a URL ending in a language tag is replaced by the
                    // homepage.
                    if (string.IsNullOrWhiteSpace(returnUrl) || returnUrl == Url.Content("~/") || matchLanguage.Success)
                    {
                        returnUrl = i18n.LocalizedApplication.Current.UrlLocalizerForApp.SetLangTagInUrlPath(
                                                                        HttpContext,
                                                                        Url.Action("homepages", "homepages"),
                                                                        UriKind.RelativeOrAbsolute,
                                                                        lang == null ? null : lang.ToString()).ToString();
                    }

                    return new RedirectResult(returnUrl);
                }
            }

            // External authentication failed, ask the user to login with user name and password
            return RedirectToAction("Login", "Accounts");
        }

        /// <summary>
        /// Logout Method
        /// </summary>
        /// <returns>Redirects to login page after signing out</returns>
        public ActionResult Logout()
        {
            // When the current principal is not a ServerPrincipal, ?. yields null and
            // Convert.ToInt32(null) gives 0, which is then checked as a user id.
            if (_userManagement.IsAzureADUser(Convert.ToInt32((HttpContext.User as ServerPrincipal)?.UserId)))
            {
                var owin = HttpContext.Request.GetOwinContext();
                // Each authentication type name is collected once, so the sign-out call below gets
                // every OWIN scheme without duplicates.
                var authenticationTypes = owin.Authentication.GetAuthenticationTypes().ToList();
                var authenticationTypeNames = new List<string>();
                foreach (var item in authenticationTypes)
                {
                    if (!authenticationTypeNames.Contains(item.AuthenticationType))
                    {
                        authenticationTypeNames.Add(item.AuthenticationType);
                    }
                }
                // Sign out of all the found services   
                owin.Authentication.SignOut(authenticationTypeNames.ToArray());
            }
            // The session and forms cookie are cleared for every user, Azure AD or not.
            Session.Abandon();
            FormsAuthentication.SignOut();
            return RedirectToAction("login", "accounts");
        }

        /// <summary>
        /// Resend Forgot Password mail
        /// </summary>
        /// <returns></returns>
        public ActionResult ResendForgotPasswordMail()
        {
            try
            {
                // A missing userId converts to 0.
                var userId = Convert.ToInt32(Request["userId"]);
                var user = _userManagement.FindUserByUserId(userId);
                // An unknown id sends the user back to ForgotPassword with "Invalid link".
                if (user == null)
                {
                    TempData["errorMessage"] = "Invalid link";
                    return RedirectToAction("ForgotPassword", "Accounts");
                }

                // Requests a new reset code, as the ForgotPassword POST does.
                var response = _userManagement.SetResetPasswordForUser(userId);
                if (response.Success)
                {
                    UserPreference userPreferenceDetails = _userManagement.GetUserPreferenceDetails(user.UserId);
                    string resetPasswordCode = response.Value.ToString();
                    // Uses the resend template instead of the first forgot-password template.
                    var filepath = GlobalSettings.GetEmailTemplatesPath(EmailTemplatePath.ResendForgotPasswordTemplate);
                    var emailTemplate = new EmailTemplateModel
                    {
                        BaseUrl = GlobalAppSettings.SystemSettings.BaseUrl,
                        OrganizationName = GlobalAppSettings.SystemSettings.OrganizationName,
                        Language = userPreferenceDetails.LanguageSettings.Language,
                        DisplayName = user.DisplayName,
                        UserId = user.UserId,
                        ResetPasswordCode = resetPasswordCode
                    };

                    var builder = new TemplateEngine<EmailTemplateModel>();
                    var body = builder.BuildHtmlUsingTemplate(filepath, emailTemplate);

                    // The subject line matches the one ForgotPassword uses.
                    new GlobalAppSettings().SendCustomMail(user.Email, body, GlobalAppSettings.SystemSettings.OrganizationName + ": Reset password");

                    // The confirmation page shows this notice in place of the e-mail address that
                    // ForgotPassword passes.
                    TempData["message"] = "Email resent successfully.";
                    return RedirectToAction("CodeConfirmation", "Accounts", new { userId = userId });
                }
                TempData["errorMessage"] = "[[[Internal server error occurs. Please try again.]]]";
                return RedirectToAction("ForgotPassword", "Accounts");
            }
            catch (ApiException exception)
            {
                //Exceptions in api should be captured here, api exceptions can be enhanced to send more error details and can be logged here
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error in resend forgot password mail", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                TempData["errorMessage"] = "[[[Internal server error occurs. Please try again.]]]";
                return RedirectToAction("ForgotPassword", "Accounts");
            }
        }

        /// <summary>
        /// Save password and activation. This method is used when the user is activated in account activation flow.
        /// The user id, the activation code of the user's link and the password are read from the request.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public string SavePasswordActivate()
        {
            try
            {
                // An empty password returns "Failure" without touching the account.
                if (Request["Password"].Length > 0)
                {
                    string uid = Request["UserId"];
                    // The same checks as the activation page: the user's own, unexpired activation code.
                    var userDetail = _userManagement.FindUserByActivationCode(Request["ActivationCode"], Convert.ToInt32(uid));
                    // Repeats the AccountActivation checks on the posted values: the code and id
                    // must match a live user, the code must not be "default", and the UTC date
                    // must not be past the expiry date.
                    if (userDetail == null || userDetail.IsDeleted || Request["ActivationCode"] == "default" || DateTime.UtcNow.Date > userDetail.ActivationExpirationDate.Date)
                    {
                        return "Failure";
                    }
                    // The password is encrypted as given, without the double quotes that the Login
                    // action adds.
                    var base64Pass = Convert.ToBase64String(Cryptography.Encryption(Request["Password"]));
                    var result = _userManagement.ActivateUser(Convert.ToInt32(uid), base64Pass);
                    // The caller receives the text form of ActivateUser's result; every failure
                    // path returns the string "Failure".
                    return result.ToString();
                }

                return "Failure";
            }
            catch (Exception exception)
            {
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error occured while save and activate the user", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                // Any exception is logged and reported as "Failure".
                return "Failure";
            }
        }

        /// <summary>
        /// Set Language of the request uses i18n.
        /// </summary>
        /// <param name="langTag">The language tag.</param>
        /// <returns></returns>
        [AllowAnonymous]
        public ActionResult SetLanguage(string langTag, string returnUrl, bool isLoginUrl = false)
        {
            try
            {
                // The tag is resolved first; its validity decides whether the cookie is written or
                // expired.
                LanguageTag lang = LanguageTag.GetCachedInstance(langTag);

                // A valid tag is saved for one year; an invalid one clears any language cookie
                // already in the response by dating it a month back.
                if (lang.IsValid())
                {
                    Response.Cookies.Add(new HttpCookie("i18n.langtag")
                    {
                        Value = lang.ToString(),
                        HttpOnly = true,
                        Expires = DateTime.UtcNow.AddYears(1)
                    });
                }
                else
                {
                    var cookie = Response.Cookies["i18n.langtag"];
                    if (cookie != null)
                    {
                        cookie.Value = null;
                        cookie.Expires = DateTime.UtcNow.AddMonths(-1);
                    }
                }

                // Sets the language for the current request and, through the saveInCookie flag,
                // also in a cookie.
                HttpContext.SetPrincipalAppLanguageForRequest(lang, /*saveInCookie:*/ true);

                //If user is login in the dashboard and updating the language preference
                if (GlobalAppSettings.SystemSettings != null
                    && GlobalAppSettings.SystemSettings.SqlConfiguration != null
                    && HttpContext.User.Identity.IsAuthenticated)
                {
                    // A signed-in user's preference is updated, then the stored settings are
                    // compared again as in Login, so a newer system language can replace langTag
                    // in the redirect.
                    _userManagement.UpdateUserLanguagePreference(langTag, (HttpContext.User as ServerPrincipal).UserId);
                    UserPreference userPreference = new UserManagement().GetUserPreferenceDetails((System.Web.HttpContext.Current.User as ServerPrincipal).UserId);

                    //check whether both local and cookie timestamp are same are not, if not same, set language from the latest one
                    var systemKeyValue =
                       GlobalSettings.GetSystemSettings().DataTable.AsEnumerable().Select(
                           a =>
                           new
                           {
                               Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                               Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                               ModifiedDate = a.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings.ModifiedDate)
                           })
                             .Where(a => a.Key == "Language")
                             .ToList();

                    lang = systemKeyValue[0].ModifiedDate > userPreference.LanguageSettings.ModifiedDate ?
                                                                    LanguageTag.GetCachedInstance(systemKeyValue[0].Value) :
                                                                    LanguageTag.GetCachedInstance(userPreference.LanguageSettings.Language);
                }

                // The return URL is only rewritten when one is given.
                if (returnUrl.IsSet())
                {
                    // Only this site's pages are returned to.
                    if (!Url.IsLocalUrl(returnUrl))
                    {
                        // Any return URL outside this site is replaced by the application root.
                        returnUrl = Url.Content("~/");
                    }

                    // The chosen language tag is placed in the return URL path.
                    returnUrl = i18n.LocalizedApplication.Current.UrlLocalizerForApp.SetLangTagInUrlPath(
                                                                    HttpContext,
                                                                    returnUrl,
                                                                    UriKind.RelativeOrAbsolute,
                                                                    lang == null ? null : lang.ToString())
                                        .ToString();
                }
                // From the login page the chosen LanguageTag is also kept in
                // TempData["CookieLanguage"]; both branches redirect to the same URL.
                if (isLoginUrl)
                {
                    TempData["CookieLanguage"] = lang;

                    return new RedirectResult(returnUrl);
                }

                return new RedirectResult(returnUrl);
            }
            catch (Exception exception)
            {
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error in setting language ", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                // On failure the action logs the error and returns null, which MVC renders as an
                // empty response.
                return null;
            }
        }

        /// <summary>
        /// This method is used to update user password, if its forgot password / reset password.
        /// </summary>
        /// <returns></returns>
        public ActionResult UpdatePassword()
        {
            // Signs out first, as ChangePassword does.
            FormsAuthentication.SignOut();
            Session.Abandon();
            // A missing userId converts to 0.
            int userId = Convert.ToInt32(Request["userId"]);
            string recoveryCode = Request["recoveryCode"];
            try
            {
                string newPassword = Request["password"];
                string recoveryCodeValidation = Request["recoveryCode"];
                var userDetails = _userManagement.FindUserByUserId(userId);
                // Repeats the ChangePassword check because this request can arrive without that
                // page: the trimmed code must match and the full expiry timestamp must not have
                // passed.
                if (userDetails.ResetPasswordCode == recoveryCodeValidation.Trim(' ') && DateTime.UtcNow <= userDetails.ActivationExpirationDate)
                {
                    // The new password is encrypted and Base64-encoded, without the quotes that
                    // Login adds.
                    var hashedPassword = Convert.ToBase64String(Cryptography.Encryption(newPassword));
                    // Besides the password and modified date, the reset code is replaced with a
                    // new random 12-character code, so the link that was just used no longer
                    // matches.
                    var updateColumns = new List<UpdateColumn>()
                                                                               {
                                                                                   new UpdateColumn()
                                                                                       {
                                                                                           ColumnName = GlobalAppSettings.DBColumns.DB_User.Password,
                                                                                           Value = hashedPassword
                                                                                       },
                                                                                   new UpdateColumn()
                                                                                       {
                                                                                           ColumnName = GlobalAppSettings.DBColumns.DB_User.ModifiedDate,
                                                                                           Value = DateTime.UtcNow
                                                                                       },
                                                                                       new UpdateColumn()
                                                                                       {
                                                                                           ColumnName = GlobalAppSettings.DBColumns.DB_User.ResetPasswordCode,
                                                                                           Value = _userManagement.GenerateRandomCode(12)
                                                                                       }
                                                                               };
                    // On success the Login page shows the "password changed" notice through
                    // Message=success.
                    if (_userManagement.UpdateUserProfileDetails(updateColumns, userId))
                    {
                        return RedirectToAction("login", "Accounts", new { Message = "success" });
                    }
                    // On a failed save the user returns to ChangePassword with the same id and
                    // code, so the link is checked again there.
                    TempData["Message"] = "[[[Internal server error while updating password. Please try again.]]]";
                    return RedirectToAction("ChangePassword", "Accounts", new { userid = userId, recoverycode = recoveryCode });
                }
                // A wrong or expired code also goes back to ChangePassword, which then shows its
                // own link message.
                TempData["Message"] = "Invalid link";
                return RedirectToAction("ChangePassword", "Accounts", new { userid = userId, recoverycode = recoveryCode });
            }
            catch (ApiException exception)
            {
                //Exceptions in api should be captured here, api exceptions can be enhanced to send more error details and can be logged here
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error in updating the password", exception, System.Reflection.MethodBase.GetCurrentMethod(), string.Empty);
                // API errors end on the shared reset message view.
                ViewBag.ValidationMessage = "[[[Internal server error occurs. Please try again.]]]";
                return View("ResetPasswordLinkMessage");
            }
        }

        /// <summary>
        /// This method is used to get information of active groups and users.
        /// </summary>
        /// <returns>Dictionary containg active user and group name with user id and group id.</returns>
        public JsonResult GetAllActiveGroupsAndUsers()
        {
            // Json without JsonRequestBehavior.AllowGet rejects GET requests, so this result is
            // only returned to POST requests.
            return Json(new { ResultObject = new SearchManager().GetAllActiveGroupsAndUsers() });
        }

        /// <summary>
        /// This method is used to authenticate the user for embedding in other application.
        /// </summary>
        /// <returns>The token validation response.</returns>
        [HttpPost]
        public JsonResult EmbeddedLogin(string token, string itemPath)
        {
            // Reads the site's machineKey settings so they can be sent, encrypted, with the token.
            var machineKey = (MachineKeySection)System.Configuration.ConfigurationManager.GetSection("system.web/machineKey");
            // Builds a JSON string holding a UTC timestamp in "MM/dd/yyyy HH:mm:ss" form and the
            // validation and decryption keys.
            var machineKeyDetails = "{\"timeStamp\":\"" + DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss") + "\",\"validationKey\":\"" + machineKey.ValidationKey + "\",\"decryptionKey\":\"" + machineKey.DecryptionKey + "\"}";
            // The JSON is encrypted with a 256-bit key length before it goes into the request.
            var machineKeyEncryptedDetails = TokenCryptography.DoEncryption(machineKeyDetails, EncryptionKeyLength.Bit256);
            var tokenRequest = new TokenRequest()
            {
                Token = token,
                ItemPath = itemPath,
                MachineKey = machineKeyEncryptedDetails
            };

            var javascriptSerializer = new JavaScriptSerializer();
            // Posts the token, item path and encrypted keys to "/api/validate-token" and reads the
            // reply as an ApiTokenResponse.
            var response = javascriptSerializer.Deserialize<ApiTokenResponse>(ApiHandler.WebClientApiRequest(tokenRequest, "/api/validate-token"));

            // When the token is valid, a non-persistent forms cookie is set with the returned user
            // id, which int.Parse requires to be numeric, and the session is filled for that user.
            if (response.Status)
            {
                FormsAuthentication.SetAuthCookie(response.UserId, false);
                AccountModel.UpdateSession(new UserManagement().FindUserByUserId(int.Parse(response.UserId)));
            }

            // The whole token response is returned to the caller, whether the token was valid or
            // not.
            return Json(new { ResultObject = response });
        }
        #endregion HttpPostMethods
    }
}
