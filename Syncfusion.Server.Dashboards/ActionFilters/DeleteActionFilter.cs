/*
 * Lets the action run only when the signed-in user may delete the item named by the request's
 * itemId parameter. A denial answers with a JSON DataResponse whose HasPermission is false. Any
 * exception, such as a missing or non-Guid itemId or a user that is not a ServerPrincipal, is
 * logged and the HttpError500 view is shown instead.
 */
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using System;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DeleteActionFilter : ActionFilterAttribute
    {
        #region PRIVATE PROPERTIES

        private readonly ItemManagement _itemManagement = new ItemManagement();

        #endregion

        #region METHODS
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                Guid itemId = new Guid();
                int userId = ((ServerPrincipal)filterContext.HttpContext.User).UserId;
                itemId = Guid.Parse(filterContext.HttpContext.Request.Params["itemId"]);
                var itemDetail = _itemManagement.GetItemDetailsFromItemId(itemId, true);
                // The item's type selects which of the user's items to load. Permission holds only
                // if that list contains this id with CanDelete set, so an item absent from the
                // list is denied.
                var userRolePermission = _itemManagement.GetItems(userId, itemDetail.ItemType).Result.ToList().Any(a => a.Id == itemId && a.CanDelete);
                if (!userRolePermission)
                {
                    filterContext.Result = new JsonResult { Data = new DataResponse() { HasPermission = false } };
                    return;
                }
            }
            catch (Exception ex)
            {
                LogExtension.LogError("exception occurred in download action filter", ex, MethodBase.GetCurrentMethod(), string.Empty);
                filterContext.Result = new ViewResult { ViewName = "../Error/HttpError500" };
            }

            base.OnActionExecuting(filterContext);
        }
        #endregion
    }
}
