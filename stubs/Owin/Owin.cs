// Stand-in for OWIN (Microsoft.Owin and its security middleware, not served by the package
// registry), with only what the web app calls: the request's OWIN context and its authentication
// manager, which keeps signed-in identities in cookies protected with the machine key. The Azure
// AD sign-in behind the "Azure ADFS" provider is a plain stand-in: a challenge leads to a sign-in
// page of this module, which asks for the Azure AD object identifier of the account and hands that
// identity to the callback in the external cookie.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(HttpContextBase context)
        {
            Authentication = new CookieAuthenticationManager(context);
        }

        public IAuthenticationManager Authentication { get; }
    }

    public static class OwinHttpRequestExtensions
    {
        public static IOwinContext GetOwinContext(this HttpRequestBase request)
        {
            var context = request.RequestContext.HttpContext;
            var owin = context.Items["owin.Environment"] as IOwinContext;
            if (owin == null)
            {
                owin = new OwinContext(context);
                context.Items["owin.Environment"] = owin;
            }
            return owin;
        }
    }
}

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        public string RedirectUri { get; set; }
    }

    public class AuthenticateResult
    {
        /// <summary>
        /// Only the identity is kept; OWIN's AuthenticateResult also carries the authentication
        /// properties and a description.
        /// </summary>
        public AuthenticateResult(ClaimsIdentity identity)
        {
            Identity = identity;
        }

        public ClaimsIdentity Identity { get; }
    }

    public class AuthenticationDescription
    {
        public string AuthenticationType { get; set; }
    }

    public interface IAuthenticationManager
    {
        void Challenge(AuthenticationProperties properties, params string[] authenticationTypes);
        Task<AuthenticateResult> AuthenticateAsync(string authenticationType);
        void SignIn(params ClaimsIdentity[] identities);
        void SignOut(params string[] authenticationTypes);
        IEnumerable<AuthenticationDescription> GetAuthenticationTypes();
    }

    public class CookieAuthenticationManager : IAuthenticationManager
    {
        public const string AzureADProvider = "Azure ADFS";
        private static readonly string[] Types = { "ExternalCookie", "ApplicationCookie", AzureADProvider };
        private readonly HttpContextBase _context;

        public CookieAuthenticationManager(HttpContextBase context)
        {
            _context = context;
        }

        public void Challenge(AuthenticationProperties properties, params string[] authenticationTypes)
        {
            // A challenge naming any type other than Azure ADFS does nothing here, whereas OWIN
            // passes it to the middleware registered for that type. The kept properties are turned
            // into a redirect by AzureADSignInModule at the end of the request.
            if (authenticationTypes.Contains(AzureADProvider))
            {
                _context.Items["owin.Challenge"] = properties ?? new AuthenticationProperties();
            }
        }

        public Task<AuthenticateResult> AuthenticateAsync(string authenticationType)
        {
            // Cookies are named ".Owin." plus the type here, unlike OWIN's cookie middleware,
            // whose default prefix is ".AspNet.".
            var cookie = _context.Request.Cookies[".Owin." + authenticationType];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                return Task.FromResult<AuthenticateResult>(null);
            }
            var text = Encoding.UTF8.GetString(MachineKey.Unprotect(Convert.FromBase64String(cookie.Value), "owin"));
            var claims = text.Split('\n').Where(l => l.Length > 0).Select(l => l.Split('\t')).Select(p => new Claim(p[0], p[1]));
            return Task.FromResult(new AuthenticateResult(new ClaimsIdentity(claims, authenticationType)));
        }

        public void SignIn(params ClaimsIdentity[] identities)
        {
            foreach (var identity in identities)
            {
                var text = string.Concat(identity.Claims.Select(c => c.Type + "\t" + c.Value + "\n"));
                var value = Convert.ToBase64String(MachineKey.Protect(Encoding.UTF8.GetBytes(text), "owin"));
                _context.Response.Cookies.Set(new HttpCookie(".Owin." + identity.AuthenticationType, value) { HttpOnly = true });
            }
        }

        public void SignOut(params string[] authenticationTypes)
        {
            foreach (var type in authenticationTypes)
            {
                _context.Response.Cookies.Set(new HttpCookie(".Owin." + type, string.Empty) { Expires = DateTime.UtcNow.AddYears(-1) });
            }
        }

        public IEnumerable<AuthenticationDescription> GetAuthenticationTypes()
        {
            // This returns a fixed list of three types, whereas OWIN describes the middleware
            // actually registered in the pipeline.
            return Types.Select(t => new AuthenticationDescription { AuthenticationType = t });
        }
    }

    /// <summary>
    /// Registered in Web.config. Turns a 401 answer to an Azure AD challenge into a redirect to the
    /// stand-in sign-in page (~/azure-ad-sign-in), and serves that page.
    /// </summary>
    public class AzureADSignInModule : IHttpModule
    {
        private const string ObjectIdentifierClaim = "http://schemas.microsoft.com/identity/claims/objectidentifier";

        public void Init(HttpApplication application)
        {
            application.BeginRequest += (sender, e) => SignInPage(new HttpContextWrapper(((HttpApplication)sender).Context));
            application.EndRequest += (sender, e) =>
            {
                var context = new HttpContextWrapper(((HttpApplication)sender).Context);
                var challenge = context.Items["owin.Challenge"] as AuthenticationProperties;
                if (challenge != null && context.Response.StatusCode == 401)
                {
                    context.Response.ClearContent();
                    context.Response.Redirect(VirtualPathUtility.ToAbsolute("~/azure-ad-sign-in") + "?redirectUri=" + HttpUtility.UrlEncode(challenge.RedirectUri), false);
                }
            };
        }

        /// <summary>The sign-in page: a form for the account's object identifier; its POST signs in.</summary>
        private static void SignInPage(HttpContextBase context)
        {
            if (!context.Request.Path.EndsWith("/azure-ad-sign-in", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var redirectUri = context.Request["redirectUri"];
            Guid objectId;
            if (context.Request.HttpMethod == "POST" && Guid.TryParse(context.Request.Form["objectidentifier"], out objectId))
            {
                var identity = new ClaimsIdentity(new[] { new Claim(ObjectIdentifierClaim, objectId.ToString()) }, "ExternalCookie");
                new CookieAuthenticationManager(context).SignIn(identity);
                context.Response.Redirect(string.IsNullOrEmpty(redirectUri) ? "~/" : redirectUri, false);
            }
            else
            {
                context.Response.ContentType = "text/html";
                context.Response.Write("<html><body><h1>Azure AD sign-in (stand-in)</h1><form method=\"post\">" +
                    "<input type=\"hidden\" name=\"redirectUri\" value=\"" + HttpUtility.HtmlAttributeEncode(redirectUri) + "\"/>" +
                    "Object identifier: <input name=\"objectidentifier\"/> <input type=\"submit\" value=\"Sign in\"/></form></body></html>");
            }
            context.ApplicationInstance.CompleteRequest();
        }

        public void Dispose()
        {
        }
    }
}
