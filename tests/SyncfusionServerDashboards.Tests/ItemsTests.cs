/*
 * Drives the item endpoints of the hosted app (copy, clone, move, delete, public access,
 * favorites, permissions, versions, logs, watching, the add menu, saved-view sharing, links and
 * name checks). It checks both the JSON or HTML replies and the database rows through Query. The
 * helpers seed what the tests need without the UI: Category inserts an item row directly, Grant
 * inserts a user permission row, and PublishDashboard publishes a one-file archive and returns the
 * new id. The database is shared by the whole collection, so each test uses its own name prefix
 * and its own users.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>The item operations and the name checks, run in the hosted app.</summary>
    [Collection("web app")]
    public class ItemsTests
    {
        /// <summary>
        /// Shared by the collection, so data written here is visible to the other test classes.
        /// </summary>
        private readonly WebAppFixture _app;

        /// <summary>
        /// xUnit passes in the collection's single fixture instance.
        /// </summary>
        public ItemsTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Inserts an item row with ItemTypeId 1 and creator and modifier 1 under a fresh id. The
        /// copy, move and clone views then offer it as a target.
        /// </summary>
        private static Guid Category(string name)
        {
            var id = Guid.NewGuid();
            Query("INSERT INTO \"SyncDS_Item\" (\"Id\", \"Name\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") VALUES (@p0, @p1, 1, 1, 1)", id, name);
            return id;
        }

        /// <summary>
        /// Writes one user permission row with the given access value. The entity defaults to 1,
        /// and a null itemId makes a row tied to no item, which the add-menu test relies on.
        /// </summary>
        private static void Grant(int userId, Guid? itemId, int access, int entity = 1)
        {
            Query("INSERT INTO \"SyncDS_UserPermission\" (\"UserId\", \"PermissionEntityId\", \"PermissionAccess\", \"ItemId\") VALUES (@p0, @p1, @p2, @p3)", userId, entity, access, itemId);
        }

        /// <summary>
        /// The default layout only has to be non-empty. Tests that read the file back pass their
        /// own layout.
        /// </summary>
        private static Guid PublishDashboard(HttpClient browser, string name, string layout = "<x/>")
        {
            Publish(browser, ItemType.Dashboard, name, Zip("layout.xml=" + layout));
            return ItemId(name, ItemType.Dashboard);
        }

        [Fact]
        public void CopyAndCloneIntoAnotherCategoryRefusingADuplicateName()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var source = PublishDashboard(admin, "i29 sales", "<sales/>");
            var target = Category("i29 Target");
            // The copy view lists the new category as a target.
            Assert.Contains("<option value=\"" + target + "\">i29 Target</option>", Text(_app.Get("/items/copyviewitem?itemAction=Copy&itemId=" + source, admin)));

            // The copy lands under the target, carries the source's layout file as version 1, and
            // its permission row has access 15.
            Assert.True((bool)Json(Post(admin, "/items/copyitem", "itemId=" + source, "toCategoryId=" + target, "itemName=i29 copy"))["status"]);
            var copy = ItemId("i29 copy", ItemType.Dashboard);
            Assert.Equal(target, Query("SELECT \"ParentId\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", copy).Rows[0][0]);
            Assert.Equal("<sales/>", _app.ItemFile(copy, 1, "layout.xml"));
            Assert.Equal(15, Query("SELECT \"PermissionAccess\" FROM \"SyncDS_UserPermission\" WHERE \"ItemId\" = @p0", copy).Rows[0][0]);
            // Name clashes ignore case: "I29 COPY" against "i29 copy" gives status false with
            // duplicateError true.
            var duplicate = Json(Post(admin, "/items/copyitem", "itemId=" + source, "toCategoryId=" + target, "itemName=I29 COPY"));
            Assert.Equal(new[] { false, true }, new[] { (bool)duplicate["status"], (bool)duplicate["duplicateError"] });

            // Another user who may only read the source: the clone shows the source's files and grants that user reading only.
            var reader = _app.AddUser("i29reader");
            Grant(reader, source, 1);
            Assert.True((bool)Json(Post(_app.SignedIn("i29reader"), "/items/cloneitem", "itemId=" + source, "toCategoryId=" + target, "itemName=i29 clone"))["status"]);
            var clone = ItemId("i29 clone", ItemType.Dashboard);
            // A clone records its source in CloneItemId and gets access 1 for the user who made
            // it, matching that user's grant on the source.
            Assert.Equal(source, Query("SELECT \"CloneItemId\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", clone).Rows[0][0]);
            Assert.Equal(1, Query("SELECT \"PermissionAccess\" FROM \"SyncDS_UserPermission\" WHERE \"ItemId\" = @p0 AND \"UserId\" = @p1", clone, reader).Rows[0][0]);
            // The admin's clone under a name already taken in that category is refused as a
            // duplicate.
            Assert.True((bool)Json(Post(admin, "/items/cloneitem", "itemId=" + source, "toCategoryId=" + target, "itemName=i29 clone"))["duplicateError"]);

            // That user views the clone, the administrator downloads it: both are its source's version.
            var page = _app.Get("/dashboards/i29 target/i29 clone", _app.SignedIn("i29reader"));
            // The view page's location field decrypts to the source's location for version 0, not
            // to the clone's own location.
            Assert.Equal(new ItemManagement().GetItemLocation(source, ItemType.Dashboard, 0), new TokenCryptography().Decrypt(FileRenderTests.Field(page, "location"), EncryptionKeyLength.Bit128));
            // The download holds the single file of the source.
            Assert.Equal(new[] { "layout.xml=<sales/>" }, FileRenderTests.Entries(_app.Get("/items/download/dashboard/i29 target/i29 clone", admin)));
        }

        [Fact]
        public void MoveIntoAnotherCategoryRenamingItOnTheWay()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var report = PublishDashboard(admin, "i30 report");
            var archive = Category("i30 Archive");
            // The move view lists the new category but does not offer "Default".
            var page = Text(_app.Get("/items/moveviewitem?itemAction=Move&itemId=" + report, admin));
            Assert.Contains("i30 Archive</option>", page);
            Assert.DoesNotContain(">Default</option>", page);

            // One call both renames the item and changes its parent.
            Assert.True((bool)Json(Post(admin, "/items/moveitem", "itemId=" + report, "toCategoryId=" + archive, "itemName=i30 report old"))["status"]);
            Assert.Equal(new object[] { "i30 report old", archive }, Query("SELECT \"Name\", \"ParentId\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", report).Rows[0].ItemArray);
            var other = PublishDashboard(admin, "i30 other");
            // A move that would clash with a name in the target is refused, and the item keeps its
            // old name.
            Assert.True((bool)Json(Post(admin, "/items/moveitem", "itemId=" + other, "toCategoryId=" + archive, "itemName=i30 report old"))["duplicateError"]);
            Assert.Equal("i30 other", Query("SELECT \"Name\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", other).Rows[0][0]);
        }

        [Fact]
        public void DeleteAnItemWhenTheFilterAndTheValidationAllowIt()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i31 board");
            var reader = _app.AddUser("i31reader");
            Grant(reader, board, 1);
            // A user granted access 1 is refused. The reply's HasPermission is false and the row
            // stays active.
            Assert.Contains("\"HasPermission\":false", Text(Post(_app.SignedIn("i31reader"), "/items/deleteitem", "itemId=" + board)));
            Assert.Equal(true, Query("SELECT \"IsActive\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", board).Rows[0][0]);

            // The confirmation form carries the item id to post back.
            Assert.Contains("name=\"itemId\" value=\"" + board + "\"", Text(_app.Get("/items/deleteconfirmation?itemTypeId=2&itemName=i31&itemId=" + board, admin)));
            // The delete only sets IsActive to false; the row is kept.
            var deleted = Json(Post(admin, "/items/deleteitem", "itemId=" + board));
            Assert.True((bool)deleted["success"] && (bool)deleted["hasPermission"]);
            Assert.Equal(false, Query("SELECT \"IsActive\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", board).Rows[0][0]);

            // A data source that a dashboard uses is not offered for deletion.
            Publish(admin, ItemType.DataSource, "i31 orders", new byte[] { 1 });
            var dataSource = ItemId("i31 orders", ItemType.DataSource);
            // The link between a dashboard and the data source is inserted straight into the
            // table, which is enough to make the confirmation page refuse deletion.
            Query("INSERT INTO \"SyncDS_DashboardDataSource\" (\"ItemId\", \"Name\", \"DataSourceId\") VALUES (@p0, 'Orders', @p1)", PublishDashboard(admin, "i31 user"), dataSource);
            Assert.Contains("id=\"refused\"", Text(_app.Get("/items/deleteconfirmation?itemTypeId=4&itemId=" + dataSource, admin)));
        }

        [Fact]
        public void OnlyTheCreatorMakesAnItemPublicAndPrivateAgain()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i32 board");
            var reader = _app.AddUser("i32reader");
            Grant(reader, board, 1);
            Assert.Contains("action=\"/items/makepublicitem\"", Text(_app.Get("/items/makeitempublic?itemTypeId=2&itemName=i32&itemId=" + board, admin)));
            // The grantee may not make the item public, and IsPublic stays false.
            Assert.False((bool)Json(Post(_app.SignedIn("i32reader"), "/items/makepublicitem", "itemTypeId=2", "itemId=" + board))["hasPermission"]);
            Assert.Equal(false, Query("SELECT \"IsPublic\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", board).Rows[0][0]);

            var made = Json(Post(admin, "/items/makepublicitem", "itemTypeId=2", "itemId=" + board));
            // The reply reports success and a publicCount of at least 1.
            Assert.True((bool)made["success"] && (int)made["publicCount"] >= 1);
            Assert.Equal(true, Query("SELECT \"IsPublic\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", board).Rows[0][0]);
            Assert.Contains("action=\"/items/removeitempublic\"", Text(_app.Get("/items/removepublic?itemTypeId=2&itemName=i32&itemId=" + board, admin)));
            // Removing public access sets IsPublic back to false.
            Assert.True((bool)Json(Post(admin, "/items/removeitempublic", "itemTypeId=2", "itemId=" + board))["success"]);
            Assert.Equal(false, Query("SELECT \"IsPublic\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", board).Rows[0][0]);
        }

        [Fact]
        public void MarkAndUnmarkAFavorite()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i33 board");
            // Filtering on "i33" keeps favorites from other tests out of the list.
            Func<JToken> favorites = () => Json(Post(admin, "/dashboards/getitems", "displayCategory=FavouriteCategory", "searchKey=i33"))["items"];
            Assert.True((bool)Json(Post(admin, "/items/makefavorite", "itemId=" + board, "value=true"))["success"]);
            Assert.Equal("i33 board", (string)favorites().Single()["Name"]);
            // Unmarking reuses the same endpoint with value=false; afterwards the list is empty.
            Post(admin, "/items/makefavorite", "itemId=" + board, "value=false");
            Assert.Empty(favorites());
        }

        [Fact]
        public void SeeWhoMayAccessAnItem()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i34 board");
            var reader = _app.AddUser("i34reader");
            // Three users are set up: one with a direct grant, one reaching the item only through
            // a group, and one with no grant at all.
            Grant(reader, board, 9);
            var member = _app.AddUser("i34member");
            _app.AddUser("i34stranger");
            var group = Query("INSERT INTO \"SyncDS_Group\" (\"Name\") VALUES ('i34 team') RETURNING \"Id\"").Rows[0][0];
            Query("INSERT INTO \"SyncDS_UserGroup\" (\"GroupId\", \"UserId\") VALUES (@p0, @p1)", group, member);
            Query("INSERT INTO \"SyncDS_GroupPermission\" (\"GroupId\", \"PermissionEntityId\", \"PermissionAccess\", \"ItemId\") VALUES (@p0, 1, 1, @p1)", group, board);

            var page = Text(_app.Get("/items/itempermissionview?itemId=" + board, admin));
            Assert.Contains("Manage Permissions - i34 board", page);
            Assert.Contains("<td>i34reader</td>", page);
            Assert.Contains("<option value=\"15\">Read, Write, Delete, Download</option>", page);
            // The grantee with access 9 is shown "Permission denied" on the manage page.
            Assert.Contains("Permission denied", Text(_app.Get("/items/itempermissionview?itemId=" + board, _app.SignedIn("i34reader"))));

            // The list is filtered to this test's users and admin, since the table is shared. The
            // expected order is the order returned, and the user without a grant does not appear.
            var users = Json(Post(admin, "/items/itemuserpermissionlist", "itemId=" + board)).Where(u => ((string)u["UserName"]).StartsWith("i34") || (string)u["UserName"] == "admin");
            Assert.Equal(new[] { "admin:31", "i34member:1", "i34reader:9" }, users.Select(u => u["UserName"] + ":" + u["PermissionAccess"]));
            var groups = Json(Post(admin, "/items/itemgrouppermissionlist", "itemId=" + board)).Select(g => g["TargetGroupName"] + ":" + g["PermissionAccess"]);
            // Ordinal sorting puts "System Administrator" before "i34 team", because uppercase
            // letters sort before lowercase ones.
            Assert.Equal(new[] { "System Administrator:31", "i34 team:1" }, groups.Where(g => g.StartsWith("i34") || g.StartsWith("System")).OrderBy(g => g, StringComparer.Ordinal));
        }

        [Fact]
        public void ListTheVersionsAndRollBackToAnEarlierOne()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i35 board", "v1");
            // The edit with isSourceChanged=true adds version 2 with the comment "second".
            PostFile(admin, "/dashboards/editdashboard", "board.sydx", Zip("layout.xml=v2"), "itemId=" + board, "isSourceChanged=true", "versionComment=second");
            Assert.Contains("id=\"download\"", Text(_app.Get("/items/itemversion?itemId=" + board, admin)));
            var reader = _app.AddUser("i35reader");
            Grant(reader, board, 1);
            // A user who may only read sees no download link on the version page.
            Assert.DoesNotContain("id=\"download\"", Text(_app.Get("/items/itemversion?itemId=" + board, _app.SignedIn("i35reader"))));

            var versions = Json(Post(admin, "/items/versionitems", "itemId=" + board));
            Assert.Equal(2, (int)versions["length"]);
            // Versions come newest first, and version 1 has an empty comment.
            Assert.Equal(new[] { "2:second", "1:" }, versions["versionItemList"].Select(v => v["VersionNumber"] + ":" + v["Comment"]));
            // Rolling back does not remove version 2. It adds version 3 holding version 1's file,
            // with the comment "Rollback to version 1".
            Assert.Equal("True", Text(Post(admin, "/items/rollbackitem", "itemId=" + board, "versionId=1")));
            Assert.Equal("v1", _app.ItemFile(board, 3, "layout.xml"));
            Assert.Equal("Rollback to version 1", Query("SELECT \"Comment\" FROM \"SyncDS_ItemVersion\" WHERE \"ItemId\" = @p0 AND \"VersionNumber\" = 3", board).Rows[0][0]);
        }

        [Fact]
        public void TheActivityLogShowsTheOperations()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i36 board");
            Post(admin, "/items/makepublicitem", "itemTypeId=2", "itemId=" + board);
            Post(admin, "/items/moveitem", "itemId=" + board, "toCategoryId=" + Category("i36 Done"), "itemName=i36 board");
            // The log lists three entries newest first: the move, the public change, then the
            // publish.
            var log = Json(Post(admin, "/items/itemlogs", "itemId=" + board));
            Assert.Equal(3, (int)log["length"]);
            Assert.Equal(new[] { ItemLogType.Moved, ItemLogType.MadePublic, ItemLogType.Added }.Cast<int>(), log["data"].Select(l => (int)l["LogType"]));
            // The move detail names the old and new category; a published dashboard starts in
            // "Default".
            Assert.Equal("Default > i36 Done", (string)log["data"][0]["Detail"]);
            Assert.Equal("admin", (string)log["data"][0]["UserName"]);
        }

        [Fact]
        public void WatchAndUnwatchThroughTheApiService()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i37 board");
            Post(admin, "/items/cloneitem", "itemId=" + board, "toCategoryId=" + Category("i37 Copies"), "itemName=i37 clone");
            // Reads the admin's watch flag on the source board, not on the clone.
            Func<object> watched = () => Query("SELECT \"IsWatched\" FROM \"SyncDS_ItemWatch\" w JOIN \"SyncDS_User\" u ON u.\"Id\" = w.\"UserId\" WHERE w.\"ItemId\" = @p0 AND u.\"UserName\" = 'admin'", board).Rows[0][0];
            // Watching a clone watches its source.
            Assert.Equal("True", Text(Post(admin, "/items/watch", "itemId=" + ItemId("i37 clone", ItemType.Dashboard))));
            Assert.Equal(true, watched());
            // Unwatching through the source clears the same row.
            Assert.Equal("True", Text(Post(admin, "/items/unwatch", "itemId=" + board)));
            Assert.Equal(false, watched());
        }

        [Fact]
        public void TheAddMenuOffersTheTypesTheUserMayCreate()
        {
            // Splitting on "<li>" gives one more part than there are list items, so the admin is
            // offered three entries.
            Assert.Equal(3, Text(_app.Get("/items/itemaddoptions", _app.SignedIn("admin", "Admin123"))).Split(new[] { "<li>" }, StringSplitOptions.None).Length - 1);
            var user = _app.AddUser("i38user");
            // A new user with no grant is offered nothing.
            Assert.DoesNotContain("<li>", Text(_app.Get("/items/itemaddoptions", _app.SignedIn("i38user"))));
            // This grant is tied to no item. After it, the menu offers adding a widget but not a
            // dashboard.
            Grant(user, null, 16, 3);
            var menu = Text(_app.Get("/items/itemaddoptions", _app.SignedIn("i38user")));
            Assert.Contains("/widgets/addwidget", menu);
            Assert.DoesNotContain("/dashboards/adddashboard", menu);
        }

        [Fact]
        public void ShareASavedViewWithUsersAndGroupsOrWithEveryone()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var board = PublishDashboard(admin, "i19 board");
            var view = Guid.NewGuid();
            // The saved view is inserted directly with the query string "region=east".
            Query("INSERT INTO \"SyncDS_ItemView\" (\"Id\", \"ItemId\", \"Name\", \"QueryString\", \"CreatedById\", \"ModifiedById\") VALUES (@p0, @p1, 'i19 east', 'region=east', 1, 1)", view, board);
            _app.AddUser("i19ann");
            _app.AddUser("i19bob");
            var member = _app.AddUser("i19cid");
            _app.AddUser("i19dan");
            // The third user is put into the group, so a group share reaches that user.
            var group = (int)Query("INSERT INTO \"SyncDS_Group\" (\"Name\") VALUES ('i19 team') RETURNING \"Id\"").Rows[0][0];
            Query("INSERT INTO \"SyncDS_UserGroup\" (\"GroupId\", \"UserId\") VALUES (@p0, @p1)", group, member);
            // The share page lists the other users but not the admin doing the sharing.
            var page = Text(_app.Get("/items/shareitemview?itemId=" + view, admin));
            Assert.Contains("<option value=\"i19ann\">i19ann</option>", page);
            Assert.DoesNotContain("<option value=\"admin\">", page);
            Func<string, HttpResponseMessage> share = list => Post(admin, "/items/additemviewpermission", "shareList=" + list);

            // Counting the mails first means only this share's mails are checked. Two named users
            // plus the group member make three mails.
            var mails = _app.Smtp.Mails.Count;
            Assert.Equal("True", Text(share("{\"UserList\":[\"i19ann\",\"i19bob\"],\"GroupList\":[" + group + "],\"IsPublic\":false,\"itemViewId\":\"" + view + "\"}")));
            Assert.Equal(mails + 3, _app.Smtp.Mails.Count);
            Assert.Contains(_app.Smtp.Mails.Skip(mails), m => m.Contains("To: i19cid@example.com") && m.Contains("viewid=" + view));
            // Only the two named users get user-level permission rows; the member is reached
            // through the group.
            Assert.Equal(2, (int)Json(Post(admin, "/items/getuseritemviewpermissions", "itemViewId=" + view))["length"]);
            Func<string, JToken> views = user => Json(Post(_app.SignedIn(user), "/items/getviewsbyitemid", "itemId=" + board))["data"];
            // The group member sees the view with its query string, while a user outside the share
            // sees none.
            Assert.Equal("region=east", (string)views("i19cid").Single()["QueryString"]);
            Assert.Empty(views("i19dan"));

            // Bob is left out, and the view becomes public: everyone sees it.
            share("{\"UserList\":[\"i19ann\"],\"GroupList\":[" + group + "],\"IsPublic\":true,\"itemViewId\":\"" + view + "\"}");
            // Sharing again replaces the user list, so only the first user is left.
            Assert.Equal("i19ann", (string)Json(Post(admin, "/items/getuseritemviewpermissions", "itemViewId=" + view))["permissionSets"].Single()["UserName"]);
            // Once the view is public, the user outside the share sees it too.
            Assert.Single(views("i19dan"));
            // The group permission's id is kept for the delete calls below.
            var groupPermission = Json(Post(admin, "/items/getgroupitemviewpermissions", "itemViewId=" + view))["permissionSets"].Single();

            // Another user may neither share the view nor take its permissions away.
            var bob = _app.SignedIn("i19bob");
            // Both calls from the non-owner return "False", and the next two checks show the
            // permissions unchanged.
            Assert.Equal("False", Text(Post(bob, "/items/additemviewpermission", "shareList={\"UserList\":[\"i19bob\"],\"GroupList\":[],\"IsPublic\":false,\"itemViewId\":\"" + view + "\"}")));
            Assert.Equal("False", Text(Post(bob, "/items/deleteitemviewpermission", "permission=" + groupPermission["Id"], "deleteItem=group")));
            Assert.Equal("i19ann", (string)Json(Post(admin, "/items/getuseritemviewpermissions", "itemViewId=" + view))["permissionSets"].Single()["UserName"]);
            Assert.Single(views("i19dan"));
            // The admin's delete removes the group permission, leaving no group rows.
            Assert.Equal("True", Text(Post(admin, "/items/deleteitemviewpermission", "permission=" + groupPermission["Id"], "deleteItem=group")));
            Assert.Equal(0, (int)Json(Post(admin, "/items/getgroupitemviewpermissions", "itemViewId=" + view))["length"]);
        }

        [Fact]
        public void TheLinkAndEmbedCodeOfAnItem()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var id = Guid.NewGuid();
            // The id was never published. The link is built only from the base URL, the item type
            // and the id: type 2 gives the dashboard view link, and type 5 gives an HTML-encoded
            // iframe for the widget embed view.
            Assert.Contains(_app.BaseUrl + "/dashboards/view?id=" + id, Text(_app.Get("/items/getlinkview?itemTypeId=2&itemId=" + id, admin)));
            Assert.Contains("&lt;iframe src=&quot;" + _app.BaseUrl + "/widgets/embed/view?id=" + id, Text(_app.Get("/items/embeddedlinkview?itemTypeId=5&itemId=" + id, admin)));
        }

        [Fact]
        public void TheNameChecksTellATakenNameFromAFreeOne()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            PublishDashboard(admin, "n14 board");
            Publish(admin, ItemType.Widget, "n22 gauge", Zip("a=1"));
            Publish(admin, ItemType.DataSource, "n26 orders", new byte[] { 1 });
            // Each entry pairs an endpoint with a taken name, split on ':'.
            foreach (var check in new[] { "isfileexist:n14 board", "iswidgetexist:n22 gauge", "isdatasourceexist:n26 orders" }.Select(c => c.Split(':')))
            {
                // The reply key is read as "resutl". A taken name gives true, and the same name
                // with " free" added gives false.
                Assert.True((bool)Json(Post(admin, "/items/" + check[0], "fileName=" + check[1]))["resutl"]);
                Assert.False((bool)Json(Post(admin, "/items/" + check[0], "fileName=" + check[1] + " free"))["resutl"]);
            }
        }
    }
}
