namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs every given number of minutes.
    /// </summary>
    public class HourlySchedule
    {
        public int MinutesInterval { get; set; }
    }
}
