/*
 * Tests saved dashboard views end to end over HTTP. Each test signs in through the shared fixture
 * and publishes a dashboard. It saves a view the way the viewer page does, by following the page's
 * save link and posting back the hidden fields of the form that link opens. It then calls the
 * /dashboardviews actions and checks both their JSON replies and the SyncDS_ItemView rows. The
 * second test sets IsPublic on the dashboard and on the view directly in the database, to see how
 * an anonymous caller's access follows both flags.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.FileRenderTests;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>Saved views of dashboards through the API service stand-in, run in the hosted app.</summary>
    [Collection("web app")]
    public class DashboardViewsTests
    {
        /// <summary>
        /// xUnit passes in the collection fixture, and every class in the "web app" collection gets
        /// the same instance, so users and items made here remain for the other tests.
        /// </summary>
        private readonly WebAppFixture _app;

        public DashboardViewsTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Each field is a "name=value" string posted to the named /dashboardviews action, and the
        /// reply body is parsed as one JSON object. If a body is not JSON, JObject.Parse throws and
        /// the test fails at this call.
        /// </summary>
        private static JObject Call(HttpClient browser, string action, params string[] fields)
        {
            return JObject.Parse(Text(Post(browser, "/dashboardviews/" + action, fields)));
        }

        /// <summary>Saves a view as a user does: the viewer page's "Save view" link, then the fields of the form it opens.</summary>
        private JObject SaveFromThePage(HttpClient browser, string page, string viewName, string queryString)
        {
            // The pattern needs id="save-view" to come directly before href. Without such a link
            // Groups[1].Value is empty, and the failure shows up only at the next request.
            var link = Regex.Match(Text(_app.Get(page, browser)), "id=\"save-view\" href=\"([^\"]*)\"").Groups[1].Value;
            // In markup the href is HTML-encoded, for example &amp; between query parameters, so
            // it is decoded before it is requested.
            var form = Text(_app.Get(WebUtility.HtmlDecode(link), browser));
            // Each hidden input becomes a name=value field with its value decoded. The regex needs
            // the attributes in the order type, name, value, so an input written in another order
            // is skipped without an error.
            var fields = Regex.Matches(form, "type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value + "=" + WebUtility.HtmlDecode(m.Groups[2].Value));
            // The view name and query string go after the hidden fields. QueryString's own value
            // holds an "=", so the field reads QueryString=Region=East.
            return Call(browser, "onfiltersave", fields.Concat(new[] { "ItemViewName=" + viewName, "QueryString=" + queryString }).ToArray());
        }

        private static string[] ViewNames(JObject views)
        {
            // getviews sends its list as a JSON string inside Value, so that string is parsed a
            // second time before each view's ItemViewName is read.
            return JArray.Parse((string)views["Value"]).Select(v => (string)v["ItemViewName"]).ToArray();
        }

        /// <summary>
        /// Takes one view through its whole life. It saves the view from the page, lists it two
        /// ways, reads its parameters and opens the dashboard with it. It checks that a second user
        /// can neither update nor list it, then updates and deletes it as admin.
        /// </summary>
        [Fact]
        public void SaveListApplyUpdateAndDeleteAView()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "v18 sales", Zip("layout.xml=<sales/>"));
            var sales = ItemId("v18 sales", ItemType.Dashboard).ToString();
            // The save-view form page names the dashboard by category and name, here Default / v18
            // sales.
            Assert.Contains("Default / v18 sales", Text(_app.Get("/dashboardviews/saveview?itemId=" + sales + "&isMultidashboardId=false", admin)));

            var saved = SaveFromThePage(admin, "/dashboards/default/v18 sales", "v18 east", "Region=East");
            Assert.True((bool)saved["Status"]);
            // On success, ResponseContent holds the new view's id, and every later call in this
            // test uses that id.
            var viewId = (string)saved["ResponseContent"];
            Assert.Equal(new[] { "v18 east" }, ViewNames(Call(admin, "getviews", "itemId=" + sales, "IsMultiDashboard=false")));
            // /items/getviewsbyitemid returns the same view under data, with the id in ViewId.
            Assert.Equal(viewId, (string)JObject.Parse(Text(Post(admin, "/items/getviewsbyitemid", "itemId=" + sales)))["data"][0]["ViewId"]);
            var view = Call(admin, "getdashboardviewparameter", "ViewId=" + viewId, "itemId=" + sales, "IsMultiDashboard=false");
            // getdashboardviewparameter also wraps the view as a JSON string in Value, so it is
            // parsed again to reach QueryString.
            Assert.Equal("Region=East", (string)JObject.Parse((string)view["Value"])["QueryString"]);
            Assert.Equal(viewId, Field(_app.Get("/dashboards/default/v18 sales?viewid=" + viewId, admin), "view-id"));

            // Another user may not change it, nor read the dashboard's views.
            _app.AddUser("v18other");
            var other = _app.SignedIn("v18other");
            // updateview nests its result, with Status inside a Value object, while getviews puts
            // plain text in Value. For this user without rights, Status is false.
            Assert.False((bool)Call(other, "updateview", "ViewId=" + viewId, "itemId=" + sales, "IsMultiDashboard=false", "QueryString=Region=North")["Value"]["Status"]);
            Assert.Equal("The dashboard can't be read.", (string)Call(other, "getviews", "itemId=" + sales, "IsMultiDashboard=false")["Value"]);

            Assert.True((bool)Call(admin, "updateview", "ViewId=" + viewId, "itemId=" + sales, "IsMultiDashboard=false", "QueryString=Region=West")["Value"]["Status"]);
            // The update is also checked in the database, looking the row up by the view id parsed
            // as a Guid.
            Assert.Equal("Region=West", Query("SELECT \"QueryString\" FROM \"SyncDS_ItemView\" WHERE \"Id\" = @p0", Guid.Parse(viewId)).Rows[0][0]);
            Assert.True((bool)Call(admin, "deleteview", "ViewId=" + viewId, "itemId=" + sales, "IsMultiDashboard=false")["Value"]["Status"]);
            // After deleteview, getviews returns an empty list rather than an error.
            Assert.Empty(ViewNames(Call(admin, "getviews", "itemId=" + sales, "IsMultiDashboard=false")));
        }

        /// <summary>
        /// Saves a view on one tab of a multi-tab dashboard, then checks anonymous access. The list
        /// can be reached only once the parent dashboard is public, it shows only views marked
        /// public, and the view's parameters are withheld again once the parent turns private.
        /// </summary>
        [Fact]
        public void ViewsOfATabAndThePublicViewsOfAPublicDashboardForAnonymousCallers()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "v18 tabs", Zip("North/layout.xml=<n/>", "South/layout.xml=<s/>"));
            var tabs = ItemId("v18 tabs", ItemType.Dashboard);
            // The tabs are child dashboards of the published item. getviews is called below with
            // the South tab's id.
            var south = new ItemManagement().GetAllChildDashboardDetail(tabs).Single(t => t.Name == "South").DashboardId;
            var saved = SaveFromThePage(admin, "/dashboards/default/v18 tabs?tab=South", "v18 south", "Year=2020");
            var viewId = Guid.Parse((string)saved["ResponseContent"]);
            // The view row keeps the parent dashboard in ItemId and the tab in ChildItemId.
            Assert.Equal(new object[] { tabs, south }, Query("SELECT \"ItemId\", \"ChildItemId\" FROM \"SyncDS_ItemView\" WHERE \"Id\" = @p0", viewId).Rows[0].ItemArray);

            var anonymous = _app.Browser();
            // For a tab, getviews takes the tab's id as itemId, IsMultiDashboard=true and the
            // parent's id in parentDashboardId. While the parent is private, an anonymous caller
            // gets this error text.
            Assert.Equal("The dashboard can't be read.", (string)Call(anonymous, "getviews", "itemId=" + south, "IsMultiDashboard=true", "parentDashboardId=" + tabs)["Value"]);
            Query("UPDATE \"SyncDS_Item\" SET \"IsPublic\" = TRUE WHERE \"Id\" = @p0", tabs);
            // With the dashboard public, the list can be reached but is empty, because the view
            // itself is not public yet.
            Assert.Empty(ViewNames(Call(anonymous, "getviews", "itemId=" + south, "IsMultiDashboard=true", "parentDashboardId=" + tabs)));
            Query("UPDATE \"SyncDS_ItemView\" SET \"IsPublic\" = TRUE WHERE \"Id\" = @p0", viewId);
            Assert.Equal(new[] { "v18 south" }, ViewNames(Call(anonymous, "getviews", "itemId=" + south, "IsMultiDashboard=true", "parentDashboardId=" + tabs)));
            var view = Call(anonymous, "getdashboardviewparameter", "ViewId=" + viewId);
            // For this anonymous call, Value comes back as an object and is indexed directly,
            // unlike the string in the first test, and Value2 reads "True".
            Assert.Equal(new[] { "Year=2020", "True" }, new[] { (string)view["Value"]["QueryString"], (string)view["Value2"] });

            // The public view of a dashboard that is private again is not given.
            Query("UPDATE \"SyncDS_Item\" SET \"IsPublic\" = FALSE WHERE \"Id\" = @p0", tabs);
            // Once the parent is private again, Value is an empty string instead of the view.
            Assert.Equal(string.Empty, (string)Call(anonymous, "getdashboardviewparameter", "ViewId=" + viewId)["Value"]);
        }
    }
}
