/*
 * Serves the administration pages of the dashboard server and the AJAX endpoints behind them, and
 * only signed-in users who pass the class-level admin filter reach them. View actions fill ViewBag
 * from stored system settings. Most POST actions parse JSON or a bound model, save through
 * SystemSettingsModel, SystemManagement or UserManagement, then call InitializeSystemSettings so
 * this process reloads, and several also post to /api/refresh-system-settings. Three schedule
 * readers turn stored XML recurrences into JSON with times in the session's time zone. Directory
 * and database settings are saved only after a live connection test succeeds.
 */
#region

using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Syncfusion.Server.Dashboards.ActionFilters;
using System.Web.Mvc;
using i18n;
using i18n.Helpers;
using Newtonsoft.Json;
using System.Web;
using Microsoft.WindowsAzure.Storage;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.ActiveDirectory;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Logger;
using System.Collections.Generic;
using Syncfusion.Server.Base.Dashboards.Scheduler;
using Syncfusion.Server.Dashboards.Models;

#endregion

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    ///     Controller to handle administration view
    /// </summary>
    [Authorize]
    [AdminActionFilter]
    public class AdministrationController : BaseController
    {
        #region Private variables

        /// <summary>
        /// Instance of ScheduleManagement.
        /// </summary>
        private readonly ScheduleManagement scheduleManagement = new ScheduleManagement(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider);
        /// <summary>
        /// Used only for GetParseSchedule, which turns the posted ScheduleItem part of the AD,
        /// Azure AD and database schedule updates into a ScheduleItem.
        /// </summary>
        private readonly SystemSettingsModel settingsObject = new SystemSettingsModel();

        /// <summary>
        ///     UserManagement object for modifying user settings
        /// </summary>
        readonly UserManagement userSettingsManagement = new UserManagement();

        /// <summary>
        ///     Instance of UserManagement
        /// </summary>
        private readonly UserManagement _userManagement = new UserManagement();

        /// <summary>
        ///     Held while the Kerberos script file is written and read back.
        /// </summary>
        private static readonly object BatFileLock = new object();

        #endregion

        /// <summary>
        /// Builds the default collaborators. Both properties have public setters, so another
        /// GlobalAppSettings or ISecurityFunctions can be assigned after construction and every
        /// action below will use it.
        /// </summary>
        public AdministrationController()
        {
            // This instance supplies the session time zone, the admin check, folder paths and the
            // InitializeSystemSettings reloads used across the actions.
            GlobalSettings = new GlobalAppSettings();
            // Runs the LDAP and Azure AD connection tests that gate the directory settings saves.
            SecurityFunctions = new SecurityFunctions();
        }

        /// <summary>
        ///     The global settings
        /// </summary>
        /// <value>
        ///     The global settings.
        /// </value>
        public GlobalAppSettings GlobalSettings { get; set; }

        /// <summary>
        /// Interface for security functions
        /// </summary>
        /// <value>
        /// The security functions.
        /// </value>
        public ISecurityFunctions SecurityFunctions { get; set; }


        /// <summary>
        /// Updates the kerberos settings.
        /// </summary>
        /// <param name="systemSettingsData">The system settings data.</param>
        [HttpPost]
        public void UpdateKerberosSettings(string systemSettingsData)
        {
            // The posted JSON is deserialized and saved in one step. There is no try block, so a
            // parse or save exception reaches the caller and skips both the reload and the refresh
            // that follow.
            SystemSettingsModel.UpdateKerberosSettings(JsonConvert.DeserializeObject<SystemSettings>(systemSettingsData));
            // Reloads settings into this process from the configuration path plus
            // ServerSetup.Configuration, using a fresh GlobalAppSettings rather than the
            // GlobalSettings property.
            new GlobalAppSettings().InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
            // Posts an empty object to the refresh-system-settings endpoint so that side reloads
            // the settings as well.
            ApiHandler.WebClientApiRequest(new object(), "/api/refresh-system-settings");
        }

        /// <summary>
        ///     POST method to check active directory connection
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="ldapUrl"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult ActiveDirectoryTestConnection(string userName, string password, string ldapUrl, string portNo)
        {
            // Every exception becomes a failed status with its message. This includes int.Parse
            // throwing on a null or non-numeric portNo such as "abc".
            try
            {
                // portNo arrives as text and is parsed here, so "389" becomes 389 before the LDAP
                // test runs.
                AdResponse response = SecurityFunctions.TestLdapConnection(ldapUrl, userName, password, int.Parse(portNo));
                // Passes the test's status and message through unchanged, so the page shows
                // whatever text the security functions produced.
                return Json(new { connectionStatus = response.Status, connectionMessage = response.Message });
            }
            catch (Exception exception)
            {
                // The [[[...]]] wrapper marks text for the i18n library to translate. The
                // exception message appended after it stays untranslated.
                return Json(new { connectionStatus = false, connectionMessage = "[[[Connection Failed]]] - " + exception.Message });
            }
        }

        /// <summary>
        ///     Administration View
        /// </summary>
        /// <returns>
        ///     Administration View
        /// </returns>
        public ActionResult Administration()
        {
            // Any failure below is logged and answered with the 500 error view. Examples are a
            // stored time zone id that FindSystemTimeZoneById cannot find, or a BaseUrl that Uri
            // cannot parse.
            try
            {
                // Reads the settings from storage for this request rather than using the cached
                // GlobalAppSettings.SystemSettings.
                SystemSettings systemSettings = SystemSettingsModel.GetSystemSettings();
                var appLanguages = LanguageHelpers.GetAppLanguages();
                // Keeps the app languages whose tag, as a string, equals the stored language
                // ignoring case. An empty result falls back to en-us further down.
                List<KeyValuePair<string, LanguageTag>> languages = appLanguages.Where(a => $"{a.Value}".Equals(systemSettings.Language, StringComparison.CurrentCultureIgnoreCase))
                    .ToList();



                // The view reads individual values from this whole settings object.
                ViewBag.SystemSettings = systemSettings;

                // The scheme of the configured base URL, http or https, shown separately from the
                // rest of the address.
                ViewBag.scheme = new Uri(systemSettings.BaseUrl).Scheme;
                // When the path is only "/", the view gets the authority alone, meaning the host
                // plus any non-default port. Otherwise the path is appended, so a base URL whose
                // path is /dash yields the host followed by /dash.
                ViewBag.authority = new Uri(systemSettings.BaseUrl).LocalPath == "/" ? new Uri(systemSettings.BaseUrl).Authority : new Uri(systemSettings.BaseUrl).Authority + new Uri(systemSettings.BaseUrl).LocalPath;
                // Produces a CSS display value: "block" only when the scheme is https, so the icon
                // element is visible just for secure base URLs, and "none" otherwise.
                ViewBag.icon = (new Uri(systemSettings.BaseUrl).Scheme.ToLower() == "https") ? "block" : "none";

                //Constructs List of Timezone with display name as text and Id value as Value
                ViewBag.listTimeZone =
                    TimeZoneInfo.GetSystemTimeZones().Select(s => new SelectListItem()
                    {
                        Text = s.DisplayName,
                        Value = s.Id,
                        Selected = s.Id.Equals(systemSettings.TimeZone)

                    }).ToList();

                //Constructs List of Languages with title case as text value and setting key as value
                ViewBag.systemLanguage = languages.Count == 0
                    ? "en-us"
                    : languages.FirstOrDefault().Key;

                // Builds the language dropdown. Each item shows the native name in title case,
                // uses the language key as its value, and the list is sorted by that text. The
                // item whose key matches systemLanguage, ignoring case, is preselected.
                ViewBag.languageList =
                    appLanguages.Select(
                        s => new SelectListItem()
                        {
                            Text = s.Value.NativeNameTitleCase,
                            Value = s.Key,
                            Selected = string.Equals(ViewBag.systemLanguage, s.Key,
                                StringComparison.CurrentCultureIgnoreCase)
                        }).OrderBy(l => l.Text).ToList();

                // Throws when the stored id is unknown on this machine. The catch below turns that
                // into the error view.
                ViewBag.SystemTimeZone = TimeZoneInfo.FindSystemTimeZoneById(systemSettings.TimeZone);
                // Azure AD details come from the userSettingsManagement instance, which this
                // controller uses for nothing else.
                AzureADDetail azureAdDetail = userSettingsManagement.GetAzureADDetails();
                // A null result is replaced by an empty detail object, so the view can read its
                // properties without a null check.
                ViewBag.AzureADSetting = azureAdDetail ?? new AzureADDetail();
                // MailSettingsExist returns text, and only the exact string "success" counts as
                // configured.
                ViewBag.IsEmailSettingsConfigured = SystemSettingsModel.MailSettingsExist() == "success";
                // Tells the view whether the application runs as an Azure application, so it can
                // adapt the settings shown.
                ViewBag.isAzureApplication = GlobalAppSettings.IsAzureApplication();
                // Lists the system's ODBC data source names, which the view offers as choices.
                ViewBag.DsnList = OdbcHelper.GetDsnOfSystem();
                // Reads the current database user-import connection details so the form can show
                // them.
                DatabaseConfiguration databaseSettings = _userManagement.GetDatabaseDetails();
                ViewBag.DbSettings = databaseSettings;

                // Renders the default Administration view with everything gathered above in
                // ViewBag.
                return View();
            }
            catch (Exception exception)
            {
                // Logs the failure with the calling method's metadata before the error page is
                // returned.
                LogExtension.LogError("error in getting system settings", exception, MethodBase.GetCurrentMethod(), "");
                // Goes up from this controller's view folder to the shared 500 page.
                return View("../Error/HttpError500");
            }
        }

        /// <summary>
        ///     POST method to test azure ad connection
        /// </summary>
        /// <param name="tenantName"></param>
        /// <param name="clientId"></param>
        /// <param name="clientKey"></param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult AzureADTestConnection(string tenantName, string clientId, string clientKey)
        {
            // Connection problems and thrown errors both come back as a JSON failure rather than
            // an HTTP error.
            try
            {
                // Only the tenant, client id and key come from the caller. Resource,
                // authentication endpoint and API version are static values on AzureADDetail.
                AdResponse response = SecurityFunctions.TestAzureConnection(tenantName, clientId, clientKey, AzureADDetail.Resource, AzureADDetail.AuthenticationEndpoint, AzureADDetail.APIVersion);
                return Json(new { connectionStatus = response.Status, connectionMessage = response.Message });
            }
            catch (Exception exception)
            {
                // Same failure shape as the LDAP test, so the page can handle both tests with one
                // code path.
                return Json(new { connectionStatus = false, connectionMessage = "[[[Connection Failed]]] - " + exception.Message });
            }
        }
        /// <summary>
        /// Checks whether mail settings exists, also used to check whether current user is admin 
        /// when system configured for local login from user management page
        /// </summary>
        /// <returns>Json result</returns>
        [HttpPost]
        public JsonResult CheckMailSettingsExist()
        {
            // Reads the activation type from the cached global settings, not from storage.
            ActivationType activation = GlobalAppSettings.SystemSettings.ActivationType;
            // HttpContext.User is cast to ServerPrincipal to get the user id. A different
            // principal type throws InvalidCastException here, and no try block catches it.
            bool isAdmin = GlobalSettings.IsAdmin(((ServerPrincipal)HttpContext.User).UserId);
            // Returns the raw MailSettingsExist text together with the admin flag and the
            // activation type, so one call answers all three questions.
            return this.Json(new { result = SystemSettingsModel.MailSettingsExist(), isAdmin, activation});
        }

        /// <summary>
        /// Downloads the bat file
        /// </summary>
        /// <param name="machineName">Name of the machine</param>
        /// <param name="hostDomain">The host domain.</param>
        /// <returns>Bat file with service principal name creation command</returns>
        public FileResult DownloadBatFile(string machineName, string hostDomain)
        {
            // The script is written to disk and read back on every request. Two downloads at the
            // same moment share a single file path, so each writes and reads it under one lock.
            string[] batFileText = new string[]
            {
                "@echo off",
                "set LogPath=" + GlobalSettings.GetAppDataFolderPath() + "\\Logs\\KerberosAuthentication",
                "if not exist \"%LogPath%\" (md \"%LogPath%\" )",
                "for /f \"skip=1\" %%x in ('wmic os get localdatetime') do if not defined mydate set mydate=%%x",
                "set LogFileName=Setspn_%mydate%.txt",
                "set MyLogFile=%LogPath%\\_%LogFileName%",
                "echo creating SPN....",
                "setspn -a http/" + SanitizeCommandArgument(hostDomain) + " " + SanitizeCommandArgument(machineName) + " >> \"%MyLogFile%\" 2>&1",
                "type \"%MyLogFile%\" ",
                "pause"
            };

            //Checks whether the directory exists or not 
            if (!System.IO.Directory.Exists(GlobalSettings.GetUploadedFilesPath()))
            {
                // Creates the folder on first use so the write below does not fail on a missing
                // directory.
                System.IO.Directory.CreateDirectory(GlobalSettings.GetUploadedFilesPath());
            }

            // The file name is appended directly to the uploaded-files path. That path must
            // already end with a separator for the file to land inside the folder.
            string batFilePath = GlobalSettings.GetUploadedFilesPath() + "DashboardServer.bat";
            // Declared outside the lock so the bytes remain available after the lock is released.
            byte[] fileBytes;
            lock (BatFileLock)
            {
                // AppendAllLines adds to an existing file, so the old script is deleted first.
                // File.Delete does not throw when the file is absent, which covers the very first
                // download.
                System.IO.File.Delete(batFilePath);
                // Writes each array entry as its own line. hostDomain and machineName went through
                // SanitizeCommandArgument first, so an input such as "web01 & x" reaches setspn as
                // "web01x".
                System.IO.File.AppendAllLines(batFilePath, batFileText);

                // Reading back inside the lock means the bytes are this request's script, not one
                // rewritten by a concurrent download.
                fileBytes = System.IO.File.ReadAllBytes(batFilePath);
            }
            // Serves the bytes as an attachment named DashboardServer.bat with the application/bat
            // content type.
            return File(fileBytes, "application/bat", "DashboardServer.bat");
        }

        /// <summary>
        /// Removes characters that could alter the generated command line
        /// </summary>
        /// <param name="value">Value to be placed in the command</param>
        /// <returns>Value containing only host and account name characters</returns>
        private static string SanitizeCommandArgument(string value)
        {
            // Keeps only word characters (letters, digits and underscore), dots, hyphens, colons
            // and backslashes. Everything else is dropped, including spaces, quotes, ampersands,
            // pipes, percent signs and dollar signs, and null becomes an empty string. For
            // example, "CORP\web01$" becomes "CORP\web01" and "a|b" becomes "ab".
            return Regex.Replace(value ?? string.Empty, @"[^\w\.\-:\\]", string.Empty);
        }

        /// <summary>
        /// Controller method to get azure active directory schedule settings
        /// </summary>
        /// <returns>Json object with schedule information</returns>
        public JsonResult GetAzureScheduleInfo()
        {
            // Loads the stored Azure AD sync schedule. Its RecurrenceInfo holds the recurrence as
            // XML.
            ScheduleItem scheduleItem = SystemSettingsModel.GetAzureScheduledItem();
            // If deserialization gives null, the method skips straight to the empty-string answer
            // at the end.
            Schedule scheduleInfo = ScheduleHelper.XMLDeserializer(scheduleItem.RecurrenceInfo);
            if (scheduleInfo != null)
            {
                scheduleInfo.Occurrences = scheduleInfo.Occurrences;
                scheduleInfo.Type = scheduleInfo.Type;
                // Maps the stored recurrence type id to its recurrence type for the page.
                scheduleItem.RecurrenceType = scheduleManagement.GetRecurrenceType(scheduleItem.RecurrenceTypeId);
                // StartBoundary is converted from UTC to the session user's time zone. It is first
                // turned to text and parsed back into a DateTime.
                scheduleItem.StartDate = TimeZoneInfo.ConvertTimeFromUtc(DateTime.Parse(scheduleInfo.StartBoundary.ToString()), TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone()));
                // TimeFormat true gives a 24-hour "HH:mm" suffix and false a 12-hour "hh:mm tt"
                // suffix after DateFormat, so 14:05 shows as 14:05 or 02:05 PM. InvariantCulture
                // keeps the AM/PM marker in English.
                scheduleItem.StartDateString = scheduleItem.StartDate.ToString(GlobalAppSettings.SystemSettings.TimeFormat ? GlobalAppSettings.SystemSettings.DateFormat + " HH:mm" : GlobalAppSettings.SystemSettings.DateFormat + " hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                DateTime? nextSchedule;
                // Computes the next run from the start boundary and the schedule serialized back
                // to XML. The nullable result is stored on the item as it is.
                scheduleItem.NextSchedule = nextSchedule = ScheduleRecurrenceManager.GetNextScheduleDate(scheduleInfo.StartBoundary, ScheduleHelper.XMLSerializer(scheduleInfo));
                // When no next run is found, the deserialized NextSchedule stays in place and is
                // the value formatted below.
                if (nextSchedule != null)
                    scheduleInfo.NextSchedule = (DateTime)nextSchedule;
                // Converts and formats the next run exactly like the start date, so both show in
                // the same zone and pattern.
                scheduleItem.NextScheduleString = TimeZoneInfo.ConvertTimeFromUtc(scheduleInfo.NextSchedule, TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone())).ToString(GlobalAppSettings.SystemSettings.TimeFormat ? GlobalAppSettings.SystemSettings.DateFormat + " HH:mm" : GlobalAppSettings.SystemSettings.DateFormat + " hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);

                // Rebuilds only the active sub-schedule. It copies the fields the page uses and
                // adds text forms of enum values, which are their ToString names. Types not listed
                // here keep their deserialized sub-schedule untouched.
                switch (scheduleInfo.Type)
                {
                    case TaskScheduleType.Daily:
                        DailySchedule dailySchedule = scheduleInfo.DailySchedule;
                        // A daily schedule keeps only its day interval.
                        scheduleInfo.DailySchedule = new DailySchedule { DaysInterval = dailySchedule.DaysInterval };
                        break;
                    case TaskScheduleType.DailyWeekday:
                        DailyWeekdaySchedule dailyWeekdaySchedule = scheduleInfo.DailyWeekdaySchedule;
                        // A weekday schedule keeps only its WeekDay value.
                        scheduleInfo.DailyWeekdaySchedule = new DailyWeekdaySchedule { WeekDay = dailyWeekdaySchedule.WeekDay };
                        break;
                    case TaskScheduleType.Weekly:
                        WeeklySchedule weeklySchedule = scheduleInfo.WeeklySchedule;
                        // A weekly schedule keeps its selected days and its week interval.
                        scheduleInfo.WeeklySchedule = new WeeklySchedule { DaysOfWeek = weeklySchedule.DaysOfWeek, WeeksInterval = weeklySchedule.WeeksInterval };
                        break;
                    case TaskScheduleType.Monthly:
                        MonthlySchedule monthlySchedule = scheduleInfo.MonthlySchedule;
                        // A monthly schedule keeps its day of month and the months it runs in.
                        scheduleInfo.MonthlySchedule = new MonthlySchedule { DayOfMonth = monthlySchedule.DayOfMonth, Months = monthlySchedule.Months };
                        break;
                    case TaskScheduleType.MonthlyDow:
                        MonthlyDowSchedule monthlyDowSchedule = scheduleInfo.MonthlyDowSchedule;
                        // WeekOfMonth and DayOfWeek are kept both as enums and as their names in
                        // WeeksOfTheMonth and DaysOfTheWeek.
                        scheduleInfo.MonthlyDowSchedule = new MonthlyDowSchedule
                        {
                            WeekOfMonth = monthlyDowSchedule.WeekOfMonth,
                            DayOfWeek = monthlyDowSchedule.DayOfWeek,
                            Months = monthlyDowSchedule.Months,
                            DaysOfTheWeek = monthlyDowSchedule.DayOfWeek.ToString(),
                            WeeksOfTheMonth = monthlyDowSchedule.WeekOfMonth.ToString()
                        };
                        break;
                    case TaskScheduleType.Yearly:
                        YearlySchedule yearlySchedule = scheduleInfo.YearlySchedule;
                        // Month is kept as the enum and also as its name in MonthsOfTheYear, next
                        // to the day and the year interval.
                        scheduleInfo.YearlySchedule = new YearlySchedule { DayOfMonth = yearlySchedule.DayOfMonth, MonthsOfTheYear = yearlySchedule.Month.ToString(), Month = yearlySchedule.Month, YearsInterval = yearlySchedule.YearsInterval };
                        break;
                    case TaskScheduleType.YearlyDow:
                        YearlyDowSchedule yearlyDowSchedule = scheduleInfo.YearlyDowSchedule;
                        // Carries the day, week and month both as enums and as their names, plus
                        // the year interval.
                        scheduleInfo.YearlyDowSchedule = new YearlyDowSchedule
                        {
                            DayOfWeek = yearlyDowSchedule.DayOfWeek,
                            DaysOfTheWeek = yearlyDowSchedule.DayOfWeek.ToString(),
                            WeeksOfTheMonth = yearlyDowSchedule.WeekOfMonth.ToString(),
                            WeekOfMonth = yearlyDowSchedule.WeekOfMonth,
                            MonthsOfTheYear = yearlyDowSchedule.MonthOfYear.ToString(),
                            MonthOfYear = yearlyDowSchedule.MonthOfYear,
                            YearsInterval = yearlyDowSchedule.YearsInterval
                        };
                        break;
                }
                // Attaches the rebuilt recurrence so the JSON carries the trimmed sub-schedule.
                scheduleItem.Recurrence = scheduleInfo;
                // Json(object) in ASP.NET MVC uses JsonRequestBehavior.DenyGet, so this data is
                // returned only to non-GET requests.
                return Json(new { schedule = scheduleItem });
            }
            // The page receives an empty JSON string when no schedule could be read.
            return Json(string.Empty);
        }

        /// <summary>
        /// Controller method to get database schedule settings
        /// </summary>
        /// <returns>Json object with schedule information</returns>
        public JsonResult GetDatabaseScheduleInfo()
        {
            // Follows the same steps as the Azure AD reader, applied to the stored database
            // user-import schedule.
            ScheduleItem scheduleItem = SystemSettingsModel.GetDatabaseScheduledItem();
            // A null deserialization result leads to the empty-string answer at the end of the
            // method.
            Schedule scheduleInfo = ScheduleHelper.XMLDeserializer(scheduleItem.RecurrenceInfo);
            if (scheduleInfo != null)
            {
                scheduleInfo.Occurrences = scheduleInfo.Occurrences;
                scheduleInfo.Type = scheduleInfo.Type;
                // Maps the stored recurrence type id to its type name.
                scheduleItem.RecurrenceType = scheduleManagement.GetRecurrenceType(scheduleItem.RecurrenceTypeId);
                // Converts the UTC start boundary to the session time zone after a round trip
                // through text.
                scheduleItem.StartDate = TimeZoneInfo.ConvertTimeFromUtc(DateTime.Parse(scheduleInfo.StartBoundary.ToString()), TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone()));
                // Uses the 24-hour or 12-hour pattern chosen by TimeFormat, with the
                // InvariantCulture AM/PM marker.
                scheduleItem.StartDateString = scheduleItem.StartDate.ToString(GlobalAppSettings.SystemSettings.TimeFormat ? GlobalAppSettings.SystemSettings.DateFormat + " HH:mm" : GlobalAppSettings.SystemSettings.DateFormat + " hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                DateTime? nextSchedule;
                // The next run is computed from the start boundary and the re-serialized schedule
                // XML.
                scheduleItem.NextSchedule = nextSchedule = ScheduleRecurrenceManager.GetNextScheduleDate(scheduleInfo.StartBoundary, ScheduleHelper.XMLSerializer(scheduleInfo));
                // Keeps the deserialized NextSchedule when no next run is returned.
                if (nextSchedule != null)
                    scheduleInfo.NextSchedule = (DateTime)nextSchedule;
                // Formats the next run in the session zone with the same pattern as the start
                // date.
                scheduleItem.NextScheduleString = TimeZoneInfo.ConvertTimeFromUtc(scheduleInfo.NextSchedule, TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone()))
                    .ToString(GlobalAppSettings.SystemSettings.TimeFormat ? GlobalAppSettings.SystemSettings.DateFormat + " HH:mm" : GlobalAppSettings.SystemSettings.DateFormat + " hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);

                // Trims the active sub-schedule and adds enum names exactly as the Azure AD reader
                // does.
                switch (scheduleInfo.Type)
                {
                    case TaskScheduleType.Daily:
                        DailySchedule dailySchedule = scheduleInfo.DailySchedule;
                        scheduleInfo.DailySchedule = new DailySchedule { DaysInterval = dailySchedule.DaysInterval };
                        break;
                    case TaskScheduleType.DailyWeekday:
                        DailyWeekdaySchedule dailyWeekdaySchedule = scheduleInfo.DailyWeekdaySchedule;
                        scheduleInfo.DailyWeekdaySchedule = new DailyWeekdaySchedule { WeekDay = dailyWeekdaySchedule.WeekDay };
                        break;
                    case TaskScheduleType.Weekly:
                        WeeklySchedule weeklySchedule = scheduleInfo.WeeklySchedule;
                        scheduleInfo.WeeklySchedule = new WeeklySchedule { DaysOfWeek = weeklySchedule.DaysOfWeek, WeeksInterval = weeklySchedule.WeeksInterval };
                        break;
                    case TaskScheduleType.Monthly:
                        MonthlySchedule monthlySchedule = scheduleInfo.MonthlySchedule;
                        scheduleInfo.MonthlySchedule = new MonthlySchedule { DayOfMonth = monthlySchedule.DayOfMonth, Months = monthlySchedule.Months };
                        break;
                    case TaskScheduleType.MonthlyDow:
                        MonthlyDowSchedule monthlyDowSchedule = scheduleInfo.MonthlyDowSchedule;
                        scheduleInfo.MonthlyDowSchedule = new MonthlyDowSchedule
                        {
                            WeekOfMonth = monthlyDowSchedule.WeekOfMonth,
                            DayOfWeek = monthlyDowSchedule.DayOfWeek,
                            Months = monthlyDowSchedule.Months,
                            DaysOfTheWeek = monthlyDowSchedule.DayOfWeek.ToString(),
                            WeeksOfTheMonth = monthlyDowSchedule.WeekOfMonth.ToString()
                        };
                        break;
                    case TaskScheduleType.Yearly:
                        YearlySchedule yearlySchedule = scheduleInfo.YearlySchedule;
                        scheduleInfo.YearlySchedule = new YearlySchedule { DayOfMonth = yearlySchedule.DayOfMonth, MonthsOfTheYear = yearlySchedule.Month.ToString(), Month = yearlySchedule.Month, YearsInterval = yearlySchedule.YearsInterval };
                        break;
                    case TaskScheduleType.YearlyDow:
                        YearlyDowSchedule yearlyDowSchedule = scheduleInfo.YearlyDowSchedule;
                        scheduleInfo.YearlyDowSchedule = new YearlyDowSchedule
                        {
                            DayOfWeek = yearlyDowSchedule.DayOfWeek,
                            DaysOfTheWeek = yearlyDowSchedule.DayOfWeek.ToString(),
                            WeeksOfTheMonth = yearlyDowSchedule.WeekOfMonth.ToString(),
                            WeekOfMonth = yearlyDowSchedule.WeekOfMonth,
                            MonthsOfTheYear = yearlyDowSchedule.MonthOfYear.ToString(),
                            MonthOfYear = yearlyDowSchedule.MonthOfYear,
                            YearsInterval = yearlyDowSchedule.YearsInterval
                        };
                        break;
                }
                // Attaches the rebuilt recurrence before serialization.
                scheduleItem.Recurrence = scheduleInfo;
                // Wraps the item in a "schedule" property, the same shape the other two readers
                // return.
                return Json(new { schedule = scheduleItem });
            }
            // An unreadable schedule yields an empty JSON string.
            return Json(string.Empty);
        }

        /// <summary>
        ///     Controller method to get Recurrence Type
        /// </summary>
        /// <returns>
        ///     Json result of recurrence type
        /// </returns>
        public JsonResult GetRecurrenceType()
        {
            // Sends the enum member names so the page can fill its recurrence dropdowns without
            // hard-coding them.
            string[] recurrenceType = Enum.GetNames(typeof(RecurrenceType));
            string[] weekOfMonth = Enum.GetNames(typeof(WeekOfMonth));
            string[] dayOfTheWeek = Enum.GetNames(typeof(DayOfTheWeek));
            string[] monthOfTheYear = Enum.GetNames(typeof(MonthOfTheYear));
            // Gives the current time in the session time zone, time only: "HH:mm" when TimeFormat
            // is true, otherwise "hh:mm tt".
            string currentTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone())).ToString(GlobalAppSettings.SystemSettings.TimeFormat ? "HH:mm" : "hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
            // Returns the four name arrays and the time as one object, using the variable names as
            // the JSON property names.
            return Json(new { recurrenceType, weekOfMonth, dayOfTheWeek, monthOfTheYear, currentTime });
        }

        /// <summary>
        /// Controller method to get active directory schedule settings
        /// </summary>
        /// <returns>Json object with schedule information</returns>
        public JsonResult GetScheduleInfo()
        {
            // Loads the stored Active Directory sync schedule. The steps below match the other two
            // schedule readers.
            ScheduleItem scheduleItem = SystemSettingsModel.GetScheduledItem();
            // A null result returns the empty JSON string at the end.
            Schedule scheduleInfo = ScheduleHelper.XMLDeserializer(scheduleItem.RecurrenceInfo);
            if (scheduleInfo != null)
            {
                scheduleInfo.Occurrences = scheduleInfo.Occurrences;
                scheduleInfo.Type = scheduleInfo.Type;
                // Maps the stored recurrence type id to its type.
                scheduleItem.RecurrenceType = scheduleManagement.GetRecurrenceType(scheduleItem.RecurrenceTypeId);
                // Converts the UTC start boundary to the session zone.
                scheduleItem.StartDate = TimeZoneInfo.ConvertTimeFromUtc(DateTime.Parse(scheduleInfo.StartBoundary.ToString()), TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone()));
                // Formats the start with DateFormat plus the 24-hour or 12-hour time pattern.
                scheduleItem.StartDateString = scheduleItem.StartDate.ToString(GlobalAppSettings.SystemSettings.TimeFormat ? GlobalAppSettings.SystemSettings.DateFormat + " HH:mm" : GlobalAppSettings.SystemSettings.DateFormat + " hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                DateTime? nextSchedule;
                // Computes the next run from the start boundary and the re-serialized XML.
                scheduleItem.NextSchedule = nextSchedule = ScheduleRecurrenceManager.GetNextScheduleDate(scheduleInfo.StartBoundary, ScheduleHelper.XMLSerializer(scheduleInfo));
                // Without a computed value, the deserialized NextSchedule is kept.
                if (nextSchedule != null)
                    scheduleInfo.NextSchedule = (DateTime)nextSchedule;
                // Formats the next run in the session zone with the same pattern.
                scheduleItem.NextScheduleString = TimeZoneInfo.ConvertTimeFromUtc(scheduleInfo.NextSchedule, TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone())).ToString(GlobalAppSettings.SystemSettings.TimeFormat ? GlobalAppSettings.SystemSettings.DateFormat + " HH:mm" : GlobalAppSettings.SystemSettings.DateFormat + " hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);

                // Trims the active sub-schedule and adds enum names, as in the other readers.
                switch (scheduleInfo.Type)
                {
                    case TaskScheduleType.Daily:
                        DailySchedule dailySchedule = scheduleInfo.DailySchedule;
                        scheduleInfo.DailySchedule = new DailySchedule { DaysInterval = dailySchedule.DaysInterval };
                        break;
                    case TaskScheduleType.DailyWeekday:
                        DailyWeekdaySchedule dailyWeekdaySchedule = scheduleInfo.DailyWeekdaySchedule;
                        scheduleInfo.DailyWeekdaySchedule = new DailyWeekdaySchedule { WeekDay = dailyWeekdaySchedule.WeekDay };
                        break;
                    case TaskScheduleType.Weekly:
                        WeeklySchedule weeklySchedule = scheduleInfo.WeeklySchedule;
                        scheduleInfo.WeeklySchedule = new WeeklySchedule { DaysOfWeek = weeklySchedule.DaysOfWeek, WeeksInterval = weeklySchedule.WeeksInterval };
                        break;
                    case TaskScheduleType.Monthly:
                        MonthlySchedule monthlySchedule = scheduleInfo.MonthlySchedule;
                        scheduleInfo.MonthlySchedule = new MonthlySchedule { DayOfMonth = monthlySchedule.DayOfMonth, Months = monthlySchedule.Months };
                        break;
                    case TaskScheduleType.MonthlyDow:
                        MonthlyDowSchedule monthlyDowSchedule = scheduleInfo.MonthlyDowSchedule;
                        scheduleInfo.MonthlyDowSchedule = new MonthlyDowSchedule
                        {
                            WeekOfMonth = monthlyDowSchedule.WeekOfMonth,
                            DayOfWeek = monthlyDowSchedule.DayOfWeek,
                            Months = monthlyDowSchedule.Months,
                            DaysOfTheWeek = monthlyDowSchedule.DayOfWeek.ToString(),
                            WeeksOfTheMonth = monthlyDowSchedule.WeekOfMonth.ToString()
                        };
                        break;
                    case TaskScheduleType.Yearly:
                        YearlySchedule yearlySchedule = scheduleInfo.YearlySchedule;
                        scheduleInfo.YearlySchedule = new YearlySchedule { DayOfMonth = yearlySchedule.DayOfMonth, MonthsOfTheYear = yearlySchedule.Month.ToString(), Month = yearlySchedule.Month, YearsInterval = yearlySchedule.YearsInterval };
                        break;
                    case TaskScheduleType.YearlyDow:
                        YearlyDowSchedule yearlyDowSchedule = scheduleInfo.YearlyDowSchedule;
                        scheduleInfo.YearlyDowSchedule = new YearlyDowSchedule
                        {
                            DayOfWeek = yearlyDowSchedule.DayOfWeek,
                            DaysOfTheWeek = yearlyDowSchedule.DayOfWeek.ToString(),
                            WeeksOfTheMonth = yearlyDowSchedule.WeekOfMonth.ToString(),
                            WeekOfMonth = yearlyDowSchedule.WeekOfMonth,
                            MonthsOfTheYear = yearlyDowSchedule.MonthOfYear.ToString(),
                            MonthOfYear = yearlyDowSchedule.MonthOfYear,
                            YearsInterval = yearlyDowSchedule.YearsInterval
                        };
                        break;
                }
                // Attaches the trimmed recurrence to the item.
                scheduleItem.Recurrence = scheduleInfo;
                // Returns the item under "schedule".
                return Json(new { schedule = scheduleItem });
            }
            // Returns an empty JSON string when there is no readable schedule.
            return Json(string.Empty);
        }

        /// <summary>
        /// Kerberos the authentication.
        /// </summary>
        /// <returns>Kerberos authentication view</returns>
        public ActionResult KerberosAuthentication()
        {
            // Lookup failures, such as an unknown time zone id, are logged and answered with the
            // 500 view.
            try
            {
                // Reads the settings from storage for this request.
                SystemSettings systemSettings = SystemSettingsModel.GetSystemSettings();
                ViewBag.SystemSettings = systemSettings;
                // Unlike the Administration page, this passes raw TimeZoneInfo objects rather than
                // SelectListItems, so the view builds its own list.
                ViewBag.listTimeZone =
                    TimeZoneInfo.GetSystemTimeZones().ToList();
                // Throws for an unknown stored id, which the catch turns into the error view.
                ViewBag.SystemTimeZone = TimeZoneInfo.FindSystemTimeZoneById(systemSettings.TimeZone);
                return View();
            }
            catch (Exception exception)
            {
                LogExtension.LogError("Error in getting system settings", exception, MethodBase.GetCurrentMethod(), "");
                return View("../Error/HttpError500");
            }
        }

        /// <summary>
        ///     Controller to view Licensing page which contains number of users count of Dashboard
        /// </summary>
        /// <returns></returns>
        public ActionResult LicenseSettings()
        {
            // Any failure while counting users is logged and answered with the 500 view.
            try
            {
                // A local UserManagement instance is used here rather than the controller's
                // fields.
                var userManagement = new UserManagement();
                // Counts every user, active or inactive, against the licence.
                int usersCount = userManagement.GetAllActiveInactiveUsers().Count;
                // Under a user-based licence the limit is the licensed count. Otherwise it is
                // shown as "Unlimited".
                ViewBag.UserCount = GlobalAppSettings.LicenseSettings.IsUserBasedLicense
                    ? GlobalAppSettings.LicenseSettings.UserCount.ToString()
                    : "Unlimited";
                // The used count is always the number of users, whatever the licence type.
                ViewBag.UsedUserCount = usersCount;
                // Remaining equals licensed minus used, so 50 licensed and 42 users gives "8".
                // With more users than licences the difference goes negative, for example 40 minus
                // 42 gives "-2".
                ViewBag.RemainingCount = GlobalAppSettings.LicenseSettings.IsUserBasedLicense
                    ? (GlobalAppSettings.LicenseSettings.UserCount - usersCount).ToString()
                    : "Unlimited";
                return View();
            }
            catch (Exception exception)
            {
                LogExtension.LogError("Error in getting users", exception, MethodBase.GetCurrentMethod(), "");
                return View("../Error/HttpError500");
            }
        }

        /// <summary>
        ///     Method to return notification settings view
        /// </summary>
        /// <returns> Notifciation settings view </returns>
        public ActionResult NotificationSettings()
        {
            // Renders the view only. The settings themselves are saved through
            // SaveNotificationSettings.
            return View();
        }

        /// <summary>
        ///     Controller to view SAML settings
        /// </summary>
        /// <returns>
        ///     Return SAML setting view
        /// </returns>
        public ActionResult SamlSettings()
        {
            try
            {
                // A null result is replaced by empty settings so the form still renders.
                SAMLSettings samlSettings = new SystemManagement().GetSAMLSettings() ?? new SAMLSettings();
                // The SAML settings are the strongly typed model of the view.
                return View(samlSettings);
            }
            catch (Exception exception)
            {
                // Logs the failure before the error page is returned.
                LogExtension.LogError("Error in getting SAML Settings", exception, MethodBase.GetCurrentMethod(), "");
                return View("../Error/HttpError500");
            }
        }

        /// <summary>
        ///     ajax json call to save the notification settings
        /// </summary>
        /// <param name="notificationSettings"> User's notification settings</param>
        /// <param name="notificationAdministration"> Global notificaton settings</param>
        /// <returns> Json of notification settings </returns>
        public JsonResult SaveNotificationSettings(string notificationSettings, string notificationAdministration)
        {
            // Both arguments are parsed as NotificationAdministration. This first one is read only
            // for its four boolean flags.
            var notificationPreference = JsonConvert.DeserializeObject<NotificationAdministration>(notificationSettings);
            // Each true flag maps to Inherit and each false flag to Enable. For example,
            // EnableMailNotification true becomes Inherit.
            var notificationSetting = new NotificationSettings
            {
                EnableSystemNotification = notificationPreference.EnableSystemNotification ? NotificationPreferenceOption.Inherit : NotificationPreferenceOption.Enable,
                EnableMailNotification = notificationPreference.EnableMailNotification ? NotificationPreferenceOption.Inherit : NotificationPreferenceOption.Enable,
                EnableAutoWatchOfCommentsOfCreatedItems =
                    notificationPreference.EnableAutoWatchOfCommentsOfCreatedItems ? NotificationPreferenceOption.Inherit : NotificationPreferenceOption.Enable,
                EnableAutoWatchOfCommentsOfAccessibleItems =
                    notificationPreference.EnableAutoWatchOfCommentsOfAccessibleItems ? NotificationPreferenceOption.Inherit : NotificationPreferenceOption.Enable
            };
            // The second argument is passed to the update as the global administration settings
            // without change.
            var notificationAdministrationSettings = JsonConvert.DeserializeObject<NotificationAdministration>(notificationAdministration);
            // The model saves both objects, and its boolean outcome is returned unchanged.
            bool response = SystemSettingsModel.UpdateGlobalNotificationSettings(notificationSetting, notificationAdministrationSettings);
            // There is no try block, so a malformed argument raises out of the action instead of
            // returning false.
            return Json(new { result = response });
        }

        /// <summary>
        ///     POST method to update user settings
        /// </summary>
        /// <param name="userSettingsData">
        ///     User settings containing the activation type
        /// </param>
        /// <returns>
        ///     Json object where result is boolean, if it is true status will  be updated, if it is false no changes are made.
        /// </returns>
        [HttpPost]
        public JsonResult SaveUserSettings(SystemSettings userSettingsData)
        {
            // One SystemManagement instance serves the existence check and the write.
            var systemManagement = new SystemManagement();
            // A failed write is logged and reported with its message. In that case the reload and
            // refresh do not run.
            try
            {
                // Updates the ActivationType row when it exists and adds it otherwise, so the
                // result is the same whichever state the table is in.
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.ActivationType.ToString()))
                {
                    // Stored as the enum's integer value in text, so a value of 2 is saved as "2".
                    systemManagement.UpdateSystemSetting(((int)userSettingsData.ActivationType).ToString(), SystemSettingKey.ActivationType.ToString());
                }
                else
                {
                    // Note the reversed argument order: AddSystemSetting takes the key first,
                    // while UpdateSystemSetting takes the value first.
                    systemManagement.AddSystemSetting(SystemSettingKey.ActivationType.ToString(),
                        ((int)userSettingsData.ActivationType).ToString());
                }
                // Reloads settings in this process after the database write.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) +
                                                          ServerSetup.Configuration);
                // Asks the API side to refresh its settings too.
                ApiHandler.WebClientApiRequest(new object(), "/api/refresh-system-settings");
                // The success message is marked for translation by the i18n wrapper.
                return Json(new { result = true, message = "[[[User Settings has been updated successfully]]]" });
            }
            catch (Exception exception)
            {
                // Logs with method metadata before the failure is returned.
                LogExtension.LogError("Exception while adding User Settings into the database", exception,
                    MethodBase.GetCurrentMethod(), "");
                // The raw exception message is sent back to the page.
                return Json(new { result = false, message = exception.Message });
            }
        }

        /// <summary>
        ///     Gets the azure ad schedule synchronization view.
        /// </summary>
        /// <returns>
        ///     Azure ad schedule synchronization view
        /// </returns>
        public ActionResult ScheduleAzureSynchronization()
        {
            // Renders the view only. The data is loaded by GetAzureScheduleInfo and saved by
            // UpdateAzureADSchedule.
            return View();
        }

        /// <summary>
        ///     Gets the ad schedule synchronization view.
        /// </summary>
        /// <returns>
        ///     Ad schedule synchronization view
        /// </returns>
        public ActionResult ScheduleSynchronization()
        {
            // Renders the view only. The data comes from GetScheduleInfo and is saved by
            // UpdateActiveDirectorySchedule.
            return View();
        }

        /// <summary>
        /// Gets the database schedule synchronization view.
        /// </summary>
        /// <returns>
        ///     Database schedule synchronization view
        /// </returns>
        public ActionResult ScheduleDatabaseSynchronization()
        {
            // Renders the view only. The data comes from GetDatabaseScheduleInfo and is saved by
            // UpdateDatabaseSchedule.
            return View();
        }

        /// <summary>
        ///     Sets the language.
        /// </summary>
        /// <param name="langTag">The lang tag.</param>
        /// <param name="returnUrl">The return URL.</param>
        /// <returns></returns>
        [HttpPost]
        public JsonResult SetLanguage(string langTag, string returnUrl)
        {
            // Any failure, including a missing Language settings row or user preference, is logged
            // and the action returns null.
            try
            {
                // Gets a cached LanguageTag for the posted tag. Its IsValid result decides whether
                // the cookie is set or cleared.
                var lang = LanguageTag.GetCachedInstance(langTag);

                //Checks whether lang is valid then adds in cookie
                if (lang.IsValid())
                {
                    // A valid tag is kept for a year in an HttpOnly cookie, so client script
                    // cannot read it.
                    Response.Cookies.Add(new HttpCookie("i18n.langtag")
                    {
                        Value = $"{lang}",
                        HttpOnly = true,
                        Expires = DateTime.UtcNow.AddYears(1)
                    });
                }
                else
                {
                    // If the parameter value isn't a valid language tag,
                    // then stop persisting any previously-set valid one
                    HttpCookie persistingCookie = Response.Cookies["i18n.langtag"];
                    // Only acts when a cookie of that name is already in the response collection.
                    if (persistingCookie != null)
                    {
                        // Clearing the value and setting the expiry a month in the past makes the
                        // browser drop the cookie.
                        persistingCookie.Value = null;
                        // Uses a past expiry date, which is how a cookie is removed from the
                        // browser.
                        persistingCookie.Expires = DateTime.UtcNow.AddMonths(-1);
                    }
                }

                // Set the app language for the current request. We always prefer what's passed explicitlyin the 'lang' parameter.
                HttpContext.SetPrincipalAppLanguageForRequest(lang);

                // A local UserManagement reads the current user's saved preferences.
                var userManagement = new UserManagement();
                // Reads the user from System.Web.HttpContext.Current and casts it to
                // ServerPrincipal to get the id.
                UserPreference userPreference = userManagement.GetUserPreferenceDetails(((ServerPrincipal)System.Web.HttpContext.Current.User).UserId);

                // Reads the Language row of the system settings table with its ModifiedDate.
                // kvps[0] below throws if the row is missing.
                var kvps =
                    GlobalSettings.GetSystemSettings()
                        .DataTable.AsEnumerable()
                        .Select(
                            a =>
                                new
                                {
                                    Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                    Value =
                                        a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                                    ModifiedDate =
                                        a.Field<DateTime>(
                                            GlobalAppSettings.DBColumns.DB_SystemSettings.ModifiedDate)
                                }).Where(a => a.Key == SystemSettingKey.Language.ToString()).ToList();

                // The language changed most recently wins. If the system language was modified
                // after the user's own preference, the system value is used; otherwise the user's.
                // This choice affects only the returned URL, not the cookie set above.
                lang = kvps[0].ModifiedDate > userPreference.LanguageSettings.ModifiedDate ? LanguageTag.GetCachedInstance(kvps[0].Value) : LanguageTag.GetCachedInstance(userPreference.LanguageSettings.Language);
                // Sets the language tag in the return URL.
                if (returnUrl.IsSet())
                {
                    // Rewrites the path of returnUrl so it carries the chosen language tag. A null
                    // lang passes null.
                    returnUrl =
                        LocalizedApplication.Current.UrlLocalizerForApp.SetLangTagInUrlPath(HttpContext, returnUrl,
                            UriKind.RelativeOrAbsolute, lang?.ToString()).ToString();
                }
                // Returns the possibly rewritten URL, or the input unchanged when it was not set.
                return Json(new { returnUrl});
            }
            catch (Exception e)
            {
                // Logs the error. The null returned next makes ASP.NET MVC send an empty result
                // instead of JSON.
                LogExtension.LogError("Error in setting language ", e, MethodBase.GetCurrentMethod(), "");
                return null;
            }
        }

        /// <summary>
        ///     Gets the storage settings view.
        /// </summary>
        /// <returns>
        ///     Storage settings view
        /// </returns>
        public ActionResult Storage()
        {
            // Stays empty unless the connection type is HTTP.
            string blobUrl = string.Empty;
            // Parses the stored Azure connection string. An invalid string throws here, and this
            // action has no catch.
            var cloudStorageAccount = CloudStorageAccount.Parse(GlobalAppSettings.AzureBlob.ConnectionString);
            ViewBag.ConnectionString = GlobalAppSettings.AzureBlob.ConnectionString;
            // The account name comes from the parsed credentials rather than a separate setting.
            ViewBag.AccountName = cloudStorageAccount.Credentials.AccountName;
            ViewBag.EndPoint = GlobalAppSettings.AzureBlob.AzureBlobStorageUri;
            // Exports the account key as Base64 for the view to show.
            ViewBag.AccessKey = cloudStorageAccount.Credentials.ExportBase64EncodedKey();
            ViewBag.ContainerName = GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName;
            ViewBag.ConnectionType = GlobalAppSettings.AzureBlob.ConnectionType;
            // Compares against the lower-cased name of the Http member, so the stored type must be
            // exactly "http".
            if (GlobalAppSettings.AzureBlob.ConnectionType == AzureBlobConnectionType.Http.ToString().ToLower())
            {
                // Only in the HTTP case is the parsed blob endpoint shown.
                blobUrl = cloudStorageAccount.BlobEndpoint.ToString();
            }
            ViewBag.BlobUrl = blobUrl;
            // Tells the view which storage type is currently active.
            ViewBag.StorageType = GlobalAppSettings.SystemSettings.StorageType;
            return View();
        }

        /// <summary>
        /// POST method to add/Update AD schedule settings
        /// </summary>
        /// <param name="scheduleSettingsData">Active Directory schedule Settings</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateActiveDirectorySchedule(string scheduleSettingsData)
        {
            // Any failure, including a missing "ScheduleItem" key, is logged, the settings are
            // reloaded and an error text is returned.
            try
            {
                // Json.NET turns the top level into a dictionary. A nested object stays a JObject
                // for the dynamic parse below.
                var adScheduleDetail = JsonConvert.DeserializeObject<Dictionary<string, object>>(scheduleSettingsData);
                // Throws KeyNotFoundException when the posted JSON has no "ScheduleItem" property.
                dynamic adScheduleData = adScheduleDetail["ScheduleItem"];
                // Converts the dynamic schedule data into a ScheduleItem, including
                // NextScheduleString.
                ScheduleItem scheduleItem = settingsObject.GetParseSchedule(adScheduleData);
                // Saves the parsed schedule through the static model.
                SystemSettingsModel.UpdateActiveDirectorySchedule(scheduleItem);
                // Reloads settings after the save so this process sees the new schedule.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // Asks the API side to refresh its settings too.
                ApiHandler.WebClientApiRequest(new object(), "/api/refresh-system-settings");
                // Both properties carry the same next-run text.
                return Json(new { result = scheduleItem.NextScheduleString, nextSchedule = scheduleItem.NextScheduleString });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while adding the active directory credentials into the database", exception, MethodBase.GetCurrentMethod(), "");
                // Reloads even on failure so the in-process settings match whatever was stored.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // The error text is marked for translation.
                return Json(new { result = "[[[Error in getting Next Schedule]]]" });
            }
        }

        /// <summary>
        /// POST method to add/Update AD settings
        /// </summary>
        /// <param name="adSettingsData">AD Settings</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateActiveDirectorySettings(string adSettingsData)
        {
            // Parsed before the try, so malformed JSON raises out of the action instead of
            // returning a failure object.
            var activeDirectoryDetail = JsonConvert.DeserializeObject<ActiveDirectoryDetail>(adSettingsData);

            // Save or reload exceptions are logged and returned with their message.
            try
            {
                // Tests the submitted URL, account and port before anything is stored.
                AdResponse response = SecurityFunctions.TestLdapConnection(activeDirectoryDetail.LdapUrl, activeDirectoryDetail.UserName, activeDirectoryDetail.Password, activeDirectoryDetail.PortNo);
                // Credentials are stored only when the live test succeeds.
                if(response.Status)
                {
                    // Saves the tested Active Directory details through the controller's
                    // UserManagement.
                    _userManagement.SaveActiveDirectoryCredentials(activeDirectoryDetail);
                }
                else
                {
                    // A failed test returns its message and skips the reload and refresh.
                    return Json(new { result = false, message = response.Message });
                }               
                
                // Reloads settings only after the credentials were saved.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // Asks the API side to refresh its settings too.
                ApiHandler.WebClientApiRequest(new object(), "/api/refresh-system-settings");
                // The success message is marked for translation.
                return Json(new { result = true, message = "[[[Settings has been updated successfully]]]" });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while adding the active directory credentials into the database", exception, MethodBase.GetCurrentMethod(), "");
                // Returns the raw exception message.
                return Json(new { result = false, message = exception.Message });
            }
        }

        /// <summary>
        /// POST method to add/Update Azure AD schedule settings
        /// </summary>
        /// <param name="scheduleSettingsData">Active Directory schedule Settings</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateAzureADSchedule(string scheduleSettingsData)
        {
            // Parse or save failures are logged, the settings are reloaded and a fixed error text
            // is returned.
            try
            {
                // Same parsing as the Active Directory schedule. A missing "ScheduleItem" key
                // throws into the catch.
                var scheduleDetail = JsonConvert.DeserializeObject<Dictionary<string, object>>(scheduleSettingsData);
                dynamic azureADScheduleData = scheduleDetail["ScheduleItem"];
                // Converts the dynamic schedule data into a ScheduleItem with its next-run text.
                ScheduleItem scheduleItem = settingsObject.GetParseSchedule(azureADScheduleData);
                // Saves the schedule through the Azure AD model method.
                SystemSettingsModel.UpdateAzureADSchedule(scheduleItem);
                // Only the in-process settings are reloaded. No refresh request goes to the API
                // here.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // Both properties hold the same next-run text.
                return Json(new { result = scheduleItem.NextScheduleString, nextSchedule = scheduleItem.NextScheduleString });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while adding the active directory credentials into the database", exception, MethodBase.GetCurrentMethod(), "");
                // Reloads even on failure so the in-process settings match the store.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // Returns a fixed error text.
                return Json(new { result = "Error in getting Next Schedule" });
            }
        }

        /// <summary>
        /// POST method to add/Update Database schedule settings
        /// </summary>
        /// <param name="scheduleSettingsData">Database schedule Settings</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateDatabaseSchedule(string scheduleSettingsData)
        {
            // Same flow as the Azure AD schedule, applied to the database user-import schedule.
            try
            {
                // A missing "ScheduleItem" key throws into the catch.
                var scheduleDetail = JsonConvert.DeserializeObject<Dictionary<string, object>>(scheduleSettingsData);
                dynamic databaseScheduleData = scheduleDetail["ScheduleItem"];
                // Converts the dynamic schedule data into a ScheduleItem with its next-run text.
                ScheduleItem scheduleItem = settingsObject.GetParseSchedule(databaseScheduleData);
                // Saves the schedule through the database model method.
                SystemSettingsModel.UpdateDatabaseSchedule(scheduleItem);
                // Reloads the in-process settings. No API refresh is requested.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // Returns the next-run text under both properties.
                return Json(new { result = scheduleItem.NextScheduleString, nextSchedule = scheduleItem.NextScheduleString });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while adding the database user directory credentials into the database", exception, MethodBase.GetCurrentMethod(), "");
                // Reloads even after a failure.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // Returns a fixed error text.
                return Json(new { result = "Error in getting Next Schedule" });
            }
        }

        /// <summary>
        /// POST method to add/Update AzureAd settings
        /// </summary>
        /// <param name="adSettingsData">Azure AD Settings</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateAzureAdSettings(string adSettingsData)
        {
            // Parsed before the try, so malformed JSON is not turned into a failure object.
            var azureADDetail = JsonConvert.DeserializeObject<AzureADDetail>(adSettingsData);
            
            // Save or reload exceptions are logged and returned with their message.
            try
            {
                // Tests the tenant, client id and key against the static Azure resource, endpoint
                // and API version.
                AdResponse response = SecurityFunctions.TestAzureConnection(azureADDetail.TenantName, azureADDetail.ClientId, azureADDetail.ClientKey, AzureADDetail.Resource, AzureADDetail.AuthenticationEndpoint, AzureADDetail.APIVersion);
                // Credentials are saved only when the live test succeeds.
                if (response.Status)
                {
                    // Saves the tested Azure AD details through the controller's UserManagement.
                    _userManagement.SaveAzureADCredentials(azureADDetail);
                }
                else
                {
                    // A failed test returns its message and skips the reload.
                    return Json(new { result = false, message = response.Message });
                }
                
                // Reloads only in-process settings, with no API refresh.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // The success message is marked for translation.
                return Json(new { result = true, message = "[[[Settings has been updated successfully]]]" });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while adding the azure active directory credentials into the database", exception, MethodBase.GetCurrentMethod(), "");
                // Returns the raw exception message.
                return Json(new { result = false, message = exception.Message });
            }
        }

        /// <summary>
        /// Method to post SAML settings
        /// </summary>
        /// <param name="samlSettingsData">Actual Settings</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateSamlSettings(SAMLSettings samlSettingsData)
        {
            // The model binder fills SAMLSettings from the posted form, and the update reports
            // success as a boolean.
            bool response = new SystemManagement().UpdateSAMLSettings(samlSettingsData);
            // The restart is scheduled only after a successful save.
            if (response)
            {
                // Saved SAML settings only take effect after a restart. Unloading the AppDomain once
                // this answer is sent makes the application reload on the next request.
                ((HttpWorkerRequest)HttpContext.GetService(typeof(HttpWorkerRequest))).SetEndOfSendNotification((request, data) => HttpRuntime.UnloadAppDomain(), null);
            }
            // The answer is the bare boolean, not an object with result and message.
            return Json(response);
        }

        /// <summary>
        /// POST method to add/Update System Settings
        /// </summary>
        /// <param name="systemSettingsData">SMTP Settings</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateSystemSettings(string systemSettingsData)
        {
            // Parsed before the try, so a malformed payload raises out of the action.
            SystemSettings settings = JsonConvert.DeserializeObject<SystemSettings>(systemSettingsData);
            // Save or reload exceptions are logged and returned with their message.
            try
            {
                // Saves the parsed settings through the static model.
                SystemSettingsModel.UpdateSystemSettings(settings);
                // Reloads settings only after the save returns.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) + ServerSetup.Configuration);
                // Asks the API side to refresh its settings too.
                ApiHandler.WebClientApiRequest(new object(), "/api/refresh-system-settings");
                // The success message is marked for translation.
                return Json(new { result = true, message = "[[[Settings has been updated successfully]]]" });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while adding System Settings into the database", exception, MethodBase.GetCurrentMethod(), "");
                // Returns the raw exception message.
                return Json(new { result = false, message = exception.Message });
            }
        }

        /// <summary>
        /// Controller method to get User Settings view
        /// </summary>
        /// <returns>User settings view</returns>
        public ActionResult UserSettings()
        {
            // The view preselects the activation type from the cached settings.
            ViewBag.UserSettings = GlobalAppSettings.SystemSettings.ActivationType;
            // Renders the view. Changes are posted to SaveUserSettings.
            return View();
        }

        /// <summary>
        /// POST method to save database settings
        /// </summary>
        /// <param name="connection">connection details</param>
        /// <param name="schemaInfo">schema information</param>
        /// <returns>Success</returns>
        [HttpPost]
        public JsonResult SaveDatabaseSettings(string connection, string schemaInfo, string activeStatus)
        {
            // Parsed before the try, so malformed JSON raises out of the action.
            DatabaseConfiguration dbConfigurations = JsonConvert.DeserializeObject<DatabaseConfiguration>(connection);
            // The schema arrives as a separate JSON string describing where the user data is.
            ImportUserQuerySchema schemaInformation = JsonConvert.DeserializeObject<ImportUserQuerySchema>(schemaInfo);

            // Any exception from the test, configuration or save is logged and returned with its
            // message.
            try
            {
                // Opens a trial connection. Nothing is saved unless it succeeds.
                DataResponse response = new ImportUsersFromDatabase().TestDatabaseConnection(dbConfigurations);
                // Settings are built and saved only after a successful test.
                if (response.Success)
                {
                    // Combines the schema, the connection and the activeStatus text into one
                    // DbSettings object to store.
                    DbSettings databaseSettings = _userManagement.DatabaseSettingsConfiguration(schemaInformation, dbConfigurations, activeStatus);
                    // A false return from the save is reported as a failure. There is no settings
                    // reload on this path.
                    if (!_userManagement.SaveDatabaseSettings(databaseSettings))
                    {
                        // Returns the failure with the connection test's message text.
                        return Json(new { result = false, message=response.Message });
                    }
                }
                else
                {
                    // A failed test returns its message without saving.
                    return Json(new { result = false, message = response.Message });
                }
                // Reached only when the test passed and the save returned true.
                return Json(new { result = true, message = "[[[Settings has been updated successfully]]]" });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while saving the databse settings into the database", exception, MethodBase.GetCurrentMethod(), "");
                // Returns the raw exception message.
                return Json(new { result = false, message = exception.Message });
            }
        }

        /// <summary>
        /// Controller method to get Dashboard Settings view
        /// </summary>
        /// <returns>Dashboard settings view</returns>
        public ActionResult DashboardSettings()
        {
            // The view shows the cached IsMarkItemsPublic flag.
            ViewBag.DashboardSettings = GlobalAppSettings.SystemSettings.IsMarkItemsPublic;
            // Renders the view. Changes go to UpdateDashboardSettings.
            return View();
        }

        /// <summary>
        /// POST method to add/Update Dashboard Settings
        /// </summary>
        /// <param name="dashboardSettingsData">Dashboard setting</param>
        /// <returns>Json object</returns>
        [HttpPost]
        public JsonResult UpdateDashboardSettings(SystemSettings dashboardSettingsData)
        {
            // One SystemManagement instance serves the check and the write.
            var systemManagement = new SystemManagement();
            // A failed write is logged and reported. The reload and refresh then do not run.
            try
            {
                // Updates the IsMarkItemsPublic row when it exists and adds it otherwise.
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.IsMarkItemsPublic.ToString()))
                {
                    // Stored as the boolean's ToString form, "True" or "False".
                    systemManagement.UpdateSystemSetting(dashboardSettingsData.IsMarkItemsPublic.ToString(), SystemSettingKey.IsMarkItemsPublic.ToString());
                }
                else
                {
                    // Key first here, value first in UpdateSystemSetting.
                    systemManagement.AddSystemSetting(SystemSettingKey.IsMarkItemsPublic.ToString(),
                        dashboardSettingsData.IsMarkItemsPublic.ToString());
                }
                // Reloads settings in this process after the write.
                GlobalSettings.InitializeSystemSettings(new GlobalAppSettings().GetConfigFilePath(false) +
                                                          ServerSetup.Configuration);
                // Asks the API side to refresh its settings too.
                ApiHandler.WebClientApiRequest(new object(), "/api/refresh-system-settings");
                // The success message is marked for translation.
                return Json(new { result = true, message = "[[[Dashboard Settings has been updated successfully]]]" });
            }
            catch (Exception exception)
            {
                // Logs the failure with method metadata.
                LogExtension.LogError("Exception while adding Dashboard Settings into the database", exception,
                    MethodBase.GetCurrentMethod(), "");
                // Returns the raw exception message.
                return Json(new { result = false, message = exception.Message });
            }
        }
    }
}
