namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs on a day of a week (the first Monday, the last Friday, ...) of every given number of months; the strings are the names for the form.
    /// </summary>
    public class MonthlyDowSchedule
    {
        public WeekOfMonth WeekOfMonth { get; set; }

        public DayOfTheWeek DayOfWeek { get; set; }

        public int Months { get; set; }

        public string DaysOfTheWeek { get; set; }

        public string WeeksOfTheMonth { get; set; }
    }
}
