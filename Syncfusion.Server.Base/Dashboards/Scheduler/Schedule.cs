using System;

namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// A recurrence: its kind, the sub-schedule of that kind, when it starts (UTC) and when it
    /// ends. It is kept as XML (see <see cref="ScheduleHelper" />).
    /// </summary>
    public class Schedule
    {
        public TaskScheduleType Type { get; set; }

        public DateTime StartBoundary { get; set; }

        public DateTime EndBoundary { get; set; }

        public EndType EndType { get; set; }

        /// <summary>The number of runs of a schedule that ends after them.</summary>
        public int Occurrences { get; set; }

        public DateTime NextSchedule { get; set; }

        public HourlySchedule HourlySchedule { get; set; }

        public DailySchedule DailySchedule { get; set; }

        public DailyWeekdaySchedule DailyWeekdaySchedule { get; set; }

        public WeeklySchedule WeeklySchedule { get; set; }

        public MonthlySchedule MonthlySchedule { get; set; }

        public MonthlyDowSchedule MonthlyDowSchedule { get; set; }

        public YearlySchedule YearlySchedule { get; set; }

        public YearlyDowSchedule YearlyDowSchedule { get; set; }
    }
}
