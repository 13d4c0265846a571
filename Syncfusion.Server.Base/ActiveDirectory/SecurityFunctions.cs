using System;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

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
        /// <summary>
        /// Binds as the directory user: a name that is not a DN is first looked up (anonymously, by
        /// uid or sAMAccountName under the base DN of the URL, e.g. ldap://host/dc=example,dc=com).
        /// An empty password is refused, as LDAP servers take it for an anonymous bind.
        /// </summary>
        public bool UserLogOn(string ldapUrl, string userName, string password, int portNo)
        {
            var response = string.IsNullOrEmpty(password)
                ? new AdResponse { Status = false, Message = "No password" }
                : TestLdapConnection(ldapUrl, DistinguishedNameOf(ldapUrl, userName, portNo), password, portNo);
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
                // Reading the base entry (the root DSE without a base) binds; Mono's DirectoryEntry
                // has no NativeObject. The searcher holds its own connection: disposing it closes
                // that, which Mono's finalizer of an open connection can crash the process doing.
                using (var entry = new DirectoryEntry(LdapPath(ldapUrl, portNo), userName, password, AuthenticationTypes.None))
                using (var searcher = new DirectorySearcher(entry) { SearchScope = SearchScope.Base })
                {
                    searcher.FindOne();
                    return new AdResponse { Status = true, Message = "[[[Connection successful]]]" };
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

        /// <summary>LDAP://host:port/base DN of a URL "[ldap://]host[:port][/base DN]".</summary>
        private static string LdapPath(string ldapUrl, int portNo)
        {
            var address = Regex.Replace(ldapUrl.Trim(), "^ldaps?://", string.Empty, RegexOptions.IgnoreCase);
            var slash = address.IndexOf('/');
            var host = (slash < 0 ? address : address.Substring(0, slash)).Split(':')[0];
            return "LDAP://" + host + ":" + portNo + (slash < 0 ? string.Empty : address.Substring(slash).TrimEnd('/'));
        }

        /// <summary>The DN of the account with the user name; the name itself when it is a DN or is not found.</summary>
        private static string DistinguishedNameOf(string ldapUrl, string userName, int portNo)
        {
            if (userName.Contains("="))
            {
                return userName;
            }
            try
            {
                var name = Regex.Replace(userName, @"[\\*()\0]", m => "\\" + ((int)m.Value[0]).ToString("x2"));
                using (var entry = new DirectoryEntry(LdapPath(ldapUrl, portNo), string.Empty, string.Empty, AuthenticationTypes.None))
                using (var searcher = new DirectorySearcher(entry, "(|(uid=" + name + ")(sAMAccountName=" + name + "))"))
                {
                    var result = searcher.FindOne();
                    return result == null ? userName : result.Path.Substring(result.Path.IndexOf('/', "LDAP://".Length) + 1);
                }
            }
            catch (Exception)
            {
                return userName;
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
