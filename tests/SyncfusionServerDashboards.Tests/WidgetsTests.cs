/*
 * Runs the widget pages of the hosted dashboard app end to end. Each test signs in, publishes
 * zipped widget archives, drives the pages with GET and POST requests, then checks the returned
 * HTML or JSON and the database rows and stored files behind them. The tests share one app through
 * the "web app" collection, so each uses its own name prefix (w21, w22, w23) and a searchKey
 * filter to keep other tests' items out of its results.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base.DataClasses;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>The widget jobs (21-23), run in the hosted app.</summary>
    [Collection("web app")]
    public class WidgetsTests
    {
        private readonly WebAppFixture _app;

        public WidgetsTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Parses the JSON body's "result" array and returns each entry's Name in array order, so
        /// the assertions check order as well as membership; an empty array gives an empty result.
        /// </summary>
        private static string[] Names(System.Net.Http.HttpResponseMessage response)
        {
            return JObject.Parse(Text(response))["result"].Select(i => (string)i["Name"]).ToArray();
        }

        [Fact]
        public void PublishAWidgetKeepsItsArchiveUnpacked()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Assert.Contains("name=\"widgetName\"", Text(_app.Get("/widgets/addwidget", admin)));
            Assert.Contains("The widget is published.", Text(Publish(admin, ItemType.Widget, "w22 gauge", Zip("widget.xml=<gauge/>"))));
            var id = ItemId("w22 gauge", ItemType.Widget);
            // The archive is stored unpacked under version 1, so the single widget.xml entry can
            // be read back as a file.
            Assert.Equal("<gauge/>", _app.ItemFile(id, 1, "widget.xml"));
            // The "as Guid?" cast turns a database null into null, so this passes only when the
            // new widget has no ParentId.
            Assert.Null(Query("SELECT \"ParentId\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", id).Rows[0][0] as System.Guid?);

            // Three bytes are not a readable archive, so publishing must fail and create no item,
            // which ItemId reports as Guid.Empty.
            Assert.Contains("The widget could not be published.", Text(Publish(admin, ItemType.Widget, "w22 broken", new byte[] { 1, 2, 3 })));
            Assert.Equal(System.Guid.Empty, ItemId("w22 broken", ItemType.Widget));
        }

        [Fact]
        public void BrowseAllAndPublicWidgets()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Widget, "w21 bar", Zip("a=1"));
            Publish(admin, ItemType.Widget, "w21 pie", Zip("a=1"));
            // IsPublic is set straight in the database, making "w21 pie" the only public widget of
            // the two.
            Query("UPDATE \"SyncDS_Item\" SET \"IsPublic\" = TRUE WHERE \"Name\" = 'w21 pie'");
            Assert.Contains("value=\"AllItem\"", Text(_app.Get("/widgets", admin)));
            Assert.Contains("value=\"AllItem\"", Text(_app.Get("/widgets/all", admin)));
            Assert.Contains("value=\"AllPublicItem\"", Text(_app.Get("/widgets/public", admin)));
            Assert.Equal(new[] { "w21 bar", "w21 pie" }, Names(Post(admin, "/widgets/getitems", "displayCategory=AllItem", "searchKey=w21")));
            Assert.Equal(new[] { "w21 pie" }, Names(Post(admin, "/widgets/getitems", "displayCategory=AllPublicItem", "searchKey=w21")));

            // The new viewer sees no Add widget link and none of the admin's items under AllItem,
            // but still sees the public widget.
            _app.AddUser("w21viewer");
            var viewer = _app.SignedIn("w21viewer");
            Assert.DoesNotContain("Add widget", Text(_app.Get("/widgets", viewer)));
            Assert.Empty(Names(Post(viewer, "/widgets/getitems", "displayCategory=AllItem", "searchKey=w21")));
            Assert.Equal(new[] { "w21 pie" }, Names(Post(viewer, "/widgets/getitems", "displayCategory=AllPublicItem", "searchKey=w21")));
        }

        [Fact]
        public void EditAWidgetAndUploadANewVersion()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Widget, "w23 chart", Zip("widget.xml=v1"));
            var id = ItemId("w23 chart", ItemType.Widget);
            var details = Text(_app.Get("/widgets/getwidgetdetails?itemId=" + id, admin));
            Assert.Contains("value=\"w23 chart\"", details);
            Assert.Contains("w23 chart.sydw", details);

            // The Is*Changed flags choose which fields the edit applies. A new file with
            // IsSourceChanged=true becomes version 2, and its stored file name follows the new
            // item name rather than the uploaded chart.sydw.
            var page = PostFile(admin, "/widgets/editwidget", "chart.sydw", Zip("widget.xml=v2"), "itemId=" + id, "IsNameChanged=true", "Name=w23 chart 2",
                "IsDescriptionChanged=true", "Description=bars", "IsSourceChanged=true", "versionComment=second");
            Assert.Contains("The widget is saved.", Text(page));
            Assert.Equal(new object[] { "w23 chart 2", "bars" }, Query("SELECT \"Name\", \"Description\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", id).Rows[0].ItemArray);
            Assert.Equal("v2", _app.ItemFile(id, 2, "widget.xml"));
            Assert.Equal(new object[] { "w23 chart 2.sydw", "second" }, Query("SELECT \"FileName\", \"Comment\" FROM \"SyncDS_ItemVersion\" WHERE \"ItemId\" = @p0 AND \"VersionNumber\" = 2", id).Rows[0].ItemArray);

            // With no file and IsSourceChanged=false only the description changes, so the version
            // count must stay at 2.
            PostFile(admin, "/widgets/editwidget", "chart.sydw", null, "itemId=" + id, "IsNameChanged=false", "IsDescriptionChanged=true", "Description=pies", "IsSourceChanged=false");
            Assert.Equal(2L, Query("SELECT COUNT(*) FROM \"SyncDS_ItemVersion\" WHERE \"ItemId\" = @p0", id).Rows[0][0]);
        }
    }
}
