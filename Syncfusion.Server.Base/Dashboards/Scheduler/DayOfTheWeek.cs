namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// The day of the week of a day-of-week recurrence (the values of System.DayOfWeek).
    /// </summary>
    public enum DayOfTheWeek
    {
        Sunday,

        Monday,

        Tuesday,

        Wednesday,

        Thursday,

        Friday,

        Saturday
    }
}
