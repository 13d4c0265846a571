using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Resources.Storage;
using Xunit;
using static Syncfusion.Server.Dashboards.Tests.WebAppFixture;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>
    /// The Azure Blob storage mode on Azurite: each test puts the hosted app in the mode as the setup's
    /// StorageType=1 does, and back on the file system.
    /// </summary>
    [Collection("web app")]
    public class AzureBlobStorageTests
    {
        /// <summary>
        /// The default account of the Azurite emulator on its blob port. The trailing slash lets
        /// item paths be appended directly.
        /// </summary>
        private const string Container = "http://127.0.0.1:10000/devstoreaccount1/dashboards/";

        private readonly WebAppFixture _app;

        public AzureBlobStorageTests(WebAppFixture app)
        {
            _app = app;
        }

        /// <summary>Runs the steps, given a signed-in administrator and the container, with the app in the mode.</summary>
        private void InAzureBlobMode(Action<HttpClient, AzureBlobStorage> steps)
        {
            // The browser is signed in before the mode changes.
            var admin = _app.SignedIn("admin");
            Setup.Program.WriteAzuriteSettings();
            var settings = new GlobalAppSettings();
            settings.CheckAndGetAzureStorageSettings();
            // This container client is only for the test's own checks.
            var container = new AzureBlobStorage(GlobalAppSettings.AzureBlob.ConnectionString, GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName);
            // The shared static is cleared again, so only the container object keeps the loaded
            // settings.
            GlobalAppSettings.AzureBlob = null;
            try
            {
                Restart(admin, 1);
                steps(admin, container);
            }
            finally
            {
                // The settings file is deleted before the restart, so that the reloaded app finds
                // no Azure Blob settings and serves from the file system, even when a step fails.
                File.Delete(settings.GetConfigFilePath() + GlobalAppSettings.AzureBlobSettingsFile);
                Restart(admin, 0);
            }
        }

        /// <summary>
        /// Sets the storage type and reloads the app (a SAML save unloads it) until it serves again
        /// in that mode: the storage page is there only with the Azure Blob settings loaded.
        /// </summary>
        private void Restart(HttpClient admin, int storageType)
        {
            Query("UPDATE \"SyncDS_SystemSettings\" SET \"Value\" = @p0 WHERE \"Key\" = 'StorageType'", storageType.ToString());
            // The save is made for its unload of the app. It also leaves SAML disabled.
            Assert.Equal("true", Text(Post(admin, "/administration/updatesamlsettings", "IsEnabled=false")));
            // The wait ends when the storage page answers OK exactly in the Azure Blob mode; for
            // type 0 it waits until the page is no longer served.
            _app.AwaitReload(() => (_app.Get("/administration/storage", admin).StatusCode == HttpStatusCode.OK) == (storageType == 1));
        }

        private static byte[] Bytes(HttpResponseMessage response)
        {
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        [Fact]
        public void StorageSettingsShowTheAccountAndContainerOfTheSettings()
        {
            InAzureBlobMode((admin, container) =>
            {
                var page = _app.Get("/administration/storage", admin);
                Assert.Equal("devstoreaccount1", FileRenderTests.Field(page, "account-name"));
                Assert.Equal("http://127.0.0.1:10000/devstoreaccount1", FileRenderTests.Field(page, "endpoint"));
                Assert.Equal("dashboards", FileRenderTests.Field(page, "container-name"));
                Assert.Equal("http", FileRenderTests.Field(page, "connection-type"));
                Assert.StartsWith("http://127.0.0.1:10000/devstoreaccount1", FileRenderTests.Field(page, "blob-url"));
                // In this mode, the licence page links to the storage page.
                Assert.Contains("href=\"/administration/storage\"", Text(_app.Get("/administration/license-settings", admin)));
            });
        }

        [Fact]
        public void PublishedDashboardAndDataSourceDownloadFromTheContainer()
        {
            InAzureBlobMode((admin, container) =>
            {
                var source = new byte[] { 1, 2, 3, 16 };
                Publish(admin, ItemType.Dashboard, "b16 board", Zip("layout.xml=<b16/>", "data/b16.syds=rows"));
                Publish(admin, ItemType.DataSource, "b16 rows", source);
                var board = ItemId("b16 board", ItemType.Dashboard);
                var rows = ItemId("b16 rows", ItemType.DataSource);
                // The blob of the first published version is under Items/{id}/1/ with the item's
                // name and extension.
                Assert.Equal(source, (byte[])container.DownloadToByteArray("Items/" + rows + "/1/b16 rows.syds").Value);

                // With the working copies gone, the downloads are read from the container alone.
                Directory.Delete(Path.Combine(_app.AppData, "Items", board.ToString()), true);
                Directory.Delete(Path.Combine(_app.AppData, "Items", rows.ToString()), true);
                var download = _app.Get("/items/download/dashboard/default/b16 board", admin);
                Assert.Equal(new[] { "data/b16.syds=rows", "layout.xml=<b16/>" }, FileRenderTests.Entries(download));
                Assert.Equal(source, Bytes(_app.Get("/items/download/datasource/b16 rows", admin)));
            });
        }

        [Fact]
        public void ViewerAndPreviewGetTheItemsBlobUri()
        {
            InAzureBlobMode((admin, container) =>
            {
                Publish(admin, ItemType.Dashboard, "b16 view", Zip("layout.xml=<v16/>"));
                var id = ItemId("b16 view", ItemType.Dashboard);
                var location = "Items/" + id + "/1/";
                // The viewer's location field is the 128-bit token encryption of the container URL
                // plus the item's version folder.
                Assert.Equal(Container + location, new TokenCryptography().Decrypt(FileRenderTests.Field(_app.Get("/dashboards/default/b16 view", admin), "location"), EncryptionKeyLength.Bit128));
                // The preview answers the same encrypted URI in its Value.
                var preview = JToken.Parse(Text(Post(admin, "/previewitem", "itemId=" + id)))["Value"];
                Assert.Equal(Container + location, new TokenCryptography().Decrypt((string)preview, EncryptionKeyLength.Bit128));
                Assert.Equal("<v16/>", System.Text.Encoding.UTF8.GetString((byte[])container.DownloadToByteArray(location + "layout.xml").Value));

                // An embedded widget asked for by its id alone (as on the return from the Azure AD sign-in).
                Publish(admin, ItemType.Widget, "b16 dial", Zip("widget.xml=<d16/>"));
                var dial = ItemId("b16 dial", ItemType.Widget);
                var page = _app.Get("/widgets/embed/view?id=" + dial + "&hassso=true&externallogin=azuread&loginstatus=success", admin);
                Assert.Equal(Container + "Items/" + dial + "/1/", new TokenCryptography().Decrypt(FileRenderTests.Field(page, "location"), EncryptionKeyLength.Bit128));
            });
        }

        [Fact]
        public void PastedCommentImageGoesToTheContainerAndNotToTheDisk()
        {
            InAzureBlobMode((admin, container) =>
            {
                var id = Guid.NewGuid();
                // The answer is the name the image is stored under.
                var image = Text(Post(admin, "/comments/commentimages", "dataUrl=data:image/png;base64," + CommentsTests.Png, "itemId=" + id, "itemType=dashboard"));
                Assert.StartsWith("image-", image);
                var png = (byte[])container.DownloadToByteArray("Content/Images/CommentImages/dashboard/" + id + "/" + image).Value;
                // Bytes 1 to 3 of a PNG signature read "PNG".
                Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
                // The image is kept only in the container, with no copy on the disk.
                Assert.False(File.Exists(Path.Combine(_app.AppData, "Content", "Images", "CommentImages", "dashboard", id.ToString(), image)));
            });
        }
    }
}
