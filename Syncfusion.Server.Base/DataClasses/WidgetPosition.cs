namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// Where a pinned item is on a homepage: its column and its place in the column, both counted from 0.
    /// </summary>
    public class WidgetPosition
    {
        public int Column { get; set; }

        public int Row { get; set; }
    }
}
