// Stand-in for the Azure AD service that the user directory signs in to (a sign-in service of
// Microsoft's, not rebuilt), beside the OWIN Azure AD sign-in stand-in (stubs/Owin). It serves only
// what SecurityFunctions.TestAzureConnection calls: POST /<tenant>/oauth2/token with the client
// credentials grant, which gives an access token only to the tenant, client id and key of its
// App.config, and answers any other with HTTP 401 and an "invalid_client" error.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Syncfusion.Server.Dashboards.AzureADDirectory
{
    public static class Program
    {
        /// <summary>Serves at the given address (default http://127.0.0.1:9020/).</summary>
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:9020/");
            listener.Start();
            Console.WriteLine("Azure AD directory stand-in listening at " + string.Join(" ", listener.Prefixes));
            while (true)
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var form = HttpUtility.ParseQueryString(body);
                var settings = ConfigurationManager.AppSettings;
                var granted = context.Request.HttpMethod == "POST"
                    && context.Request.Url.AbsolutePath == "/" + settings["TenantName"] + "/oauth2/token"
                    && form["grant_type"] == "client_credentials"
                    && form["client_id"] == settings["ClientId"]
                    && form["client_secret"] == settings["ClientKey"];
                Console.WriteLine(context.Request.Url.AbsolutePath + " " + form["client_id"] + (granted ? " granted" : " refused"));
                var answer = Encoding.UTF8.GetBytes(granted
                    ? "{\"token_type\":\"Bearer\",\"expires_in\":\"3600\",\"resource\":\"" + HttpUtility.JavaScriptStringEncode(form["resource"]) + "\",\"access_token\":\"" + Guid.NewGuid().ToString("N") + "\"}"
                    : "{\"error\":\"invalid_client\",\"error_description\":\"The tenant, client id or key is not known.\"}");
                context.Response.StatusCode = granted ? 200 : 401;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
