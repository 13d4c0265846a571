namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs on a day of a week of a month of every given number of years; the strings are the names for the form.
    /// </summary>
    public class YearlyDowSchedule
    {
        public WeekOfMonth WeekOfMonth { get; set; }

        public DayOfTheWeek DayOfWeek { get; set; }

        public MonthOfTheYear MonthOfYear { get; set; }

        public int YearsInterval { get; set; }

        public string DaysOfTheWeek { get; set; }

        public string WeeksOfTheMonth { get; set; }

        public string MonthsOfTheYear { get; set; }
    }
}
