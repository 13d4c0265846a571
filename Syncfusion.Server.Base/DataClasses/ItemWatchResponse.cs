/*
 * Holds whether an item watch or un-watch request succeeded.
 */
namespace Syncfusion.Server.Base.DataClasses
{
    public class ItemWatchResponse
    {
        public bool Status { get; set; }
    }
}
