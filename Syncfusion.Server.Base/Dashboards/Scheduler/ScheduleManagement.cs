using System;
using Syncfusion.Server.Base.Data;

namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// The recurrence types of the schedules: a type's id is its <see cref="Scheduler.RecurrenceType" /> value.
    /// </summary>
    public class ScheduleManagement
    {
        public ScheduleManagement(IQueryBuilder queryBuilder, IDataProvider dataProvider)
        {
        }

        /// <summary>The name of the recurrence type id; empty for an unknown id (no schedule).</summary>
        public string GetRecurrenceType(int recurrenceTypeId)
        {
            return Enum.IsDefined(typeof(RecurrenceType), recurrenceTypeId) ? ((RecurrenceType)recurrenceTypeId).ToString() : string.Empty;
        }

        public int GetRecurrenceTypeId(string recurrenceType)
        {
            return (int)ParseEnum<RecurrenceType>(recurrenceType);
        }

        /// <summary>The enum value of the name (any case).</summary>
        public static T ParseEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
