/*
 * Checks the configuration write path from end to end. Each test writes searches, connection
 * strings, proxy hosts, CRS values, icons, watermarks, app settings, add-ins or search connectors,
 * either through ConfigurationManager or through the IDBConfigWriter that Utilities returns. It
 * then reads the records back through ConfigurationManager, or through WriteDb for columns the
 * read side does not return. Each test instance has its own ConfigDatabase, seeded with two maps.
 * The shared "Configuration database" collection makes xUnit run these tests one at a time against
 * that store. Where a test writes searches through the writer, it calls ResetSearches before
 * reading them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Write
{
    /// <summary>
    /// Searches, connections, proxy hosts, CRS values, icons, watermarks and settings as AdminPage and
    /// the upload handlers write them, read back through ConfigurationManager.
    /// </summary>
    [Collection("Configuration database")]
    public class SearchAndStoreWriteTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database and its
        /// own two maps.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        /// <summary>
        /// Id of the "main" map, which owns the searches the tests add.
        /// </summary>
        private readonly int m_mapId;
        /// <summary>
        /// Id of the "other" map, the target of CopySearch.
        /// </summary>
        private readonly int m_otherMapId;

        public SearchAndStoreWriteTests()
        {
            // AddMap returns a long id, which is cast to int because the ConfigurationManager
            // calls below take int map ids.
            m_mapId = (int)m_db.AddMap("main", true);
            m_otherMapId = (int)m_db.AddMap("other");
        }

        public void Dispose()
        {
            // Runs after every test, so no rows written here reach the next test.
            m_db.Dispose();
        }

        [Fact]
        public void OSSearchesAreAddedAndUpdated()
        {
            // A search id of -1 is passed when adding. The returned data carries the id the store
            // assigned, which the removals below use.
            OSSearchData places = ConfigurationManager.AddOSPlacesSearch("Addresses", -1, m_mapId, -1, -1, -1, "N", "E", "ADDRESS", "key", null, ", ");
            OSSearchData names = ConfigurationManager.AddOSOpenNamesSearch("Places", -1, m_mapId, -1, -1, -1, "N", "E", "NAME1", "key", 8, "COUNTY", ", ");
            // Updates the Open Names search in place by its SearchID. It is renamed and gets a new
            // key, while the type filter stays 8; the asserts below read that record back.
            ConfigurationManager.UpdateOSOpenNamesSearch("Postcodes", names.SearchID, m_mapId, -1, -1, -1, "N", "E", "NAME1", "key2", 8, null, null);

            // Ordering by Type puts "OSOpenNames" before "OSPlaces", so stored[0] is the updated
            // Open Names search and stored[1] is the Places search.
            var stored = ConfigurationManager.GetSearchesForMapName("main").OfType<OSSearchData>().OrderBy(s => s.Type).ToArray();
            Assert.Equal(new[] { "OSOpenNames", "OSPlaces" }, stored.Select(s => s.Type));
            Assert.Equal("Postcodes", stored[0].Name);
            Assert.Equal("key2", stored[0].ApiKey);
            Assert.Equal(8, stored[0].LocalTypeFilterID);
            Assert.Equal(places.SearchID, stored[1].SearchID);
            // Updating an id that was never added (99) returns null instead of creating a record.
            Assert.Null(ConfigurationManager.UpdateOSPlacesSearch("x", 99, m_mapId, -1, -1, -1, null, null, null, null, null, null));

            // The removals go through the writer connector rather than ConfigurationManager, and
            // each must return true.
            IDBConfigWriter writer = Utilities.GetWriterConfigConnector();
            Assert.True(writer.RemoveOSSearch(names.SearchID));
            Assert.True(writer.RemoveOSPlaces(places.SearchID));
            // Reset after the removals, so that the empty check reads the searches again.
            ConfigurationManager.ResetSearches();
            Assert.Empty(ConfigurationManager.GetSearches());
        }

        [Theory]
        [InlineData("Talbenor.Search.Db, Talbenor.Search")]
        [InlineData("OSPlaces")]
        [InlineData("OSOpenNames")]
        public void ASearchIsCopiedToAnotherMap(string searchClass)
        {
            // Id of the search to copy. For the two OS kinds it comes from their add methods;
            // otherwise it comes from AddUpdateSingleSearch, with the theory's string as the
            // connector class.
            int searchId;
            if (searchClass == "OSPlaces")
            {
                searchId = ConfigurationManager.AddOSPlacesSearch("Find", -1, m_mapId, -1, -1, -1, "N", "E", "R", "key", null, null).SearchID;
            }
            else if (searchClass == "OSOpenNames")
            {
                searchId = ConfigurationManager.AddOSOpenNamesSearch("Find", -1, m_mapId, -1, -1, -1, "N", "E", "R", "key", -1, null, null).SearchID;
            }
            else
            {
                // The single search is given search columns, results columns and CaseSensitive, so
                // the branch at the end can check that this nested data is copied too.
                searchId = Utilities.GetWriterConfigConnector().AddUpdateSingleSearch(new SingleSearchData
                {
                    SearchID = -1, MapID = m_mapId, Name = "Find", ConnectorClass = searchClass, TableName = "streets", CaseSensitive = true,
                    SearchColumns = new[] { new SearchColumnData { ColumnName = "name", Alias = "Street" } },
                    ResultsColumns = new[] { new SearchColumnData { ColumnName = "town" } }
                }).SearchID;
            }

            // The third argument is the same class string that chose the branch above.
            SearchDataBase copy = ConfigurationManager.CopySearch(searchId, m_otherMapId, searchClass);

            // The copy gets its own id. The original stays on "main", which the Single on "main"
            // below checks.
            Assert.NotEqual(searchId, copy.SearchID);
            SearchDataBase stored = ConfigurationManager.GetSearchesForMapName("other").Single();
            Assert.Equal("Find", stored.Name);
            Assert.Equal(searchClass, stored.ConnectorClass);
            Assert.Single(ConfigurationManager.GetSearchesForMapName("main"));
            // Only single searches carry columns and CaseSensitive, so these checks run only for
            // the connector-class case.
            if (stored is SingleSearchData copied)
            {
                Assert.True(copied.CaseSensitive);
                Assert.Equal("Street", copied.SearchColumns.Single().Alias);
                Assert.Equal("town", copied.ResultsColumns.Single().ColumnName);
            }
        }

        [Fact]
        public void ASingleSearchIsUpdatedAndRemoved()
        {
            IDBConfigWriter writer = Utilities.GetWriterConfigConnector();
            // The same object is changed and passed back with its assigned SearchID. The second
            // call therefore updates the record instead of adding one, and a duplicate would make
            // the Single below fail.
            var search = writer.AddUpdateSingleSearch(new SingleSearchData { SearchID = -1, MapID = m_mapId, Name = "Streets", ConnectorClass = "Db, Db" });
            search.Name = "Roads";
            search.OrderByColumns = new[] { new SearchColumnData { ColumnName = "name" } };
            writer.AddUpdateSingleSearch(search);
            // Reset so that GetSearches returns the updated name and order-by column.
            ConfigurationManager.ResetSearches();

            var stored = (SingleSearchData)ConfigurationManager.GetSearches().Single();
            Assert.Equal("Roads", stored.Name);
            Assert.Equal("name", stored.OrderByColumns.Single().ColumnName);

            Assert.True(writer.RemoveSingleSearch(search.SearchID));
            // Reset again after the removal, before checking that no search is left.
            ConfigurationManager.ResetSearches();
            Assert.Empty(ConfigurationManager.GetSearches());
        }

        /// <summary>
        /// One connection of each kind, all with the same name, so the rename and type checks work
        /// the same for every case.
        /// </summary>
        public static IEnumerable<object[]> Connections()
        {
            yield return new object[] { new SQLServerConnection { Name = "gis", DataSource = "127.0.0.1", InitialCatalog = "gis", UserID = "u", Password = "p" } };
            yield return new object[] { new PostGisConnection { Name = "gis", DataSource = "127.0.0.1", Port = "5432", Database = "gis", UserID = "u", Password = "p" } };
            yield return new object[] { new SQLiteConnection { Name = "gis", DataSource = "/tmp/gis.db" } };
            yield return new object[] { new WebServiceConnection { Name = "gis", DataSource = "http://127.0.0.1/ws", UserID = "u", Password = "p" } };
        }

        [Theory]
        [MemberData(nameof(Connections))]
        public void AConnectionIsAddedUpdatedAndRemoved(DBConnectionBase connection)
        {
            // The returned id is stored on the connection. With the id set, the second call
            // updates the record and must return the same id.
            connection.ID = ConfigurationManager.AddUpdateConnectionString(connection);
            connection.Name = "gis2";
            Assert.Equal(connection.ID, ConfigurationManager.AddUpdateConnectionString(connection));

            DBConnectionBase stored = ConfigurationManager.GetConnectionStrings().Single();
            Assert.Equal(connection.GetType(), stored.GetType());
            Assert.Equal("gis2", stored.Name);
            // Comparing the built connection strings checks that the fields specific to each kind
            // survive the round trip.
            Assert.Equal(connection.ConnectionString, stored.ConnectionString);

            Assert.True(ConfigurationManager.RemoveConnectionString((int)connection.ID));
            Assert.Empty(ConfigurationManager.GetConnectionStrings());
        }

        [Fact]
        public void ProxyHostsAndCrsValuesAreAddedAndRemoved()
        {
            // AddProxy returns the host with its assigned id, which the lookup and the removal
            // use.
            AllowedHost host = ConfigurationManager.AddProxy("127.0.0.1");
            Assert.Equal(host.ID, ConfigurationManager.GetProxyConfiguration().AllowedHosts.Single().ID);
            Assert.True(ConfigurationManager.RemoveProxy(host.ID));
            // A second removal of the same id returns false, because nothing is left to remove.
            Assert.False(ConfigurationManager.RemoveProxy(host.ID));

            // The CRS is saved, changed (MaxY 4 becomes 40) and saved again under the id from the
            // first call. The lookup filters by that id, so other CRS rows in the store do not
            // matter.
            var crs = ConfigurationManager.AddUpdateCRSValues(new CRSValues { EPSGCode = 32630, Units = "m", MinX = 1, MinY = 2, MaxX = 3, MaxY = 4, ReverseAxis = true });
            crs.MaxY = 40;
            ConfigurationManager.AddUpdateCRSValues(crs);
            CRSValues stored = ConfigurationManager.GetCRSValues().Single(c => c.ID == crs.ID);
            Assert.Equal(32630, stored.EPSGCode);
            Assert.Equal(40, stored.MaxY);
            Assert.True(stored.ReverseAxis);
            Assert.True(ConfigurationManager.RemoveCRS(crs.ID));
            Assert.DoesNotContain(ConfigurationManager.GetCRSValues(), c => c.ID == crs.ID);
        }

        [Fact]
        public void IconsAndWatermarksAreAddedRenamedAndDeleted()
        {
            // AddIcon and AddWatermark return the new ids, which are used for the map update, the
            // renames and the deletes.
            int icon = ConfigurationManager.AddIcon(new ImageInfo("upload/pin.png", 16, 24, 0, 0, -1) { ImageName = "Pin" });
            int watermark = ConfigurationManager.AddWatermark(new ImageInfo("upload/logo.png", 100, 50, 0, 0, -1) { ImageName = "Logo" });
            // Points the map's marker icon and watermark at the new images, so the deletes below
            // run against rows that reference them.
            m_db.Insert("UPDATE Map SET MarkerIconID = @p0, WatermarkID = @p1, EnableWatermark = 1", icon, watermark);

            // UpdateIcon takes a name and two offsets; the first offset (8) is read back as
            // OffsetX.
            Assert.True(ConfigurationManager.UpdateIcon(icon, "Red pin", 8, 24));
            Assert.True(ConfigurationManager.UpdateWatermark(watermark, "Council logo"));
            ImageInfo storedIcon = ConfigurationManager.GetIcons().Single();
            Assert.Equal("Red pin", storedIcon.ImageName);
            Assert.Equal(8, storedIcon.OffsetX);
            Assert.Equal("Council logo", ConfigurationManager.GetWatermarks().Single().ImageName);

            Assert.True(ConfigurationManager.DeleteIcon(icon));
            Assert.True(ConfigurationManager.DeleteWatermark(watermark));
            Assert.Empty(ConfigurationManager.GetIcons());
            Assert.Empty(ConfigurationManager.GetWatermarks());
            // After the delete, the map's MarkerIconID reads back as null, so the reference to the
            // deleted icon has gone.
            Assert.Null(WriteDb.Scalar("SELECT MarkerIconID FROM Map WHERE MapName = 'main'"));
            // Updating an icon that no longer exists returns false.
            Assert.False(ConfigurationManager.UpdateIcon(icon, "gone", 0, 0));
        }

        [Fact]
        public void SettingsAddInsAndSearchConnectorsAreStoredOnce()
        {
            Assert.True(ConfigurationManager.UpdateAppSettings("UploadHandler.StorageRoot", "~/upload"));
            // The second write to the same key also returns true and replaces the value, as the
            // read below shows.
            Assert.True(ConfigurationManager.UpdateAppSettings("UploadHandler.StorageRoot", "~/files"));
            Assert.Equal("~/files", ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot"));

            // Called twice with the same name, but the add-in list holds it only once.
            ConfigurationManager.CheckAddIn("Measure");
            ConfigurationManager.CheckAddIn("Measure");
            Assert.Equal(new[] { "Measure" }, ConfigurationManager.GetAllAddIns().Select(a => a.AddInName));

            ConfigurationManager.CheckAddConnectorInfo("Db, Db", "DbConfig, Db");
            // The second call for the same connector class replaces its configuration class
            // instead of adding a row, so the count stays at 1.
            ConfigurationManager.CheckAddConnectorInfo("Db, Db", "DbConfig2, Db");
            Assert.Equal("DbConfig2, Db", WriteDb.Scalar("SELECT ConfigurationClass FROM SearchConnectors"));
            Assert.Equal(1, WriteDb.Count("SELECT COUNT(*) FROM SearchConnectors"));
        }
    }
}
