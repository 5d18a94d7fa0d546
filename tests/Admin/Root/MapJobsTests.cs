/*
 * Tests drive AdminPage's static page methods for maps against the configuration database: create,
 * copy, delete, settings, location, extents, bookmarks, resolutions, front page and styles. They
 * read the results back through ConfigurationManager and through the admin controls. AdminKit puts
 * each control on a page and renders its children, and the tests search the control's GetConfig
 * script text for the values just saved. Each test gets a fresh instance, which reloads app
 * settings first and, on disposal, clears HttpContext.Current and releases the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Configuration.Write;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Root
{
    /// <summary>
    /// The admin page's jobs on maps and their settings, through AdminPage's page methods and
    /// the admin controls' licensed branch. Map names are unique per test (the manager's caches
    /// are process-wide).
    /// </summary>
    [Collection("Configuration database")]
    public class MapJobsTests : IDisposable
    {
        /// <summary>
        /// Stored by TileCache as the URL of each tile cache layer it inserts.
        /// </summary>
        private const string Tiles = "http://127.0.0.1:8095/tiles/";
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        /// <summary>
        /// xUnit builds one instance per test, so app settings are reloaded before every test.
        /// </summary>
        public MapJobsTests()
        {
            ConfigurationManager.RefreshAppSettings();
        }

        /// <summary>
        /// Clears any HttpContext.Current left by the test so it does not carry into the next one
        /// on this thread.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
            m_db.Dispose();
        }

        /// <summary>
        /// Adds a tile cache overlay named Base at index 1 for the given cache layer, plus its URL
        /// at index 0 in LayerUrls, and returns the overlay id. The tests expect different
        /// resolutions and extents from the basemap and townplan layers.
        /// </summary>
        private long TileCache(long mapId, string layer)
        {
            long id = m_db.Insert("INSERT INTO TileCacheOverlays (MapID, OverlayIndex, Name, Layer) VALUES (@p0, 1, 'Base', @p1)", mapId, layer);
            // LayerUrls keys the URL by type string and overlay id, so the id from the first
            // insert is needed here.
            m_db.Insert("INSERT INTO LayerUrls (LayerType, LayerID, Url, UrlIndex) VALUES ('tilecache', @p0, @p1, 0)", id, Tiles);
            return id;
        }

        /// <summary>
        /// One call per page method, each aimed at a map that does not exist; the Theory looks its
        /// call up by method name.
        /// </summary>
        private static readonly Dictionary<string, Func<object>> s_onUnknownMap = new Dictionary<string, Func<object>>
        {
            { "GetMapConfig", () => AdminPage.GetMapConfig("no map") },
            { "GetUpdatedMapSettings", () => AdminPage.GetUpdatedMapSettings("no map") },
            { "UpdateMapSettings", () => AdminPage.UpdateMapSettings("no map", true, 96, 1, 2, "", false, true, -1, new MapControl[0], "d", -1, -1, -1, new Talbenor.Configuration.AddIn[0], false, -1, -1, false, 0) },
            { "UpdateBookmark", () => AdminPage.UpdateBookmark("no map", "b", -1, 1, 2, 3, 4) },
            { "UpdateMaxExtent", () => AdminPage.UpdateMaxExtent("no map", -1, "e", 1, 2, 3, 4) },
            { "AddResolution", () => AdminPage.AddResolution("no map", 5) },
            { "UpdateStyle", () => AdminPage.UpdateStyle("no map", IntentTypeEnum.drawing, StyleTypeEnum.layer, -1, "#000", "#000", -1, -1, 1, 1, 1, "#000", 1, 1) },
            { "AddUpdateBingLayer", () => AdminPage.AddUpdateBingLayer("no map", -1, "b", 1, "k", true) },
            { "RemoveMap", () => AdminPage.RemoveMap("no map") },
            { "RefreshLayersControl", () => AdminPage.RefreshLayersControl("layers", "ph", "no map") },
            { "UpdateInitialLocation", () => AdminPage.UpdateInitialLocation("no map", 1, 2, 3, 4, false, -1) },
            { "UpdateFrontPageContent", () => AdminPage.UpdateFrontPageContent("no map", "x", 1, 1) },
        };

        [Theory]
        [InlineData("GetMapConfig")]
        [InlineData("GetUpdatedMapSettings")]
        [InlineData("UpdateMapSettings")]
        [InlineData("UpdateBookmark")]
        [InlineData("UpdateMaxExtent")]
        [InlineData("AddResolution")]
        [InlineData("UpdateStyle")]
        [InlineData("AddUpdateBingLayer")]
        [InlineData("RemoveMap")]
        [InlineData("RefreshLayersControl")]
        [InlineData("UpdateInitialLocation")]
        [InlineData("UpdateFrontPageContent")]
        public void PageMethodsChangeNothingForAnUnknownMap(string method)
        {
            // A known map exists so the row count below can show that nothing was added or
            // removed.
            AdminKit.NewMap("known map");
            object answer = null;
            // Record.Exception turns a throw into a value, so a method passes by either throwing
            // or answering false.
            Exception error = Record.Exception(() => answer = s_onUnknownMap[method]());
            // Equals with a boxed false matches only a bool false answer; an anonymous object or
            // true fails with the answer in the message.
            Assert.True(error != null || Equals(answer, false), method + " answered " + answer);
            // Exactly the one map from NewMap must remain.
            Assert.Equal(1, WriteDb.Count("SELECT COUNT(*) FROM Map"));
        }

        [Fact]
        public void CreatesABlankMapOrACopyFromTheFormsMapList()
        {
            // The source has one resolution of 10, so a copy can be told apart from a blank map by
            // its resolutions.
            long source = m_db.AddMap("j1 source", true);
            m_db.Insert("INSERT INTO Resolutions (MapID, Resolution, ResolutionIndex) VALUES (@p0, 10, 0)", source);
            // The form's map list offers existing maps as copy sources.
            string form = AdminKit.Children(AdminKit.Build(new AddMapsControl(), "addMaps"));
            Assert.Contains("<option value=\"j1 source\">j1 source</option>", form);
            Assert.Contains("MapTitleTextBox", form);

            Assert.True(AdminPage.AddNewMap(false, null, "j1 blank"));
            Assert.True(AdminPage.AddNewMap(true, "j1 source", "j1 copy"));

            Assert.Empty(AdminPage.GetMapConfig("j1 blank").Resolutions);
            Assert.Equal(new double[] { 10 }, AdminPage.GetMapConfig("j1 copy").Resolutions);
            // A duplicate name and a copy from a missing source both throw DefaultMapException,
            // the same type deleting the default map throws.
            Assert.Throws<DefaultMapException>(() => AdminPage.AddNewMap(false, null, "j1 copy"));
            Assert.Throws<DefaultMapException>(() => AdminPage.AddNewMap(true, "j1 none", "j1 other"));
        }

        [Fact]
        public void DeletesAMapButNotTheDefaultOne()
        {
            // The default map must not be offered for deletion, so the list shows only the other
            // map.
            m_db.AddMap("j2 default", true);
            m_db.AddMap("j2 other");
            var control = AdminKit.Build(new RemoveMapControl(), "removeMap");
            string form = AdminKit.Children(control);
            Assert.Contains("<option value=\"j2 other\">", form);
            Assert.DoesNotContain("j2 default", form);
            // GetConfig carries the delete dialog text to the control's script.
            Assert.Contains("deleteDialogText:", control.GetConfig());

            Assert.True(AdminPage.RemoveMap("j2 other"));
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM Map WHERE MapName = 'j2 other'"));
            // Removing the default map throws rather than answering false.
            Assert.Throws<DefaultMapException>(() => AdminPage.RemoveMap("j2 default"));
        }

        [Fact]
        public void ShowsTheMapNameWithALinkToTheMap()
        {
            m_db.AddMap("j3 map", true);
            var control = new MapNameControl { MapName = "j3 map", TargetPage = "View.aspx" };
            string html = AdminKit.Children(AdminKit.Build(control, "mapName"));
            Assert.Contains(">j3 map</span>", html);
            // The link's query carries the map name URL-encoded, so the space becomes %20.
            Assert.Contains("href=\"View.aspx?MapName=j3%20map\"", html);
            Assert.Contains("targetPage: 'View.aspx'", control.GetConfig());
        }

        [Fact]
        public void LoadsAMapsSettingsAndTakesTheTileCacheResolutions()
        {
            long mapId = AdminKit.NewMap("j4 map");
            // Two resolutions are stored here, but the answer and the table both hold 11
            // afterwards, so loading the settings writes the tile cache's resolutions to the
            // database.
            m_db.Insert("INSERT INTO Resolutions (MapID, Resolution, ResolutionIndex) VALUES (@p0, 896, 0), (@p0, 448, 1)", mapId);
            TileCache(mapId, "basemap");

            object settings = AdminPage.GetUpdatedMapSettings("j4 map");

            // The answer's mapId is an int while the inserted id is a long, hence the cast.
            Assert.Equal((int)mapId, AdminKit.Get<int>(settings, "mapId"));
            Assert.True(AdminKit.Get<bool>(settings, "findMaxExtent"));
            Assert.Equal(11, AdminKit.Get<object[]>(settings, "res").Length);
            Assert.Equal(11, WriteDb.Count("SELECT COUNT(*) FROM Resolutions WHERE MapID = @p0", mapId));
            Assert.Equal((int)mapId, AdminKit.Get<int>(AdminPage.GetMapId("j4 map"), "id"));
            // An unknown name throws from GetMapId, and any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => AdminPage.GetMapId("j4 none"));
        }

        [Fact]
        public void EditsTheGeneralMapSettings()
        {
            AdminKit.NewMap("j5 map");
            m_db.Insert("UPDATE Map SET Description = 'j5 map description'");
            // The description was changed directly in the table, so the cached configuration is
            // dropped before the control reads it.
            ConfigurationManager.ResetMapConfiguration("j5 map");
            var control = new GeneralMapSettingsControl { MapName = "j5 map", ProxyHost = "http://127.0.0.1/proxy.ashx?" };
            string form = AdminKit.Children(AdminKit.Build(control, "general"));
            Assert.Contains("j5 map description", form);
            Assert.Contains("embeddedMapIconDropDownList", form);
            Assert.Contains("proxyHost: \"http://127.0.0.1/proxy.ashx?\"", control.GetConfig());

            // CheckAddIn makes sure a Print row exists in AddIns, whose id the update needs.
            ConfigurationManager.CheckAddIn("Print");
            int addInId = Convert.ToInt32(WriteDb.Scalar("SELECT AddInID FROM AddIns WHERE AddInName = 'Print'"));
            // Each value asserted below comes from this one call: description, DPI, anonymous
            // access, annotation layer, a hidden printMenuItem, the allowed Print add-in and 2.5
            // for geolocation.
            Assert.True(AdminPage.UpdateMapSettings("j5 map", true, 96, 1, 2, "http://127.0.0.1/proxy.ashx?", true, false, -1,
                new[] { new MapControl { ControlID = "printMenuItem", Visible = false } }, "changed", -1, -1, -1,
                new[] { new Talbenor.Configuration.AddIn { AddInID = addInId, Name = "Print", Allowed = true } }, false, -1, -1, true, 2.5));

            MapConfiguration map = ConfigurationManager.GetMapConfiguration("j5 map");
            Assert.Equal("changed", map.Description);
            Assert.Equal(96, map.DPI);
            Assert.False(map.AllowAnonymousAccess);
            Assert.True(map.AnnotationLayerEnabled);
            Assert.Equal(2.5, map.GeolocationResolution);
            Assert.False(ConfigurationManager.GetControls("j5 map").Single().Visible);
            Assert.Equal("Print", ConfigurationManager.GetAddIns("j5 map").Single().Name);
            Assert.Equal("Print", AdminKit.Get<Talbenor.Configuration.AddIn[]>(AdminPage.GetUpdatedMapSettings("j5 map"), "addedAddins").Single().Name);
            // A fresh control with no proxy still lists the hidden control in its script config.
            Assert.Contains("printMenuItem", new GeneralMapSettingsControl { MapName = "j5 map" }.GetConfig());
        }

        /// <summary>The value of the chosen option of a rendered drop-down, or null when none is chosen.</summary>
        private static string Chosen(string form, string listId)
        {
            // Finds the select whose id ends in listId after any prefix and takes its options
            // lazily up to the first closing tag; Singleline lets the dot cross line breaks.
            Match list = Regex.Match(form, "<select[^>]*id=\"[^\"]*" + listId + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            Assert.True(list.Success, listId);
            // Only options written with the selected attribute before value match; with no
            // selected option the result is null.
            Match option = Regex.Match(list.Groups[1].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            return option.Success ? option.Groups[1].Value : null;
        }

        [Fact]
        public void ShowsTheStoredProjectionsAndNoneForWhatIsNotAssigned()
        {
            m_db.AddMap("j5 stored", true);
            m_db.Insert("INSERT INTO Icons (Name, IconFile) VALUES ('Pin', 'pin.png')");
            m_db.Insert("INSERT INTO LocalKnowledge (Name) VALUES ('Schools')");
            m_db.Insert("INSERT INTO ReportIt (Name) VALUES ('Potholes')");
            string form = AdminKit.Children(AdminKit.Build(new GeneralMapSettingsControl { MapName = "j5 stored" }, "general"));

            // The leading underscore keeps this pattern from matching
            // DisplayProjectionDropDownList, whose id also ends in ProjectionDropDownList.
            Assert.Equal("1", Chosen(form, "_ProjectionDropDownList"));
            Assert.Equal("2", Chosen(form, "DisplayProjectionDropDownList"));
            // Each list has a stored row it could offer, but the map assigns none, so -1 must be
            // chosen rather than the first row.
            foreach (string list in new[] { "LocalKnowledgeDropDownList", "SearchByAreaIconDropDownList", "ZoomToCoordinateIconDropDownList", "reportDropDownList" })
            {
                Assert.Equal("-1", Chosen(form, list));
            }
        }

        [Fact]
        public void SetsTheInitialLocation()
        {
            m_db.AddMap("j6 map", true);
            long iconId = m_db.Insert("INSERT INTO Icons (Name, IconFile) VALUES ('Flag', 'flag.png')");
            // The new icon's id is passed as the marker icon; the control later names the marker
            // by the icon's name.
            Assert.True(AdminPage.UpdateInitialLocation("j6 map", 430000.5, 290000, 2500, 1.75, true, (int)iconId));

            InitialLocation location = ConfigurationManager.GetMapConfiguration("j6 map").InitialLocation;
            Assert.Equal(430000.5, location.X);
            Assert.Equal(2500, location.Scale);
            Assert.True(location.ShowMarker);
            var control = new InitialLocationControl { MapName = "j6 map" };
            AdminKit.Children(AdminKit.Build(control, "initial"));
            Assert.Contains("430000.5", control.GetConfig());
            Assert.Contains("currentMarker: \"Flag\"", control.GetConfig());
        }

        [Fact]
        public void SetsTheMaximumExtentByHandOrFromTheTileCache()
        {
            long mapId = m_db.AddMap("j7 map", true);
            // Passing -1 as the id adds an extent, and the MaxExtentID check shows it also becomes
            // the map's maximum extent.
            var extent = AdminPage.UpdateMaxExtent("j7 map", -1, "Town", 1, 2, 3, 4);
            Assert.True(extent.extentId > 0);
            Assert.Equal(extent.extentId, Convert.ToInt32(WriteDb.Scalar("SELECT MaxExtentID FROM Map WHERE MapID = @p0", mapId)));
            var control = new ExtentsControl { MapName = "j7 map" };
            Assert.Contains("Town", AdminKit.Children(AdminKit.Build(control, "extents")));

            TileCache(mapId, "townplan");
            // The extent is read from the townplan tile cache layer added after the hand-set
            // extent.
            Assert.Equal(new double[] { 428000, 288000, 433000, 293000 }, AdminPage.GetExtentsFromTileCache("j7 map"));
        }

        [Fact]
        public void AddsUpdatesAndRemovesBookmarks()
        {
            m_db.AddMap("j8 map", true);
            // Passing -1 adds a bookmark; passing its id back updates it in place, so a single
            // bookmark remains.
            var added = AdminPage.UpdateBookmark("j8 map", "Centre", -1, 1, 2, 3, 4);
            Assert.True(added.extentId > 0);
            AdminPage.UpdateBookmark("j8 map", "Middle", added.extentId, 1, 2, 3, 5);

            Bookmark stored = ConfigurationManager.GetMapConfiguration("j8 map").Bookmarks.Single();
            Assert.Equal("Middle", stored.Name);
            Assert.Equal(5, stored.Extent.MaxY);
            var control = new BookmarksControl { MapName = "j8 map" };
            Assert.Contains("Middle", AdminKit.Children(AdminKit.Build(control, "bookmarks")));

            // Removal goes by the extent id returned when the bookmark was added.
            AdminPage.RemoveBookmark("j8 map", added.extentId);
            Assert.Empty(ConfigurationManager.GetMapConfiguration("j8 map").Bookmarks);
        }

        [Fact]
        public void AddsAndDeletesResolutionsAndReadsThemFromTheTileCache()
        {
            long mapId = m_db.AddMap("j9 map", true);
            // AddResolution answers an anonymous object whose result flag is read by reflection.
            Assert.True(AdminKit.Get<bool>(AdminPage.AddResolution("j9 map", 5), "result"));
            AdminPage.AddResolution("j9 map", 10);
            // DeleteResolution answers the resolutions left after the delete, here only 5.
            Assert.Equal(new double[] { 5 }, AdminKit.Get<double[]>(AdminPage.DeleteResolution("j9 map", 10), "updatedResolutions"));
            var control = new ResolutionsControl { MapName = "j9 map" };
            AdminKit.Children(AdminKit.Build(control, "resolutions"));
            Assert.Contains("5", control.GetConfig());

            TileCache(mapId, "townplan");
            // An OSM overlay at index 2 sits beside the tile cache, yet the resolutions come only
            // from the townplan cache: six values, each half the one before.
            m_db.Insert("INSERT INTO OSMOverlays (MapID, OverlayIndex, Name) VALUES (@p0, 2, 'Streets')", mapId);
            Assert.Equal(new[] { 14, 7, 3.5, 1.75, 0.875, 0.4375 }, AdminPage.GetResolutionsFromTileCache("j9 map"));
        }

        [Theory]
        [InlineData(0, "loadingText: \"Saving\"")]
        [InlineData(1, "updatingText:\"Saving extent\"")]
        [InlineData(1, "updateSuccessMessage: \"Extent saved\"")]
        [InlineData(2, "removeText: \"Delete\"")]
        public void TextsSetOnTheControlReachItsScript(int control, string expected)
        {
            AdminKit.NewMap("texts map");
            AdminControlBase[] controls =
            {
                new BookmarksControl { MapName = "texts map" },
                new ExtentsControl { MapName = "texts map", UpdatingText = "Saving extent", UpdateSuccessMessage = "Extent saved" },
                new ResolutionsControl { MapName = "texts map", RemoveText = "Delete" }
            };
            // All three controls are built and one is checked; the spacing in each expected string
            // matches that control's script text exactly.
            Assert.Contains(expected, controls[control].GetConfig());
        }

        [Fact]
        public void TileCacheResolutionsAreReadTheSameUnderACommaDecimalCulture()
        {
            long mapId = AdminKit.NewMap("j9 culture");
            TileCache(mapId, "townplan");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes 3.5 as 3,5, so the same six values must come back whatever the thread
            // culture, from both the page method and the control.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var expected = new[] { 14, 7, 3.5, 1.75, 0.875, 0.4375 };
                Assert.Equal(expected, AdminPage.GetResolutionsFromTileCache("j9 culture"));
                Assert.Equal(expected, new ResolutionsControl().CheckTileCacheResolutions("j9 culture"));
            }
            finally
            {
                // Restored even when an assertion fails, so later tests on this thread run under
                // the old culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EditsTheFrontPageContent()
        {
            m_db.AddMap("j10 map", true);

            Assert.True(AdminPage.UpdateFrontPageContent("j10 map", "<p>Welcome</p>", 400, 300));

            FrontPage page = ConfigurationManager.GetMapFrontPage("j10 map");
            Assert.Equal("<p>Welcome</p>", page.Template.TemplateString);
            var control = new EditFrontPageInfoControl { MapName = "j10 map" };
            // The control writes the template HTML-encoded, so the markup appears as entities.
            Assert.Contains("&lt;p&gt;Welcome&lt;/p&gt;", AdminKit.Children(AdminKit.Build(control, "front")));
        }

        [Fact]
        public void UpdatesAndReadsTheDefaultStyles()
        {
            AdminKit.NewMap("j11 map");
            Assert.True(AdminPage.UpdateStyle("j11 map", IntentTypeEnum.marker, StyleTypeEnum.layer, -1, "#112233", "#445566", 1, -1, 0.5, 0.25, 3, "#000000", 12, 7));

            // Index 1 must hold the marker style just updated, with the line colour and width
            // passed above.
            DefaultStyleSettings marker = AdminPage.GetStyleConfig("j11 map")[1];
            Assert.Equal("#112233", marker.LineColour);
            Assert.Equal(3, marker.LineWidth);
            Assert.Equal("#445566", AdminPage.GetDefaultStyleSettings("j11 map", "marker", StyleTypeEnum.layer).FillColour);
            // A drawing style map id above 0 shows the map has a drawing style.
            Assert.True(AdminPage.GetDrawingStyleConfig("j11 map").StyleMapId > 0);
        }
    }
}
