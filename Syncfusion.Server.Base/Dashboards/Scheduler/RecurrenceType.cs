namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// The recurrences offered for a schedule, by the names the schedule form sends; a schedule's recurrence type id is the value.
    /// </summary>
    public enum RecurrenceType
    {
        Hourly = 1,

        Daily,

        DailyWeekDay,

        Weekly,

        Monthly,

        MonthlyDOW,

        Yearly,

        YearlyDOW
    }
}
