namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// The days of the week a weekly schedule runs on.
    /// </summary>
    public class DaysOfWeek
    {
        public bool Sunday { get; set; }

        public bool Monday { get; set; }

        public bool Tuesday { get; set; }

        public bool Wednesday { get; set; }

        public bool Thursday { get; set; }

        public bool Friday { get; set; }

        public bool Saturday { get; set; }
    }
}
