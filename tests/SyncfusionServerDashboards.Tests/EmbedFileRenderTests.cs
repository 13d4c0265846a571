/*
 * Tests the embed pages for dashboards and widgets. Public items render for anonymous callers,
 * with the URL's query string as the filter. A private dashboard sends them to sign-in with a
 * return URL, while signed-in callers with rights get an access token. A request for Azure AD
 * single sign-on goes through the external login once and then renders. An unknown dashboard name
 * leads back to the list.
 */
using System;
using System.Net;
using Syncfusion.Server.Base.DataClasses;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.FileRenderTests;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>Embedding dashboards and widgets in another site, run in the hosted app.</summary>
    [Collection("web app")]
    public class EmbedFileRenderTests
    {
        private readonly WebAppFixture _app;

        public EmbedFileRenderTests(WebAppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void PublicItemsRenderForAnonymousCallersAndPrivateOnesAskForSignIn()
        {
            var admin = _app.SignedIn("admin", "Admin123");
            Publish(admin, ItemType.Dashboard, "e20 open", Zip("layout.xml=<open/>"));
            Publish(admin, ItemType.Dashboard, "e20 closed", Zip("layout.xml=<closed/>"));
            Publish(admin, ItemType.Widget, "e20 dial", Zip("widget.xml=<dial/>"));
            Query("UPDATE \"SyncDS_Item\" SET \"IsPublic\" = TRUE WHERE \"Name\" IN ('e20 open', 'e20 dial')");

            // The query string after the dashboard name comes back as the filter text, and
            // commented reads false.
            var page = _app.Get("/dashboards/embed/default/e20 open?Region=East");
            Assert.Equal(new[] { "e20 open", "Region=East", "false" }, new[] { Field(page, "name"), Field(page, "filter"), Field(page, "commented") });
            Assert.DoesNotContain("id=\"sign-in\"", Text(page));
            page = _app.Get("/widgets/embed/view/e20 dial");
            Assert.Equal("e20 dial", Field(page, "name"));
            Assert.DoesNotContain("id=\"sign-in\"", Text(page));
            var dial = ItemId("e20 dial", ItemType.Widget);
            // Embedding a widget by id and version redirects to its view page by name in lower
            // case, with the space as %20 and the version as the last segment.
            Assert.Equal("/widgets/view/e20%20dial/1", _app.Location(_app.Get("/widgets/embed/view?id=" + dial + "&version=1")).AbsolutePath);

            // A private dashboard: the page asks the anonymous caller to sign in and back; a signed-in caller gets a token.
            page = _app.Get("/dashboards/embed/default/e20 closed");
            // The return URL is escaped twice. The path's space is already %20, and escaping the
            // whole path turns % into %25, so "e20 closed" shows up as e20%2520closed.
            Assert.Contains("href=\"/login?ReturnUrl=%2Fdashboards%2Fembed%2Fdefault%2Fe20%2520closed\"", Text(page));
            // An anonymous caller gets an empty access-token element.
            Assert.Equal(string.Empty, Field(page, "access-token"));
            Assert.NotEmpty(Field(_app.Get("/dashboards/embed/default/e20 closed", admin), "access-token"));
            // The user id 40020 is above Int16.MaxValue (32767). This reader has a permission row
            // on e20 closed only, yet also sees the public widget.
            var reader = BigIdReader(_app, "e20big", 40020, ItemId("e20 closed", ItemType.Dashboard));
            Assert.NotEmpty(Field(_app.Get("/dashboards/embed/default/e20 closed", reader), "access-token"));
            Assert.Equal("e20 dial", Field(_app.Get("/widgets/embed/view/e20 dial", reader), "name"));

            // Asked for Azure AD single sign-on: sent through the external sign-in to the Azure AD stand-in, once.
            var browser = _app.Browser();
            var sso = _app.Get("/dashboards/embed/default/e20 closed?hassso=true&externallogin=azuread", browser);
            var external = _app.Location(sso);
            Assert.Equal("/accounts/externallogin", external.AbsolutePath);
            // The provider is read after URL decoding. The return address ends with
            // loginstatus=success, and the request that carries it gets 200 instead of another
            // redirect.
            Assert.Contains("provider=Azure ADFS", WebUtility.UrlDecode(external.Query));
            Assert.EndsWith("externallogin=azuread&loginstatus=success", WebUtility.UrlDecode(external.Query));
            Assert.Equal("/azure-ad-sign-in", _app.Location(_app.Get(external.PathAndQuery, browser)).AbsolutePath);
            Assert.Equal(HttpStatusCode.OK, _app.Get("/dashboards/embed/default/e20 closed?hassso=true&externallogin=azuread&loginstatus=success", browser).StatusCode);

            // An unknown dashboard goes back to the list.
            Assert.Equal("/dashboards", _app.Location(_app.Get("/dashboards/embed/default/e20 nothing")).AbsolutePath);
        }
    }
}
