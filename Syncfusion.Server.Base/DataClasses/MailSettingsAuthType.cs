namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// How the web app signs in to the SMTP server; kept as its number in the system settings table.
    /// </summary>
    public enum MailSettingsAuthType
    {
        None = 0,

        UserName = 1
    }
}
