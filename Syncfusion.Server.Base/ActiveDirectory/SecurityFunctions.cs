using System.DirectoryServices;

namespace Syncfusion.Server.Base.ActiveDirectory
{
    public interface ISecurityFunctions
    {
        bool UserLogOn(string ldapUrl, string userName, string password, int portNo);
    }

    /// <summary>
    /// Checks a directory user's password by binding to the LDAP server as that user.
    /// </summary>
    public class SecurityFunctions : ISecurityFunctions
    {
        public bool UserLogOn(string ldapUrl, string userName, string password, int portNo)
        {
            try
            {
                var host = ldapUrl.Replace("LDAP://", string.Empty).Replace("ldap://", string.Empty).TrimEnd('/');
                using (var entry = new DirectoryEntry("LDAP://" + host + ":" + portNo, userName, password))
                {
                    return entry.NativeObject != null;
                }
            }
            catch (System.Exception exception)
            {
                Logger.LogExtension.LogError("LDAP sign-in failed", exception, System.Reflection.MethodBase.GetCurrentMethod());
                return false;
            }
        }
    }

    /// <summary>
    /// The LDAP server that directory users sign in against.
    /// </summary>
    public class ActiveDirectoryDetail
    {
        public string LdapUrl { get; set; }

        public int PortNo { get; set; }
    }
}
