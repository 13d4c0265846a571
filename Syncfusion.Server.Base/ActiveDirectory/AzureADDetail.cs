using System.Configuration;

namespace Syncfusion.Server.Base.ActiveDirectory
{
    /// <summary>
    /// The Azure AD application that reads the directory, and the Azure AD service it signs in to
    /// (the AzureADAuthenticationEndpoint app setting names another one).
    /// </summary>
    public class AzureADDetail
    {
        public static string Resource { get; } = "https://graph.windows.net/";

        public static string AuthenticationEndpoint { get; } = ConfigurationManager.AppSettings["AzureADAuthenticationEndpoint"] ?? "https://login.microsoftonline.com/";

        public static string APIVersion { get; } = "1.6";

        public string TenantName { get; set; }

        public string ClientId { get; set; }

        public string ClientKey { get; set; }
    }
}
