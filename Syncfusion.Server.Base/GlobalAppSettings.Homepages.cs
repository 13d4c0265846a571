using System.Web.Script.Serialization;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The JSON serializer of the values a page embeds (the user's homepages).
    /// </summary>
    public partial class GlobalAppSettings
    {
        public static JavaScriptSerializer Serializer { get; set; } = new JavaScriptSerializer();
    }
}
