namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs on a day of every given number of months (the month's last day when it is shorter).
    /// </summary>
    public class MonthlySchedule
    {
        public int DayOfMonth { get; set; }

        public int Months { get; set; }
    }
}
