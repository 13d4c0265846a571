namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Runs on a day of a month of every given number of years; the string is the month's name for the form.
    /// </summary>
    public class YearlySchedule
    {
        public int DayOfMonth { get; set; }

        public MonthOfTheYear Month { get; set; }

        public int YearsInterval { get; set; }

        public string MonthsOfTheYear { get; set; }
    }
}
