namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The site, e-mail, user account, dashboard, Kerberos, notification and user directory
    /// settings, kept in the system settings table (each key is the property's name).
    /// </summary>
    public partial class SystemSettings
    {
        public string LoginLogo { get; set; }

        public string MainScreenLogo { get; set; }

        public string FavIcon { get; set; }

        public string WelcomeNoteText { get; set; }

        public string DateFormat { get; set; }

        /// <summary>True shows times in 24-hour form, false in 12-hour form.</summary>
        public bool TimeFormat { get; set; }

        public MailSettingsAuthType MailSettingsAuthType { get; set; }

        public bool IsSecureConnection { get; set; }

        public bool IsEnablePoweredBySyncfusion { get; set; }

        public bool IsEnableCopyrightInfo { get; set; }

        public string CopyrightInformation { get; set; }

        public ActivationType ActivationType { get; set; }

        /// <summary>Whether items marked public can be seen without signing in.</summary>
        public bool IsMarkItemsPublic { get; set; }

        /// <summary>Where the items are kept (the values of StorageType).</summary>
        public int StorageType { get; set; }

        public string MachineName { get; set; }

        public string HostDomain { get; set; }

        public NotificationSettings DefaultNotificationSettings { get; set; }

        public NotificationAdministration NotificationAdministration { get; set; }

        public string LdapUrl { get; set; }

        public int PortNo { get; set; }

        public string ActiveDirectoryUserName { get; set; }

        public string ActiveDirectoryPassword { get; set; }

        public string DistinguishedName { get; set; }

        public bool EnableSsl { get; set; }
    }
}
