/*
 * Serves the notification feed for the signed-in web user: it pages the notification log, counts
 * unread entries, marks entries read and builds the URL a notification should open. Data comes
 * from CommentLogManagement, item lookups and the user's language preference, and the identity is
 * read from HttpContext.Current.User cast to ServerPrincipal. Opening the first page calls
 * SetNotificationAsRead before fetching. Failures are logged and turned into a failed LogResponse,
 * false, 0 or the dashboards listing URL instead of being thrown.
 */
#region

using System;

using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Base.Notification;

using System.Reflection;
using System.Web;

#endregion

namespace Syncfusion.Server.Dashboards.Models
{
    public class NotificationManagement
    {
        /// <summary>
        /// Created per instance with no injection point, so each NotificationManagement works
        /// against concrete ItemManagement, CommentLogManagement and UserManagement objects.
        /// </summary>
        private readonly IItemManagement itemManagement = new ItemManagement();
        private readonly CommentLogManagement _commentLogManagement = new CommentLogManagement();
        private readonly UserManagement _userManagement = new UserManagement();

        /// <summary>
        ///     To Get All Notifications of the logged in user
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public LogResponse GetAllNotificationsOfUser(int userId, int skip = 0, int take = 20)
        {
            try
            {           
                // Only a first-page request (skip 0) marks notifications read, passing the default
                // logId of 0, and later pages leave read state alone. The mark uses the userId
                // argument, while the fetch below uses the principal's UserId.
                if ((skip == 0))
                {
                    SetNotificationAsRead(userId);
                }
                // A zero take on the first page means the default page size, so skip 0 and take 0
                // become skip 0 and take 20. A zero take with a nonzero skip is passed through
                // unchanged.
                if (skip == 0 && take == 0)
                {
                    skip = 0;
                    take = 20;
                   
                }
                // Throws InvalidCastException when the current user is not a ServerPrincipal, and
                // the general catch below turns that into a failed response.
                var loggedUserId = ((ServerPrincipal)HttpContext.Current.User).UserId;
                return _commentLogManagement.GetAllNotificationsOfUser(loggedUserId, skip, take);
            }
            catch (ApiException ex)
            {
                // An ApiException carries its own ErrorMessage, which is returned to the caller in
                // place of Message.
                LogExtension.LogError("Exception occured while getting all notifications of user", ex, MethodBase.GetCurrentMethod(), "");
                return new LogResponse { Status = false, StatusMessage = ex.ErrorMessage, LogList = null };
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while getting all notifications of user", ex, MethodBase.GetCurrentMethod(), "");
                return new LogResponse { Status = false, StatusMessage = ex.Message, LogList = null };
            }
        }

        /// <summary>
        /// Builds an absolute link from the base URL, the user's language segment, either the
        /// stored notification URL or a path derived from the item, and finally the comment
        /// parameter holding TargetFieldId. Example: base B, language en, stored Url /v?x=1 and
        /// target 7 give B/en/v?x=1&amp;comment=7.
        /// </summary>
        public string GetRedirectUrlForReadNotification(int userId, int logId)
        {
            try
            {
                var response = _commentLogManagement.GetNotificationDetailsFromLogId(logId);
                if (response.Success)
                {
                    var logResult = (NotificationContent)response.Value;
                    var userPreference = _userManagement.GetUserPreferenceDetails(userId);
                    // The separator is chosen before a fallback path may replace the URL, so a
                    // stored URL that already has a query string gets "&comment="; with no stored
                    // URL it is "?comment=".
                    var urlParameter = logResult.Url != null && logResult.Url.Contains("?") ? "&comment=" : "?comment=";
                    // Looked up even when a stored URL exists, although its Name, CategoryName and
                    // CategoryId are read only by the fallback branches below.
                    var itemDetails = itemManagement.GetItemDetailsFromItemId(logResult.ItemId);
                    var redirectUrl = GlobalAppSettings.SystemSettings.BaseUrl + "/" + userPreference.LanguageSettings.Language + logResult.Url;
                    if (string.IsNullOrWhiteSpace(logResult.Url))
                    {
                        if (logResult.ItemTypeId == (int)ItemType.Widget)
                        {
                            // A widget on no dashboard opens in the standalone widget view by its
                            // name. Otherwise the widget's CategoryId is parsed as a Guid and the
                            // dashboard it identifies is opened; a CategoryId that is not a Guid
                            // throws and ends in the catch.
                            if (itemManagement.GetDashboardWidget(new DashboardWidget { WidgetItemId = logResult.ItemId }).Count == 0)
                                redirectUrl = GlobalAppSettings.SystemSettings.BaseUrl + "/" + userPreference.LanguageSettings.Language + "/widgets/view/" + itemDetails.Name;
                            else
                            {
                                var dashboardDetail = itemManagement.GetItemDetailsFromItemId(Guid.Parse(itemDetails.CategoryId.ToString()));
                                redirectUrl = GlobalAppSettings.SystemSettings.BaseUrl + "/" + userPreference.LanguageSettings.Language + "/dashboards/view/" + dashboardDetail.CategoryName + "/" + dashboardDetail.Name;
                            }
                        }
                        else
                        {                           
                            redirectUrl = GlobalAppSettings.SystemSettings.BaseUrl + "/" + userPreference.LanguageSettings.Language + "/dashboards/view/" + itemDetails.CategoryName + "/" + itemDetails.Name;
                        }
                    }
                    redirectUrl = redirectUrl + urlParameter + logResult.TargetFieldId;
                    return redirectUrl;
                }
                else
                {
                    // A failed log lookup falls back to the dashboards listing without a language
                    // segment, the same URL the catch returns.
                    return GlobalAppSettings.SystemSettings.BaseUrl + "/dashboards";
                }
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured in redirect the url for read notification", ex, MethodBase.GetCurrentMethod(), "");
                return GlobalAppSettings.SystemSettings.BaseUrl + "/dashboards";
            }
        }

        /// <summary>
        ///     To Get Unread Count for notifications
        /// </summary>
        /// <returns></returns>
        public int GetUnreadNotificationCount()
        {
            var lognotificationCount = 0;
            // Without a ServerPrincipal, for example on an anonymous request, no lookup is made
            // and the count stays 0.
            if (HttpContext.Current.User is ServerPrincipal)
            {
                try
                {
                    var count =
                        _commentLogManagement.GetUnReadNotificationCount(
                            ((ServerPrincipal)HttpContext.Current.User).UserId);
                    // A failed result, like an exception, yields 0, so callers cannot tell an
                    // error apart from having no unread notifications.
                    lognotificationCount = count.Success ? Convert.ToInt32(count.Value) : 0;
                }
                catch (Exception ex)
                {
                    LogExtension.LogError("Error while getting unread notification", ex, MethodBase.GetCurrentMethod(), "");
                }
            }
            return lognotificationCount;
        }

        /// <summary>
        ///     To Set all notification as read
        /// </summary>
        /// <param name="userId"></param>
        public bool SetNotificationAsRead(int userId, int logId = 0)
        {
            try
            {
                // logId 0 is the value GetAllNotificationsOfUser passes. Any exception is logged
                // and reported as false, not rethrown.
                return _commentLogManagement.MarkNotificationAsRead(userId, logId);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while setting as read notification", ex, MethodBase.GetCurrentMethod(), "");
                return false;
            }
        }
    }
}
