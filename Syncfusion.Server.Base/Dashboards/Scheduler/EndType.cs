namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// When a schedule ends: never, at its end boundary, or after its number of occurrences.
    /// </summary>
    public enum EndType
    {
        NoEnd,

        EndDate,

        EndAfter
    }
}
