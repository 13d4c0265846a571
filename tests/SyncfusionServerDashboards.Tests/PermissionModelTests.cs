/*
 * Checks the JSON strings PermissionModel builds from the app's database. These are the permission
 * entities by level, the access modes with their ids, and the items a permission of an entity can
 * be limited to. Each call uses a fresh model outside any request, and its result is parsed with
 * JArray.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Dashboards.Models;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>PermissionModel's calls on the permission entities, access modes and items of the app's database.</summary>
    [Collection("web app")]
    public class PermissionModelTests
    {
        private readonly WebAppFixture _app;

        public PermissionModelTests(WebAppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void TheEntitiesOfTheItemLevelAndOfAllLevelsByName()
        {
            var names = JArray.Parse(new PermissionModel().GetPermissionEntity()).Select(e => (string)e["Name"]).ToList();
            // The nine item-level entities, in the order returned.
            Assert.Equal(new[] { "Cube", "Dashboard", "Data Source", "Item View", "KPI", "KPI Category", "Report", "Report Category", "Widget" }, names);
            // Level 2 has no entities, so the result is an empty JSON array rather than an empty
            // string.
            Assert.Equal("[]", new PermissionModel().GetPermissionEntity(2));
            // Across all levels the names are the same nine.
            Assert.Equal(names, JArray.Parse(new PermissionModel().GetAllPermissionEntity()).Select(e => (string)e["Name"]));
        }

        [Fact]
        public void TheAccessModesOfAnEntity()
        {
            var modes = JArray.Parse(new PermissionModel().GetPermissionAccess()).Select(m => m["AccessId"] + ":" + m["Name"]);
            // The ids read as sums of 1 Read, 2 Write, 4 Delete and 8 Download, e.g. 11 = 1 + 2 +
            // 8; Add stands alone as 16.
            Assert.Equal(new[] { "1:Read", "3:Read, Write", "7:Read, Write, Delete", "9:Read, Download", "11:Read, Write, Download", "15:Read, Write, Delete, Download", "16:Add" }, modes);
        }

        [Fact]
        public void TheItemsAPermissionCanBeScopedTo()
        {
            Publish(_app.SignedIn("admin", "Admin123"), ItemType.Widget, "pm widget", Zip("a=1"));
            // The published widget is in the widget scope but not the data source scope.
            Assert.Contains("pm widget", JArray.Parse(new PermissionModel().GetItemScope(PermissionEntity.Widgets)).Select(i => (string)i["Name"]));
            Assert.DoesNotContain("pm widget", JArray.Parse(new PermissionModel().GetItemScope(PermissionEntity.DataSource)).Select(i => (string)i["Name"]));
            // For the Admin entity the result is an empty string, not an empty array.
            Assert.Equal(string.Empty, new PermissionModel().GetItemScope(PermissionEntity.Admin));
        }
    }
}
