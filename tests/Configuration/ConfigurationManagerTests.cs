/*
 * Writes rows straight into a fresh configuration database and reads them back through
 * ConfigurationManager. The reads cover maps, overlays, styles, templates, searches, notice
 * boards, local knowledge, reports and app settings. Each test gets its own ConfigDatabase and
 * disposes it afterwards. The collection attribute keeps these tests from running alongside others
 * that repoint |DataDirectory|. Because the manager's caches are process-wide, tests read through
 * Reset methods, or call one first, so they see this database; the caching tests show Get keeps
 * returning the stale copy until Reset.
 */
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.Exceptions;
using Talbenor.Configuration.Reporting;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration
{
    /// <summary>
    /// What the jobs read back through ConfigurationManager from rows stored in the configuration database.
    /// Each test has a new database; names are unique per test because the manager's caches are process-wide.
    /// </summary>
    [Collection("Configuration database")]
    public class ConfigurationManagerTests : System.IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so this builds a new database per
        /// test.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        [Fact]
        public void MapIsReadWithItsOverlaysInLayerOrder()
        {
            // Overlays go into different tables with OverlayIndex 2, 1 and 3, and come back as
            // Base, Roads, Aerial, so the order follows that index across tables.
            long mapId = m_db.AddMap("layers");
            // Two rows in one INSERT, both bound to the same @p0.
            m_db.Insert("INSERT INTO Resolutions (MapID, Resolution, ResolutionIndex) VALUES (@p0, 10, 0), (@p0, 5, 1)", mapId);
            long wms = m_db.Insert("INSERT INTO WMSOverlays (MapID, OverlayIndex, Name, Layers, ProjectionID, ImageFormatID, TransitionEffectID) VALUES (@p0, 2, 'Roads', 'a,b', 1, 1, 2)", mapId);
            // The URL row points at the WMS row by its rowid with LayerType 'wms', which is why
            // that insert's id is kept.
            m_db.Insert("INSERT INTO LayerUrls (LayerType, LayerID, Url, UrlIndex) VALUES ('wms', @p0, 'http://127.0.0.1/wms', 0)", wms);
            m_db.Insert("INSERT INTO TileCacheOverlays (MapID, OverlayIndex, Name, Layer) VALUES (@p0, 1, 'Base', 'base')", mapId);
            m_db.Insert("INSERT INTO BingOverlay (MapID, OverlayIndex, Name, BingOverlayTypeID) VALUES (@p0, 3, 'Aerial', 2)", mapId);
            // This row is read into AdditionalOverlays, not Overlays.
            m_db.Insert("INSERT INTO MapAdditionalGeognoSISLayers (MapID, Name, Path) VALUES (@p0, 'Extra', 'c:/extra.swd')", mapId);

            // Reset rather than Get, so a map cached earlier under the same name is not returned.
            MapConfiguration map = ConfigurationManager.ResetMapConfiguration("layers");

            Assert.Equal(new[] { "Base", "Roads", "Aerial" }, map.Overlays.Select(o => o.Name));
            WMSOverlay roads = Assert.IsType<WMSOverlay>(map.Overlays[1]);
            // The comma-separated Layers column is split into separate layer names.
            Assert.Equal(new[] { "a", "b" }, roads.Layers);
            Assert.Equal("http://127.0.0.1/wms", roads.BaseUrl.Single().GetFullUrl());
            Assert.Equal("EPSG:27700", roads.Projection);
            Assert.Equal("image/png", roads.ImageFormat);
            Assert.Equal("Aerial", ((Bing)map.Overlays[2]).Type);
            Assert.IsType<AdditionalGeognoSIS8FileLayer>(map.AdditionalOverlays.Single());
            // Stored as 10 at index 0 and 5 at index 1, the resolutions read back as 5 then 10.
            Assert.Equal(new double[] { 5, 10 }, map.Resolutions);
            // AddMap stores ProjectionID 1 and DisplayProjectionID 2; the map gives bare codes
            // here, while the overlay's Projection above carries the 'EPSG:' prefix.
            Assert.Equal("27700", map.Projection);
            Assert.Equal("4326", map.DisplayProjection);
            Assert.Equal((int)mapId, map.MapID);
        }

        [Fact]
        public void MapIsCachedUntilReset()
        {
            m_db.AddMap("cached");
            Assert.Equal("cached description", ConfigurationManager.ResetMapConfiguration("cached").Description);
            // Insert also runs non-insert SQL, and its rowid is ignored here. The change reaches
            // only the database, so Get keeps the cached description until the next Reset reloads
            // the map.
            m_db.Insert("UPDATE Map SET Description = 'changed' WHERE MapName = 'cached'");
            Assert.Equal("cached description", ConfigurationManager.GetMapConfiguration("cached").Description);
            Assert.Equal("changed", ConfigurationManager.ResetMapConfiguration("cached").Description);
        }

        [Fact]
        public void EmptyNameMeansTheDefaultMap()
        {
            m_db.AddMap("other");
            // The flagged map is chosen as default even though 'other' was added first, and a null
            // name resolves to it.
            m_db.AddMap("main", true);
            Assert.Equal("main", ConfigurationManager.GetDefaultMapName());
            Assert.Equal("main", ConfigurationManager.ResetMapConfiguration(null).Name);
        }

        [Fact]
        public void UnknownMapThrowsMapNotFound()
        {
            m_db.AddMap("known");
            // With maps present but not this name, the exception carries the requested name; the
            // embeddable lookup throws the same type.
            MapNotFoundException e = Assert.Throws<MapNotFoundException>(() => ConfigurationManager.GetMapConfiguration("unknown"));
            Assert.Equal("unknown", e.MapName);
            Assert.Throws<MapNotFoundException>(() => ConfigurationManager.GetEmbeddableMapConfiguration("unknown"));
        }

        [Fact]
        public void NoMapsThrowsNoMaps()
        {
            // With no Map rows the default name is null, and both lookups throw NoMapsException
            // instead of MapNotFoundException.
            Assert.Null(ConfigurationManager.GetDefaultMapName());
            Assert.Throws<NoMapsException>(() => ConfigurationManager.GetMapConfiguration("any"));
            Assert.Throws<NoMapsException>(() => ConfigurationManager.GetEmbeddableMapConfiguration("any"));
        }

        [Fact]
        public void StylesAndIconsOfAMap()
        {
            long mapId = m_db.AddMap("styled");
            // The icon is 20 by 30 with offsets 10 and 30; only its height is checked at the end,
            // through GetIcons.
            long iconId = m_db.Insert("INSERT INTO Icons (Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY) VALUES ('Pin', 'pin.png', 20, 30, 10, 30)");
            long styleMap = m_db.Insert("INSERT INTO StyleMaps (Name) VALUES ('styled')");
            // The map is linked after the fact, because the style map and the icon need their ids
            // first.
            m_db.Insert("UPDATE Map SET StyleMapID = @p0, EmbeddableMapIconID = @p1 WHERE MapID = @p2", styleMap, iconId, mapId);
            // The lookup below reads Intent 0 and StyleType 0 as drawing and layer, and
            // LineDashStyleID 3 as 'dash'.
            m_db.Insert("INSERT INTO Styles (StyleMapID, Intent, StyleType, LineColour, FillColour, LineDashStyleID, IconID) VALUES (@p0, 0, 0, '#ff0000', '#00ff00', 3, @p1)", styleMap, iconId);

            DefaultStyleSettings style = ConfigurationManager.GetAllStylesByMapNameAndIntent("styled", IntentTypeEnum.drawing, StyleTypeEnum.layer);
            Assert.Equal("#ff0000", style.LineColour);
            Assert.Equal("dash", style.LineStyle.name);
            Assert.Equal("pin.png", style.PointStyle.FileName);
            // No style row has the highlight intent, and that case throws NoMapsException rather
            // than returning null.
            Assert.Throws<NoMapsException>(() => ConfigurationManager.GetAllStylesByMapNameAndIntent("styled", IntentTypeEnum.highlight, StyleTypeEnum.layer));

            // The same style row also shows in the map's drawing styles under the 'default'
            // intent, as the polygon fillColor.
            Assert.Equal("#00ff00", ConfigurationManager.ResetMapConfiguration("styled").DrawingStyles.GetIntent("default").DrawingStyles["polygon"].Properties["fillColor"]);
            Assert.Equal("Pin", ConfigurationManager.GetEmbeddableMapConfiguration("styled").ImageName);
            Assert.Equal(30, ConfigurationManager.GetIcons().Single().Height);
        }

        [Fact]
        public void TemplatesAreCachedUntilReset()
        {
            // Cleared first so templates cached by earlier tests are not counted.
            ConfigurationManager.ResetTemplates();
            m_db.Insert("INSERT INTO Templates (TemplateName, TemplateHtml) VALUES ('one', '<b>1</b>')");
            Assert.Equal("<b>1</b>", ConfigurationManager.GetTemplates().Templates["one"]);
            m_db.Insert("INSERT INTO Templates (TemplateName, TemplateHtml) VALUES ('two', '<b>2</b>')");
            // The second template is in the database but stays out of the cache until
            // ResetTemplates.
            Assert.False(ConfigurationManager.GetTemplates().Templates.ContainsKey("two"));
            ConfigurationManager.ResetTemplates();
            Assert.True(ConfigurationManager.GetTemplates().Templates.ContainsKey("two"));
            // The admin template reload sees both rows.
            Assert.Equal(2, ConfigurationManager.ResetAdminTemplateData().Length);
        }

        [Fact]
        public void SearchesOfAMap()
        {
            // Drops searches cached by earlier tests before any rows are added.
            ConfigurationManager.ResetSearches();
            long mapId = m_db.AddMap("searched");
            long search = m_db.Insert("INSERT INTO SingleSearches (MapID, Name, ConnectorClass, TableName, ProjectionID) VALUES (@p0, 'Streets', 'Talbenor.Search, X', 'streets', 1)", mapId);
            // ColumnType picks the list: 'search' rows go to SearchColumns and 'results' rows go
            // to ResultsColumns.
            m_db.Insert("INSERT INTO SingleSearchColumns (SearchID, ColumnName, Alias, ColumnType) VALUES (@p0, 'name', 'Name', 'search'), (@p0, 'ward', 'Ward', 'results')", search);
            m_db.Insert("INSERT INTO OSPlacesSearches (MapID, Name, ApiKey) VALUES (@p0, 'Addresses', 'key')", mapId);

            SearchDataBase[] searches = ConfigurationManager.GetSearchesForMapName("searched");
            SingleSearchData streets = Assert.IsType<SingleSearchData>(searches.Single(s => s.Name == "Streets"));
            Assert.Equal("name", streets.SearchColumns.Single().ColumnName);
            Assert.Equal("Ward", streets.ResultsColumns.Single().Alias);
            // The OS Places row has no connector column, yet reads back with the connector class
            // 'OSPlaces'.
            Assert.Equal("OSPlaces", searches.Single(s => s.Name == "Addresses").ConnectorClass);

            // The same rows in quick-search form: ProjectionID 1 gives EPSG:27700, and the API key
            // appears in the OS Places search's JSON.
            SingleSearchConfigurationBase[] quick = ConfigurationManager.GetSearchesForMap("searched");
            Assert.Equal("EPSG:27700", quick.Single(s => s.Name == "Streets").Projection);
            Assert.Contains("\"key\"", quick.Single(s => s.Name == "Addresses").GetJSON());
        }

        [Fact]
        public void NoticeBoardWithColumnsNoticesAndLayers()
        {
            // Reset before inserting, so the admin list read later holds only this board.
            ConfigurationManager.ResetAdminNoticeBoardData();
            long template = m_db.Insert("INSERT INTO Templates (TemplateName, TemplateHtml) VALUES ('bins', '<p>bins</p>')");
            long board = m_db.Insert("INSERT INTO NoticeBoards (Name, EpsgCode) VALUES ('town', 27700)");
            long column = m_db.Insert("INSERT INTO NoticeBoardColumns (NoticeBoardID, Title) VALUES (@p0, 'Left')", board);
            // The notice links to its column and to a template by id; the notice then exposes the
            // template's name.
            long notice = m_db.Insert("INSERT INTO NoticeBoardNotices (NoticeBoardColumnID, Title, TemplateID) VALUES (@p0, 'Bin day', @p1)", column, template);
            m_db.Insert("INSERT INTO NoticeBoardLayers (NoticeBoardNoticeID, OverlayName, Radius, MaxResults) VALUES (@p0, 'Bins', 500, 3)", notice);

            NoticeBoard.NoticeBoardConfiguration config = ConfigurationManager.GetNoticeBoardConfiguration("town");
            NoticeBoard.NoticeBoardNotice read = config.Columns.Single().Notices.Single();
            Assert.Equal("Bin day", read.Title);
            Assert.Equal("bins", read.TemplateName);
            Assert.Equal(500, read.Layers.Single().Radius);
            // Templates used by the notices are gathered onto the board configuration, keyed by
            // name.
            Assert.Equal("<p>bins</p>", config.Templates["bins"]);
            Assert.Equal(27700, config.epsgCode);
            Assert.Equal("Bins", ConfigurationManager.GetAdminNoticeBoardData().Single().Columns.Single().Notices.Single().Layers.Single().OverlayName);
            // An unknown board gives null, where an unknown map throws.
            Assert.Null(ConfigurationManager.GetNoticeBoardConfiguration("nowhere"));
        }

        [Fact]
        public void LocalKnowledgeWithLayerTemplatesAndIcons()
        {
            // Cleared first to drop local knowledge cached by earlier tests.
            ConfigurationManager.ResetLocalKnowledge();
            long full = m_db.Insert("INSERT INTO Templates (TemplateName, TemplateHtml) VALUES ('full', '<div>full</div>')");
            long icon = m_db.Insert("INSERT INTO Icons (Name, IconFile) VALUES ('School', 'school.png')");
            long lk = m_db.Insert("INSERT INTO LocalKnowledge (Name, SwdPath, FullTemplateID) VALUES ('Nearby', 'c:/lk.swd', @p0)", full);
            m_db.Insert("INSERT INTO LocalKnowledgeLayerTemplates (LocalKnowledgeID, OverlayName, IconID, FullTemplateID) VALUES (@p0, 'Schools', @p1, @p2)", lk, icon, full);
            // Layer templates are reset per local knowledge id, separately from
            // ResetLocalKnowledge.
            ConfigurationManager.ResetLocalKnowledgeLayerTemplates((int)lk);

            LocalKnowledge read = ConfigurationManager.GetLocalKnowledgeConfiguration((int)lk);
            Assert.Equal("<div>full</div>", read.Templates["full"]);
            // Icons are keyed by the layer template's OverlayName, not by the icon's Name.
            Assert.Equal("school.png", read.Icons["Schools"].FileName);
            Assert.Equal((int)full, ConfigurationManager.GetLocalKnowledgeLayerTemplates((int)lk).Single().fullTemplateId);
        }

        [Fact]
        public void ReportConfigurationWithProblemTypesAndLoggingDatabase()
        {
            // The report refers to this connection row by id, and its connection string is what
            // DBDetails later exposes.
            long connection = m_db.Insert("INSERT INTO ConnectionStrings (Name, ConnectionType, ProviderName, ConnectionString) VALUES ('log', 5, 'System.Data.SQLite', 'Data Source=/tmp/log.db')");
            long report = m_db.Insert("INSERT INTO ReportIt (Name, SendEmail, SiteEmail, WriteToDB, ConnectionStringID, TableName) VALUES ('potholes', 1, 'roads@127.0.0.1', 1, @p0, 'problems')", connection);
            m_db.Insert("INSERT INTO ReportItProblemTypes (ReportID, Text, ContactEmail) VALUES (@p0, 'Pothole', 'holes@127.0.0.1'), (@p0, 'Lamp out', 'lamps@127.0.0.1')", report);
            // Reset after the inserts, so the next read loads this database's report rows.
            ConfigurationManager.ResetReports();

            Problems problems = ConfigurationManager.GetReportConfiguration("potholes");
            // Problem types come back as the collection's items, in the order they were inserted.
            Assert.Equal(new[] { "Pothole", "Lamp out" }, problems.Select(p => p.ProblemType));
            Assert.True(problems.SendEmail);
            // WriteToDB set to 1 with a linked connection gives CanLogDatabase true.
            Assert.True(problems.CanLogDatabase);
            Assert.Equal("problems", problems.DBDetails.TableName);
            Assert.Contains("/tmp/log.db", problems.DBDetails.ConnectionString);
            // An unknown report name gives an empty collection, not null or an exception.
            Assert.Empty(ConfigurationManager.GetReportConfiguration("none"));
        }
        [Fact]
        public void GeneralSettingsListsOfAMap()
        {
            long mapId = m_db.AddMap("settings");
            // GetResolutions maps the value's text, '2.5', to the row id.
            long resolution = m_db.Insert("INSERT INTO Resolutions (MapID, Resolution) VALUES (@p0, 2.5)", mapId);
            // Visible 0 reads back as false on the control.
            m_db.Insert("INSERT INTO MapControls (MapID, ControlID, Visible) VALUES (@p0, 'printMenuItem', 0)", mapId);
            long addIn = m_db.Insert("INSERT INTO AddIns (AddInName) VALUES ('Talbenor.Extra')");
            m_db.Insert("INSERT INTO MapAddIns (MapID, AddInID, Allowed) VALUES (@p0, @p1, 0)", mapId, addIn);
            // With content and a width set, the front page reads back as shown, with the content
            // as its template string.
            m_db.Insert("UPDATE Map SET FrontPageContent = '<h1>Hi</h1>', FrontPageWidth = 400 WHERE MapID = @p0", mapId);

            Assert.Equal((int)resolution, ConfigurationManager.GetResolutions("settings")["2.5"]);
            MapControl print = ConfigurationManager.GetControls("settings").Single();
            Assert.Equal("printMenuItem", print.ControlID);
            Assert.False(print.Visible);
            AddIn extra = ConfigurationManager.GetAddIns("settings").Single();
            Assert.Equal("Talbenor.Extra", extra.Name);
            Assert.False(extra.Allowed);
            FrontPage front = ConfigurationManager.GetMapFrontPage("settings");
            Assert.True(front.Show);
            Assert.Equal("<h1>Hi</h1>", front.Template.TemplateString);
            Assert.Equal(400, front.Width);
        }
        [Fact]
        public void EveryKindOfOverlayIsRead()
        {
            // Each overlay table gets one minimal row whose OverlayIndex is its position in the
            // list, so the types must come back in that same order.
            long mapId = m_db.AddMap("kinds");
            string[] tables = { "WMSOverlays", "WMSFromCapabilitiesOverlays", "WFSOverlays", "TileCacheOverlays", "XYZOverlays", "OSMOverlays",
                                "GeognoSIS8Overlays", "TileServiceOverlays", "WMTSOverlays", "BingOverlay", "GoogleOverlays" };
            for (int i = 0; i < tables.Length; i++)
            {
                m_db.Insert("INSERT INTO " + tables[i] + " (MapID, OverlayIndex, Name) VALUES (@p0, @p1, @p2)", mapId, i, tables[i]);
            }
            // BaseLayerImageFormatID 2 reads back as image/jpeg below.
            m_db.Insert("UPDATE WMSFromCapabilitiesOverlays SET BaseLayerImageFormatID = 2");
            // With IsServer set, the row reads as WFSServerOverlay, and LayerName becomes its
            // single layer.
            m_db.Insert("UPDATE WFSOverlays SET IsServer = 1, LayerName = 'roads'");
            // Read as a WMSOverlay with IsAdditional set.
            m_db.Insert("INSERT INTO MapAdditionalWMSLayers (MapID, Name) VALUES (@p0, 'extra')", mapId);

            MapConfiguration map = ConfigurationManager.ResetMapConfiguration("kinds");

            Assert.Equal(new[] { typeof(WMSOverlay), typeof(WMSFromCapabilities), typeof(WFSServerOverlay), typeof(TileCacheOverlay), typeof(XYZOverlay), typeof(OSM),
                                 typeof(GeognoSIS8Overlay), typeof(TileService), typeof(WMTS), typeof(Bing), typeof(Google) },
                         map.Overlays.Select(o => o.GetType()));
            Assert.Equal("image/jpeg", ((WMSFromCapabilities)map.Overlays[1]).BaseLayerImageFormat);
            Assert.Equal("roads", ((WFSOverlay)map.Overlays[2]).Layers.Single());
            Assert.True(Assert.IsType<WMSOverlay>(map.AdditionalOverlays.Single()).IsAdditional);
            // Each overlay's script must begin by declaring its own variable name with 'new'.
            Assert.All(map.Overlays, o => Assert.StartsWith("var " + o.GetJavaScriptVariableName() + " = new ", o.RenderOverlayJS(0, "urls")));
        }
        [Fact]
        public void AppSettingsAreCachedUntilRefreshed()
        {
            // Reload so the value is the schema's '~/Uploads/', not one cached by another test.
            ConfigurationManager.RefreshAppSettings();
            Assert.Equal("~/Uploads/", ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot"));
            // Changed in the database only, so the cached value stays until the next refresh.
            m_db.Insert("UPDATE AppSettings SET Value = '~/Files/' WHERE Key = 'UploadHandler.StorageRoot'");
            Assert.Equal("~/Uploads/", ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot"));
            ConfigurationManager.RefreshAppSettings();
            Assert.Equal("~/Files/", ConfigurationManager.GetAllAppSettings()["UploadHandler.StorageRoot"]);
            // An unknown key gives null.
            Assert.Null(ConfigurationManager.GetAppSetting("No.Such.Setting"));
        }
    }
}
