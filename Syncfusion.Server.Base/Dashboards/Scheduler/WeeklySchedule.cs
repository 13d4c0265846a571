namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs on the chosen days of every given number of weeks.
    /// </summary>
    public class WeeklySchedule
    {
        public DaysOfWeek DaysOfWeek { get; set; }

        public int WeeksInterval { get; set; }
    }
}
