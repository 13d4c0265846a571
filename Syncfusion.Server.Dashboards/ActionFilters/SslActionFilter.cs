using System;
using System.Web.Mvc;
using Syncfusion.Server.Base;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    /// <summary>
    /// When the site's base URL is https, a request that came over http is redirected to https.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class SslActionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            var baseUrl = GlobalAppSettings.SystemSettings == null ? null : GlobalAppSettings.SystemSettings.BaseUrl;
            if (baseUrl != null && baseUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && !request.IsSecureConnection)
            {
                filterContext.Result = new RedirectResult("https://" + request.Url.Host + request.RawUrl);
            }
        }
    }
}
