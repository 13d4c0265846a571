using System.Configuration;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// Calls the dashboard server's API service, whose address is the ApiServiceUrl app setting.
    /// </summary>
    public static class ApiHandler
    {
        public static string ApiServiceUrl { get; set; } = ConfigurationManager.AppSettings["ApiServiceUrl"];

        /// <summary>Posts the request as JSON to the API path and returns the answer's body.</summary>
        public static string WebClientApiRequest(object request, string apiPath)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(ApiServiceUrl.TrimEnd('/') + apiPath, "POST", new JavaScriptSerializer().Serialize(request));
            }
        }
    }
}
