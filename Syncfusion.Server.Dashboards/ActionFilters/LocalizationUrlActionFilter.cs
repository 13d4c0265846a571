using System;
using System.Web.Mvc;
using i18n;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    /// <summary>
    /// A request without a language in its URL gets the language kept in the i18n.langtag cookie.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class LocalizationUrlActionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var context = filterContext.HttpContext;
            var cookie = context.Request.Cookies["i18n.langtag"];
            if (context.GetPrincipalAppLanguageForRequest() == null && cookie != null)
            {
                context.SetPrincipalAppLanguageForRequest(LanguageTag.GetCachedInstance(cookie.Value), false);
            }
        }
    }
}
