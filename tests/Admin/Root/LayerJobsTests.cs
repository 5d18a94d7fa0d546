/*
 * Tests give one map a layer of each overlay type through AdminPage's add page methods, then check
 * layer reordering and JSON passing against the configuration database. The reorder tests build
 * "type#LayerId" strings, either from the table names paired by position with the map's overlays
 * or from the data-id and data-layertype attributes of the rendered layers panel. They reverse
 * those strings, pass them to SaveLayersOrder and expect the overlay names to come back reversed.
 * The JSON test round-trips page method answers and argument types through JavaScriptSerializer.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Talbenor.Configuration;
using Talbenor.Web.UI.Admin;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Configuration.Write;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Root
{
    /// <summary>
    /// The admin page's layer jobs: a map's layers of every table ordered, and the page methods' answers
    /// and arguments passing as JSON (the layer editors, their capabilities forms and removal are in
    /// tests/Admin/Layers).
    /// </summary>
    [Collection("Configuration database")]
    public class LayerJobsTests : IDisposable
    {
        /// <summary>
        /// Base of every layer URL and of the WMTS capabilities request made before the WMTS layer
        /// can be added.
        /// </summary>
        private const string Server = "http://127.0.0.1:8095/";
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        /// <summary>
        /// xUnit calls Dispose after each test, so the database is released even when an assertion
        /// fails.
        /// </summary>
        public void Dispose()
        {
            m_db.Dispose();
        }

        /// <summary>Adds one layer of each of the 11 types through the page methods.</summary>
        private static void AddEveryLayer(string map)
        {
            // The order of these adds matches the tables array in ReordersLayersOfEveryTable,
            // which pairs table i with the map's overlay i; changing one order without the other
            // pairs ids with the wrong tables.
            WMTSSettings wmts = AdminPage.GetWMTSCapabilities(Server + "wmts", null, null, false, null, null);
            // The WMTS add takes the capabilities answer twice: the first matrix set's identifier
            // and the whole settings object.
            Assert.True(AdminPage.AddUpdateWMTSLayer(map, -1, "wmts", "c", new[] { Server + "wmts" }, "basemap", wmts.MatrixSets[0].Identifier, 0, "KVP", true, 1, ".png", 1, false, true, 1, false, "default", wmts, false, null, null, null, null, null));
            Assert.True(AdminPage.AddUpdateWMSLayer(map, -1, "wms", new[] { Server + "wms" }, "c", 0, "1.3.0", false, true, true, 1, 1, 1, false, false, "", 0, 0, "XML", "", 256, 256, false, 0, new[] { "schools", "parks" }, false, true, Server + "secure/wms", "mapuser", "mappass"));
            Assert.True(AdminPage.AddUpdateWMSFromCapabilitiesLayer(map, -1, "wmsfc", new[] { Server + "wms" }, true, false, 1, 1, true, true, 1, false, false, false, "c", 0, "", "", false, false, false, 1, "XML", 256, 256, false, false, null, null, null));
            Assert.True(AdminPage.AddUpdateWFSLayer(map, -1, "wfs", new[] { Server + "wfs" }, "c", "1.1.0", false, true, true, 1, 1, false, "geom", "tb", "http://stand-in.invalid/ns/tb", "100", false, -1, "schools", false));
            Assert.True(AdminPage.AddUpdateTileCacheLayer(map, -1, "tilecache", new[] { Server + "tiles/" }, "basemap", 1, false, 1, true, 1, true, 256, 256, "c", false, null, null, null));
            Assert.True(AdminPage.AddUpdateXYZLayer(map, -1, "xyz", new[] { Server + "tiles/townplan/${z}/${x}/${y}.png" }, true, false, 1, "c", 256, 256, 1, false, null, null, null));
            Assert.True(AdminPage.AddUpdateOSMLayer(map, -1, "osm", new[] { Server + "tiles/basemap/${z}/${x}/${y}.png" }, true, false, true, "c", 18));
            Assert.True(AdminPage.AddUpdateGeognoSIS8Layer(map, -1, "geognosis", Server + "geognosis", 1, false, "c", 256, 256, "town.swd", 1, true, false));
            Assert.True(AdminPage.AddUpdateBingLayer(map, -1, "bing", 1, "key", true));
            Assert.True(AdminPage.AddUpdateGoogleLayer(map, -1, "google", true, true, true, 1));
            Assert.True(AdminPage.AddUpdateGeognoSISTileServiceLayer(map, -1, "tileservice", true, Server + "geognosis", "c", "basemap", false, true, 1, 1, 2, 1, 256, 0, 0, 256, 256, 1, 0));
        }

        [Fact]
        public void AnswersAndArgumentsPassAsJson()
        {
            AdminKit.NewMap("json map");
            AddEveryLayer("json map");
            // MaxJsonLength is raised to int.MaxValue so the serializer does not reject the long
            // map config and capabilities answers for size.
            var json = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue };

            // The anonymous answer must keep its mapId property name when serialized, since the
            // page's script reads it by that name.
            Assert.Contains("\"mapId\"", json.Serialize(AdminPage.GetUpdatedMapSettings("json map")));
            Assert.Contains("\"Overlays\"", json.Serialize(AdminPage.GetMapConfig("json map")));
            string wmts = json.Serialize(AdminPage.GetWMTSCapabilities(Server + "wmts", null, null, false, null, null));
            // Deserializing back into WMTSSettings must rebuild a non-empty MatrixSets, so the
            // capabilities can come back from the browser as a page method argument.
            Assert.NotEmpty(json.Deserialize<WMTSSettings>(wmts).MatrixSets);
            string controls = json.Serialize(ConfigurationManager.GetControls("json map"));
            // Deserialize throws if MapControl cannot be built from JSON, so the call alone is the
            // check.
            json.Deserialize<MapControl[]>(controls);
            // AddIn is checked the same way with a default instance, as UpdateMapSettings takes an
            // AddIn array.
            json.Deserialize<Talbenor.Configuration.AddIn[]>(json.Serialize(new[] { new Talbenor.Configuration.AddIn() }));
        }

        [Fact]
        public void ReordersLayersOfEveryTable()
        {
            AdminKit.NewMap("j15 map");
            AddEveryLayer("j15 map");
            string[] tables = { "WMTSOverlays", "WMSOverlays", "WMSFromCapabilitiesOverlays", "WFSOverlays", "TileCacheOverlays", "XYZOverlays",
                                "OSMOverlays", "GeognoSIS8Overlays", "BingOverlay", "GoogleOverlays", "TileServiceOverlays" };
            var layers = ConfigurationManager.GetMapConfiguration("j15 map").Overlays;

            // Entry i is the table name, "#" and overlay i's LayerId, so the first is WMTSOverlays
            // with the first overlay's id; reversing asks for the last added layer first.
            Assert.True(AdminPage.SaveLayersOrder(tables.Select((t, i) => t + "#" + layers[i].LayerId).Reverse().ToArray(), "j15 map"));

            // The stored order must be the exact reverse of the names read before saving.
            Assert.Equal(layers.Select(o => o.Name).Reverse(), ConfigurationManager.GetMapConfiguration("j15 map").Overlays.Select(o => o.Name));
            // An entry with no "#id" part must make SaveLayersOrder answer false; a throw would
            // fail the test.
            Assert.False(AdminPage.SaveLayersOrder(new[] { "OSMOverlays" }, "j15 map"));
        }

        [Fact]
        public void ReordersLayersAsTheirPanelsNameThem()
        {
            AdminKit.NewMap("j15 panels");
            AddEveryLayer("j15 panels");
            // The rendered panels carry each layer's id and type, and the regex takes them in the
            // order the panels list them.
            string panels = AdminPage.RefreshLayersControl("layers", "ph", "j15 panels");
            // Group 2 is the type and group 1 the id, so SaveLayersOrder must accept the type name
            // the panel writes, not only the table name.
            string[] order = Regex.Matches(panels, "data-id=\"(\\d+)\" data-layertype=\"(\\w+)\"").Cast<Match>()
                .Select(m => m.Groups[2].Value + "#" + m.Groups[1].Value).Reverse().ToArray();
            // Names are read reversed before saving, because the save is expected to reverse the
            // panel order.
            string[] reversed = ConfigurationManager.GetMapConfiguration("j15 panels").Overlays.Select(o => o.Name).Reverse().ToArray();

            Assert.True(AdminPage.SaveLayersOrder(order, "j15 panels"));

            Assert.Equal(reversed, ConfigurationManager.GetMapConfiguration("j15 panels").Overlays.Select(o => o.Name));
        }
    }
}
