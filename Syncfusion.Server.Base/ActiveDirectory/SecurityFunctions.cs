using System;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Net;
using System.Text;

namespace Syncfusion.Server.Base.ActiveDirectory
{
    public interface ISecurityFunctions
    {
        bool UserLogOn(string ldapUrl, string userName, string password, int portNo);

        AdResponse TestLdapConnection(string ldapUrl, string userName, string password, int portNo);

        AdResponse TestAzureConnection(string tenantName, string clientId, string clientKey, string resource, string authenticationEndpoint, string apiVersion);
    }

    /// <summary>
    /// Checks a directory user's password by binding to the LDAP server as that user, and the
    /// credentials of the user directories.
    /// </summary>
    public class SecurityFunctions : ISecurityFunctions
    {
        public bool UserLogOn(string ldapUrl, string userName, string password, int portNo)
        {
            var response = TestLdapConnection(ldapUrl, userName, password, portNo);
            if (!response.Status)
            {
                Logger.LogExtension.LogInfo("LDAP sign-in failed: " + response.Message, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return response.Status;
        }

        /// <summary>Binds to the LDAP server with the account.</summary>
        public AdResponse TestLdapConnection(string ldapUrl, string userName, string password, int portNo)
        {
            try
            {
                var host = ldapUrl.Replace("LDAP://", string.Empty).Replace("ldap://", string.Empty).TrimEnd('/');
                using (var entry = new DirectoryEntry("LDAP://" + host + ":" + portNo, userName, password))
                {
                    return new AdResponse { Status = entry.NativeObject != null, Message = "[[[Connection successful]]]" };
                }
            }
            catch (Exception exception)
            {
                return new AdResponse { Status = false, Message = exception.Message };
            }
        }

        /// <summary>Asks the Azure AD service for an access token of the application (client credentials).</summary>
        public AdResponse TestAzureConnection(string tenantName, string clientId, string clientKey, string resource, string authenticationEndpoint, string apiVersion)
        {
            try
            {
                using (var client = new WebClient())
                {
                    var answer = Encoding.UTF8.GetString(client.UploadValues(authenticationEndpoint.TrimEnd('/') + "/" + tenantName + "/oauth2/token", new NameValueCollection
                    {
                        { "grant_type", "client_credentials" }, { "client_id", clientId }, { "client_secret", clientKey }, { "resource", resource }
                    }));
                    var status = answer.Contains("\"access_token\"");
                    return new AdResponse { Status = status, Message = status ? "[[[Connection successful]]]" : answer };
                }
            }
            catch (Exception exception)
            {
                return new AdResponse { Status = false, Message = exception.Message };
            }
        }
    }

    /// <summary>
    /// The LDAP server that directory users sign in against, and the account that reads it.
    /// </summary>
    public class ActiveDirectoryDetail
    {
        public string LdapUrl { get; set; }

        public int PortNo { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string DistinguishedName { get; set; }

        public bool EnableSsl { get; set; }
    }
}
