using System;

namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// A synchronisation schedule as the settings keep it (its recurrence type id and XML) and as
    /// the schedule form shows it.
    /// </summary>
    public class ScheduleItem
    {
        public bool IsEnabled { get; set; }

        public int RecurrenceTypeId { get; set; }

        public string RecurrenceType { get; set; }

        /// <summary>The recurrence's XML.</summary>
        public string RecurrenceInfo { get; set; }

        public Schedule Recurrence { get; set; }

        public DateTime StartDate { get; set; }

        public string StartDateString { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? NextSchedule { get; set; }

        public string NextScheduleString { get; set; }
    }
}
