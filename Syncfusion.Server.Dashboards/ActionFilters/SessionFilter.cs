using System;
using System.Web.Mvc;
using Syncfusion.Server.Dashboards.Models;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    /// <summary>
    /// A signed-in user whose session has lost the user's details (a new session behind a
    /// persistent sign-in cookie) gets them back before the action runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class SessionFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var context = filterContext.HttpContext;
            if (context.User != null && context.User.Identity.IsAuthenticated && context.Session != null && context.Session["displayname"] == null)
            {
                AccountModel.UpdateSession(null);
            }
        }
    }
}
