/*
 * Holds the site address, language, time zone, activation period and outgoing mail settings, which
 * LoadDatabaseSettings fills from same-named keys of the settings table.
 */
namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The settings kept in the system settings table.
    /// </summary>
    public partial class SystemSettings
    {
        public string BaseUrl { get; set; }

        public string Language { get; set; }

        public string TimeZone { get; set; }

        public int ActivationExpirationDays { get; set; }

        public string MailSettingsHost { get; set; }

        public int MailSettingsPort { get; set; }

        public string MailSettingsAddress { get; set; }

        public string MailSettingsSenderName { get; set; }

        public string MailSettingsUserName { get; set; }

        /// <summary>
        /// Kept encrypted; SendCustomMail decrypts it with the 128-bit key length before signing
        /// in.
        /// </summary>
        public string MailSettingsPassword { get; set; }

        /// <summary>
        /// Sets EnableSsl on the SMTP client in SendCustomMail.
        /// </summary>
        public bool MailSettingsIsSecureAuthentication { get; set; }
    }
}
