using System;
using System.Globalization;
using System.IO;
using System.Web;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The licence, the uploaded files and the date and time forms of the administration settings.
    /// </summary>
    public partial class GlobalAppSettings
    {
        /// <summary>What the installed licence allows (loaded with the system settings).</summary>
        public static LicenseSettings LicenseSettings { get; set; } = new LicenseSettings();

        /// <summary>Whether the server runs on Azure: its items are then kept in Azure blob storage.</summary>
        public static bool IsAzureApplication()
        {
            return AzureBlob != null;
        }

        /// <summary>The folder of the uploaded files (logos, scripts), ending in a separator.</summary>
        public string GetUploadedFilesPath()
        {
            return GetAppDataFolderPath() + "UploadedFiles" + Path.DirectorySeparatorChar;
        }

        /// <summary>The time zone id of the session (see <see cref="SetTimeZone" />), else the server's.</summary>
        public string GetSessionTimeZone()
        {
            var session = HttpContext.Current == null ? null : HttpContext.Current.Session;
            return (session == null ? null : session["TimeZone"] as string) ?? SystemSettings.TimeZone ?? TimeZoneInfo.Local.Id;
        }

        /// <summary>The date and time in the settings' date format and 12- or 24-hour time.</summary>
        public string GetDateTimeFormat(DateTime dateTime)
        {
            return dateTime.ToString(SystemSettings.DateFormat + (SystemSettings.TimeFormat ? " HH:mm" : " hh:mm tt"), CultureInfo.InvariantCulture);
        }
    }
}
