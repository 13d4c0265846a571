namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A filter of a list: the property, how it is compared ("contains", else equal) and the value.
    /// </summary>
    public class FilterMethod
    {
        public string PropertyName { get; set; }

        public string FilterType { get; set; }

        public string FilterKey { get; set; }
    }
}
