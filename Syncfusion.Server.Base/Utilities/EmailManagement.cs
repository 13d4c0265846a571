using System;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;

namespace Syncfusion.Server.Base.Utilities
{
    /// <summary>
    /// The e-mails about items.
    /// </summary>
    public class EmailManagement
    {
        /// <summary>
        /// The mail telling a user that a saved view of a dashboard (the item type's name) is shared
        /// with them by the user of the display name: its template, subject, the view's name and the
        /// address of its page. The recipient's names and language are for the caller to fill.
        /// </summary>
        /// <param name="entityId">The permission entity shared (Item View).</param>
        public EmailTemplateModel GetEmailTemplateModel(string itemType, string displayName, int entityId, Guid itemViewId)
        {
            var settings = new GlobalAppSettings();
            var view = new ItemManagement().GetItemViewByViewId(itemViewId);
            var baseUrl = (GlobalAppSettings.SystemSettings.BaseUrl ?? string.Empty).TrimEnd('/');
            return new EmailTemplateModel
            {
                BaseUrl = baseUrl,
                OrganizationName = GlobalAppSettings.SystemSettings.OrganizationName,
                DisplayName = displayName,
                ItemName = view.ItemViewName,
                ItemUrl = baseUrl + "/dashboards/view?id=" + view.ItemId + "&viewid=" + view.ViewId,
                Subject = displayName + " shared the " + itemType.ToLowerInvariant() + " view " + view.ItemViewName + " with you",
                TemplatePath = settings.GetEmailTemplatesPath(EmailTemplatePath.PermissionAssignedTemplate)
            };
        }
    }
}
