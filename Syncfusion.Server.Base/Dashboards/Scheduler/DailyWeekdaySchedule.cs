namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs on every weekday (Monday to Friday).
    /// </summary>
    public class DailyWeekdaySchedule
    {
        public bool WeekDay { get; set; }
    }
}
