namespace Syncfusion.Server.Base
{
    /// <summary>
    /// What the server's licence allows; kept as XML in the system settings table by the licence's
    /// installation. Without one no user is licensed.
    /// </summary>
    public class LicenseSettings
    {
        public bool IsUserBasedLicense { get; set; } = true;

        public int UserCount { get; set; }
    }
}
