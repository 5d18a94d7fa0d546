/*
 * Exercises the admin page's static connection and application-setting jobs against a fresh
 * configuration database for each test. The field initializer creates a ConfigDatabase, which
 * points |DataDirectory| at a new temp folder. The constructor then reloads the process-wide app
 * settings so they come from that database. Dispose clears HttpContext.Current so no request
 * context reaches the next test, then removes the database. The connection test needs a reachable
 * PostGIS server, because it expects a real connection test to succeed.
 */
using System;
using System.IO;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Configuration.Write;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Root
{
    /// <summary>
    /// The admin page's connection and settings jobs: connections stored, tested and removed, and the application
    /// settings shown and updated (the other shared records' jobs are in tests/Admin/More).
    /// </summary>
    [Collection("Configuration database")]
    public class RecordJobsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so |DataDirectory| already points at
        /// the new database when the settings are reloaded.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public RecordJobsTests()
        {
            // Without this reload, GetAppSetting could return values cached from an earlier test's
            // database.
            ConfigurationManager.RefreshAppSettings();
        }

        public void Dispose()
        {
            System.Web.HttpContext.Current = null;
            m_db.Dispose();
        }

        /// <summary>A connection to the configuration database itself, as the admin stores one.</summary>
        private static DBConnectionBase ConfigConnection()
        {
            // The test uses the connection returned by AddUpdateSQLiteConnection, not the one
            // passed in, and expects that copy to carry a positive stored ID.
            var connection = new SQLiteConnection { ID = -1, Name = "config", DataSource = ConfigFile() };
            return AdminPage.AddUpdateSQLiteConnection((SQLiteConnection)connection);
        }

        private static PostGisConnection SpatialConnection()
        {
            return new PostGisConnection { ID = -1, Name = "spatial", DataSource = "127.0.0.1", Port = "5433", Database = "webmap_spatial", UserID = "webmap", Password = "webmap" };
        }

        private static string ConfigFile()
        {
            // The path resolves to the same file the ConfigDatabase created under |DataDirectory|.
            return Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "webMapLayersConfig.db");
        }

        [Fact]
        public void StoresTestsAndRemovesConnections()
        {
            DBConnectionBase sqlite = ConfigConnection();
            Assert.True(sqlite.ID > 0);
            // An unsaved connection with no ID is enough for a test; only its name and file are
            // given.
            Assert.True(AdminPage.TestSQLiteDBConnection(new SQLiteConnection { Name = "config", DataSource = ConfigFile() }));
            var postgis = SpatialConnection();
            Assert.True(AdminPage.TestPostGisDBConnection(postgis));
            Assert.True(AdminPage.AddUpdatePostGisConnection(postgis).ID > 0);
            // A wrong password and database must make the test method return false; a thrown
            // exception would fail the test instead.
            Assert.False(AdminPage.TestPostGisDBConnection(new PostGisConnection { Name = "bad", DataSource = "127.0.0.1", Port = "5433", Database = "none", UserID = "webmap", Password = "wrong" }));
            Assert.Contains("spatial", AdminPage.RefreshConnectionsControl("connections", "ph"));

            // Removal is by the stored ID, and the list read straight afterwards holds only the
            // PostGIS connection, with no reset call in between.
            Assert.True(AdminPage.RemoveDatabaseConnection((int)sqlite.ID));
            Assert.Equal(new[] { "spatial" }, ConfigurationManager.GetConnectionStrings().Select(c => c.Name));
        }

        [Fact]
        public void ShowsAndUpdatesApplicationSettings()
        {
            AdminKit.Request();
            // The control must be built and its children created before GetConfig is called;
            // spaces are stripped so the check ignores formatting.
            var control = AdminKit.Build(new ApplicationSettingsControl(), "appSettings");
            AdminKit.Children(control);
            Assert.Contains("key:\"UploadHandler.StorageRoot\"", control.GetConfig().Replace(" ", ""));

            Assert.True(AdminPage.UpdateAppSetting("UploadHandler.StorageRoot", "~/Files/"));
            Assert.Equal("~/Files/", ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot"));

            // A backslash and embedded double quotes check that the rendered script escapes both,
            // since evaluating it must give back the exact string.
            Assert.True(AdminPage.UpdateAppSetting("UploadHandler.StorageRoot", @"C:\Files ""old"""));
            string script = AdminKit.Build(new ApplicationSettingsControl(), "appSettings").GetJSObject();
            Assert.Equal(@"C:\Files ""old""", More.AdminHost.Eval(script, "Talbenor.UI.Admin.appSettings.appSettings.filter(function (s) { return s.key == 'UploadHandler.StorageRoot'; })[0].value"));
        }
    }
}
