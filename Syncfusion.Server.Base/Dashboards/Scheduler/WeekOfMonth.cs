namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// The week of the month of a day-of-week recurrence.
    /// </summary>
    public enum WeekOfMonth
    {
        First,

        Second,

        Third,

        Fourth,

        Last
    }
}
