/*
 * Carries the signed-in user's numeric id and name along with the identity, with no roles given to
 * the base principal, so IsInRole finds none.
 */
using System.Security.Principal;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The signed-in user of a request.
    /// </summary>
    public class ServerPrincipal : GenericPrincipal
    {
        public ServerPrincipal(IIdentity identity, int userId, string userName)
            : base(identity, null)
        {
            UserId = userId;
            UserName = userName;
        }

        public int UserId { get; }

        public string UserName { get; }
    }
}
