/*
 * Restricts an action or controller to administrators: unauthenticated requests are sent to the
 * accounts login action, and authenticated non-admins get the PermissionDenied view.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;
using Syncfusion.Server.Base;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public sealed class AdminActionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (!filterContext.HttpContext.User.Identity.IsAuthenticated)
            {
                // Setting Result here stops the action from running, and MVC executes this
                // redirect instead.
                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "accounts" }, { "action", "login" } });
            }
            else if (!new GlobalAppSettings().IsAdmin(((ServerPrincipal)filterContext.HttpContext.User).UserId))
            {
                filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
