/*
 * Tests viewing dashboards and widgets, read access and downloads. It also holds helpers that the
 * other test classes import with using static: Field reads one element's text, BigIdReader makes a
 * reader with a large user id, and Entries lists a downloaded archive. Pages are checked through
 * elements with known ids such as name, filter, location and access-token. The location is
 * decrypted with a 128-bit key and compared with what ItemManagement reports. Favourites,
 * comments, public flags and moves are set by direct SQL, and the one global setting changed is
 * switched back in a finally block.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>Viewing dashboards and widgets and downloading items (and the public items for anonymous callers), run in the hosted app.</summary>
    [Collection("web app")]
    public class FileRenderTests
    {
        private readonly WebAppFixture _app;

        public FileRenderTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>The text of the page's element of the id.</summary>
        public static string Field(HttpResponseMessage page, string id)
        {
            // The id must be followed straight by ">", and the text runs to the next "<". So an
            // element with more attributes after id, or with nested markup before its text, does
            // not match.
            var match = Regex.Match(Text(page), "id=\"" + id + "\">([^<]*)<");
            // A missing element fails the test, and the whole page goes into the message.
            Assert.True(match.Success, id + " in " + Text(page));
            // Entities are decoded and whitespace trimmed. An element with no text gives
            // string.Empty, which the tests compare against when they expect no token.
            return WebUtility.HtmlDecode(match.Groups[1].Value).Trim();
        }

        /// <summary>A signed-in reader of the item whose user id is above the 16-bit range.</summary>
        public static HttpClient BigIdReader(WebAppFixture app, string userName, int userId, Guid itemId)
        {
            // AddUser's user is given the id the caller passes, such as 40017, in place of the one
            // it got when created.
            Query("UPDATE \"SyncDS_User\" SET \"Id\" = @p0 WHERE \"Id\" = @p1", userId, app.AddUser(userName));
            // That user then gets one permission row, access value 1, on the given item, which the
            // callers use as read access.
            Query("INSERT INTO \"SyncDS_UserPermission\" (\"UserId\", \"PermissionEntityId\", \"PermissionAccess\", \"ItemId\") VALUES (@p0, 1, 1, @p1)", userId, itemId);
            return app.SignedIn(userName);
        }

        private static Guid PublishDashboard(HttpClient browser, string name, params string[] entries)
        {
            // Publishes with no category (null) and the description "About " plus the name, which
            // the viewer test reads back.
            Publish(browser, ItemType.Dashboard, name, Zip(entries), null, "About " + name);
            return ItemId(name, ItemType.Dashboard);
        }

        /// <summary>
        /// Opens a dashboard by name, by id and as a tab. It checks the rendered name, description,
        /// filter, encrypted location, access token, favourite state and commented widgets.
        /// </summary>
        [Fact]
        public void ViewADashboardByNameByIdAndATabWithItsFavouriteAndCommentedWidgets()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var sales = PublishDashboard(admin, "r17 Sales", "layout.xml=<sales/>");
            // Names are matched without regard to case, so "r17 sales" opens r17 Sales, and
            // version=1 picks that version.
            var page = _app.Get("/dashboards/default/r17 sales?Region=East&version=1", admin);
            Assert.Equal("r17 Sales", Field(page, "name"));
            Assert.Equal("About r17 Sales", Field(page, "description"));
            Assert.Equal("Region=East", Field(page, "filter"));
            // Decrypting the location element must give exactly what GetItemLocation returns for
            // version 1.
            Assert.Equal(new ItemManagement().GetItemLocation(sales, ItemType.Dashboard, 1), new TokenCryptography().Decrypt(Field(page, "location"), EncryptionKeyLength.Bit128));
            // A private dashboard's viewer gets an access token that the API service knows as the user's.
            Assert.Equal(1, Query("SELECT \"UserId\" FROM \"SyncDS_UserToken\" WHERE \"Token\" = @p0", Field(page, "access-token")).Rows[0][0]);
            Assert.Equal("False", Field(page, "favorite"));

            // By id: sent to its page by category and name (lower case, as the app writes its URLs).
            var byId = _app.Get("/dashboards/view?id=" + sales, admin);
            // By id, the reply is a redirect to the category/name address in lower case. A given
            // version is added as a last path segment.
            Assert.Equal(HttpStatusCode.Redirect, byId.StatusCode);
            Assert.Equal("/dashboards/default/r17%20sales", _app.Location(byId).AbsolutePath);
            Assert.Equal("/dashboards/default/r17%20sales/1", _app.Location(_app.Get("/dashboards/view?id=" + sales + "&version=1", admin)).AbsolutePath);
            // A reader with a large id and a row on this dashboard gets the page too.
            Assert.Equal("r17 Sales", Field(_app.Get("/dashboards/default/r17 sales", BigIdReader(_app, "r17big", 40017, sales)), "name"));

            var widget = Guid.NewGuid();
            // The favourite and three comments are written directly: one on the dashboard, one
            // active on a widget, and one inactive on another widget.
            Query("INSERT INTO \"SyncDS_FavoriteItem\" (\"UserId\", \"ItemId\") VALUES (1, @p0)", sales);
            Query("INSERT INTO \"SyncDS_Comment\" (\"Comment\", \"ItemId\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") VALUES ('on it', @p0, 2, 1, 1)", sales);
            var comment = Query("INSERT INTO \"SyncDS_Comment\" (\"Comment\", \"ItemId\", \"WidgetId\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") VALUES ('on a widget', @p0, @p1, 5, 1, 1) RETURNING \"Id\"", sales, widget).Rows[0][0];
            Query("INSERT INTO \"SyncDS_Comment\" (\"Comment\", \"ItemId\", \"WidgetId\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\", \"IsActive\") VALUES ('gone', @p0, @p1, 5, 1, 1, FALSE)", sales, Guid.NewGuid());
            page = _app.Get("/dashboards/default/r17 sales", admin);
            // Only the active widget comment counts, so commented-widgets holds just that widget's
            // id in quotes, and favorite now reads True.
            Assert.Equal(new[] { "True", "true", "\"" + widget + "\"" }, new[] { Field(page, "favorite"), Field(page, "commented"), Field(page, "commented-widgets") });
            // A comment's link: the API service tells what the comment is on.
            Assert.Equal("Widget " + sales, Field(_app.Get("/dashboards/default/r17 sales?comment=" + comment, admin), "comment-item"));

            // A tab of a multi-tab dashboard, and the commented widgets of a tab.
            var tabs = PublishDashboard(admin, "r17 tabs", "North/layout.xml=<n/>", "South/layout.xml=<s/>");
            var south = new ItemManagement().GetAllChildDashboardDetail(tabs).Single(t => t.Name == "South").DashboardId;
            page = _app.Get("/dashboards/default/r17 tabs?tab=South", admin);
            Assert.Equal(tabs.ToString(), Field(page, "parent-id"));
            // The tab element starts with the South tab's id and may carry more text after it.
            Assert.StartsWith(south.ToString(), Field(page, "tab"));
            Query("INSERT INTO \"SyncDS_Comment\" (\"Comment\", \"ItemId\", \"WidgetId\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") VALUES ('south', @p0, @p1, 5, 1, 1)", south, widget);
            // For the tab, getcommentedwidgets returns the widget commented on South in Value,
            // with Value2 and Value3 false here.
            var commented = JObject.Parse(Text(Post(admin, "/dashboardviews/getcommentedwidgets", "designerId=" + south, "parentId=" + tabs)));
            Assert.Equal(new[] { widget.ToString(), "false", "false" }, new[] { (string)commented["Value"][0], (string)commented["Value2"], (string)commented["Value3"] });
        }

        /// <summary>
        /// Covers denial for a user without rights, sign-in for anonymous callers, the redirect
        /// after a dashboard moves category, and the message for a deleted one.
        /// </summary>
        [Fact]
        public void ReadAccessMovedAndUnknownDashboards()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var plan = PublishDashboard(admin, "r17 plan", "layout.xml=<plan/>");
            _app.AddUser("r17other");
            var other = _app.SignedIn("r17other");
            Assert.Contains("Permission denied", Text(_app.Get("/dashboards/default/r17 plan", other)));
            var anonymous = _app.Get("/dashboards/default/r17 plan");
            // The anonymous caller is redirected to login, with the return path's space escaped
            // twice as %2520.
            Assert.Equal("/login?ReturnUrl=%2Fdashboards%2Fdefault%2Fr17%2520plan", _app.Location(anonymous).PathAndQuery);

            // Moved to another category: the old address sends a reader there; no such dashboard is denied.
            var archive = Guid.NewGuid();
            Query("INSERT INTO \"SyncDS_Item\" (\"Id\", \"Name\", \"ItemTypeId\", \"CreatedById\", \"ModifiedById\") VALUES (@p0, 'r17 Archive', 1, 1, 1)", archive);
            Query("UPDATE \"SyncDS_Item\" SET \"ParentId\" = @p0 WHERE \"Id\" = @p1", archive, plan);
            // After the move, the old Default address redirects admin to the new category and name
            // in lower case.
            Assert.Equal("/dashboards/r17%20archive/r17%20plan", _app.Location(_app.Get("/dashboards/default/r17 plan", admin)).AbsolutePath);
            // The user without rights is still denied after the move.
            Assert.Contains("Permission denied", Text(_app.Get("/dashboards/default/r17 plan", other)));
            // A name that exists in no category is denied even to admin.
            Assert.Contains("Permission denied", Text(_app.Get("/dashboards/default/r17 nothing", admin)));

            // Deleted: its address by id tells so.
            Query("UPDATE \"SyncDS_Item\" SET \"IsActive\" = FALSE WHERE \"Id\" = @p0", plan);
            // With IsActive false, opening the dashboard by id shows the deleted message.
            Assert.Contains("This dashboard has been deleted.", Text(_app.Get("/dashboards/view?id=" + plan, admin)));
        }

        /// <summary>
        /// A public dashboard renders for anonymous callers only while IsMarkItemsPublic is on.
        /// Otherwise they are sent to sign-in.
        /// </summary>
        [Fact]
        public void APublicDashboardPageRendersForAnonymousCallersOnlyWhenItemsMayBeMarkedPublic()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var open = PublishDashboard(admin, "r48 open", "layout.xml=<open/>");
            Query("UPDATE \"SyncDS_Item\" SET \"IsPublic\" = TRUE WHERE \"Id\" = @p0", open);
            Assert.StartsWith("/login?ReturnUrl=", _app.Location(_app.Get("/dashboards/default/r48 open")).PathAndQuery);
            // The setting applies to the whole app, so finally turns it off even when an assert
            // fails. Without that, later tests would run with it on.
            try
            {
                Assert.True((bool)JObject.Parse(Text(Post(admin, "/administration/updatedashboardsettings", "IsMarkItemsPublic=true")))["result"]);
                var page = _app.Get("/dashboards/default/r48 open");
                // The anonymous viewer gets the page with an empty access token and no sign-in
                // link.
                Assert.Equal(new[] { "r48 open", string.Empty }, new[] { Field(page, "name"), Field(page, "access-token") });
                Assert.DoesNotContain("id=\"sign-in\"", Text(page));
            }
            finally
            {
                Post(admin, "/administration/updatedashboardsettings", "IsMarkItemsPublic=false");
            }
            // With the setting off again, the same anonymous request is redirected.
            Assert.Equal(HttpStatusCode.Redirect, _app.Get("/dashboards/default/r48 open").StatusCode);
        }

        /// <summary>
        /// A widget opened by id redirects to its name address. Its page shows name, description,
        /// commented state, a location and an access token.
        /// </summary>
        [Fact]
        public void ViewAWidgetByNameAndById()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Widget, "r24 Gauge", Zip("widget.xml=<gauge/>"), null, "A gauge");
            var gauge = ItemId("r24 Gauge", ItemType.Widget);
            var byId = _app.Get("/widgets/view?id=" + gauge, admin);
            Assert.Equal("/widgets/view/r24%20gauge", _app.Location(byId).AbsolutePath);
            var page = _app.Get(_app.Location(byId).PathAndQuery, admin);
            // The commented element holds several words, and only the last one is compared.
            Assert.Equal(new[] { "r24 Gauge", "A gauge", "false" }, new[] { Field(page, "name"), Field(page, "description"), Field(page, "commented").Split(' ').Last() });
            // The widget's location is compared with GetItemLocation for version 0, where the
            // dashboard test uses version 1.
            Assert.Equal(new ItemManagement().GetItemLocation(gauge, ItemType.Widget, 0), new TokenCryptography().Decrypt(Field(page, "location"), EncryptionKeyLength.Bit128));
            Assert.NotEmpty(Field(page, "access-token"));
            Assert.Equal("r24 Gauge", Field(_app.Get("/widgets/view/r24 gauge", BigIdReader(_app, "r24big", 40024, gauge)), "name"));
        }

        /// <summary>
        /// Downloads a dashboard, a widget and a data source and compares each file name and
        /// content with what was published. It then checks that no temporary files remain and that
        /// a reader without the download right is refused.
        /// </summary>
        [Fact]
        public void DownloadADashboardAWidgetAndADataSourceWithTheirUploadedContent()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            var dashboard = PublishDashboard(admin, "r28 board", "layout.xml=<board/>", "data/r28 source.syds=rows");
            Publish(admin, ItemType.Widget, "r28 dial", Zip("widget.xml=<dial/>"));
            // Raw bytes including 0 and 255, so any text decoding on the way would show up as a
            // mismatch.
            var source = new byte[] { 0, 1, 2, 200, 255 };
            Publish(admin, ItemType.DataSource, "r28 rows", source);

            var download = _app.Get("/items/download/dashboard/default/r28 board", admin);
            Assert.Equal("r28 board.sydx", download.Content.Headers.ContentDisposition.FileName.Trim('"'));
            // The zip's entries come back sorted, so data/r28 source.syds comes before layout.xml.
            Assert.Equal(new[] { "data/r28 source.syds=rows", "layout.xml=<board/>" }, Entries(download));
            download = _app.Get("/items/download/widget/r28 dial", admin);
            Assert.Equal(new[] { "r28 dial.sydw", "widget.xml=<dial/>" }, new[] { download.Content.Headers.ContentDisposition.FileName.Trim('"') }.Concat(Entries(download)));
            download = _app.Get("/items/download/datasource/r28 rows", admin);
            Assert.Equal("r28 rows.syds", download.Content.Headers.ContentDisposition.FileName.Trim('"'));
            // The data source downloads as the bytes uploaded, not as a zip.
            Assert.Equal(source, download.Content.ReadAsByteArrayAsync().Result);
            // The downloads leave nothing in Items/Temporary_Files under the app data folder.
            Assert.Empty(Directory.GetFiles(Path.Combine(_app.AppData, "Items", "Temporary_Files")));

            // A reader without the download right is refused.
            var reader = _app.AddUser("r28reader");
            // Access value 1 on the dashboard is enough, the asserts show, to view it but not to
            // download it.
            Query("INSERT INTO \"SyncDS_UserPermission\" (\"UserId\", \"PermissionEntityId\", \"PermissionAccess\", \"ItemId\") VALUES (@p0, 1, 1, @p1)", reader, dashboard);
            var browser = _app.SignedIn("r28reader");
            Assert.Equal("r28 board", Field(_app.Get("/dashboards/default/r28 board", browser), "name"));
            Assert.Contains("Permission denied", Text(_app.Get("/items/download/dashboard/default/r28 board", browser)));
        }

        /// <summary>
        /// Lists a downloaded zip as sorted "name=content" strings, the form the tests pass to Zip.
        /// Zero-length entries, such as folder entries, are skipped, and each entry is read as
        /// text.
        /// </summary>
        public static string[] Entries(HttpResponseMessage download)
        {
            using (var archive = new ZipArchive(download.Content.ReadAsStreamAsync().Result))
            {
                // ToArray runs the query while the archive is still open. A lazy sequence returned
                // from here would read entries after the using block has disposed it.
                return archive.Entries.Where(e => e.Length > 0).Select(e => e.FullName + "=" + new StreamReader(e.Open()).ReadToEnd()).OrderBy(e => e).ToArray();
            }
        }
    }
}
