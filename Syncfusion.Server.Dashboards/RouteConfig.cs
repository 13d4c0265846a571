namespace Syncfusion.Server.Dashboards
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;

    /// <summary>
    /// Describing RouteConfig details
    /// </summary>
    public class RouteConfig
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="RouteConfig" /> class from being created.
        /// </summary>
        private RouteConfig()
        {
        }

        /// <summary>
        /// An interface that aggregates all RouteConfig details
        /// </summary>
        /// <param name="routes">Reference instance to map all settings</param>
        public static void RegisterRoutes(RouteCollection routes)
        {
            // This affects only the URLs that routing generates. Incoming URLs are matched without
            // regard to case either way.
            routes.LowercaseUrls = true;
            // Requests for .axd handler resources bypass MVC routing. Otherwise the routes below
            // would try to turn them into controller/action pairs.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // This skips favicon.ico at any depth, so a browser's icon request does not go looking
            // for a controller. The optional prefix and suffix groups let it match nested paths
            // too.
            routes.IgnoreRoute("{*favicon}", new { favicon = @"(.*/)?favicon.ico(/.*)?" });

			// Startup page configuration
			routes.MapRoute(
				   name: "Startup",
				   url: "startup",
				   defaults: new { controller = "ServerConfiguration", action = "startup" });

			 // Added for Reporting Client to fetch images from server
            routes.MapRoute(
                name: "Content",
                url: "content/images/{arg1}/{arg2}/{arg3}/{arg4}",
                defaults: new { controller = "FileDownload", action = "ContentRedirection", arg1 = string.Empty, arg2 = string.Empty, arg3 = string.Empty, arg4 = string.Empty });

            // Configure the login page
            routes.MapRoute(
                name: "Login",
                url: "login",
                defaults: new { controller = "Accounts", action = "Login" });

            //Configure the Kerberos SPNEGO Authentication
            routes.MapRoute(
                name: "Kerberos Authetication",
                url: "administration/user-directory-settings/kerberos",
                defaults: new { controller = "Administration", action = "KerberosAuthentication" });

            // Configure the ForgotPassword page
            routes.MapRoute(
                name: "ForgotPassword",
                url: "accounts/forgot-password",
                defaults: new { controller = "Accounts", action = "ForgotPassword" });

            // Configure the Resend ForgotPassword page
            routes.MapRoute(
                name: "ResendForgotPasswordMail",
                url: "accounts/resend-forgot-password-mail",
                defaults: new { controller = "Accounts", action = "ResendForgotPasswordMail" });

            //Configure the AccountActivation
            routes.MapRoute(
                name: "AccountActivation",
                url: "accounts/activate",
                defaults: new { controller = "Accounts", action = "AccountActivation" });

            //Configure the Code Confirmation
            routes.MapRoute(
                name: "ForgotPasswordConfirmation",
                url: "accounts/forgot-password/code-confirmation",
                defaults: new { controller = "Accounts", action = "CodeConfirmation" });

            // Configure the ForgotPassword change password page
            routes.MapRoute(
                name: "ForgotPasswordChange",
                url: "accounts/forgot-password/change-password",
                defaults: new { controller = "Accounts", action = "ChangePassword" });

            // Configure the External login
            routes.MapRoute(
                name: "ExternalLogin",
                url: "accounts/externallogin",
                defaults: new { controller = "Accounts", action = "Externallogin", returnUrl = UrlParameter.Optional, accessToken = UrlParameter.Optional });

            // "categories/{id}" has no default for id, so it never matches the bare "categories"
            // path. This entry is what serves the category list.
            routes.MapRoute(
                name: "Categories",
                url: "categories",
                defaults: new { controller = "Category", action = "Category" });

            //Seggregation route configuration
            routes.MapRoute(
                name: "ItemsOfCategories",
                url: "categories/{id}",
                defaults: new { controller = "Category", action = "ItemsOfCategory" });

            // "homepages" and "homepages/{name}" reach the same action. This entry comes first, so
            // a bare "homepages" always arrives here with no name value.
            routes.MapRoute(
                name: "Homepages",
                url: "homepages",
                defaults: new { controller = "Homepages", action = "Homepages" });

            // Configure the homepage with name
            routes.MapRoute(
                name: "HomepageRenderWithName",
                url: "homepages/{name}",
                defaults: new { controller = "Homepages", action = "Homepages", name = UrlParameter.Optional });

            // Single-segment paths like this one never reach the fallback route, which needs three
            // segments. Each homepage action therefore needs its own literal route.
            routes.MapRoute(
                name: "HomepageActions",
                url: "homepageaction",
                defaults: new { controller = "Homepages", action = "HomepageAction" });

            // Configure the add homepage
            routes.MapRoute(
                name: "AddHomepage",
                url: "addhomepage",
                defaults: new { controller = "Homepages", action = "AddHomepage" });

            // Configure the pin widget to homepage
            routes.MapRoute(
                name: "PinWidgetToHomepage",
                url: "pinwidgettohomepage",
                defaults: new { controller = "Homepages", action = "PinWidgetToHomepage" });

            // Configure the add item
            routes.MapRoute(
                name: "HomepageAddItem",
                url: "homepageadditem",
                defaults: new { controller = "Homepages", action = "HomepageAddItem" });

            // Configure the Check homepage name exists
            routes.MapRoute(
                name: "CheckHomepageNameExist",
                url: "checkhomepagenameexist",
                defaults: new { controller = "Homepages", action = "CheckHomepageNameExist" });

            // Configure the delete homepage
            routes.MapRoute(
                name: "DeleteHomepage",
                url: "deletehomepage",
                defaults: new { controller = "Homepages", action = "DeleteHomepage" });

            // Configure the duplicate homepage
            routes.MapRoute(
                name: "DuplicateHomepage",
                url: "duplicatehomepage",
                defaults: new { controller = "Homepages", action = "DuplicateHomepage" });

            // Configure the edit homepage
            routes.MapRoute(
                name: "EditHomepage",
                url: "edithomepage",
                defaults: new { controller = "Homepages", action = "EditHomepage" });

            // Configure the get homepage details
            routes.MapRoute(
                name: "GetHomepageDetails",
                url: "gethomepagedetails",
                defaults: new { controller = "Homepages", action = "GetHomepageDetails" });

            // Configure the OnDragAndDrop
            routes.MapRoute(
                name: "OnDragAndDrop",
                url: "ondraganddrop",
                defaults: new { controller = "Homepages", action = "OnDragAndDrop" });

            // Configure the OnUnpin
            routes.MapRoute(
                name: "OnUnpin",
                url: "onunpin",
                defaults: new { controller = "Homepages", action = "OnUnpin" });

            // Configure the PinItemToHomepage
            routes.MapRoute(
                name: "PinItemToHomepage",
                url: "pinitemtohomepage",
                defaults: new { controller = "Homepages", action = "PinItemToHomepage" });

            // Configure the OnLayoutChange
            routes.MapRoute(
                name: "OnLayoutChange",
                url: "onlayoutchange",
                defaults: new { controller = "Homepages", action = "OnLayoutChange" });

            // Configure the PreviewItem
            routes.MapRoute(
                name: "PreviewItem",
                url: "previewitem",
                defaults: new { controller = "Homepages", action = "PreviewItem" });

            // Configure the set remove default homepage
            routes.MapRoute(
                name: "SetRemoveDefaultHomepage",
                url: "setremovedefaulthomepage",
                defaults: new { controller = "Homepages", action = "SetRemoveDefaultHomepage" });

            // Configure the GetChildDashboards
            routes.MapRoute(
                name: "GetChildDashboards",
                url: "getchilddashboards",
                defaults: new { controller = "Homepages", action = "GetChildDashboards" });

            // Configure the permission
            routes.MapRoute(
                name: "Permission",
                url: "permission",
                defaults: new { controller = "Permission", action = "Permission" });
			
			 // Configure the permission
            routes.MapRoute(
                name: "permissionview",
                url: "profile/permissions",
                defaults: new { controller = "User", action = "UserPermission" });

            // configure the group permission for Dashboard
            routes.MapRoute(
                name: "Group",
                url: "group/permission",
                defaults: new { controller = "Group", action = "Permission" });

            // The hyphen in "data-sources" keeps it from resolving to a controller through the
            // fallback pattern, so it needs its own literal route.
            routes.MapRoute(
                name: "Data-Sources",
                url: "data-sources",
                defaults: new { controller = "DataSources", action = "DataSources" });

            // Configure the Files
            routes.MapRoute(
                name: "Files",
                url: "files",
                defaults: new { controller = "Files", action = "Files" });

            // Configure the Dashboards list
            routes.MapRoute(
                name: "DashboardGetItems",
                url: "dashboards/getitems",
                defaults: new { controller = "Dashboards", action = "GetItems" });

            // Configure the Refresh Category list
            routes.MapRoute(
                name: "RefreshCategoryList",
                url: "dashboards/refreshcategorylist",
                defaults: new { controller = "Dashboards", action = "RefreshCategoryList" });

            // Configure the Add Dashboard page
            routes.MapRoute(
                name: "AddDashboard",
                url: "dashboards/adddashboard",
                defaults: new { controller = "Dashboards", action = "AddDashboard" });

            // This must stay above the category/dashboard/version render route for the same
            // reason. Otherwise "editdashboard" would be read as a category name.
            routes.MapRoute(
                name: "EditDashboard",
                url: "dashboards/editdashboard",
                defaults: new { controller = "Dashboards", action = "EditDashboard" });

            // Configure the Get Dashboard Details 
            routes.MapRoute(
                name: "GetDashboardDetails",
                url: "dashboards/getdashboarddetails",
                defaults: new { controller = "Dashboards", action = "GetDashboardDetails" });

            // Configure the Get DataSources 
            routes.MapRoute(
                name: "GetDataSources",
                url: "dashboards/getdatasources",
                defaults: new { controller = "Dashboards", action = "GetDataSources" });

            // Configure the IsDashboardWithSharedDataSource 
            routes.MapRoute(
                name: "IsDashboardWithSharedDataSource",
                url: "dashboards/isdashboardwithshareddatasource",
                defaults: new { controller = "Dashboards", action = "IsDashboardWithSharedDataSource" });

            // The dashboards/... literal routes have to be registered above
            // "dashboards/{category}/{dashboard}/{version}". That route makes all three segments
            // optional, so if it came first it would take "dashboards/isitemexistinsamecategory"
            // with category = "isitemexistinsamecategory".
            routes.MapRoute(
                name: "IsItemExistInSameCategory",
                url: "dashboards/isitemexistinsamecategory",
                defaults: new { controller = "Dashboards", action = "IsItemExistInSameCategory" });

            // The same rule applies here: this two-segment literal path has to come before the
            // optional-parameter dashboard render routes.
            routes.MapRoute(
                name: "UpdateDatasource",
                url: "dashboards/updatedatasource",
                defaults: new { controller = "Dashboards", action = "UpdateDatasource" });

            // Configure the Dashboards
            routes.MapRoute(
                name: "Dashboards",
                url: "dashboards",
                defaults: new { controller = "Dashboards", action = "Dashboards" });

            // This route is used to view the dashboard that are embedded. The route is different from the route
            // DashboardRenderWithoutSectionName only to ensure that no other page is loaded along side the 
            // embeded dashboard.
            routes.MapRoute(
                name: "EmbedDashboardRenderWithoutSectionName",
                url: "dashboards/embed/{category}/{dashboard}/{version}",
                defaults: new { controller = "EmbedFileRender", action = "Dashboard", category = UrlParameter.Optional, dashboard = UrlParameter.Optional, version = UrlParameter.Optional, view = UrlParameter.Optional });

            // This route is used to view the dashboard by category, name and version.
            routes.MapRoute(
                name: "DashboardRenderWithoutSectionName",
                url: "dashboards/{category}/{dashboard}/{version}",
                defaults: new { controller = "FileRender", action = "Index", category = UrlParameter.Optional, dashboard = UrlParameter.Optional, version = UrlParameter.Optional, view = UrlParameter.Optional });
            
            // This route is used for embedding dashboards view in Cross origin resource sharing environment
            routes.MapRoute(
                name: "EmbedDashboardRenderWithView",
                url: "dashboards/embed/view",
                defaults: new { controller = "EmbedFileRender", action = "Dashboard", view = UrlParameter.Optional });

            // This route is used to view the dashboard in default context.
            routes.MapRoute(
                name: "DashboardRenderWithView",
                url: "dashboards/view",
                defaults: new { controller = "FileRender", action = "Index", view = UrlParameter.Optional });

            // Configure the Widgets
            routes.MapRoute(
                name: "Widgets",
                url: "widgets",
                defaults: new { controller = "widgets", action = "widgets" });

            // This route is used for embed from other applications in Cross origin resource sharing environment
            routes.MapRoute(
                name: "EmbedDashboardWidgetRenderWithName",
                url: "widgets/embed/view/{name}/{version}",
                defaults: new { controller = "EmbedFileRender", action = "Widgets", name = UrlParameter.Optional, version = UrlParameter.Optional });

            // This route is used to view the widget in default context.
            routes.MapRoute(
                name: "DashboardWidgetRenderWithName",
                url: "widgets/view/{name}/{version}",
                defaults: new { controller = "FileRender", action = "Widgets", name = UrlParameter.Optional, version = UrlParameter.Optional });

            // This route is used to download the file  
            routes.MapRoute(
                name: "DashboardDownload",
                url: "items/download/dashboard/{category}/{name}/{version}",
                defaults: new { controller = "FileRender", action = "Download", category = UrlParameter.Optional, name = UrlParameter.Optional, version = UrlParameter.Optional });

            //This route is used to download the file
            routes.MapRoute(
                name: "ItemDownload",
                url: "items/download/{itemtype}/{name}/{version}",
                defaults: new { controller = "FileRender", action = "Download", itemtype = UrlParameter.Optional, name = UrlParameter.Optional, version = UrlParameter.Optional });
            
            //Administration
            // Configuration Administration Page
            routes.MapRoute(
                name: "Administration",
                url: "administration",
                defaults: new { controller = "Administration", action = "Administration" });

            // Configuration Site Administration
            routes.MapRoute(
                name: "SiteAdministration",
                url: "administration/site",
                defaults: new { controller = "Administration", action = "Administration" });

            // Configuration E-Mail Settings Administration
            routes.MapRoute(
                name: "EmailSettingsAdministration",
                url: "administration/e-mail-settings",
                defaults: new { controller = "Administration", action = "Administration" });

            // Configuration Active Directory Settings Administration
            routes.MapRoute(
                name: "ActiveDirectorySettingsAdministration",
                url: "administration/user-directory-settings",
                defaults: new { controller = "Administration", action = "Administration" });

            // Configuration Notification Settings Administration
            routes.MapRoute(
                name: "NotificationSettingsAdministration",
                url: "administration/notification-settings",
                defaults: new { controller = "Administration", action = "NotificationSettings" });

            // Configure User Account Settings Administration
            routes.MapRoute(
                name: "UserSettingsAdministration",
                url: "administration/user-settings",
                defaults: new { controller = "Administration", action = "UserSettings" });

            // Configure License Settings Administration
            routes.MapRoute(
                name: "LicenseSettingsAdministration",
                url: "administration/license-settings",
                defaults: new { controller = "Administration", action = "LicenseSettings" });

            // Configure SAML Settings Administration
            routes.MapRoute(
                name: "SAMLSettingsAdministration",
                url: "administration/saml-settings",
                defaults: new { controller = "Administration", action = "SAMLSettings" });

            // Configure Dashboard Settings Administration
            routes.MapRoute(
                name: "DashboardSettingsAdministration",
                url: "administration/dashboard-settings",
                defaults: new { controller = "Administration", action = "DashboardSettings" });

            // Configuration Directory Services Schedule Synchronization Administration
            routes.MapRoute(
                name: "ActiveDirectoryScheduleSynchronization",
                url: "administration/user-directory-settings/schedule-synchronization",
                defaults: new { controller = "Administration", action = "ScheduleSynchronization" });

            // Configuration Azrue directory Schedule Synchronization Administration
            routes.MapRoute(
                name: "AzureADScheduleSynchronization",
                url: "administration/user-directory-settings/schedule-azure-synchronization",
                defaults: new { controller = "Administration", action = "ScheduleAzureSynchronization" });

            // Configuration Database Schedule Synchronization Administration
            routes.MapRoute(
                name: "DatabaseScheduleSynchronization",
                url: "administration/user-directory-settings/schedule-database-synchronization",
                defaults: new { controller = "Administration", action = "ScheduleDatabaseSynchronization" });

            /*Configure for Profile page*/
            //Configure the User Profile Page
            routes.MapRoute(
                name: "User-Profile",
                url: "user/profile",
                defaults: new { controller = "User", action = "Profilepage" });

            //Configure the User Edit Profile Page
            routes.MapRoute(
                name: "Edit-Profile",
                url: "profile/edit",
                defaults: new { controller = "User", action = "Profilepage" });

            // Configure the User Edit Notification Settings Page
            routes.MapRoute(
                name: "Edit-Notification-Settings",
                url: "profile/notification-settings",
                defaults: new { controller = "User", action = "Profilepage" });

            //Configure the User Profile View Page
            routes.MapRoute(
                name: "View-Profile",
                url: "administration/user-management/users/view",
                defaults: new { controller = "UserManagement", action = "ViewProfile" });

            //Configure the change password page
            routes.MapRoute(
                name: "Change-password",
                url: "profile/change-password",
                defaults: new { controller = "User", action = "EditPassword" });

            //Configure the Manage Schedules Page
            routes.MapRoute(
                name: "schedules",
                url: "schedules",
                defaults: new { controller = "Scheduler", action = "schedules" });

            // Configure the User Profile Edit Page
            routes.MapRoute(
                name: "UserManagementEditing",
                url: "administration/user-management/users/edit",
                defaults: new { controller = "UserManagement", action = "ViewProfile" });

            // Configure the User Management
            routes.MapRoute(
                name: "UserManagement",
                url: "administration/user-management",
                defaults: new { controller = "UserManagement", action = "index" });

            // Configure the User list
            routes.MapRoute(
                name: "UserManagementListing",
                url: "administration/user-management/users",
                defaults: new { controller = "UserManagement", action = "index" });

            // Configure the Active Directory Group Synchronize page
            routes.MapRoute(
                name: "SyncActiveDirectoryGroup",
                url: "administration/user-management/groups/active-directory/synchronize",
                defaults: new { controller = "Group", action = "ActiveDirectoryGroup" });

            // Configure the Azure Active Directory Group Synchronize page
            routes.MapRoute(
                name: "SyncAzureActiveDirectoryGroup",
                url: "administration/user-management/groups/azure-active-directory/synchronize",
                defaults: new { controller = "Group", action = "AzureADGroup" });

            // Configure the Active Directory user import page
            routes.MapRoute(
                name: "ActiveDirectoryUserImport",
                url: "administration/user-management/users/import-active-directory",
                defaults: new { controller = "UserManagement", action = "ActiveDirectoryUserImport" });

            // Configure the Custom Database user import page
            routes.MapRoute(
               name: "GetUserDataForImportFromDatabase",
               url: "administration/user-management/users/import-database",
               defaults: new { controller = "UserManagement", action = "GetUserDataForImportFromDatabase" });

            // Configure the Active Directory Group import page
            routes.MapRoute(
                name: "ActiveDirectoryGroupImport",
                url: "administration/user-management/groups/import-active-directory",
                defaults: new { controller = "Group", action = "ActiveDirectoryGroupImport" });

            // Configure the Azure Active Directory user import page
            routes.MapRoute(
                name: "AzureADUserImport",
                url: "administration/user-management/users/import-azure-active-directory",
                defaults: new { controller = "UserManagement", action = "AzureADUserImport" });

            // Configure the Azure Active Directory Group import page
            routes.MapRoute(
                name: "AzureADGroupImport",
                url: "administration/user-management/groups/import-azure-active-directory",
                defaults: new { controller = "Group", action = "AzureADGroupImport" });

            // Configure the Synchronize user page
            routes.MapRoute(
                name: "SynchronizeUsers",
                url: "administration/user-management/users/active-directory/synchronize",
                defaults: new { controller = "UserManagement", action = "SynchronizeUsers" });

            // Configure the Synchronize azure user page
            routes.MapRoute(
                name: "SynchronizeAzureUsers",
                url: "administration/user-management/users/azure-active-directory/synchronize",
                defaults: new { controller = "UserManagement", action = "SynchronizeAzureUsers" });

            // Configure the Synchronize custom database user page
            routes.MapRoute(
                name: "SynchronizeCustomDatabaseUsers",
                url: "administration/user-management/users/import-user/synchronize",
                defaults: new { controller = "UserManagement", action = "SynchronizeCustomDatabaseUsers" });

            // Configure the csv upload 
            routes.MapRoute(
                name: "UserCSVupload",
                url: "administration/user-management/users/import-csv",
                defaults: new { controller = "UserManagement", action = "UploadFileFormAction" });

            // Configure the Download CSV template
            routes.MapRoute(
                name: "DownloadTemplate",
                url: "administration/user-management/users/download/csvtemplate",
                defaults: new { controller = "UserManagement", action = "DownloadTemplate" });

            // Configure the Group Management
            routes.MapRoute(
                name: "GroupManagement",
                url: "administration/user-management/groups",
                defaults: new { controller = "group", action = "group" });

            // Configure the Group edit page
            routes.MapRoute(
                name: "groupEdit",
                url: "administration/user-management/groups/edit",
                defaults: new { controller = "group", action = "editgroup" });

            // Configure the Group view page
            routes.MapRoute(
                name: "groupView",
                url: "administration/user-management/groups/view/{groupId}",
                defaults: new { controller = "group", action = "viewgroup",groupId=UrlParameter.Optional });

            // Configure the Group Permission in Administration section
            routes.MapRoute(
                name: "groupPermissionEdit",
                url: "administration/permissions/groups/edit",
                defaults: new { controller = "permission", action = "grouppermission" });

            // Configure the user permission in Administration section
            routes.MapRoute(
                name: "userPermissionEdit",
                url: "administration/permissions/users/edit",
                defaults: new { controller = "permission", action = "userpermission" });

            //Configure the notification page
            routes.MapRoute(
                name: "UserPermissions",
                url: "notifications",
                defaults: new { controller = "notification", action = "getusernotifications" });

            // logId has no default, so this route matches only when a log id segment is present. A
            // bare "notifications/item/comment" finds no named route.
            routes.MapRoute(
                name: "ReadCommentNotification",
                url: "notifications/item/comment/{logId}",
                defaults: new { controller = "notification", action = "readnotification" });

            // Configure the Homepages
            routes.MapRoute(
                name: "DashboardServerHome",
                url: "",
                defaults: new { controller = "homepages", action = "homepages" });

            // Without this entry "widgets/public" has no match. The fallback route needs a third
            // segment, and "widgets/view/..." requires the literal "view". Public and all both end
            // up on the same Widgets action.
            routes.MapRoute(
                name: "PublicWidgets",
                url: "widgets/public",
                defaults: new { controller = "widgets", action = "widgets" });

            // "widgets/all" shares the Widgets action with "widgets" and "widgets/public". The
            // action tells them apart by the request path or query, not by route values.
            routes.MapRoute(
                name: "allwidgets",
                url: "widgets/all",
                defaults: new { controller = "widgets", action = "widgets" });

            // routing for Files controller for download Item
            routes.MapRoute(
                name: "DownloadLink",
                url: "files/download/{itemId}",
                defaults: new { controller = "Files", action = "Download"});
            // Fallback for anything the named routes above do not match. It must stay last because
            // routes are tried in registration order and this pattern takes any
            // controller/action/id path; id is optional, so controller/action paths match too.
            routes.Add(new LowercaseRoute("{controller}/{action}/{id}", new RouteValueDictionary(new { controller = "dashboards", action = "dashboards", view = string.Empty, id = UrlParameter.Optional }), new MvcRouteHandler()));
        }
    }
}
