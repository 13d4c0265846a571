using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using System;
using System.Reflection;
using System.Web.Mvc;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    /// <summary>
    /// This is the custom filter that allows the action only to the owner of the item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ItemOwnerActionFilter : ActionFilterAttribute
    {
        #region PRIVATE PROPERTIES
        /// <summary>
        /// Only the user who created the item may run the action. An unknown item gets the same
        /// permission-denied page as a non-owner.
        /// </summary>
        private readonly ItemManagement _itemManagement = new ItemManagement();
        #endregion

        #region METHODS
        /// <summary>
        /// filter each action method execution
        /// </summary>
        /// <param name="filterContext">context of the operation</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                // The action's own itemId parameter is the item checked; the request's itemId is
                // read only when the action has none. If both are missing, or the value is not a
                // Guid, this throws and the error view is shown.
                var itemId = Guid.Parse(filterContext.ActionParameters.ContainsKey("itemId") && filterContext.ActionParameters["itemId"] != null ? filterContext.ActionParameters["itemId"].ToString() : filterContext.HttpContext.Request.Params["itemId"].ToString());
                var itemDetail = _itemManagement.GetItemDetailsFromItemId(itemId, true);
                if (itemDetail == null)
                {
                    filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                }
                else if (itemDetail.CreatedById != ((ServerPrincipal)filterContext.HttpContext.User).UserId)
                {
                    filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                }
            }
            catch (Exception ex)
            {
                LogExtension.LogError("exception occured in item access action filter", ex, MethodBase.GetCurrentMethod(), string.Empty);
                filterContext.Result = new ViewResult { ViewName = "../Error/HttpError500" };
            }
            base.OnActionExecuting(filterContext);
        }
        #endregion
    }
}
