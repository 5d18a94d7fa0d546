/*
 * Saves a connection of each kind through AdminPage's AddUpdate page methods, renders the
 * stored-connections list and runs the matching Test method, comparing its result with the row's
 * expected flag. Each row carries its save and test calls as delegates, so one theory covers every
 * kind. The "Configuration database" collection keeps these tests from running in parallel with
 * the others that share that database. A second test renders the add panel and counts its editors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.DatabaseConnections;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// A connection of each kind saved from its editor, shown again in the list of stored connections, and
    /// tested; and the add panel with one editor per kind.
    /// </summary>
    [Collection("Configuration database")]
    public class ConnectionJobTests : IDisposable
    {
        private const string Server = "http://127.0.0.1:8095/";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own ConfigDatabase,
        /// released in Dispose.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        private static string ConfigFile()
        {
            // The SQLite row opens webMapLayersConfig.db in the app domain's DataDirectory and
            // expects its test to pass; if DataDirectory is unset, Path.Combine throws on the
            // null.
            return Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "webMapLayersConfig.db");
        }

        /// <summary>Editor class, the value its form shows, save, test, whether the test answers true.</summary>
        public static IEnumerable<object[]> ConnectionKinds()
        {
            // Every row saves with ID -1 and the theory expects a positive ID back; "shown" is a
            // value of that connection the rendered list must contain.
            yield return Kind("PostGisConnectionControl", "webmap_spatial", () => AdminPage.AddUpdatePostGisConnection(new PostGisConnection { ID = -1, Name = "spatial", DataSource = "127.0.0.1", Port = "5433", Database = "webmap_spatial", UserID = "webmap", Password = "webmap" }), c => AdminPage.TestPostGisDBConnection((PostGisConnection)c), true);
            yield return Kind("SQLiteConnectionControl", "webMapLayersConfig.db", () => AdminPage.AddUpdateSQLiteConnection(new SQLiteConnection { ID = -1, Name = "config", DataSource = ConfigFile() }), c => AdminPage.TestSQLiteDBConnection((SQLiteConnection)c), true);
            yield return Kind("WebServiceConnectionControl", "mapuser", () => AdminPage.AddUpdateWebServiceConnection(new WebServiceConnection { ID = -1, Name = "service", DataSource = Server + "secure/wms?request=GetCapabilities", UserID = "mapuser", Password = "mappass" }), c => AdminPage.TestWebServiceConnection((WebServiceConnection)c), true);
            // Same protected WMS address as the row above but wrong credentials, so only the
            // expected test result differs.
            yield return Kind("WebServiceConnectionControl", "nobody", () => AdminPage.AddUpdateWebServiceConnection(new WebServiceConnection { ID = -1, Name = "refused", DataSource = Server + "secure/wms?request=GetCapabilities", UserID = "nobody", Password = "wrong" }), c => AdminPage.TestWebServiceConnection((WebServiceConnection)c), false);
            // This row and the next point at port 9 on loopback and the Access row at a file path;
            // all three expect their test to return false, and only that result is checked.
            yield return Kind("SQLServerConnectionControl", "gazetteer", () => AdminPage.AddUpdateSQLServerConnection(new SQLServerConnection { ID = -1, Name = "sqlserver", DataSource = "127.0.0.1,9", InitialCatalog = "gazetteer", UserID = "sa", Password = "x" }), c => AdminPage.TestSQLServerDBConnection((SQLServerConnection)c), false);
            yield return Kind("OracleConnectionControl", "scott", () => AdminPage.AddUpdateOracleConnection(new OracleConnection { ID = -1, Name = "oracle", DataSource = "127.0.0.1:9/orcl", UserID = "scott", Password = "tiger" }), c => AdminPage.TestOracleDBConnection((OracleConnection)c), false);
            yield return Kind("AccessConnectionControl", "data.mdb", () => AdminPage.AddUpdateAccessConnection(new AccessConnection { ID = -1, Name = "access", DataSource = "/tmp/data.mdb", Provider = "Microsoft.Jet.OLEDB.4.0" }), c => AdminPage.TestAccessDBConnection((AccessConnection)c), false);
        }

        /// <summary>
        /// The array's order must match the theory's parameter order, since MemberData passes the
        /// values by position.
        /// </summary>
        private static object[] Kind(string editor, string shown, Func<DBConnectionBase> save, Func<DBConnectionBase, bool> test, bool works)
        {
            return new object[] { editor, shown, save, test, works };
        }

        [Theory]
        [MemberData(nameof(ConnectionKinds))]
        public void EachConnectionKindIsStoredShownAndTested(string editor, string shown, Func<DBConnectionBase> save, Func<DBConnectionBase, bool> test, bool works)
        {
            DBConnectionBase saved = save();
            Assert.True(saved.ID > 0);

            // Rendered after the save so the new connection appears; the script constructor name
            // proves the row's editor class was used.
            string html = AdminPage.RefreshConnectionsControl("connections", "ph");
            Assert.Contains("new Talbenor.UI.Admin.ManageDatabaseConnections." + editor + "(", html);
            Assert.Contains(shown, html);

            // The test runs on the object the save returned, which holds the assigned ID.
            Assert.Equal(works, test(saved));
        }

        [Fact]
        public void TheAddPanelHoldsAnEditorForEveryKind()
        {
            var control = new AddDatabaseConnectionControl { ID = "add" };
            // RenderLicensedBranch creates every child control before rendering, so the editors
            // exist in the HTML.
            string html = LayerEditorTests.RenderLicensedBranch(control);

            // Text each of these must appear somewhere in the panel's HTML.
            foreach (string field in new[] { "Microsoft.Jet.OLEDB.4.0", "5432" })
            {
                Assert.Contains(field, html);
            }
            // Six panels, one per distinct editor class in ConnectionKinds; the web-service class
            // appears in two rows there.
            Assert.Equal(6, System.Text.RegularExpressions.Regex.Matches(html, "class=\"adminIndexPanel\"").Count);
        }
    }
}
