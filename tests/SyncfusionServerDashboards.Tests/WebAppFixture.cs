/*
 * Creates, once for all test classes in the "web app" collection, a fresh database and the hosted
 * web app. It gives the tests helpers to reach the app over HTTP and to reach its database through
 * the app's own data classes in this process. The constructor's order matters: the app data folder
 * variable and the SMTP server must exist before the setup program runs, because setup is given
 * the SMTP port. Process-wide GlobalAppSettings are initialised from the new database before the
 * start script launches the app. The constructor then polls /login. Dispose kills the processes
 * named in the .pid files under AppData/run and stops the SMTP server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Npgsql;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;
using Xunit;

namespace Syncfusion.Server.Dashboards.Tests
{
    /// <summary>
    /// xUnit creates one WebAppFixture for every class marked [Collection("web app")] and does not
    /// run those classes in parallel with each other.
    /// </summary>
    [CollectionDefinition("web app")]
    public class WebAppCollection : ICollectionFixture<WebAppFixture>
    {
    }

    /// <summary>
    /// A fresh database made by the setup command and the web app started as the README starts
    /// it (FastCGI server behind nginx, API service stand-in), with a local SMTP server for its mails.
    /// </summary>
    public sealed class WebAppFixture : IDisposable
    {
        /// <summary>
        /// Dropped if present and recreated by setup on every run.
        /// </summary>
        public const string Database = "dashboards_webtests";
        /// <summary>
        /// Given to setup as the admin password, stored by AddUser for every added user, and used
        /// as SignedIn's default.
        /// </summary>
        public const string Password = "Admin123";

        public WebAppFixture()
        {
            // A new folder per run, so items and run files of earlier runs are not seen.
            AppData = Path.Combine(Path.GetTempPath(), "dashboards-webtests-" + Guid.NewGuid().ToString("N"));
            // Set in this process before setup runs; the start script's ProcessStartInfo copies
            // the current environment, so the app sees the same folder.
            Environment.SetEnvironmentVariable(GlobalAppSettings.AppDataFolderVariable, AppData);
            Smtp = new SmtpServer();
            // Connects to the postgres maintenance database, because a database cannot be dropped
            // over a connection to itself.
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=dashboards;Password=dashboards;Database=postgres"))
            {
                connection.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + Database, connection).ExecuteNonQuery();
            }
            // Setup's exit code must be 0, or the whole collection fails here.
            Assert.Equal(0, Setup.Program.Main(new[] { "user=dashboards", "password=dashboards", "database=" + Database, "admin-password=" + Password, "MailSettingsPort=" + Smtp.Port }));
            var settings = new GlobalAppSettings();
            // Loads the schema columns and system settings in this process, which DataProvider and
            // QueryBuilder in the helpers below rely on.
            settings.InitializeDatabaseColumns(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", ServerSetup.DBSchema));
            settings.InitializeSystemSettings(settings.GetConfigFilePath() + ServerSetup.Configuration);

            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent folders from the output folder until one holds Dashboards.slnx.
            // TrimEnd('/') drops the trailing separator, so GetDirectoryName returns the parent;
            // on "/a/b/" it would otherwise return "/a/b".
            while (!File.Exists(Path.Combine(root, "Dashboards.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            AppFolder = Path.Combine(root, "Syncfusion.Server.Dashboards");
            // Two separate free ports, one for the web server and one for the FastCGI server.
            BaseUrl = "http://127.0.0.1:" + FreePort();
            var start = new ProcessStartInfo("bash", Path.Combine(AppFolder, "host", "start.sh")) { UseShellExecute = false };
            start.EnvironmentVariables["WEB_PORT"] = new Uri(BaseUrl).Port.ToString();
            start.EnvironmentVariables["FASTCGI_PORT"] = FreePort().ToString();
            // Waits only for the script; readiness is checked by the loop below.
            Process.Start(start).WaitForExit();
            // Polls up to 120 times, a second apart. Get answers 503 when the connection fails, so
            // an app not yet listening keeps the loop going. After the last try the constructor
            // returns whatever the state.
            for (var i = 0; i < 120 && Get("/login").StatusCode != HttpStatusCode.OK; i++)
            {
                Thread.Sleep(1000);
            }
        }

        public string AppData { get; }

        public string AppFolder { get; }

        public string BaseUrl { get; }

        public SmtpServer Smtp { get; }

        /// <summary>
        /// Port 0 lets the OS pick a free loopback port. It is read and released at once, so the
        /// caller can bind to it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A browser of the app: its own cookies, redirects not followed.</summary>
        public HttpClient Browser()
        {
            // Redirects are not followed, so tests can assert the 302 of a login; the two-minute
            // timeout covers slow first requests.
            return new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(2) };
        }

        public HttpResponseMessage Get(string path, HttpClient browser = null)
        {
            try
            {
                // Result wraps a failed request in an AggregateException. Mapping it to 503 lets
                // the polling loops treat a refused connection or a timeout as "not ready".
                return (browser ?? Browser()).GetAsync(path).Result;
            }
            catch (AggregateException)
            {
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
            }
        }

        /// <summary>
        /// Waits, after a SAML save, until the reloaded app serves /login and the condition holds. A
        /// request that reaches the old AppDomain while it unloads is never answered (nginx gives up
        /// after a minute), so each try gives up after 10 s and is sent again.
        /// </summary>
        public void AwaitReload(Func<bool> loaded)
        {
            // A separate client with a 10 s timeout. Its timeout surfaces as an
            // AggregateException, which Get maps to 503, so the request is sent again. The
            // condition is evaluated only once /login answers OK, and the loop gives up after 100
            // tries.
            var poll = new HttpClient { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromSeconds(10) };
            for (var i = 0; i < 100 && (Get("/login", poll).StatusCode != HttpStatusCode.OK || !loaded()); i++)
            {
                Thread.Sleep(1000);
            }
        }

        public static HttpResponseMessage Post(HttpClient browser, string path, params string[] fields)
        {
            // Each field splits on its first '=' only, so "commentText=a=b" gives the key
            // commentText and the value "a=b". A field without '=' throws.
            var values = fields.Select(f => f.Split(new[] { '=' }, 2)).Select(p => new KeyValuePair<string, string>(p[0], p[1]));
            return browser.PostAsync(path, new FormUrlEncodedContent(values)).Result;
        }

        public Uri Location(HttpResponseMessage response)
        {
            // Resolves a relative Location header against BaseUrl; an absolute one is kept as it
            // is.
            return new Uri(new Uri(BaseUrl), response.Headers.Location);
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Adds a user with the password Admin123; returns its id.</summary>
        public int AddUser(string userName, int status = 1, int directoryType = 0, string activationCode = null, Guid? azureId = null, bool withEmail = true)
        {
            // The password is stored as base64 of the app's own Cryptography encryption, the form
            // its login compares with. The email is null when withEmail is false, and activation
            // expires a day from now.
            var values = new Dictionary<string, object>
            {
                { "UserName", userName }, { "DisplayName", userName }, { "Email", withEmail ? userName + "@example.com" : null },
                { "Password", Convert.ToBase64String(new Cryptography().Encryption(Password)) }, { "Status", status },
                { "DirectoryTypeId", directoryType }, { "ActivationCode", activationCode }, { "AzureADObjectId", azureId },
                { "ActivationExpirationDate", DateTime.UtcNow.AddDays(1) }
            };
            // The query builder makes an insert over the dictionary's keys, and the same
            // dictionary supplies the parameter values.
            GlobalAppSettings.DataProvider.ExecuteNonQuery(GlobalAppSettings.QueryBuilder.AddToTable("SyncDS_User", values.Keys), values);
            return new UserManagement().GetUserId(userName);
        }

        /// <summary>A browser signed in as the user.</summary>
        public HttpClient SignedIn(string userName, string password = Password)
        {
            var browser = Browser();
            // A successful login is answered with a redirect; anything else fails the calling
            // test.
            Assert.Equal(HttpStatusCode.Redirect, Post(browser, "/login", "userName=" + userName, "password=" + password).StatusCode);
            return browser;
        }

        /// <summary>A browser signed in as an administrator of the name (put in the administrators' group the first time).</summary>
        public HttpClient Admin(string userName)
        {
            // An id of 0 means no such user. Only a new user is put into group 1; an existing one
            // is signed in as it is.
            if (new UserManagement().GetUserId(userName) == 0)
            {
                Query("INSERT INTO \"SyncDS_UserGroup\" (\"GroupId\", \"UserId\") VALUES (1, @p0)", AddUser(userName));
            }
            return SignedIn(userName);
        }

        /// <summary>The value of a system setting in the settings table.</summary>
        public static string Setting(string key)
        {
            // Null when the key has no row or the value is not a string.
            return GlobalAppSettings.DataProvider.ExecuteScalarQuery("SELECT \"Value\" FROM \"SyncDS_SystemSettings\" WHERE \"Key\" = @Key", new Dictionary<string, object> { { "Key", key } }).ReturnValue as string;
        }

        public static JToken Json(HttpResponseMessage response)
        {
            return JToken.Parse(Text(response));
        }

        /// <summary>Runs the SQL on the app's database, the values as the parameters @p0, @p1, ...</summary>
        public static DataTable Query(string sql, params object[] values)
        {
            // Parameters are named by position: Query("... @p0", id) passes {"p0": id}.
            return GlobalAppSettings.DataProvider.ExecuteReaderQuery(sql, values.Select((v, i) => new { v, i }).ToDictionary(p => "p" + p.i, p => p.v)).DataTable;
        }

        /// <summary>An archive (a .sydx or .sydw file) of the "path=text" entries.</summary>
        public static byte[] Zip(params string[] entries)
        {
            // The archive must be disposed before ToArray, because its end records are written on
            // disposal; ToArray still works on the closed stream.
            var bytes = new MemoryStream();
            using (var archive = new ZipArchive(bytes, ZipArchiveMode.Create))
            {
                foreach (var entry in entries.Select(e => e.Split(new[] { '=' }, 2)))
                {
                    // Disposing the writer flushes the text and closes the entry stream before the
                    // next entry is created.
                    using (var writer = new StreamWriter(archive.CreateEntry(entry[0]).Open()))
                    {
                        writer.Write(entry[1]);
                    }
                }
            }
            return bytes.ToArray();
        }

        /// <summary>The id of the active item of the type with the name (Guid.Empty when there is none).</summary>
        public static Guid ItemId(string name, ItemType type)
        {
            var item = new ItemManagement().GetItemDetailsFromItemName(name, type);
            // Publish sends this value as the category when none is given, so a missing "Default"
            // category would send Guid.Empty.
            return item == null ? Guid.Empty : item.Id;
        }

        /// <summary>The file of the item's version in the app data folder.</summary>
        public string ItemFile(Guid itemId, int version, string path)
        {
            // Item files live under AppData/Items/<item id>/<version>/<path>.
            return File.ReadAllText(Path.Combine(AppData, "Items", itemId.ToString(), version.ToString(), path));
        }

        /// <summary>
        /// Publishes the file as a dashboard (into the category, by default the setup's), widget or
        /// data source through the app's add action; returns the add page's answer.
        /// </summary>
        public static HttpResponseMessage Publish(HttpClient browser, ItemType type, string name, byte[] file, Guid? categoryId = null, string description = "")
        {
            // Picks the add action, its name field and the file extension; any type other than
            // dashboard or widget is sent as a data source.
            var add = type == ItemType.Dashboard ? new[] { "/dashboards/adddashboard", "fileName", ".sydx" }
                : type == ItemType.Widget ? new[] { "/widgets/addwidget", "widgetName", ".sydw" } : new[] { "/datasources/adddatasource", "dataSourceName", ".syds" };
            // The uploaded file is named "upload" plus the extension, and the category defaults to
            // the "Default" category's id.
            return PostFile(browser, add[0], "upload" + add[2], file, add[1] + "=" + name, "description=" + description, "categoryId=" + (categoryId ?? ItemId("Default", ItemType.Category)));
        }

        /// <summary>Posts the multipart form: the "name=value" fields and, when given, the file as "file".</summary>
        public static HttpResponseMessage PostFile(HttpClient browser, string path, string fileName, byte[] file, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            foreach (var field in fields.Select(f => f.Split(new[] { '=' }, 2)))
            {
                form.Add(new StringContent(field[1]), field[0]);
            }
            if (file != null)
            {
                // The file part is added only when given, under the form name "file".
                form.Add(new ByteArrayContent(file), "file", fileName);
            }
            var response = browser.PostAsync(path, form).Result;
            // Every caller gets back only a 200 answer; any other status fails the test here.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response;
        }

        public void Dispose()
        {
            // Kills each process named in a .pid file. A process that has already exited makes
            // GetProcessById throw ArgumentException, which is ignored.
            foreach (var pidFile in Directory.GetFiles(Path.Combine(AppData, "run"), "*.pid"))
            {
                try
                {
                    Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim())).Kill();
                }
                catch (ArgumentException)
                {
                }
            }
            Smtp.Dispose();
        }
    }

    /// <summary>A local SMTP server that keeps each mail it receives and each AUTH PLAIN line.</summary>
    public sealed class SmtpServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick the port, which setup is then given through Port.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public SmtpServer()
        {
            _listener.Start();
            // A background thread, so it does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public List<string> Mails { get; } = new List<string>();

        public List<string> Logins { get; } = new List<string>();

        private void Serve()
        {
            try
            {
                // The loop ends only through an exception: Dispose stops the listener,
                // AcceptTcpClient throws, and the catch ends the thread.
                while (true)
                {
                    // Connections are served one at a time; each is handled until QUIT or until
                    // the client closes it.
                    using (var client = _listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 localhost");
                        string line;
                        while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                        {
                            if (line.StartsWith("DATA"))
                            {
                                writer.WriteLine("354 go on");
                                var mail = new StringBuilder();
                                // Keeps the body lines as sent, up to the lone "." that ends it.
                                while ((line = reader.ReadLine()) != ".")
                                {
                                    mail.AppendLine(line);
                                }
                                lock (Mails)
                                {
                                    Mails.Add(mail.ToString());
                                }
                            }
                            // After DATA, line holds ".", so none of these checks match and the
                            // final write answers the accepted mail with 250 OK.
                            if (line.StartsWith("EHLO"))
                            {
                                // The first line of a two-line EHLO reply; the final write
                                // completes it with "250 AUTH PLAIN", which offers plain login.
                                writer.WriteLine("250-localhost");
                            }
                            if (line.StartsWith("AUTH"))
                            {
                                // The whole AUTH line is kept, credentials included. The continue
                                // skips the 250 reply, since 235 already answered it.
                                Logins.Add(line);
                                writer.WriteLine("235 OK");
                                continue;
                            }
                            writer.WriteLine(line.StartsWith("EHLO") ? "250 AUTH PLAIN" : "250 OK");
                        }
                        // Sent on QUIT, and also when the client has closed the stream.
                        writer.WriteLine("221 bye");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            // Stopping the listener ends the Serve thread through its catch.
            _listener.Stop();
        }
    }
}
