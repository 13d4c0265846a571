namespace Syncfusion.Server.Dashboards
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Web;
    using System.Web.Routing;
    using System.Web.Security;
    using Syncfusion.Server.Base;

    /// <summary>
    /// The web app's start: loads the schema columns, the system settings and the Azure Blob
    /// storage settings (when configured) as the tools do,
    /// registers the routes, and makes the sign-in cookie a <see cref="ServerPrincipal"/>.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            var settings = new GlobalAppSettings();
            settings.InitializeDatabaseColumns(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SystemConfigurationPath"] + ServerSetup.DBSchema));
            settings.InitializeSystemSettings(settings.GetConfigFilePath(false, false) + ServerSetup.Configuration);
            settings.CheckAndGetAzureStorageSettings();
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            System.Web.Mvc.ViewEngines.Engines.Clear();
            System.Web.Mvc.ViewEngines.Engines.Add(new CaseInsensitiveRazorViewEngine());
        }

        public override void Init()
        {
            base.Init();
            ((FormsAuthenticationModule)Modules["FormsAuthentication"]).Authenticate += OnAuthenticate;
        }

        /// <summary>The forms-authentication cookie's user becomes the request's ServerPrincipal.</summary>
        private void OnAuthenticate(object sender, FormsAuthenticationEventArgs e)
        {
            var cookie = e.Context.Request.Cookies[FormsAuthentication.FormsCookieName];
            var ticket = cookie == null || string.IsNullOrEmpty(cookie.Value) ? null : FormsAuthentication.Decrypt(cookie.Value);
            int userId;
            if (ticket != null && !ticket.Expired && int.TryParse(ticket.Name, out userId))
            {
                var user = new UserManagement().FindUserByUserId(userId);
                if (user != null)
                {
                    e.User = new ServerPrincipal(new FormsIdentity(ticket), user.UserId, user.UserName);
                }
            }
        }
    }
}
