namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs every given number of days.
    /// </summary>
    public class DailySchedule
    {
        public int DaysInterval { get; set; }
    }
}
