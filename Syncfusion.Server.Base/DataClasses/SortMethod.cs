namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A sort of a list: the property to sort by and the direction ("ascending" or "descending").
    /// </summary>
    public class SortMethod
    {
        public string Name { get; set; }

        public string Direction { get; set; }
    }
}
