namespace Syncfusion.Server.Base.Dashboards.SchedulerService
{
    /// <summary>
    /// The dashboards scheduler service.
    /// </summary>
    public class SchedulerService
    {
        /// <summary>
        /// Gets the name the scheduler service is installed under.
        /// </summary>
        /// <returns>The service name.</returns>
        public static string GetSchedulerServiceName()
        {
            return "Syncfusion.Server.Base.Dashboards.SchedulerService";
        }
    }
}
