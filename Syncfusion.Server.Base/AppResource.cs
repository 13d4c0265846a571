namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Texts shared by the web app's pages and logs.
    /// </summary>
    public static class AppResource
    {
        /// <summary>Gets the detail the dashboards' errors are logged with.</summary>
        public static string DashboardsExceptionLogName
        {
            get { return "Dashboards"; }
        }
    }
}
