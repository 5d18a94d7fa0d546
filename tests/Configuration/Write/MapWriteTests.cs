/*
 * Drives the write connector and ConfigurationManager the way the admin pages do, then checks the
 * result through the read connector and direct WriteDb counts. Each test starts with a map named
 * "main", made the default in the constructor, and builds its rows on top of it. Ids passed by
 * ref, with -1 for a new record, come back holding the stored record's id, which later calls pass
 * in to update the same row. The tests cover copying and removing maps, map settings, the max
 * extent, bookmarks, resolutions and styles.
 */
using System;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Write
{
    /// <summary>
    /// Map writes as AdminPage and the admin controls make them, read back through the read side.
    /// </summary>
    [Collection("Configuration database")]
    public class MapWriteTests : IDisposable
    {
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        private readonly IDBConfigWriter m_writer;

        public MapWriteTests()
        {
            // "main" is the default map in every test; the removal test relies on that when it
            // expects RemoveMap("main") to be refused.
            m_db.AddMap("main", true);
            m_writer = Utilities.GetWriterConfigConnector();
        }

        public void Dispose()
        {
            m_db.Dispose();
        }

        [Fact]
        public void ACopiedMapHasTheOriginalsSettingsLayersAndSearchesAsItsOwn()
        {
            // -1 asks for a new bookmark; the call sets bookmark to the new extent's id.
            int bookmark = -1;
            m_writer.UpdateBookmark("main", "Harbour", ref bookmark, 1, 2, 3, 4);
            m_writer.ReplaceResolutions("main", new[] { 100.0, 50.0 });
            // Style map id -1 makes the writer create a style set for main, so the copy has one to
            // duplicate.
            ConfigurationManager.UpdateStyle("main", IntentTypeEnum.drawing, StyleTypeEnum.layer, -1, "#ff0000", "#00ff00", 1, -1, 1, 0.5, 3, "#000000", 12, 6);
            // -1 adds a new layer with one url and one resolution, 10, so each copied layer table
            // should go from 1 row to 2.
            int layer = m_writer.AddUpdateXYZLayer("main", -1, "tiles", new[] { "http://127.0.0.1/t/" }, true, false, 1, "c", 256, 256, 1, false, null, null, null, new[] { 10.0 });
            m_writer.AddUpdateSingleSearch(new SingleSearchData { MapName = "main", Name = "Streets", ConnectorClass = "Db, Db", SearchColumns = new[] { new SearchColumnData { ColumnName = "street" } } });

            // true copies from "main"; false with a null source makes an empty map. Both calls
            // return a positive id.
            Assert.True(m_writer.AddNewMap(true, "main", "copy") > 0);
            Assert.True(m_writer.AddNewMap(false, null, "blank") > 0);

            IDBConfigReader reader = Utilities.GetConfigConnector();
            Assert.False(reader.GetMap("copy")[0].DefaultMap);
            Assert.Equal(new[] { 100.0, 50.0 }, reader.GetResolutions("copy").Select(r => r.Resolution));
            Assert.Equal("Harbour", reader.GetBookmarks("copy")[0].Name);
            // The copy's bookmark must point at its own extent row; a shared row would let editing
            // one map's bookmark move the other's.
            Assert.NotEqual(reader.GetBookmarks("main")[0].ExtentID, reader.GetBookmarks("copy")[0].ExtentID);
            Assert.Equal(2, WriteDb.Count("SELECT COUNT(*) FROM XYZOverlays"));
            Assert.Equal(2, WriteDb.Count("SELECT COUNT(*) FROM LayerUrls"));
            Assert.Equal(2, WriteDb.Count("SELECT COUNT(*) FROM LayerResolutions"));
            Assert.Equal(3, WriteDb.Count("SELECT COUNT(DISTINCT StyleMapID) FROM Styles")); // main, copy and blank
            Assert.Equal(2, WriteDb.Count("SELECT COUNT(*) FROM SingleSearchColumns"));
            // The blank map gets none of main's resolutions.
            Assert.Equal(0, reader.GetResolutions("blank").Count);

            // Copying from a map that does not exist and reusing an existing name both throw
            // DefaultMapException.
            Assert.Throws<DefaultMapException>(() => m_writer.AddNewMap(true, "missing", "other"));
            Assert.Throws<DefaultMapException>(() => m_writer.AddNewMap(false, null, "blank"));
        }

        [Fact]
        public void TheDefaultMapCannotBeRemovedButAnotherMapGoesWithItsRows()
        {
            m_writer.AddNewMap(false, null, "other");
            // -1 adds a new WMS layer with one url to "other", so removing the map has rows to
            // take with it.
            m_writer.AddUpdateWMSLayer("other", -1, "wms", new[] { "http://127.0.0.1/wms" }, "c", 0, "1.3.0", false, true, true, 1, 1, 1, false, false, null, 0, 0, null, null, 256, 256, false, 0, new[] { "a" }, false, false, null, null, null);

            // The default map is refused; removing another map returns true and deletes its layers
            // and their urls, as the counts below show.
            Assert.Throws<DefaultMapException>(() => m_writer.RemoveMap("main"));
            Assert.True(m_writer.RemoveMap("other"));

            Assert.Equal(new[] { "main" }, Utilities.GetConfigConnector().GetMaps().Select(m => m.MapName));
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM WMSOverlays"));
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM LayerUrls"));
        }

        [Fact]
        public void GeneralSettingsInitialLocationAndFrontPageAreStored()
        {
            long icon = m_db.Insert("INSERT INTO Icons (Name, IconFile) VALUES ('pin', 'pin.png')");
            m_writer.AddNewMap(false, null, "other");
            var controls = new[] { new MapControl { ControlID = "printMenuItem", Visible = false } };
            var addIns = new[] { new AddIn { AddInID = (int)m_db.Insert("INSERT INTO AddIns (AddInName) VALUES ('Measure')"), Allowed = false } };

            // Saving settings for "other" leaves it as the default map and clears main's flag, as
            // the asserts show; the icon and add-in ids come from rows inserted just before.
            Assert.True(m_writer.UpdateMapSettings("other", false, 120, 1, 2, "127.0.0.1", true, false, -1, controls, "Other map", -1, (int)icon, -1, addIns, false, -1, -1, true, 2.5));
            Assert.True(m_writer.UpdateInitialLocation("other", 450000, 120000, 5000, 1.4, true, (int)icon));
            Assert.True(m_writer.UpdateFrontPageContent("other", "<p>Welcome</p>", 400, 300));

            var map = Utilities.GetConfigConnector().GetMap("other")[0];
            Assert.True(map.DefaultMap);
            Assert.False(Utilities.GetConfigConnector().GetMap("main")[0].DefaultMap);
            Assert.Equal("Other map", map.Description);
            Assert.False(Utilities.GetConfigConnector().GetAddInsForMap("other").Select(a => new AddIn(a)).Single().Allowed);
            // Visible is stored as an integer, so false reads back as 0L.
            Assert.Equal(0L, WriteDb.Scalar("SELECT Visible FROM MapControls"));
            Assert.Equal(icon, WriteDb.Scalar("SELECT MarkerIconID FROM Map WHERE MapName = 'other'"));
            Assert.Equal(450000.0, Convert.ToDouble(WriteDb.Scalar("SELECT InitialX FROM Map WHERE MapName = 'other'")));
            Assert.Equal("<p>Welcome</p>", WriteDb.Scalar("SELECT FrontPageContent FROM Map WHERE MapName = 'other'"));
            // An update for a map that does not exist returns false instead of throwing.
            Assert.False(m_writer.UpdateFrontPageContent("missing", "x", 1, 1));
        }

        [Fact]
        public void MaxExtentIsCreatedUpdatedAndCleared()
        {
            IDBConfigReader reader = Utilities.GetConfigConnector();
            int extent = -1;
            // -1 creates a new extent, sets extent to its positive id and links it to main;
            // GetMapExtent returns that id as a string.
            Assert.True(m_writer.UpdateMaxExtent("main", ref extent, "County", 0, 0, 10, 10));
            Assert.True(extent > 0);
            Assert.Equal(extent.ToString(), reader.GetMapExtent("main"));

            int same = extent;
            // Passing the existing id updates that row in place: the id stays the same and only
            // one extent row exists, now with MaxX 20.
            Assert.True(m_writer.UpdateMaxExtent("main", ref same, "County wide", 0, 0, 20, 20));
            Assert.Equal(extent, same);
            Assert.Equal(20.0, Convert.ToDouble(reader.GetAllExtents().Rows[0]["MaxX"]));

            int none = -2;
            // An id of -2 with a null name and -1 bounds unlinks main's max extent, so
            // GetMapExtent then gives null.
            Assert.True(m_writer.UpdateMaxExtent("main", ref none, null, -1, -1, -1, -1));
            Assert.Null(reader.GetMapExtent("main"));
        }

        [Fact]
        public void BookmarksAreAddedUpdatedAndRemoved()
        {
            IDBConfigReader reader = Utilities.GetConfigConnector();
            int id = -1;
            Assert.True(m_writer.UpdateBookmark("main", "Harbour", ref id, 1, 2, 3, 4));
            // The ref id a bookmark receives is its extent's id, and later update and remove calls
            // take that id.
            Assert.Equal(id, reader.GetBookmarks("main")[0].ExtentID);

            Assert.True(m_writer.UpdateBookmark("main", "Old harbour", ref id, 1, 2, 5, 6));
            Assert.Equal("Old harbour", reader.GetBookmarks("main")[0].Name);

            // Removing the bookmark also deletes its extent row, so no extents remain.
            Assert.True(m_writer.RemoveBookmark("main", id));
            Assert.Equal(0, reader.GetBookmarks("main").Count);
            Assert.Equal(0, reader.GetAllExtents().Rows.Count);
        }

        [Fact]
        public void ResolutionsAreAddedDeletedAndReplacedLargestFirst()
        {
            IDBConfigReader reader = Utilities.GetConfigConnector();
            Assert.True(ConfigurationManager.AddResolution("main", 10));
            Assert.True(ConfigurationManager.AddResolution("main", 40));
            Assert.True(ConfigurationManager.AddResolution("main", 20));
            // The resolutions were added as 10, 40, 20 and read back largest first.
            Assert.Equal(new[] { 40.0, 20.0, 10.0 }, reader.GetResolutions("main").Select(r => r.Resolution));

            Assert.True(ConfigurationManager.DeleteResolution("main", 20));
            // Deleting a resolution the map does not have returns false.
            Assert.False(ConfigurationManager.DeleteResolution("main", 30));
            Assert.Equal(new[] { 40.0, 10.0 }, reader.GetResolutions("main").Select(r => r.Resolution));

            // Replacing drops the earlier 40 and 10 and stores the new set in full, in the order
            // given.
            Utilities.GetWriterConfigConnector().ReplaceResolutions("main", new[] { 8.0, 4.0, 2.0 });
            Assert.Equal(new[] { 8.0, 4.0, 2.0 }, reader.GetResolutions("main").Select(r => r.Resolution));
        }

        [Fact]
        public void AStyleIsAddedToTheMapsStyleSetThenUpdatedInPlace()
        {
            // With -1, the first call creates main's style map and the style in it.
            Assert.True(ConfigurationManager.UpdateStyle("main", IntentTypeEnum.highlight, StyleTypeEnum.font, -1, "#111111", "#222222", 1, -1, 1, 0.4, 2, "#333333", 10, 5));
            long styleMap = (long)WriteDb.Scalar("SELECT StyleMapID FROM Map WHERE MapName = 'main'");
            // Passing the style map id now stored on main updates the same highlight font style:
            // still one row, with text colour #444444.
            Assert.True(ConfigurationManager.UpdateStyle("main", IntentTypeEnum.highlight, StyleTypeEnum.font, (int)styleMap, "#111111", "#222222", 1, -1, 1, 0.4, 2, "#444444", 14, 5));

            Assert.Equal(1, WriteDb.Count("SELECT COUNT(*) FROM Styles"));
            // The query expects highlight stored as Intent 2 and font as StyleType 1.
            Assert.Equal("#444444", WriteDb.Scalar("SELECT TextColour FROM Styles WHERE StyleMapID = @p0 AND Intent = 2 AND StyleType = 1", styleMap));
        }
    }
}
