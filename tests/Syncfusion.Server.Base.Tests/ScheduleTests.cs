/*
 * Checks ScheduleRecurrenceManager.GetNextScheduleDate for each recurrence type. Each test builds
 * a Schedule, sets its start, serializes it to XML with ScheduleHelper and asks for the next run
 * from that start. Expected dates are computed from today's UTC date, so the tests hold on any
 * day. Every start lies in the past, so the expected answer is the first run still ahead of the
 * current time. End dates and occurrence counts are also checked to turn a due run into no run.
 */
using System;
using System.Linq;
using Syncfusion.Server.Base.Dashboards.Scheduler;
using Xunit;

namespace Syncfusion.Server.Base.Tests
{
    /// <summary>The next run of a synchronisation schedule, from its start and its XML as the settings keep it.</summary>
    public class ScheduleTests
    {
        /// <summary>
        /// Midnight UTC of today; a run at this instant is already past by the time the tests run.
        /// </summary>
        private static readonly DateTime Today = DateTime.UtcNow.Date;

        /// <summary>This week's Sunday, at midnight (UTC).</summary>
        private static readonly DateTime Sunday = Today.AddDays(-(int)Today.DayOfWeek);

        private static readonly DateTime FirstOfMonth = new DateTime(Today.Year, Today.Month, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The start is written into the schedule as well as passed in, so the two agree.
        /// </summary>
        private static DateTime? Next(DateTime start, Schedule schedule)
        {
            schedule.StartBoundary = start;
            return ScheduleRecurrenceManager.GetNextScheduleDate(start, ScheduleHelper.XMLSerializer(schedule));
        }

        [Fact]
        public void DailyRunsEveryIntervalFromTheStartAndWeekdaysSkipTheWeekend()
        {
            var everyThirdDay = new Schedule { Type = TaskScheduleType.Daily, DailySchedule = new DailySchedule { DaysInterval = 3 } };
            // Every third day from nine days ago runs at -9, -6, -3 and 0 days; today's midnight
            // is past, so the next run is three days ahead.
            Assert.Equal(Today.AddDays(3), Next(Today.AddDays(-9), everyThirdDay));

            // The first day after today that is neither Saturday nor Sunday; from a Friday this
            // walks Saturday, Sunday, then Monday.
            var weekday = Today.AddDays(1);
            while (weekday.DayOfWeek == DayOfWeek.Saturday || weekday.DayOfWeek == DayOfWeek.Sunday)
            {
                weekday = weekday.AddDays(1);
            }
            Assert.Equal(weekday, Next(Today.AddDays(-7), new Schedule { Type = TaskScheduleType.DailyWeekday, DailyWeekdaySchedule = new DailyWeekdaySchedule { WeekDay = true } }));
        }

        [Fact]
        public void WeeklyRunsOnTheChosenDaysOfEveryIntervalOfWeeks()
        {
            // Every other week from last week's Sunday on: this week is skipped.
            var schedule = new Schedule
            {
                Type = TaskScheduleType.Weekly,
                WeeklySchedule = new WeeklySchedule { WeeksInterval = 2, DaysOfWeek = new DaysOfWeek { Thursday = true, Monday = true } }
            };
            // Starting last week's Sunday at 9:00, a two-week interval skips this week. Next
            // week's Monday, Sunday plus eight days, comes before its Thursday and keeps the 9:00
            // time.
            Assert.Equal(Sunday.AddDays(8).AddHours(9), Next(Sunday.AddDays(-7).AddHours(9), schedule));
        }

        [Fact]
        public void MonthlyRunsOnTheDayOrItsMonthsLastAndOnTheDayOfTheWeek()
        {
            // Every other month from three months ago: the next run is in next month.
            var start = FirstOfMonth.AddMonths(-3);
            var nextMonth = FirstOfMonth.AddMonths(1);
            // Day 31 every other month from three months ago runs in months -3, -1 and +1. In a
            // 30-day month it falls on the 30th, the month's last day, as computed here.
            Assert.Equal(nextMonth.AddDays(DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month) - 1),
                Next(start, new Schedule { Type = TaskScheduleType.Monthly, MonthlySchedule = new MonthlySchedule { DayOfMonth = 31, Months = 2 } }));

            // The last Friday of next month, found by scanning all of its days.
            var lastFriday = Enumerable.Range(0, DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month)).Select(d => nextMonth.AddDays(d)).Last(d => d.DayOfWeek == DayOfWeek.Friday);
            Assert.Equal(lastFriday, Next(start, new Schedule
            {
                Type = TaskScheduleType.MonthlyDayOfWeek,
                MonthlyDowSchedule = new MonthlyDowSchedule { WeekOfMonth = WeekOfMonth.Last, DayOfWeek = DayOfTheWeek.Friday, Months = 2 }
            }));
        }

        [Fact]
        public void YearlyRunsOnTheDateOrTheDayOfTheWeekOfEveryIntervalOfYears()
        {
            // Every other year from last year: the next run is next year.
            var start = new DateTime(Today.Year - 1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var year = Today.Year + 1;
            // February 29 every other year from last year's January 1 falls in next year; in a
            // non-leap year it becomes February 28.
            Assert.Equal(new DateTime(year, 2, DateTime.DaysInMonth(year, 2)),
                Next(start, new Schedule { Type = TaskScheduleType.Yearly, YearlySchedule = new YearlySchedule { Month = MonthOfTheYear.February, DayOfMonth = 29, YearsInterval = 2 } }));

            // ElementAt(1) takes the second Tuesday of March next year.
            var secondTuesday = Enumerable.Range(1, 31).Select(d => new DateTime(year, 3, d)).Where(d => d.DayOfWeek == DayOfWeek.Tuesday).ElementAt(1);
            Assert.Equal(secondTuesday, Next(start, new Schedule
            {
                Type = TaskScheduleType.YearlyDayOfWeek,
                YearlyDowSchedule = new YearlyDowSchedule { WeekOfMonth = WeekOfMonth.Second, DayOfWeek = DayOfTheWeek.Tuesday, MonthOfYear = MonthOfTheYear.March, YearsInterval = 2 }
            }));
        }

        [Fact]
        public void EndedScheduleHasNoNextRun()
        {
            // Runs nine, six and three days ago, then in three days.
            Func<Schedule> daily = () => new Schedule { Type = TaskScheduleType.Daily, DailySchedule = new DailySchedule { DaysInterval = 3 } };
            var endDate = daily();
            endDate.EndType = EndType.EndDate;
            // An end boundary of tomorrow falls before the run in three days, so there is no next
            // run. Moving the boundary to that day keeps the run, so the boundary is inclusive.
            endDate.EndBoundary = Today.AddDays(1);
            Assert.Null(Next(Today.AddDays(-9), endDate));
            endDate.EndBoundary = Today.AddDays(3);
            Assert.Equal(Today.AddDays(3), Next(Today.AddDays(-9), endDate));

            var endAfter = daily();
            endAfter.EndType = EndType.EndAfter;
            // The runs from nine days ago up to today's midnight make four occurrences, so a limit
            // of four leaves none and a limit of five allows the run in three days.
            endAfter.Occurrences = 4;
            Assert.Null(Next(Today.AddDays(-9), endAfter));
            endAfter.Occurrences = 5;
            Assert.Equal(Today.AddDays(3), Next(Today.AddDays(-9), endAfter));
        }
    }
}
