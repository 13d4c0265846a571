/*
 * Checks the notifications that comments on a watched dashboard produce, read through
 * NotificationManagement inside the test process rather than over HTTP. The admin publishes and
 * comments through the hosted app, and the watcher watches it there. The count call takes no user,
 * so the watcher is first made the user of HttpContext.Current. The test then reads the
 * notifications a page at a time and checks their read state and their redirect links.
 */
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Dashboards.Models;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>NotificationManagement's calls, as its caller would make them, on the notifications of comments made in the hosted app.</summary>
    [Collection("web app")]
    public class NotificationsTests
    {
        /// <summary>
        /// The one app shared by every class in the "web app" collection; its database keeps what
        /// earlier tests in the collection left.
        /// </summary>
        private readonly WebAppFixture _app;

        public NotificationsTests(WebAppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void AWatcherReadsTheNotificationsOfCommentsAndOpensThem()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "n39 board", Zip("layout.xml=<x/>"));
            var board = ItemId("n39 board", ItemType.Dashboard);
            // The returned id is used both as the principal's id and as the user argument of the
            // notification calls.
            var watcher = _app.AddUser("n39watcher");
            // Watching the dashboard as the watcher is what makes the admin's comments below
            // notify it.
            Post(_app.SignedIn("n39watcher"), "/items/watch", "itemId=" + board);
            // Form fields shared by both comments, naming the dashboard as the commented item.
            var on = new[] { "itemId=" + board, "itemType=dashboard", "dashboardItemId=" + board };
            // Only this comment carries a url field. The id is read from the first entry of the
            // returned CommentList, which for the second call must be the new comment.
            var first = (int)CommentsTests.Comment(admin, "addcomment", on.Concat(new[] { "commentText=First", "url=/dashboards/default/n39 board" }).ToArray())["CommentList"][0]["Id"];
            // No url field here, so this notification's link takes the fallback checked at the
            // end.
            var second = (int)CommentsTests.Comment(admin, "addcomment", on.Concat(new[] { "commentText=Second" }).ToArray())["CommentList"][0]["Id"];

            // A request-less context whose principal carries the watcher's name and id, so calls
            // that take no user resolve to the watcher.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null))
            {
                User = new ServerPrincipal(new GenericIdentity("n39watcher"), watcher, "n39watcher")
            };
            var notifications = new NotificationManagement();
            Assert.Equal(2, notifications.GetUnreadNotificationCount());
            // A later page leaves them unread; the latest comes first.
            var older = notifications.GetAllNotificationsOfUser(watcher, 1, 20).LogList.Single();
            // Comparing object arrays checks all four fields in one assertion.
            Assert.Equal(new object[] { first, "admin", "First", false }, new object[] { older.TargetFieldId, older.UserName, older.Comment, older.IsRead });
            // The link is the url sent with the first comment plus "?comment=" and that comment's
            // id.
            Assert.EndsWith("/dashboards/default/n39 board?comment=" + first, notifications.GetRedirectUrlForReadNotification(watcher, older.Id));
            Assert.True(notifications.SetNotificationAsRead(watcher, older.Id));
            Assert.Equal(1, notifications.GetUnreadNotificationCount());

            // The first page marks them all read. Without the page's address, the link is the dashboard's.
            var all = notifications.GetAllNotificationsOfUser(watcher, 0, 20).LogList;
            Assert.Equal(new[] { second, first }, all.Select(n => n.TargetFieldId));
            Assert.Equal(0, notifications.GetUnreadNotificationCount());
            Assert.EndsWith("/dashboards/view/Default/n39 board?comment=" + second, notifications.GetRedirectUrlForReadNotification(watcher, all[0].Id));
            // Blanking the stored Url directly gives the same link, so the fallback does not
            // depend on what the app stored for a comment posted without one.
            Query("UPDATE \"SyncDS_CommentLog\" SET \"Url\" = NULL WHERE \"Id\" = @p0", all[0].Id);
            Assert.EndsWith("/dashboards/view/Default/n39 board?comment=" + second, notifications.GetRedirectUrlForReadNotification(watcher, all[0].Id));
        }
    }
}
