namespace Syncfusion.Server.Dashboards
{
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.Routing;
    using System.Web.Security;
    using Syncfusion.Server.Base;

    /// <summary>
    /// The web app's start: loads the schema columns and the system settings as the tools do,
    /// registers the routes, and makes the sign-in cookie a <see cref="ServerPrincipal"/>.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            var settings = new GlobalAppSettings();
            settings.InitializeDatabaseColumns(AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["SystemConfigurationPath"] + ServerSetup.DBSchema);
            settings.InitializeSystemSettings(settings.GetConfigFilePath(false, false) + ServerSetup.Configuration);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }

        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            var identity = Context.User == null ? null : Context.User.Identity as FormsIdentity;
            int userId;
            if (identity != null && identity.IsAuthenticated && int.TryParse(identity.Name, out userId))
            {
                var user = new UserManagement().FindUserByUserId(userId);
                Context.User = user == null ? null : new ServerPrincipal(identity, user.UserId, user.UserName);
            }
        }
    }
}
