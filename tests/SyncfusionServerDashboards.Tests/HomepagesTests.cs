/*
 * Drives the homepage endpoints of the hosted app through signed-in HTTP clients and checks their
 * JSON and HTML replies. Each test signs in a user, creates homepages with AddHomepage, and reads
 * their state back through Details. Columns turns the ItemInfo XML in those details into one
 * string array per column. All tests in the "web app" collection share one fixture and database,
 * so each test uses its own users and name prefix (h10, h11, h12) to keep its data apart. Post,
 * Json, Text, Publish, Zip, ItemId and Query are the fixture's static helpers.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>The homepage jobs (10-12), run in the hosted app.</summary>
    [Collection("web app")]
    public class HomepagesTests
    {
        /// <summary>
        /// Shared by every test class in the collection, so users, items and homepages made here
        /// outlive this test.
        /// </summary>
        private readonly WebAppFixture _app;

        /// <summary>
        /// xUnit passes in the collection's single fixture instance rather than building a new one
        /// per test.
        /// </summary>
        public HomepagesTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Puts "homepageName=" + name ahead of the extra form fields, so AddHomepage(user, "h10
        /// main", "checkedStatus=true", "isTwoColumn=true") posts three fields. It fails the test
        /// at once unless Success is true, and returns Value, the new homepage id, as a string.
        /// </summary>
        private static string AddHomepage(HttpClient browser, string name, params string[] fields)
        {
            var added = Json(Post(browser, "/addhomepage", new[] { "homepageName=" + name }.Concat(fields).ToArray()));
            Assert.True((bool)added["Success"]);
            return (string)added["Value"];
        }

        /// <summary>
        /// Returns the whole JSON object. The tests read Name, ItemInfo, HomepageType,
        /// IsDefaultHomepage and Id from it.
        /// </summary>
        private static JToken Details(HttpClient browser, string homepageId)
        {
            return Json(Post(browser, "/gethomepagedetails", "homepageId=" + homepageId));
        }

        /// <summary>The pinned items' attribute (e.g. "DashboardId") of each column of the homepage.</summary>
        private static string[][] Columns(HttpClient browser, string homepageId, string attribute)
        {
            // Each Column element becomes one array. An item without the attribute gives "-", so
            // the arrays stay aligned by position across attributes. For example, a column holding
            // a tab and then a widget gives {tabId, "-"} for TabId and {"-", widgetId} for
            // WidgetId.
            return XElement.Parse((string)Details(browser, homepageId)["ItemInfo"]).Elements("Column")
                .Select(c => c.Elements().Select(i => (string)i.Attribute(attribute) ?? "-").ToArray()).ToArray();
        }

        [Fact]
        public void OpenTheDefaultHomepageOneByNameOrThePageToAddOne()
        {
            // A fresh user guarantees the homepage list starts empty.
            _app.AddUser("h10user");
            var user = _app.SignedIn("h10user");
            // With no homepage yet, the page offers the add form and no homepage heading.
            var page = Text(_app.Get("/homepages", user));
            Assert.Contains("You have no homepage yet.", page);
            Assert.Contains("name=\"homepageName\"", page);
            Assert.DoesNotContain("id=\"homepage\"", page);

            // The homepage added with checkedStatus=true is the one shown at the root and at
            // /homepages. The second one only appears there as a link.
            AddHomepage(user, "h10 main", "checkedStatus=true", "isTwoColumn=true");
            AddHomepage(user, "h10 other");
            Assert.Contains("<h2 id=\"homepage\">h10 main</h2>", Text(_app.Get("/", user)));
            page = Text(_app.Get("/homepages", user));
            Assert.Contains("<h2 id=\"homepage\">h10 main</h2>", page);
            Assert.Contains("/homepages/h10%20other\">h10 other</a>", page);
            // Name lookup ignores case: "H10 Other" opens "h10 other".
            Assert.Contains("<h2 id=\"homepage\">h10 other</h2>", Text(_app.Get("/homepages/H10%20Other", user)));
            // An unknown name is not an error page; it redirects back to the list.
            var unknown = _app.Get("/homepages/h10%20nowhere", user);
            Assert.Equal(HttpStatusCode.Redirect, unknown.StatusCode);
            Assert.Equal("/homepages", _app.Location(unknown).AbsolutePath);
        }

        [Fact]
        public void CreateCheckRenameDuplicateSetDefaultChangeLayoutAndDeleteHomepages()
        {
            _app.AddUser("h11user");
            var user = _app.SignedIn("h11user");
            // Without isTwoColumn, a homepage gets layout "111" with three empty columns. With it,
            // the layout is "11" with two.
            var three = AddHomepage(user, "h11 three");
            var two = AddHomepage(user, "h11 two", "isTwoColumn=true");
            Assert.Equal("<HomepageInfo Layout=\"111\"><Column /><Column /><Column /></HomepageInfo>", (string)Details(user, three)["ItemInfo"]);
            var details = Details(user, two);
            Assert.Equal("<HomepageInfo Layout=\"11\"><Column /><Column /></HomepageInfo>", (string)details["ItemInfo"]);
            Assert.Equal("Widget", (string)details["HomepageType"]);
            // The name check trims spaces and ignores case, so " H11 TWO " matches "h11 two".
            Assert.True((bool)Json(Post(user, "/checkhomepagenameexist", "homepageName= H11 TWO ")));
            Assert.False((bool)Json(Post(user, "/checkhomepagenameexist", "homepageName=h11 free")));

            Assert.True((bool)Json(Post(user, "/edithomepage", "homepageId=" + two, "homepageName=h11 renamed")));
            Assert.Equal("h11 renamed", (string)Details(user, two)["Name"]);
            // Given an id, this call makes that homepage the default. Setting a second one clears
            // the first, and the call without an id clears the default altogether.
            Assert.True((bool)Json(Post(user, "/setremovedefaulthomepage", "homepageItemId=" + two))["Success"]);
            Assert.True((bool)Details(user, two)["IsDefaultHomepage"]);
            Assert.True((bool)Json(Post(user, "/setremovedefaulthomepage", "homepageItemId=" + three))["Success"]);
            Assert.False((bool)Details(user, two)["IsDefaultHomepage"]);
            Assert.True((bool)Json(Post(user, "/setremovedefaulthomepage"))["Success"]);
            Assert.False((bool)Details(user, three)["IsDefaultHomepage"]);

            // Going from three columns to two puts the third column's items at the end of the second.
            var board = Guid.NewGuid();
            // Columns are numbered from zero, so column=2 is the third column of the "111" layout.
            Post(user, "/pinitemtohomepage", "homepageId=" + three, "dashboardId=" + board, "column=2");
            Assert.True((bool)Json(Post(user, "/onlayoutchange", "homepageId=" + three, "layout=12"))["Success"]);
            Assert.Equal("<HomepageInfo Layout=\"12\"><Column /><Column><Item DashboardId=\"" + board + "\" /></Column></HomepageInfo>", (string)Details(user, three)["ItemInfo"]);
            // The duplicate gets exactly the same ItemInfo as its source, including the moved
            // item.
            var copy = Json(Post(user, "/duplicatehomepage", "homepageId=" + three, "homepageName=h11 copy"));
            Assert.True((bool)copy["Success"]);
            Assert.Equal((string)Details(user, three)["ItemInfo"], (string)Details(user, (string)copy["Value"])["ItemInfo"]);

            // Another user doesn't read the homepage; deleting it leaves nothing to read.
            Assert.Null((string)Details(_app.SignedIn("admin", "Admin123"), three)["Name"]);
            Assert.True((bool)Json(Post(user, "/deletehomepage", "homepageId=" + three)));
            // Once deleted, the details come back with an empty Guid as Id, and a second delete
            // reports false.
            Assert.Equal(Guid.Empty, (Guid)Details(user, three)["Id"]);
            Assert.False((bool)Json(Post(user, "/deletehomepage", "homepageId=" + three)));
        }

        [Fact]
        public void PinADashboardAWidgetAndATabThenMoveAndUnpinThem()
        {
            // The admin publishes three items: a one-file dashboard, a dashboard whose archive has
            // two top-level folders, and a widget.
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "h12 board", Zip("layout.xml=<b/>"));
            Publish(admin, ItemType.Dashboard, "h12 tabs", Zip("West/a.xml=w", "East/a.xml=e"));
            Publish(admin, ItemType.Widget, "h12 widget", Zip("w.xml=w"));
            var board = ItemId("h12 board", ItemType.Dashboard);
            var tabs = ItemId("h12 tabs", ItemType.Dashboard);
            var widget = ItemId("h12 widget", ItemType.Widget);
            var home = AddHomepage(admin, "h12 home", "isTwoColumn=true");
            // The pin-widget page offers the new homepage as a choice.
            Assert.Contains("<option value=\"" + home + "\">h12 home</option>", Text(_app.Get("/pinwidgettohomepage", admin)));
            Assert.Contains("/pinitemtohomepage\"", Text(_app.Get("/homepageadditem", admin)));

            // The folders come back as child dashboards sorted by name, so East comes before West
            // even though West was zipped first.
            var children = Json(Post(admin, "/getchilddashboards", "parentItemId=" + tabs))["Value"];
            Assert.Equal(new[] { "East", "West" }, children.Select(c => (string)c["Name"]));
            var east = (string)children[0]["DashboardId"];

            // The first pin into an empty column 0 lands at row 0.
            var pinned = Json(Post(admin, "/pinitemtohomepage", "homepageId=" + home, "dashboardId=" + board, "column=0"));
            Assert.True((bool)pinned["Success"]);
            Assert.Equal(new[] { 0, 0 }, new[] { (int)pinned["Value"]["Column"], (int)pinned["Value"]["Row"] });
            // No column is posted for the widget, and it is placed in column 1.
            pinned = Json(Post(admin, "/pinitemtohomepage", "homepageId=" + home, "widgetId=" + widget, "widgetName=gauge"));
            Assert.Equal(1, (int)pinned["Value"]["Column"]);
            // A second item pinned to column 0 goes below the first, at row 1. It carries the tab
            // id and the query string.
            pinned = Json(Post(admin, "/pinitemtohomepage", "homepageId=" + home, "dashboardId=" + tabs, "tabId=" + east, "column=0", "queryString=region=east"));
            Assert.Equal(1, (int)pinned["Value"]["Row"]);
            // The rendered homepage shows the pinned tab's id and query string.
            Assert.Contains("TabId=" + east + " QueryString=region=east", Text(_app.Get("/homepages/h12%20home", admin)));

            // This moves the tab from column 0, row 1 to the top of column 1, ahead of the widget.
            Assert.True((bool)Json(Post(admin, "/ondraganddrop", "homepageId=" + home, "moveFrom.Column=0", "moveFrom.Row=1", "moveTo.Column=1", "moveTo.Row=0"))["Success"]);
            // Unpinning column 0, row 0 removes the board and leaves column 0 empty.
            Assert.True((bool)Json(Post(admin, "/onunpin", "homepageId=" + home, "position.Column=0", "position.Row=0"))["Success"]);
            // Read by position: column 1 now holds the tab and then the widget. The "-" marks the
            // item that lacks the attribute.
            Assert.Equal(new[] { new string[0], new[] { east, "-" } }, Columns(admin, home, "TabId"));
            Assert.Equal(new[] { new string[0], new[] { tabs.ToString(), "-" } }, Columns(admin, home, "DashboardId"));
            Assert.Equal(new[] { new string[0], new[] { "-", widget.ToString() } }, Columns(admin, home, "WidgetId"));
            // The position is now empty, so a second unpin there fails.
            Assert.False((bool)Json(Post(admin, "/onunpin", "homepageId=" + home, "position.Column=0", "position.Row=0"))["Success"]);
        }

        [Fact]
        public void PreviewGivesTheEncryptedLocationOrRefusesADashboardTheUserCannotRead()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "h12p board", Zip("layout.xml=<b/>"));
            Publish(admin, ItemType.Dashboard, "h12p tabs", Zip("North/a.xml=n"));
            var board = ItemId("h12p board", ItemType.Dashboard);
            var tabs = ItemId("h12p tabs", ItemType.Dashboard);
            // The tab's item id is read from the database by its parent id, since the folder
            // became a child item.
            var north = Query("SELECT \"Id\" FROM \"SyncDS_Item\" WHERE \"ParentId\" = @p0", tabs).Rows[0][0];
            // Value holds either an encrypted location or the refusal text "ViewPermissionDenied".
            Func<HttpClient, object, string> preview = (browser, id) => (string)Json(Post(browser, "/previewitem", "itemId=" + id))["Value"];
            Func<string, string> decrypt = value => new TokenCryptography().Decrypt(value, EncryptionKeyLength.Bit128);
            var items = new GlobalAppSettings().GetItemsPath();
            // A dashboard's location is the items path + id + "/1/". A tab's location is its
            // parent's location plus its folder name, for example ".../1/North/".
            Assert.Equal(items + board + "/1/", decrypt(preview(admin, board)));
            Assert.Equal(items + tabs + "/1/North/", decrypt(preview(admin, north)));
            // A new user with no grant is refused for both the dashboard and its tab.
            _app.AddUser("h12preview");
            Assert.Equal("ViewPermissionDenied", preview(_app.SignedIn("h12preview"), board));
            Assert.Equal("ViewPermissionDenied", preview(_app.SignedIn("h12preview"), north));

            // Setting IsPublic straight in the table does not open the preview to the other user,
            // while the admin still gets the location.
            Query("UPDATE \"SyncDS_Item\" SET \"IsPublic\" = TRUE WHERE \"Id\" = @p0", board);
            Assert.Equal(items + board + "/1/", decrypt(preview(admin, board)));
            Assert.Equal("ViewPermissionDenied", preview(_app.SignedIn("h12preview"), board));
        }
    }
}
