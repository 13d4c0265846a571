/*
 * Computes a schedule's next run. GetNextScheduleDate deserializes the schedule XML and walks the
 * lazy sequence that Runs produces in time order from the start boundary. It counts runs so it can
 * apply an end date or an occurrence limit, and it returns the first run at or after the current
 * UTC time. Runs picks one formula per schedule type, each indexed by a period counter. It uses
 * Positive to keep every interval at one or more and DayOfWeekInMonth for nth-weekday rules.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Works out when a schedule runs next.
    /// </summary>
    public static class ScheduleRecurrenceManager
    {
        /// <summary>
        /// The first run of the recurrence, from the start boundary on, that is not past (UTC);
        /// null when the schedule has ended before it (its end boundary or its number of runs).
        /// </summary>
        /// <param name="startBoundary">The first run (UTC).</param>
        /// <param name="recurrenceXml">The schedule's XML.</param>
        public static DateTime? GetNextScheduleDate(DateTime startBoundary, string recurrenceXml)
        {
            // If the XML yields no schedule, there is no next date.
            var schedule = ScheduleHelper.XMLDeserializer(recurrenceXml);
            if (schedule == null)
            {
                return null;
            }
            // The current time is read once, so the past-run test and the search limit use the
            // same instant.
            var now = DateTime.UtcNow;
            var count = 0;
            foreach (var run in Runs(schedule, startBoundary, now.AddYears(200)))
            {
                count++;
                // The count includes past runs, so with EndAfter and Occurrences 3 the fourth run
                // ends the schedule even when the first three are past. The end tests come before
                // the now test, so a future run beyond EndBoundary is rejected rather than
                // returned.
                if ((schedule.EndType == EndType.EndDate && run > schedule.EndBoundary) || (schedule.EndType == EndType.EndAfter && count > schedule.Occurrences))
                {
                    return null;
                }
                if (run >= now)
                {
                    return run;
                }
            }
            return null;
        }

        /// <summary>The runs in order, from the start on, until the limit.</summary>
        private static IEnumerable<DateTime> Runs(Schedule schedule, DateTime start, DateTime limit)
        {
            // Day-based types reuse the start's time of day on each computed date.
            var time = start.TimeOfDay;
            // Every month period is counted from this first-of-month date rather than chained, so
            // AddMonths never clamps and a DayOfMonth of 31 gives Jan 31, then Feb 28 in a
            // non-leap year, then Mar 31.
            var firstOfMonth = new DateTime(start.Year, start.Month, 1, 0, 0, 0, start.Kind);
            for (var period = 0; ; period++)
            {
                DateTime? run = null;
                switch (schedule.Type)
                {
                    case TaskScheduleType.Hourly:
                        // MinutesInterval counts minutes: period 3 with interval 15 gives the
                        // start plus 45 minutes.
                        run = start.AddMinutes((double)period * Positive(schedule.HourlySchedule.MinutesInterval));
                        break;
                    case TaskScheduleType.Daily:
                        run = start.AddDays((double)period * Positive(schedule.DailySchedule.DaysInterval));
                        break;
                    case TaskScheduleType.DailyWeekday:
                        // Each period is one calendar day, and a weekend date moves on to the next
                        // period without ending the loop.
                        run = start.Date.AddDays(period) + time;
                        if (run.Value.DayOfWeek == DayOfWeek.Saturday || run.Value.DayOfWeek == DayOfWeek.Sunday)
                        {
                            continue;
                        }
                        break;
                    case TaskScheduleType.Weekly:
                        var days = schedule.WeeklySchedule.DaysOfWeek ?? new DaysOfWeek();
                        var selected = new[] { days.Sunday, days.Monday, days.Tuesday, days.Wednesday, days.Thursday, days.Friday, days.Saturday };
                        // weekStart is the Sunday on or before start (Sunday is 0) plus
                        // WeeksInterval weeks per period, so interval 2 gives Sundays 0, 14 and 28
                        // days out.
                        var weekStart = start.Date.AddDays(-(int)start.DayOfWeek + 7 * period * Positive(schedule.WeeklySchedule.WeeksInterval));
                        if (weekStart > limit)
                        {
                            yield break;
                        }
                        for (var day = 0; day < 7; day++)
                        {
                            // Index 0 to 6 follows the Sunday-first order of selected, and days of
                            // the first week that fall before start are skipped.
                            if (selected[day] && weekStart.AddDays(day) + time >= start)
                            {
                                yield return weekStart.AddDays(day) + time;
                            }
                        }
                        // Weekly yields its own runs and skips the shared limit check below,
                        // relying on the weekStart test instead.
                        continue;
                    case TaskScheduleType.Monthly:
                        var month = firstOfMonth.AddMonths(period * Positive(schedule.MonthlySchedule.Months));
                        // DayOfMonth is clamped to the month's length, so 31 in April gives April
                        // 30.
                        run = month.AddDays(Math.Min(schedule.MonthlySchedule.DayOfMonth, DateTime.DaysInMonth(month.Year, month.Month)) - 1) + time;
                        break;
                    case TaskScheduleType.MonthlyDow:
                        var dow = schedule.MonthlyDowSchedule;
                        run = DayOfWeekInMonth(firstOfMonth.AddMonths(period * Positive(dow.Months)), dow.WeekOfMonth, dow.DayOfWeek) + time;
                        break;
                    case TaskScheduleType.Yearly:
                        var yearly = schedule.YearlySchedule;
                        // The year steps by YearsInterval and the day is clamped as in Monthly, so
                        // day 29 in February gives Feb 28 in non-leap years.
                        var monthOfYear = new DateTime(start.Year + period * Positive(yearly.YearsInterval), (int)yearly.Month, 1, 0, 0, 0, start.Kind);
                        run = monthOfYear.AddDays(Math.Min(yearly.DayOfMonth, DateTime.DaysInMonth(monthOfYear.Year, monthOfYear.Month)) - 1) + time;
                        break;
                    case TaskScheduleType.YearlyDow:
                        var yearlyDow = schedule.YearlyDowSchedule;
                        run = DayOfWeekInMonth(new DateTime(start.Year + period * Positive(yearlyDow.YearsInterval), (int)yearlyDow.MonthOfYear, 1, 0, 0, 0, start.Kind), yearlyDow.WeekOfMonth, yearlyDow.DayOfWeek) + time;
                        break;
                }
                // run stays null for a type the switch doesn't handle, which ends the sequence.
                if (run == null || run > limit)
                {
                    yield break;
                }
                // A date before start, such as a monthly day earlier in the start's own month, is
                // dropped and the next period is tried.
                if (run >= start)
                {
                    yield return run.Value;
                }
            }
        }

        /// <summary>An interval below one counts as one.</summary>
        private static int Positive(int interval)
        {
            return Math.Max(interval, 1);
        }

        /// <summary>The given day of the given week (or the last one) of the month.</summary>
        private static DateTime DayOfWeekInMonth(DateTime firstOfMonth, WeekOfMonth week, DayOfTheWeek day)
        {
            if (week == WeekOfMonth.Last)
            {
                var last = firstOfMonth.AddMonths(1).AddDays(-1);
                // Steps back from the month's last day to the wanted weekday: a last day numbered
                // 4 with a wanted day of 1 gives (4-1+7)%7 = 3 days back.
                return last.AddDays(-(((int)last.DayOfWeek - (int)day + 7) % 7));
            }
            // Finds the first wanted weekday, then adds whole weeks: a first day numbered 3, a
            // wanted day of 1 and week Second (1) give 5+7 = 12 days after the 1st, which is the
            // 13th.
            return firstOfMonth.AddDays(((int)day - (int)firstOfMonth.DayOfWeek + 7) % 7 + 7 * (int)week);
        }
    }
}
