namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// The kind of recurrence of a schedule; MonthlyDayOfWeek and YearlyDayOfWeek are other names of MonthlyDow and YearlyDow.
    /// </summary>
    public enum TaskScheduleType
    {
        Hourly,

        Daily,

        DailyWeekday,

        Weekly,

        Monthly,

        MonthlyDow,

        Yearly,

        YearlyDow,

        MonthlyDayOfWeek = MonthlyDow,

        YearlyDayOfWeek = YearlyDow
    }
}
