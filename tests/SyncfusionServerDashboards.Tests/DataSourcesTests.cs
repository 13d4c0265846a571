/*
 * Tests data sources through the app's endpoints. A raw uploaded file is stored unchanged under
 * the item's name with .syds, the list is searched and paged, and an edit with a new file adds
 * version 2 while version 1 stays. The add page shows its refusal text to a fresh user and not to
 * admin.
 */
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base.DataClasses;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>The data source jobs (25-27), run in the hosted app.</summary>
    [Collection("web app")]
    public class DataSourcesTests
    {
        private readonly WebAppFixture _app;

        public DataSourcesTests(WebAppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void PublishADataSourceKeepsItsFileAsItIs()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Assert.DoesNotContain("You may not add data sources.", Text(_app.Get("/datasources/adddatasource", admin)));
            Assert.Contains("The data source is published: d26 sales", Text(Publish(admin, ItemType.DataSource, "d26 sales", Encoding.UTF8.GetBytes("Server=db;"))));
            // The file is read back as the item's name plus .syds, with the uploaded text
            // unchanged.
            Assert.Equal("Server=db;", _app.ItemFile(ItemId("d26 sales", ItemType.DataSource), 1, "d26 sales.syds"));

            _app.AddUser("d26guest");
            // A fresh user without rights gets the refusal text on the add page.
            Assert.Contains("You may not add data sources.", Text(_app.Get("/datasources/adddatasource", _app.SignedIn("d26guest"))));
        }

        [Fact]
        public void BrowseDataSourcesWithSearchAndPaging()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Assert.Contains("Add data source", Text(_app.Get("/data-sources", admin)));
            Publish(admin, ItemType.DataSource, "d25 orders", Encoding.UTF8.GetBytes("a"));
            Publish(admin, ItemType.DataSource, "d25 stock", Encoding.UTF8.GetBytes("b"));
            // Search ignores case, so D25 finds the d25 items. count gives the 2 matches while
            // take=1 returns only the first, d25 orders. This list sits under result, not under
            // items as it does for dashboards.
            var list = JObject.Parse(Text(Post(admin, "/datasources/getitems", "searchKey=D25", "skip=0", "take=1")));
            Assert.Equal(2, (int)list["count"]);
            Assert.Equal(new[] { "d25 orders" }, list["result"].Select(i => (string)i["Name"]));
        }

        [Fact]
        public void EditADataSourceAndUploadANewVersion()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.DataSource, "d27 stock", Encoding.UTF8.GetBytes("v1"));
            var id = ItemId("d27 stock", ItemType.DataSource);
            Assert.Contains("d27 stock.syds", Text(_app.Get("/datasources/getdatasourcedetails?itemId=" + id, admin)));

            var page = PostFile(admin, "/datasources/editdatasource", "new.syds", Encoding.UTF8.GetBytes("v2"), "itemId=" + id, "IsNameChanged=false",
                "IsDescriptionChanged=true", "Description=stock levels", "IsSourceChanged=true", "versionComment=second");
            Assert.Contains("The data source is saved.", Text(page));
            Assert.Equal("stock levels", Query("SELECT \"Description\" FROM \"SyncDS_Item\" WHERE \"Id\" = @p0", id).Rows[0][0]);
            // Uploaded as new.syds, the file is stored under the item's name, d27 stock.syds, as
            // version 2, and the version 1 file is left as it was.
            Assert.Equal("v2", _app.ItemFile(id, 2, "d27 stock.syds"));
            Assert.Equal("v1", _app.ItemFile(id, 1, "d27 stock.syds"));
        }
    }
}
