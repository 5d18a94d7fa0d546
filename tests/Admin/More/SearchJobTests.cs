/*
 * Checks the searches admin for one map over a throwaway configuration database. The constructor
 * adds the map searchmap, stores a PostGIS connection named gazetteer, resets the cached searches
 * and makes a request current. Dispose drops the database and resets the cache again, so no search
 * reaches the next test. Config hosts a SearchesDialog in a given mode and returns its control's
 * config, which AdminHost.Config reads as a JavaScript object.
 */
using System;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.Dialogs;
using Talbenor.Web.UI.Controls.Admin.Searches;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.More
{
    /// <summary>
    /// Searches of the map being edited: the searches dialog in each mode, the
    /// connector lookups, and the searches saved, copied and removed through AdminPage.
    /// </summary>
    [Collection("Configuration database")]
    public class SearchJobTests : IDisposable
    {
        /// <summary>
        /// The port comes from TALBENOR_PG_PORT and defaults to 5433 when the variable is unset.
        /// </summary>
        private static readonly string PostGis = "Host=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("TALBENOR_PG_PORT") ?? "5433") +
            ";Database=webmap_spatial;Username=webmap;Password=webmap";

        private readonly ConfigDatabase m_db = new ConfigDatabase();
        private readonly int m_mapId;

        public SearchJobTests()
        {
            // AddMap returns a long. The cast lets the id be compared with the int map ids in the
            // configs below.
            m_mapId = (int)m_db.AddMap("searchmap", true);
            // The tests below refer to this connection by its name and as ConnectionStringId 1.
            m_db.Insert("INSERT INTO ConnectionStrings (Name, ConnectionType, ProviderName, ConnectionString) VALUES ('gazetteer', 4, 'Npgsql', @p0)", PostGis);
            ConfigurationManager.ResetSearches();
            AdminHost.NewRequest();
        }

        public void Dispose()
        {
            m_db.Dispose();
            ConfigurationManager.ResetSearches();
        }

        private static string Config(ConfigureSearchesControl.ControlState mode)
        {
            // The mode becomes part of the ID; for example, Edit gives "searchesEdit".
            SearchesDialog dialog = AdminHost.Load(new SearchesDialog { ID = "searches" + mode, Mode = mode });
            return dialog.AdminControl.GetConfig();
        }

        [Fact]
        public void SearchAddedInTheDialogIsEditedCopiedAndRemoved()
        {
            string add = Config(ConfigureSearchesControl.ControlState.Add);
            // In add mode, the config carries the map id, an unsaved search with SearchID -1 and
            // addMode set to true.
            Assert.Equal(m_mapId + "|-1|true", AdminHost.Config(add, "cfg.mapId + '|' + cfg.search.SearchID + '|' + cfg.addMode"));
            Assert.Equal("gazetteer", AdminHost.Config(add, "cfg.connections[0].name"));
            Assert.Contains("OSPlaces", AdminHost.Config(add, "cfg.connectors.map(function (c) { return c.value; }).join()"));

            // Connectors are named to AdminPage by type name plus assembly, in the form
            // "Namespace.Type,Talbenor.Web.UI".
            string connector = typeof(Talbenor.Web.UI.GazetteerControl.PostGISSingleSearch).FullName + ",Talbenor.Web.UI";
            // spatial_ref_sys is a PostGIS system table, so it exists without any setup.
            Assert.Contains("spatial_ref_sys", AdminPage.GetTables(connector, "gazetteer"));
            Assert.Contains("srid", AdminPage.GetColumns(connector, "gazetteer", "spatial_ref_sys"));

            SingleSearchData saved = AdminPage.AddUpdateSingleSearch(new SingleSearchData
            {
                SearchID = -1, MapID = m_mapId, Name = "Streets", ConnectorClass = connector, ConnectionStringId = 1, TableName = "streets",
                EastingColumn = "x", NorthingColumn = "y", ResultsColumn = "name", ProjectionId = 1, IconId = -1, ZoomResolutionId = -1, ZoomScaleId = -1,
                SearchColumns = new[] { new SearchColumnData { ColumnName = "name", Alias = "Street" } },
                ResultsColumns = new SearchColumnData[0], OrderByColumns = new SearchColumnData[0]
            });
            Assert.True(saved.SearchID > 0);

            string edit = Config(ConfigureSearchesControl.ControlState.Edit);
            Assert.Equal("Streets|streets|Street", AdminHost.Config(edit, "cfg.searches[0].Name + '|' + cfg.searches[0].TableName + '|' + cfg.searches[0].SearchColumns[0].Alias"));
            Assert.Equal("Streets", AdminHost.Config(Config(ConfigureSearchesControl.ControlState.ManageSingle), "cfg.search.Name"));

            int other = (int)m_db.AddMap("othermap");
            SearchDataBase copy = AdminPage.CopySearch(saved.SearchID, other, connector);
            // After the copy, GetSearchData lists "Streets" once for each map, so the map names
            // are sorted before they are compared.
            Assert.Equal(new[] { "othermap", "searchmap" }, AdminPage.GetSearchData().Where(s => s.searchName == "Streets").Select(s => s.mapName).OrderBy(n => n));

            Assert.True(AdminPage.RemoveSingleSearch(saved.SearchID));
            Assert.True(AdminPage.RemoveSingleSearch(copy.SearchID));
            // Once every search is removed, GetSearchData returns null rather than an empty list.
            Assert.Null(AdminPage.GetSearchData());
        }

        [Theory]
        [InlineData("OSPlaces")]
        [InlineData("OSOpenNames")]
        public void OrdnanceSurveySearchIsAddedUpdatedAndRemoved(string type)
        {
            // The first call adds a search (true, with id -1). The second call updates that same
            // search by its returned id, so a single search remains, carrying the new name.
            var added = AdminPage.AddUpdateOSSearch(true, -1, type, "Places", m_mapId, -1, -1, -1, "GEOMETRY_Y", "GEOMETRY_X", "NAME1", "key", 1, "", ", ");
            var updated = AdminPage.AddUpdateOSSearch(false, added.SearchID, type, "Places near", m_mapId, -1, -1, -1, "GEOMETRY_Y", "GEOMETRY_X", "NAME1", "key2", 1, "", ", ");
            Assert.Equal("Places near", AdminPage.GetSearchData().Single().searchName);

            // OSPlaces searches are removed through RemoveOSPlaces; the other type goes through
            // RemoveOSSearch.
            Assert.True(type == "OSPlaces" ? AdminPage.RemoveOSPlaces(updated.SearchID) : AdminPage.RemoveOSSearch(updated.SearchID));
            Assert.Null(AdminPage.GetSearchData());
            // A type other than those two is refused with an exception.
            Assert.ThrowsAny<Exception>(() => AdminPage.AddUpdateOSSearch(true, -1, "Bing", "x", m_mapId, -1, -1, -1, "", "", "", "", 1, "", ""));
        }

        [Fact]
        public void ManagingTheSingleSearchOfAMapWithoutSearchesShowsAnEmptyOne()
        {
            // With no searches saved, ManageSingle mode hands over an empty search: its SearchID
            // is -1, but it is already tied to this map.
            Assert.Equal("-1|" + m_mapId, AdminHost.Config(Config(ConfigureSearchesControl.ControlState.ManageSingle), "cfg.search.SearchID + '|' + cfg.search.MapID"));
        }
    }
}
