namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// A month of a yearly recurrence.
    /// </summary>
    public enum MonthOfTheYear
    {
        January = 1,

        February,

        March,

        April,

        May,

        June,

        July,

        August,

        September,

        October,

        November,

        December
    }
}
