using System;
using System.IO;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Configuration.Write;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Root
{
    /// <summary>
    /// Jobs 19-22 and 28-34 of the admin page: the records maps share (reports, notice boards, local
    /// knowledge, templates, connections, proxy hosts, searches, settings, projections), through
    /// AdminPage's page methods and, where one shows them, the admin control.
    /// </summary>
    [Collection("Configuration database")]
    public class RecordJobsTests : IDisposable
    {
        private const string Spatial = "Host=127.0.0.1;Port=5433;Database=webmap_spatial;Username=webmap;Password=webmap";
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public RecordJobsTests()
        {
            ConfigurationManager.RefreshAppSettings();
            ConfigurationManager.ResetSearches();
            ConfigurationManager.ResetReports();
            ConfigurationManager.ResetAdminNoticeBoardData();
            ConfigurationManager.ResetTemplates();
            ConfigurationManager.ResetAdminTemplateData();
            ConfigurationManager.ResetAdminLocalKnowledgeData();
        }

        public void Dispose()
        {
            System.Web.HttpContext.Current = null;
            m_db.Dispose();
        }

        /// <summary>A connection to the configuration database itself, as the admin stores one.</summary>
        private static DBConnectionBase ConfigConnection()
        {
            var connection = new SQLiteConnection { ID = -1, Name = "config", DataSource = ConfigFile() };
            return AdminPage.AddUpdateSQLiteConnection((SQLiteConnection)connection);
        }

        private static PostGisConnection SpatialConnection()
        {
            return new PostGisConnection { ID = -1, Name = "spatial", DataSource = "127.0.0.1", Port = "5433", Database = "webmap_spatial", UserID = "webmap", Password = "webmap" };
        }

        private static string ConfigFile()
        {
            return Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "webMapLayersConfig.db");
        }

        [Fact]
        public void Job19_SavesAReportAndRefusesToRemoveOneAMapUses()
        {
            long connectionId = AdminPage.AddUpdatePostGisConnection(SpatialConnection()).ID;
            Assert.Contains("spatial_ref_sys", AdminPage.GetTablesForConnection("spatial"));
            Assert.Contains("srid", AdminPage.GetColumnsForTable("spatial", "spatial_ref_sys"));

            ReportItData report = AdminPage.AddUpdateReportIt(new ReportItData { reportId = -1, name = "Potholes", writeToDB = true, connectionStringId = (int)connectionId, tableName = "Problems",
                problemTypes = new[] { new ProblemTypeData { problemTypeId = -1, text = "Pothole" } } });
            Assert.True(report.reportId > 0);
            AdminKit.NewMap("j19 map");
            m_db.Insert("UPDATE Map SET ReportID = @p0 WHERE MapName = 'j19 map'", report.reportId);

            var refused = AdminPage.RemoveReportIt(report.reportId);
            Assert.False(refused.Success);
            Assert.Equal(new[] { "j19 map" }, refused.UsedByMaps);

            m_db.Insert("UPDATE Map SET ReportID = NULL");
            Assert.True(AdminPage.RemoveReportIt(report.reportId).Success);
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM ReportIt"));
        }

        [Fact]
        public void Job20_ManagesNoticeBoardsWithTheirColumnsNoticesAndLayers()
        {
            NoticeBoardData board = AdminPage.AddUpdateNoticeBoard(new NoticeBoardData { NoticeBoardID = -1, Name = "Events", EpsgCode = 27700 });
            Assert.True(board.NoticeBoardID > 0);
            NoticeBoardColumnData column = AdminPage.AddUpdateNoticeBoardColumn(new NoticeBoardColumnData { NoticeBoardColumnID = -1, NoticeBoardID = board.NoticeBoardID, ColumnOrder = 1 });
            NoticeBoardNoticeData notice = AdminPage.AddUpdateNoticeBoardNotice(new NoticeBoardNoticeData { NoticeBoardNoticeID = -1, NoticeBoardColumnID = column.NoticeBoardColumnID, Title = "Fairs", NoticeOrder = 1 });
            NoticeBoardLayerData layer = AdminPage.AddUpdateNoticeBoardLayer(new NoticeBoardLayerData { NoticeBoardLayerID = -1, NoticeBoardNoticeID = notice.NoticeBoardNoticeID, OverlayName = "parks", Radius = 500, MaxResults = 5 });
            Assert.True(layer.NoticeBoardLayerID > 0);
            Assert.Equal("Events", ConfigurationManager.GetAdminNoticeBoardData().Single().Name);

            Assert.True(AdminPage.RemoveNoticeBoardLayer(layer.NoticeBoardLayerID));
            Assert.True(AdminPage.RemoveNoticeBoardNotice(notice.NoticeBoardNoticeID));
            Assert.True(AdminPage.RemoveNoticeBoardColumn(column.NoticeBoardColumnID));
            Assert.True(AdminPage.RemoveNoticeBoard(board.NoticeBoardID));
            Assert.Empty(ConfigurationManager.GetAdminNoticeBoardData());
            Assert.False(AdminPage.RemoveNoticeBoard(board.NoticeBoardID));
        }

        [Fact]
        public void Job21_ManagesLocalKnowledgeSetUps()
        {
            TemplateData template = AdminPage.AddUpdateTemplate(new TemplateData { TemplateId = -1, TemplateName = "Full", TemplateHtml = "<p>{NAME}</p>" });
            object saved = AdminPage.AddUpdateLocalKnowledge(-1, "Near me", "town.swd", template.TemplateId, template.TemplateId, template.TemplateId,
                new[] { new LayerTemplateData { layerTemplateId = -1, overlayName = "schools", fullTemplateId = template.TemplateId, summaryTemplateId = template.TemplateId, nothingFoundTemplateId = template.TemplateId, iconId = -1 } });
            int id = AdminKit.Get<int>(saved, "localKid");
            Assert.Equal("schools", AdminKit.Get<LayerTemplateData[]>(saved, "layerTemplates").Single().overlayName);
            Assert.False(AdminPage.CheckIfLocalKnowledgeIsInUse(id));

            AdminKit.NewMap("j21 map");
            m_db.Insert("UPDATE Map SET LocalKnowledgeID = @p0", id);
            Assert.True(AdminPage.CheckIfLocalKnowledgeIsInUse(id));
            m_db.Insert("UPDATE Map SET LocalKnowledgeID = NULL");

            Assert.True(AdminPage.RemoveLocalKnowledge(id));
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM LocalKnowledge"));
        }

        [Fact]
        public void Job22_ManagesTemplates()
        {
            TemplateData template = AdminPage.AddUpdateTemplate(new TemplateData { TemplateId = -1, TemplateName = "Summary", TemplateHtml = "<b>{NAME}</b>" });
            template.TemplateHtml = "<i>{NAME}</i>";
            AdminPage.AddUpdateTemplate(template);

            Assert.Equal("<i>{NAME}</i>", AdminPage.GetTemplates().Single(t => t.TemplateId == template.TemplateId).TemplateHtml);
            Assert.DoesNotContain(AdminPage.RemoveTemplate(template.TemplateId), t => t.TemplateId == template.TemplateId);
        }

        [Fact]
        public void Job28_StoresTestsAndRemovesConnections()
        {
            DBConnectionBase sqlite = ConfigConnection();
            Assert.True(sqlite.ID > 0);
            Assert.True(AdminPage.TestSQLiteDBConnection(new SQLiteConnection { Name = "config", DataSource = ConfigFile() }));
            var postgis = SpatialConnection();
            Assert.True(AdminPage.TestPostGisDBConnection(postgis));
            Assert.True(AdminPage.AddUpdatePostGisConnection(postgis).ID > 0);
            Assert.False(AdminPage.TestPostGisDBConnection(new PostGisConnection { Name = "bad", DataSource = "127.0.0.1", Port = "5433", Database = "none", UserID = "webmap", Password = "wrong" }));
            Assert.Contains("spatial", AdminPage.RefreshConnectionsControl("connections", "ph"));

            Assert.True(AdminPage.RemoveDatabaseConnection((int)sqlite.ID));
            Assert.Equal(new[] { "spatial" }, ConfigurationManager.GetConnectionStrings().Select(c => c.Name));
        }

        [Fact]
        public void Job29_AddsAndRemovesProxyHosts()
        {
            AllowedHost host = AdminPage.AddProxy("127.0.0.1:8095");
            Assert.Contains(ConfigurationManager.GetProxyConfiguration().AllowedHosts, h => h.Host == "127.0.0.1:8095");
            Assert.Equal(host.ID, AdminPage.RemoveProxy(host.ID));
            Assert.Equal(-1, AdminPage.RemoveProxy(host.ID));
        }

        [Fact]
        public void Job30_ConfiguresAConnectorSearch()
        {
            const string Connector = "Talbenor.Web.UI.GazetteerControl.PostGISSingleSearch, Talbenor.Web.UI";
            m_db.Insert("INSERT INTO ConnectionStrings (Name, ConnectionType, ProviderName, ConnectionString) VALUES ('spatial', 4, 'Npgsql', @p0)", Spatial);
            long mapId = AdminKit.NewMap("j30 map");
            Assert.Contains("spatial_ref_sys", AdminPage.GetTables(Connector, "spatial"));
            Assert.Contains("srid", AdminPage.GetColumns(Connector, "spatial", "spatial_ref_sys"));

            SingleSearchData search = AdminPage.AddUpdateSingleSearch(new SingleSearchData { SearchID = -1, MapID = (int)mapId, Name = "Places", ConnectorClass = Connector,
                ConnectionStringId = (int)(long)WriteDb.Scalar("SELECT ConnectionStringID FROM ConnectionStrings"), TableName = "public.spatial_ref_sys", ResultsColumn = "auth_name",
                SearchColumns = new[] { new SearchColumnData { ColumnName = "auth_name" } } });
            Assert.True(search.SearchID > 0);
            Assert.Equal("Places", ConfigurationManager.GetSearchesForMapName("j30 map").Single().Name);

            Assert.True(AdminPage.RemoveSingleSearch(search.SearchID));
            Assert.Empty(ConfigurationManager.GetSearchesForMapName("j30 map"));
            Assert.ThrowsAny<Exception>(() => AdminPage.GetTables("System.String, mscorlib", "spatial"));
        }

        [Theory]
        [InlineData("OSPlaces")]
        [InlineData("OSOpenNames")]
        public void Job31_ConfiguresOrdnanceSurveySearches(string type)
        {
            long mapId = AdminKit.NewMap("j31 " + type);
            OSSearchData added = AdminPage.AddUpdateOSSearch(true, -1, type, "OS", (int)mapId, -1, -1, -1, "N", "E", "ADDRESS", "os-key", -1, "", ", ");
            Assert.True(added.SearchID > 0);
            OSSearchData updated = AdminPage.AddUpdateOSSearch(false, added.SearchID, type, "OS renamed", (int)mapId, -1, -1, -1, "N", "E", "ADDRESS", "os-key-2", -1, "", ", ");
            Assert.Equal("os-key-2", updated.ApiKey);
            Assert.Equal("OS renamed", ConfigurationManager.GetSearchesForMapName("j31 " + type).Single().Name);

            Assert.True(type == "OSPlaces" ? AdminPage.RemoveOSPlaces(added.SearchID) : AdminPage.RemoveOSSearch(added.SearchID));
            Assert.Empty(ConfigurationManager.GetSearchesForMapName("j31 " + type));
            Assert.ThrowsAny<Exception>(() => AdminPage.AddUpdateOSSearch(true, -1, "Other", "OS", (int)mapId, -1, -1, -1, "N", "E", "A", "k", -1, "", ""));
        }

        [Fact]
        public void Job32_ListsSearchesAndCopiesOneToAnotherMap()
        {
            long from = AdminKit.NewMap("j32 from");
            long to = AdminKit.NewMap("j32 to");
            OSSearchData search = AdminPage.AddUpdateOSSearch(true, -1, "OSPlaces", "OS", (int)from, -1, -1, -1, "N", "E", "ADDRESS", "os-key", -1, "", ", ");

            var listed = AdminPage.GetSearchData().Single();
            Assert.Equal("j32 from", listed.mapName);
            SearchDataBase copy = AdminPage.CopySearch(listed.searchId, (int)to, listed.searchClass);

            Assert.NotEqual(search.SearchID, copy.SearchID);
            Assert.Equal("OS", ConfigurationManager.GetSearchesForMapName("j32 to").Single().Name);
        }

        [Fact]
        public void Job33_ShowsAndUpdatesApplicationSettings()
        {
            AdminKit.Request();
            var control = AdminKit.Build(new ApplicationSettingsControl(), "appSettings");
            AdminKit.Children(control);
            Assert.Contains("key:\"UploadHandler.StorageRoot\"", control.GetConfig().Replace(" ", ""));

            Assert.True(AdminPage.UpdateAppSetting("UploadHandler.StorageRoot", "~/Files/"));
            Assert.Equal("~/Files/", ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot"));
        }

        [Fact]
        public void Job34_ManagesCoordinateReferenceSystems()
        {
            CRSValues crs = AdminPage.AddUpdateCRSValues(new CRSValues { ID = -1, EPSGCode = 32630, Units = "m", MinX = 166021, MinY = 0, MaxX = 833978, MaxY = 9329005 });
            Assert.True(crs.ID > 0);
            AdminKit.Request();
            var control = AdminKit.Build(new ManageCRSControl(), "crs");
            AdminKit.Children(control);
            Assert.Contains("\"EPSGCode\":32630", control.GetConfig());

            Assert.True(AdminPage.RemoveCRS(crs.ID));
            Assert.DoesNotContain(ConfigurationManager.GetCRSValues(), c => c.ID == crs.ID);
        }
    }
}
