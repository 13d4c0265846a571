/*
 * Drives the four database-credential forms and the program's Main through reflection, against the
 * local database services, checking which message each save shows and whether the encrypted
 * settings file is written. Each test owns a fresh temporary folder, which the constructor creates
 * and Dispose deletes together with the app-data variable. Save finds the form's BackgroundWorker
 * and calls its private Save_Click with no synchronization context. CloseMessageBoxes then polls
 * the open forms, closing message boxes and keeping the last text until the worker completes.
 * RunMain starts Main on its own STA thread and uses the same polling until that thread ends.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Xunit;

// The forms end the application and show message boxes: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syncfusion.Server.Base.Database.Configuration.Tests
{
    /// <summary>
    /// Saves through each form's Save handler and background worker, against what .ci/run sets up:
    /// PostgreSQL and MariaDB on this machine with the user dbconf_user, the DSNs DbconfMariaDB and
    /// DbconfPostgreSQL to them, and the DSN DbconfOracle whose driver is missing; no SQL Server listens here.
    /// </summary>
    public class DatabaseConfigurationTests : IDisposable
    {
        /// <summary>
        /// The exact text a successful save shows; tests compare it with Equal, so spelling
        /// matters.
        /// </summary>
        private const string Saved = "Database credentials has been saved successfully.";

        /// <summary>
        /// Ends in a separator because ConfigFile and the Configuration path are built by plain
        /// concatenation; the GUID keeps test folders apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dbconf-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public DatabaseConfigurationTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        private string ConfigFile
        {
            // Where the forms write the settings file when given this folder; failed saves assert
            // that it is absent.
            get { return this.folder + ServerSetup.Configuration; }
        }

        public void Dispose()
        {
            // Clears the variable that RunMain and the Main test set, so no later code reads this
            // deleted folder.
            Environment.SetEnvironmentVariable(GlobalAppSettings.AppDataFolderVariable, null);
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// The connection string is stored encrypted with the 128-bit token key, the same key
        /// SavedConnectionString decrypts with; null leaves it unset, which Main reports as no
        /// configured database.
        /// </summary>
        private static SystemSettings Settings(DatabaseType type, string connectionString = null)
        {
            return new SystemSettings
            {
                InstallationFolder = "Dashboards",
                OrganizationName = "Test Organization",
                SqlConfiguration = new SqlConfiguration
                {
                    ServerType = type,
                    AuthenticationType = AuthenticationType.SqlServer,
                    DatabaseName = "dbconf_test",
                    ConnectionString = connectionString == null ? null : TokenCryptography.DoEncryption(connectionString, EncryptionKeyLength.Bit128),
                },
            };
        }

        private static Control Field(Form form, string name)
        {
            // Reads a private instance field of the form's own type by name; an unknown name makes
            // GetField return null, and GetValue then throws NullReferenceException.
            return (Control)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Fill(Form form, params string[] namesAndTexts)
        {
            // Takes alternating names and texts, so Fill(form, "password", "a", "clientPassword",
            // "b") sets two fields, and an odd count throws on the last name.
            for (int i = 0; i < namesAndTexts.Length; i += 2)
            {
                Field(form, namesAndTexts[i]).Text = namesAndTexts[i + 1];
            }
        }

        private string SavedConnectionString()
        {
            // Reads the file the last successful save wrote and decrypts it with the 128-bit key
            // that Settings encrypts with.
            var settings = new SystemSettingsSerializer().Deserialize(this.ConfigFile);
            return new TokenCryptography().Decrypt(settings.SqlConfiguration.ConnectionString, EncryptionKeyLength.Bit128);
        }

        /// <summary>
        /// Clicks Save, closes the message box the background work shows and returns its text once
        /// the work, with its completion, is done.
        /// </summary>
        private static string Save(Form form)
        {
            // The save runs on the first BackgroundWorker field the form declares; this is the
            // worker whose completion is awaited.
            var worker = (BackgroundWorker)form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(field => field.FieldType == typeof(BackgroundWorker)).GetValue(form);
            var done = new ManualResetEventSlim();
            // Subscribed before the click so the completion cannot be missed; BackgroundWorker
            // raises this event also when the work throws.
            worker.RunWorkerCompleted += (sender, e) => done.Set();
            var context = SynchronizationContext.Current;
            // With no synchronization context, RunWorkerAsync captures none, so completion is
            // raised on a pool thread instead of being posted to a UI loop that this test thread
            // never pumps.
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                form.GetType().GetMethod("Save_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
            }
            finally
            {
                // Restored right after the click, since the worker has already captured its
                // context.
                SynchronizationContext.SetSynchronizationContext(context);
            }

            // A box shown by the work blocks it until closed, so waiting and closing happen in one
            // loop.
            return CloseMessageBoxes(() => done.IsSet);
        }

        /// <summary>
        /// Closes every message box until <paramref name="finished" /> holds; returns the last text.
        /// </summary>
        private static string CloseMessageBoxes(Func<bool> finished)
        {
            string text = null;
            // Gives up after one minute, so the Assert below fails the test instead of hanging the
            // run.
            var deadline = DateTime.UtcNow.AddMinutes(1);
            while (!finished() && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
                Form[] forms;
                try
                {
                    // Another thread opening or closing a form can change OpenForms during the
                    // copy; that pass is skipped and the loop tries again.
                    forms = Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }

                // Message boxes are matched by type name; when several are open in one pass, the
                // text of the last one read is kept.
                foreach (var box in forms.Where(form => form.GetType().Name == "MessageBoxForm"))
                {
                    text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    // Closed through Invoke so that Close runs on the thread that owns the box.
                    box.Invoke(new Action(box.Close));
                }
            }

            // Checks finished once more so that a timeout fails the test; the text returned is
            // that of the last box seen, or null if none appeared.
            Assert.True(finished(), "The work did not finish.");
            return text;
        }

        private string RunMain()
        {
            // Main finds the settings through this variable; WriteConfiguration puts them in the
            // Configuration subfolder of the same path.
            Environment.SetEnvironmentVariable(GlobalAppSettings.AppDataFolderVariable, this.folder);
            var main = new Thread(() => DatabaseConfigurations.Main(new string[0]));
            // Windows Forms needs a single-threaded apartment on the thread that runs its forms.
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            // Main returns once its message box is closed, so the end of the thread marks the
            // finish.
            return CloseMessageBoxes(() => !main.IsAlive);
        }

        private void WriteConfiguration(SystemSettings settings)
        {
            Directory.CreateDirectory(this.folder + "Configuration");
            new SystemSettingsSerializer().Serialize(settings, this.folder + "Configuration" + Path.DirectorySeparatorChar + ServerSetup.Configuration);
        }

        [Fact]
        public void PostgreSQLSaveChecksAndStoresTheCredentials()
        {
            // The constructor splits the stored connection string into the form's fields; the old
            // password is not put in the field, which starts masked.
            var form = new DatabaseConfigurationPostgreSQL("Server=127.0.0.1;Port=5432;Database=dbconf_test;User Id=dbconf_user;Password=old", Settings(DatabaseType.PostgreSQL), this.folder);
            Assert.Equal("dbconf_user", Field(form, "username").Text);
            Assert.True(((TextBox)Field(form, "password")).UseSystemPasswordChar);
            Fill(form, "password", "dbconf_pass");

            Assert.Equal(Saved, Save(form));
            // The stored string follows the form's own format: a lower-case "user id" key and the
            // password in single quotes.
            Assert.Equal("Server=127.0.0.1;Port=5432;Database=dbconf_test;user id=dbconf_user;Password='dbconf_pass'", this.SavedConnectionString());
        }

        [Fact]
        public void SaveShowsWhyTheSettingsFileCannotBeWritten()
        {
            // This folder does not exist, so writing the settings file fails and the IO error text
            // reaches the message box.
            string missing = this.folder + "missing" + Path.DirectorySeparatorChar;
            var postgreSql = new DatabaseConfigurationPostgreSQL("Server=127.0.0.1;Port=5432;Database=dbconf_test;User Id=dbconf_user;Password=old", Settings(DatabaseType.PostgreSQL), missing);
            Fill(postgreSql, "password", "dbconf_pass");
            Assert.Contains("Could not find a part of the path", Save(postgreSql));

            var mySql = new DatabaseConfigurationMySQL("DSN=DbconfMariaDB;Uid=dbconf_user;password=old;", Settings(DatabaseType.MySQL), missing);
            Fill(mySql, "password", "dbconf_pass");
            Assert.Contains("Could not find a part of the path", Save(mySql));
        }

        [Fact]
        public void PostgreSQLSaveWithAWrongPasswordShowsTheServerMessage()
        {
            var form = new DatabaseConfigurationPostgreSQL("Server=127.0.0.1;Port=5432;Database=dbconf_test;User Id=dbconf_user;Password=old", Settings(DatabaseType.PostgreSQL), this.folder);
            Fill(form, "password", "wrong");

            // The server's own error text is shown, and no settings file is written.
            Assert.Contains("password authentication failed", Save(form));
            Assert.False(File.Exists(this.ConfigFile));
        }

        [Fact]
        public void MySQLSaveChecksAndStoresTheCredentials()
        {
            var form = new DatabaseConfigurationMySQL("DSN=DbconfMariaDB;Uid=dbconf_user;password=old;", Settings(DatabaseType.MySQL), this.folder);
            // The DSN field is filled from the DSN key of the stored string.
            Assert.Equal("DbconfMariaDB", Field(form, "dSNName").Text);
            Fill(form, "password", "dbconf_pass");

            Assert.Equal(Saved, Save(form));
            // The MySQL form writes spaces around the "=" of Uid and password, unlike the DSN key.
            Assert.Equal("DSN=DbconfMariaDB;Uid = dbconf_user;password = dbconf_pass;", this.SavedConnectionString());
        }

        /// <summary>A wrong password, also one that holds the right one before a ';' (sent whole, it is wrong).</summary>
        [Theory]
        [InlineData("wrong")]
        [InlineData("dbconf_pass;2")]
        public void MySQLSaveWithAWrongPasswordShowsTheServerMessage(string password)
        {
            var form = new DatabaseConfigurationMySQL("DSN=DbconfMariaDB;Uid=dbconf_user;password=old;", Settings(DatabaseType.MySQL), this.folder);
            Fill(form, "password", password);

            Assert.Contains("Access denied for user 'dbconf_user'", Save(form));
            Assert.False(File.Exists(this.ConfigFile));
        }

        [Fact]
        public void MySQLSaveRefusesTheDsnOfAnotherDatabase()
        {
            // This DSN connects, but to PostgreSQL, so the form refuses it by kind and writes
            // nothing.
            var form = new DatabaseConfigurationMySQL("DSN=DbconfPostgreSQL;Uid=dbconf_user;password=old;", Settings(DatabaseType.MySQL), this.folder);
            Assert.Equal("DbconfPostgreSQL", Field(form, "dSNName").Text);
            Fill(form, "password", "dbconf_pass");

            Assert.Equal("This is not a valid MySQL DataBase DSN. Please select a valid DSN.", Save(form));
            Assert.False(File.Exists(this.ConfigFile));
        }

        [Fact]
        public void MSSqlSaveEndsInTheConnectionError()
        {
            // Data Source, Initial Catalog and User ID each fill their own field.
            var form = new DatabaseConfigurationMSSql("Data Source=127.0.0.1;Initial Catalog=dashboards;User ID=sa;Password=old", Settings(DatabaseType.MSSQLServer), this.folder);
            Assert.Equal("127.0.0.1", Field(form, "servername").Text);
            Assert.Equal("dashboards", Field(form, "databaseName").Text);
            Assert.Equal("sa", Field(form, "username").Text);
            Fill(form, "password", "secret");

            // The client's connect error names Snix_Connect, and it is shown in the box unchanged.
            Assert.Contains("Snix_Connect", Save(form));
            Assert.False(File.Exists(this.ConfigFile));
        }

        [Fact]
        public void OracleSaveEndsInTheDriverError()
        {
            // Master and current strings are kept after their labels in one value; the constructor
            // also takes each of them separately.
            const string Stored = "master:DSN=DbconfOracle;UID=admin;PWD=\"a\";current:DSN=DbconfOracle;UID=client;PWD=\"c\";";
            var form = new DatabaseConfigurationOracle(Stored, "DSN=DbconfOracle;UID=admin;PWD=\"a\";", "DSN=DbconfOracle;UID=client;PWD=\"c\";", Settings(DatabaseType.Oracle), this.folder);
            Assert.Equal("DbconfOracle", Field(form, "dSNName").Text);
            Assert.Equal("admin", Field(form, "username").Text);
            Assert.Equal("client", Field(form, "clientUserName").Text);
            Fill(form, "password", "new admin", "clientPassword", "new client");

            // The DSN's driver library cannot be loaded, so the driver error is shown and nothing
            // is saved.
            Assert.Contains("Can't open lib", Save(form));
            Assert.False(File.Exists(this.ConfigFile));

            // Passwords holding ";" reach the same driver error and still write nothing.
            Fill(form, "password", "new;admin", "clientPassword", "new;client");
            Assert.Contains("Can't open lib", Save(form));
            Assert.False(File.Exists(this.ConfigFile));
        }

        [Fact]
        public void EachFormRefusesAnEmptyRequiredField()
        {
            var postgreSql = new DatabaseConfigurationPostgreSQL("Server=127.0.0.1;Port=5432;Database=dbconf_test;User Id=dbconf_user;Password=old", Settings(DatabaseType.PostgreSQL), this.folder);
            Fill(postgreSql, "username", string.Empty);
            Assert.EndsWith("Property login was not set.", Save(postgreSql));

            var mySql = new DatabaseConfigurationMySQL("DSN=DbconfMariaDB;Uid=dbconf_user;password=old;", Settings(DatabaseType.MySQL), this.folder);
            // The constructor leaves the password field blank, so the MySQL form's own empty-field
            // check answers.
            Assert.Equal("Please fill in the password field.", Save(mySql));

            var msSql = new DatabaseConfigurationMSSql("Data Source=127.0.0.1;Initial Catalog=dashboards;User ID=sa;Password=old", Settings(DatabaseType.MSSQLServer), this.folder);
            Fill(msSql, "username", string.Empty);
            Assert.EndsWith("Property login was not set.", Save(msSql));

            // Stored strings with no UID or PWD leave the client fields empty, so the form refuses
            // them even after the admin fields are filled.
            var oracle = new DatabaseConfigurationOracle("master:DSN=DbconfOracle;current:DSN=DbconfOracle;", "DSN=DbconfOracle;", "DSN=DbconfOracle;", Settings(DatabaseType.Oracle), this.folder);
            Fill(oracle, "username", "admin", "password", "a");
            Assert.Equal("Please fill in all the fields.", Save(oracle));
            Assert.False(File.Exists(this.ConfigFile));
        }

        [Fact]
        public void MainOpensTheFormOfTheConfiguredDatabase()
        {
            this.WriteConfiguration(Settings(DatabaseType.PostgreSQL, "Server=127.0.0.1;Port=5432;Database=dbconf_test;User Id=dbconf_user;Password=old"));
            Environment.SetEnvironmentVariable(GlobalAppSettings.AppDataFolderVariable, this.folder);
            var main = new Thread(() => DatabaseConfigurations.Main(new string[0]));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            Form form = null;
            // Polls up to 300 times at 100 ms, about 30 seconds, for the PostgreSQL form that Main
            // opens.
            for (int i = 0; i < 300 && form == null; i++)
            {
                Thread.Sleep(100);
                form = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open is DatabaseConfigurationPostgreSQL);
            }

            Assert.NotNull(form);
            // Read through Invoke on the thread that owns the form.
            string user = (string)form.Invoke(new Func<string>(() => Field(form, "username").Text));
            // Closing the form lets Main return; Join then allows up to 10 seconds.
            form.Invoke(new Action(form.Close));
            Assert.True(main.Join(10000));
            Assert.Equal("dbconf_user", user);
        }

        [Fact]
        public void MainRefusesMSSqlCe()
        {
            // Main refuses this database kind before opening any form.
            this.WriteConfiguration(Settings(DatabaseType.MSSQLCE, "Data Source=Dashboards.sdf"));

            Assert.Equal("Unable to change the credentials for MS SQL CE database.", this.RunMain());
        }

        [Fact]
        public void MainSaysThatNoDatabaseIsConfigured()
        {
            // A settings file with no connection string.
            this.WriteConfiguration(Settings(DatabaseType.PostgreSQL));

            Assert.Equal("No database has been configured for the Dashboards application.", this.RunMain());
        }
    }
}
