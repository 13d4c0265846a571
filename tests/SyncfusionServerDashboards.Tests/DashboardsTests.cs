/*
 * Tests dashboard publishing, listing, rights, editing and data source remapping through the app's
 * HTTP endpoints, then checks the outcome in the SyncDS tables and in the stored item files. Each
 * test signs in through the shared fixture and publishes zip archives built from name=content
 * entries. Items are then found by name and type with ItemId. Rights are given by inserting group
 * and user permission rows straight into the database. The /dashboards/getitems JSON list is the
 * main check of what a given user can see. Each test uses its own name prefix, such as p14 or b13,
 * as its search key.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base.DataClasses;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>The dashboard jobs (13-16) and the rights they rest on, run in the hosted app.</summary>
    [Collection("web app")]
    public class DashboardsTests
    {
        /// <summary>
        /// This is the same fixture instance that the other classes of the "web app" collection
        /// get.
        /// </summary>
        private readonly WebAppFixture _app;

        public DashboardsTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Parses a response body as one JSON object. The getitems replies below carry count and
        /// items.
        /// </summary>
        private static JObject Json(System.Net.Http.HttpResponseMessage response)
        {
            return JObject.Parse(Text(response));
        }

        /// <summary>
        /// Reads the Name of each entry in the items array, in the order the server sent them.
        /// </summary>
        private static string[] Names(JObject list)
        {
            return list["items"].Select(i => (string)i["Name"]).ToArray();
        }

        /// <summary>
        /// Publishes into the Default category and checks the stored file, the description and the
        /// name check. It then checks that a second dashboard of the same name is refused and that
        /// a non-zip upload fails, with neither leaving a row.
        /// </summary>
        [Fact]
        public void PublishDashboardIntoACategoryRefusesASecondOfTheSameName()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var category = ItemId("Default", ItemType.Category);
            // The add page lists the Default category as an option whose value is the category's
            // Guid.
            Assert.Contains("<option value=\"" + category + "\">Default</option>", Text(_app.Get("/dashboards/adddashboard", admin)));
            var page = Text(Publish(admin, ItemType.Dashboard, "p14 sales", Zip("layout.xml=<sales/>", "Orders.syds=embedded"), description: "first"));
            Assert.Contains("The dashboard is published.", page);
            var id = ItemId("p14 sales", ItemType.Dashboard);
            // ItemFile reads one file of a stored item by version number, and a first publish is
            // version 1.
            Assert.Equal("<sales/>", _app.ItemFile(id, 1, "layout.xml"));
            Assert.Equal("first", Query("SELECT \"Description\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", id).Rows[0][0]);
            // The name check ignores case: P14 SALES finds p14 sales, and isSuccess is true
            // because the name is taken.
            Assert.Contains("\"isSuccess\":true", Text(Post(admin, "/dashboards/isitemexistinsamecategory", "categoryId=" + category, "itemName=P14 SALES")));
            Assert.Contains("\"isSuccess\":false", Text(Post(admin, "/dashboards/isitemexistinsamecategory", "categoryId=" + category, "itemName=p14 other")));

            // The same name again is refused with the duplicate message, even though the content
            // differs.
            Assert.Contains("A dashboard of this name is in the category already.", Text(Publish(admin, ItemType.Dashboard, "p14 sales", Zip("layout.xml=<other/>"))));
            // Three raw bytes are not a zip archive, so the publish fails.
            Assert.Contains("The dashboard could not be published.", Text(Publish(admin, ItemType.Dashboard, "p14 broken", new byte[] { 1, 2, 3 })));
            // Only the first publish wrote a row, so the LIKE 'p14 %' count is 1, not 3. COUNT(*)
            // comes back as a long, hence 1L.
            Assert.Equal(1L, Query("SELECT COUNT(*) FROM \"SyncDS_Item\" WHERE \"Name\" LIKE 'p14 %'").Rows[0][0]);
        }

        /// <summary>
        /// A zip whose layouts sit in top-level folders becomes a dashboard with one child item per
        /// folder. A root layout with a data source in a subfolder gets no children.
        /// </summary>
        [Fact]
        public void PublishingAMultiTabDashboardAddsItsTabsAsChildDashboards()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "t14 regions", Zip("North/layout.xml=<n/>", "South/layout.xml=<s/>"));
            Publish(admin, ItemType.Dashboard, "t14 single", Zip("layout.xml=<x/>", "Parts/a.syds=a"));
            // Child rows point at their parent through ParentId. ItemTypeId = 2 limits them to
            // that type, and ORDER BY gives a fixed order to compare.
            var tabs = Query("SELECT \"Name\" FROM \"SyncDS_Item\" WHERE \"ParentId\" = @p0 AND \"ItemTypeId\" = 2 ORDER BY \"Name\"", ItemId("t14 regions", ItemType.Dashboard));
            Assert.Equal(new[] { "North", "South" }, tabs.Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
            // Parts/a.syds makes no tab, so the single dashboard has no rows under it.
            Assert.Equal(0L, Query("SELECT COUNT(*) FROM \"SyncDS_Item\" WHERE \"ParentId\" = @p0", ItemId("t14 single", ItemType.Dashboard)).Rows[0][0]);
            // Both published items come back, in this order, from the All list for the t14 search.
            Assert.Equal(new[] { "t14 regions", "t14 single" }, Names(Json(Post(admin, "/dashboards/getitems", "displayCategory=All", "searchKey=t14"))));
        }

        /// <summary>
        /// Covers the list views (favourites, all, public and one category), search on name and
        /// description, skip/take paging, and what a user without rights sees.
        /// </summary>
        [Fact]
        public void BrowseAllFavoritesPublicAndACategoryWithSearchAndPaging()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "b13 north", Zip("a=1"), description: "northern sales");
            Publish(admin, ItemType.Dashboard, "b13 south", Zip("a=1"));
            var adminId = new Base.UserManagement().GetUserId("admin");
            // Admin's favourite and the public flag are written directly: b13 north becomes the
            // favourite and b13 south becomes public.
            Query("INSERT INTO \"SyncDS_FavoriteItem\" (\"UserId\", \"ItemId\") VALUES (@p0, @p1)", adminId, ItemId("b13 north", ItemType.Dashboard));
            Query("UPDATE \"SyncDS_Item\" SET \"IsPublic\" = TRUE WHERE \"Name\" = 'b13 south'");

            // A bare /dashboards redirects to the favourites view.
            Assert.EndsWith("/dashboards?view=favorites", _app.Location(_app.Get("/dashboards", admin)).PathAndQuery);
            Assert.Contains("<p id=\"section\">all", Text(_app.Get("/dashboards?view=all", admin)));
            // Search ignores case, so B13 finds the b13 items. count is the full number of
            // matches, 2, while skip=1 and take=1 return only the second, b13 south.
            var page = Json(Post(admin, "/dashboards/getitems", "displayCategory=All", "searchKey=B13", "skip=1", "take=1"));
            Assert.Equal(2, (int)page["count"]);
            Assert.Equal(new[] { "b13 south" }, Names(page));
            // Search also looks in the description, so "northern" finds b13 north.
            Assert.Equal(new[] { "b13 north" }, Names(Json(Post(admin, "/dashboards/getitems", "displayCategory=All", "searchKey=northern"))));
            Assert.Equal(new[] { "b13 north" }, Names(Json(Post(admin, "/dashboards/getitems", "displayCategory=FavouriteCategory", "searchKey=b13"))));
            Assert.Equal(new[] { "b13 south" }, Names(Json(Post(admin, "/dashboards/getitems", "displayCategory=PublicCategory", "searchKey=b13"))));

            Assert.Contains("<p id=\"section\">categories Default</p>", Text(_app.Get("/dashboards?category=Default", admin)));
            // A category filter is sent as the indexed fields filterCollection[0].PropertyName and
            // FilterKey. Both b13 items are in Default.
            Assert.Equal(2, (int)Json(Post(admin, "/dashboards/getitems", "searchKey=b13", "filterCollection[0].PropertyName=CategoryName", "filterCollection[0].FilterKey=Default"))["count"]);
            // An unknown category sends the browser back to the all view.
            Assert.EndsWith("/dashboards?view=all", _app.Location(_app.Get("/dashboards?category=Nowhere", admin)).PathAndQuery);
            Assert.Contains("\"Name\":\"Default\"", Text(Post(admin, "/dashboards/refreshcategorylist")));
            Assert.Contains("<li><a href=\"/dashboards?category=Default\">Default</a></li>", Text(_app.Get("/dashboards?view=categories", admin)));
            // The category and dashboard parameters open that dashboard from the list page, and
            // admin is not denied.
            Assert.DoesNotContain("Permission denied", Text(_app.Get("/dashboards?category=Default&dashboard=b13%20north", admin)));

            _app.AddUser("b13reader");
            var reader = _app.SignedIn("b13reader");
            // A fresh user with no permission rows is denied the private dashboard but may open
            // the public one.
            Assert.Contains("Permission denied", Text(_app.Get("/dashboards?category=Default&dashboard=b13%20north", reader)));
            Assert.DoesNotContain("Permission denied", Text(_app.Get("/dashboards?category=Default&dashboard=b13%20south", reader)));
            // That user's All list is empty for b13, while the public list still shows b13 south.
            Assert.Empty(Names(Json(Post(reader, "/dashboards/getitems", "displayCategory=All", "searchKey=b13"))));
            Assert.Equal(new[] { "b13 south" }, Names(Json(Post(reader, "/dashboards/getitems", "displayCategory=PublicCategory", "searchKey=b13"))));
        }

        /// <summary>
        /// Shows that rights come from permission rows. A group row on a category lets the group's
        /// members read that category's dashboards and list it on the add page. A later user row
        /// without an item id makes another dashboard visible with more rights.
        /// </summary>
        [Fact]
        public void PermissionRowsOfAUserAndOfItsGroupsGiveTheirRights()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var category = Guid.NewGuid();
            // A new category row is inserted straight into SyncDS_Item with a fresh Guid. That
            // Guid then goes to Publish, so r team board lands in it.
            Query("INSERT INTO \"SyncDS_Item\" (\"Id\", \"Name\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") VALUES (@p0, 'r Team', 1, 1, 1)", category);
            Publish(admin, ItemType.Dashboard, "r team board", Zip("a=1"), category);
            Publish(admin, ItemType.Dashboard, "r other board", Zip("a=1"));
            var userId = _app.AddUser("rmember");
            var user = _app.SignedIn("rmember");
            // Before any permission row exists, the user sees neither the Add dashboard button nor
            // the r Team category.
            Assert.DoesNotContain("Add dashboard", Text(_app.Get("/dashboards?view=all", user)));
            Assert.DoesNotContain(">r Team</option>", Text(_app.Get("/dashboards/adddashboard", user)));

            // RETURNING hands back the id the database gave the new group.
            var groupId = Query("INSERT INTO \"SyncDS_Group\" (\"Name\") VALUES ('r readers') RETURNING \"Id\"").Rows[0][0];
            Query("INSERT INTO \"SyncDS_UserGroup\" (\"GroupId\", \"UserId\") VALUES (@p0, @p1)", groupId, userId);
            // The group gets access value 17 on the category, and the asserts below show what that
            // yields.
            Query("INSERT INTO \"SyncDS_GroupPermission\" (\"GroupId\", \"PermissionEntityId\", \"PermissionAccess\", \"ItemId\") VALUES (@p0, 1, 17, @p1)", groupId, category);
            // Single fails unless exactly one matching item is visible: the team board, reached
            // through the group, and not the other board.
            var item = Json(Post(user, "/dashboards/getitems", "displayCategory=All", "searchKey=r "))["items"].Single();
            Assert.Equal("r team board", (string)item["Name"]);
            Assert.True((bool)item["CanRead"]);
            // Reading is allowed, but write, delete and download are all false.
            Assert.False((bool)item["CanWrite"] || (bool)item["CanDelete"] || (bool)item["CanDownload"]);
            Assert.Contains("Add dashboard", Text(_app.Get("/dashboards?view=all", user)));
            Assert.Contains(">r Team</option>", Text(_app.Get("/dashboards/adddashboard", user)));

            // This user row has access value 15 and no ItemId. After it, r other board shows up
            // with write, delete and download.
            Query("INSERT INTO \"SyncDS_UserPermission\" (\"UserId\", \"PermissionEntityId\", \"PermissionAccess\") VALUES (@p0, 1, 15)", userId);
            item = Json(Post(user, "/dashboards/getitems", "displayCategory=All", "searchKey=r other"))["items"].Single();
            Assert.True((bool)item["CanWrite"] && (bool)item["CanDelete"] && (bool)item["CanDownload"]);
            // These rows do not bring the Add widget button on the widgets page.
            Assert.DoesNotContain("Add widget", Text(_app.Get("/widgets", user)));
        }

        /// <summary>
        /// Edits name, category, description and file in one post, checking that the new file
        /// becomes version 2 while version 1 stays. It then checks that renaming another dashboard
        /// to a name already taken in that category is refused.
        /// </summary>
        [Fact]
        public void EditNameCategoryAndDescriptionAndUploadANewVersion()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var archive = Guid.NewGuid();
            Query("INSERT INTO \"SyncDS_Item\" (\"Id\", \"Name\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") VALUES (@p0, 'e15 Archive', 1, 1, 1)", archive);
            Publish(admin, ItemType.Dashboard, "e15 plan", Zip("layout.xml=v1"));
            Publish(admin, ItemType.Dashboard, "e15 other", Zip("layout.xml=v1"));
            var id = ItemId("e15 plan", ItemType.Dashboard);
            // The details page fills its form with the current name, the file name (name plus
            // .sydx) and the category options.
            var details = Text(_app.Get("/dashboards/getdashboarddetails?itemId=" + id, admin));
            Assert.Contains("value=\"e15 plan\"", details);
            Assert.Contains("e15 plan.sydx", details);
            Assert.Contains(">e15 Archive</option>", details);

            // Each Is...Changed flag marks which field the action applies. The upload becomes a
            // new version with versionComment as its comment.
            var page = Text(PostFile(admin, "/dashboards/editdashboard", "plan.sydx", Zip("layout.xml=v2"), "itemId=" + id, "IsNameChanged=true", "Name=e15 plan 2",
                "IsCategoryChanged=true", "categoryId=" + archive, "IsDescriptionChanged=true", "Description=the plan", "isSourceChanged=true", "versionComment=second"));
            Assert.Contains("The dashboard is saved.", page);
            var row = Query("SELECT \"Name\", \"ParentId\", \"Description\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", id).Rows[0];
            // Name, category (ParentId) and description all changed on the same row.
            Assert.Equal(new object[] { "e15 plan 2", archive, "the plan" }, row.ItemArray);
            Assert.Equal("v2", _app.ItemFile(id, 2, "layout.xml"));
            Assert.Equal("v1", _app.ItemFile(id, 1, "layout.xml"));
            // The comment is stored on the SyncDS_ItemVersion row for version 2.
            Assert.Equal("second", Query("SELECT \"Comment\" FROM \"SyncDS_ItemVersion\" WHERE \"ItemId\" = @p0 AND \"VersionNumber\" = 2", id).Rows[0][0]);

            var other = ItemId("e15 other", ItemType.Dashboard);
            // This post sends no file content and changes only the name, to the one e15 plan now
            // has in e15 Archive. The reply reports IsDuplicate, and the row keeps its old name.
            var duplicate = PostFile(admin, "/dashboards/editdashboard", "x.sydx", null, "itemId=" + other, "IsNameChanged=true", "Name=e15 plan 2", "CategoryId=" + archive);
            Assert.Contains("\"IsDuplicate\":true", Text(duplicate));
            Assert.Equal("e15 other", Query("SELECT \"Name\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", other).Rows[0][0]);
        }

        /// <summary>
        /// Maps a dashboard's embedded data sources to a published shared one and checks the stored
        /// files. It also checks that a later upload keeps the mapping.
        /// </summary>
        [Fact]
        public void RemapTheDashboardsDataSourcesToSharedOnesAndReadThemBack()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.DataSource, "m16 shared", System.Text.Encoding.UTF8.GetBytes("shared-connection"));
            Publish(admin, ItemType.Dashboard, "m16 board", Zip("layout.xml=x", "Orders.syds=embedded", "Tab/Orders.syds=embedded", "Stock.syds=own"));
            var board = ItemId("m16 board", ItemType.Dashboard);
            var shared = ItemId("m16 shared", ItemType.DataSource);
            // Data sources are listed by name, one form row each. Orders appears once although it
            // sits both at the root and in Tab/, then Stock follows.
            var page = Text(_app.Get("/dashboards/getdatasources?itemId=" + board, admin));
            Assert.Contains("name=\"updatedDataSources[0].Name\" value=\"Orders\"", page);
            Assert.Contains("name=\"updatedDataSources[1].Name\" value=\"Stock\"", page);
            Assert.Contains("<option value=\"" + shared + "\">m16 shared</option>", page);
            // Before remapping, the dashboard uses no shared data source.
            Assert.Contains("\"Success\":false", Text(Post(admin, "/dashboards/isdashboardwithshareddatasource", "itemId=" + board)));

            // Only Orders is remapped; Stock is left out of the post and stays as it is.
            var updated = Post(admin, "/dashboards/updatedatasource", "itemId=" + board, "updatedDataSources[0].Name=Orders", "updatedDataSources[0].DataSourceId=" + shared);
            Assert.Contains("\"Success\":true", Text(updated));
            Assert.Contains("\"Success\":true", Text(Post(admin, "/dashboards/isdashboardwithshareddatasource", "itemId=" + board)));
            page = Text(_app.Get("/dashboards/getdatasources?itemId=" + board, admin));
            Assert.Contains("<option value=\"" + shared + "\" selected=\"selected\">m16 shared</option>", page);
            Assert.Contains("Uses m16 shared", page);
            // Both copies of Orders.syds in version 1 now hold the shared data source's content,
            // while Stock.syds keeps its own.
            Assert.Equal("shared-connection", _app.ItemFile(board, 1, "Orders.syds"));
            Assert.Equal("shared-connection", _app.ItemFile(board, 1, "Tab/Orders.syds"));
            Assert.Equal("own", _app.ItemFile(board, 1, "Stock.syds"));

            // A new version whose Orders.syds is embedded again gets the same mapping, as version
            // 2 shows.
            PostFile(admin, "/dashboards/editdashboard", "board.sydx", Zip("Orders.syds=embedded again"), "itemId=" + board, "isSourceChanged=true");
            Assert.Equal("shared-connection", _app.ItemFile(board, 2, "Orders.syds"));
        }
    }
}
