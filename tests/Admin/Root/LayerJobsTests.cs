using System;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Web.UI.Admin;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Configuration.Write;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Root
{
    /// <summary>
    /// Jobs 12-18 of the admin page: a map's layers, added, listed, ordered and removed through
    /// AdminPage's page methods, and the capabilities of the map-server stand-in read for the forms.
    /// </summary>
    [Collection("Configuration database")]
    public class LayerJobsTests : IDisposable
    {
        private const string Server = "http://127.0.0.1:8095/";
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        /// <summary>Adds one layer of each of the 11 types through the page methods.</summary>
        private static void AddEveryLayer(string map)
        {
            WMTSSettings wmts = AdminPage.GetWMTSCapabilities(Server + "wmts", null, null, false, null, null);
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
        public void Job14_SavesUpdatesAndRemovesALayerOfEachType()
        {
            AdminKit.NewMap("j14 map");
            AddEveryLayer("j14 map");

            MapConfiguration map = ConfigurationManager.GetMapConfiguration("j14 map");
            Assert.Equal(new[] { typeof(WMTS), typeof(WMSOverlay), typeof(WMSFromCapabilities), typeof(WFSOverlay), typeof(TileCacheOverlay), typeof(XYZOverlay),
                                 typeof(OSM), typeof(GeognoSIS8Overlay), typeof(Bing), typeof(Google), typeof(TileService) },
                         map.Overlays.Select(o => o.GetType()));
            Assert.Equal(11, WriteDb.Count("SELECT COUNT(*) FROM LayerResolutions WHERE LayerType = 'tilecache'"));

            int osm = map.Overlays[6].LayerId;
            Assert.True(AdminPage.AddUpdateOSMLayer("j14 map", osm, "streets", new[] { Server + "tiles/basemap/${z}/${x}/${y}.png" }, true, false, true, "c", 18));
            Assert.Equal("streets", ConfigurationManager.GetMapConfiguration("j14 map").Overlays[6].Name);

            Func<string, int, bool>[] removers =
            {
                AdminPage.RemoveWMTSLayer, AdminPage.RemoveWMSLayer, AdminPage.RemoveWMSFromCapabilitiesLayer, AdminPage.RemoveWFSLayer, AdminPage.RemoveTileCacheLayer,
                AdminPage.RemoveXYZLayer, AdminPage.RemoveOSMLayer, AdminPage.RemoveGeognoSIS8Layer, AdminPage.RemoveBingLayer, AdminPage.RemoveGoogleLayer,
                AdminPage.RemoveGeognoSISTileServiceLayer
            };
            for (int i = 0; i < removers.Length; i++)
            {
                Assert.True(removers[i]("j14 map", map.Overlays[i].LayerId));
            }
            Assert.Empty(ConfigurationManager.GetMapConfiguration("j14 map").Overlays);
        }

        [Fact]
        public void Jobs4And14_AnswersAndArgumentsPassAsJson()
        {
            AdminKit.NewMap("json map");
            AddEveryLayer("json map");
            var json = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue };

            Assert.Contains("\"mapId\"", json.Serialize(AdminPage.GetUpdatedMapSettings("json map")));
            Assert.Contains("\"Overlays\"", json.Serialize(AdminPage.GetMapConfig("json map")));
            string wmts = json.Serialize(AdminPage.GetWMTSCapabilities(Server + "wmts", null, null, false, null, null));
            Assert.NotEmpty(json.Deserialize<WMTSSettings>(wmts).MatrixSets);
            string controls = json.Serialize(ConfigurationManager.GetControls("json map"));
            json.Deserialize<MapControl[]>(controls);
            json.Deserialize<Talbenor.Configuration.AddIn[]>(json.Serialize(new[] { new Talbenor.Configuration.AddIn() }));
        }

        [Fact]
        public void Job12_ListsEveryLayerAsAnEditablePanel()
        {
            AdminKit.NewMap("j12 map");
            AddEveryLayer("j12 map");

            string html = AdminPage.RefreshLayersControl("layers", "ph", "j12 map");

            Assert.Equal(11, html.Split(new[] { "<script" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Talbenor.UI.Admin.WFSLayer", html);
            Assert.Contains("mapuser", html);
            var control = new ManageLayersControl { MapName = "j12 map" };
            Assert.Contains("wfs", AdminKit.Children(AdminKit.Build(control, "manage")));
        }

        [Fact]
        public void Job13_OffersAnAddFormForEachLayerType()
        {
            AdminKit.NewMap("j13 map");
            var control = new AddMapLayerControl { MapName = "j13 map" };
            string form = AdminKit.Children(AdminKit.Build(control, "addLayer"));
            for (int type = 1; type <= 11; type++)
            {
                Assert.Contains("<option value=\"" + type + "\"", form);
            }
            Assert.Contains("new Talbenor.UI.Admin.ManageLayers.AddMapLayerControl(", control.GetJSObject());
        }

        [Fact]
        public void Job15_ReordersLayersOfEveryTable()
        {
            AdminKit.NewMap("j15 map");
            AddEveryLayer("j15 map");
            string[] tables = { "WMTSOverlays", "WMSOverlays", "WMSFromCapabilitiesOverlays", "WFSOverlays", "TileCacheOverlays", "XYZOverlays",
                                "OSMOverlays", "GeognoSIS8Overlays", "BingOverlay", "GoogleOverlays", "TileServiceOverlays" };
            var layers = ConfigurationManager.GetMapConfiguration("j15 map").Overlays;

            Assert.True(AdminPage.SaveLayersOrder(tables.Select((t, i) => t + "#" + layers[i].LayerId).Reverse().ToArray(), "j15 map"));

            Assert.Equal(layers.Select(o => o.Name).Reverse(), ConfigurationManager.GetMapConfiguration("j15 map").Overlays.Select(o => o.Name));
            Assert.False(AdminPage.SaveLayersOrder(new[] { "OSMOverlays" }, "j15 map"));
        }

        [Theory]
        [InlineData("wms", false, "", "")]
        [InlineData("secure/wms", true, "mapuser", "mappass")]
        public void Job16_ReadsTheLayersOfAWmsServer(string path, bool useAuthentication, string user, string password)
        {
            WMSSettings wms = AdminPage.GetWMSLayersFromCapabilities(Server + path, useAuthentication, user, password);
            Assert.False(wms.ErrorState, wms.ErrorMessage);
            Assert.Equal("1.3.0", wms.Version);
            Assert.Contains(wms.Layers, l => l.Name == "schools" && l.Title == "Schools");
            Assert.True(AdminPage.GetWMSLayersFromCapabilities(Server + "secure/wms", false, null, null).ErrorState);
        }

        [Fact]
        public void Job16_ReadsTheLayersOfAWmtsServer()
        {
            WMTSSettings wmts = AdminPage.GetWMTSCapabilities(Server + "keyed/wmts", "stand-in-key", "key", false, null, null);
            Assert.False(wmts.ErrorState, wmts.ErrorMessage);
            Assert.Contains(wmts.Layers, l => l.Identifier == "basemap");
            Assert.True(AdminPage.GetWMTSCapabilities(Server + "keyed/wmts", null, null, false, null, null).ErrorState);
        }

        [Fact]
        public void Job17_ReadsAWfsServersFeatureTypesAndSchema()
        {
            WFSSettings wfs = AdminPage.GetWFSLayers(Server + "wfs?");
            Assert.False(wfs.ErrorState, wfs.ErrorMessage);
            Assert.Contains(wfs.Layers, l => l.Contains("tb:schools"));

            wfs.LayerName = "tb:schools";
            wfs = AdminPage.GetWFSLayerSettings(wfs);
            Assert.Equal("http://stand-in.invalid/ns/tb", wfs.FeatureNameSpace);
            Assert.Equal("tb", wfs.FeaturePrefix);
            Assert.Equal("schools", wfs.LayerName);
            Assert.False(string.IsNullOrEmpty(wfs.GeometryColumn));
            Assert.True(AdminPage.GetWFSLayers("http://127.0.0.1:8095/none").ErrorState);
        }

        [Fact]
        public void Job18_ManagesAdditionalLayers()
        {
            AdminKit.NewMap("j18 map");
            Assert.True(AdminPage.AddUpdateAdditionalWMSLayer("j18 map", -1, "extra wms", new[] { Server + "wms" }, "c", 0, "1.3.0", false, true, true, 1, 1, 1, false, false, "", 0, 0, "XML", "", 256, 256, false, 0, new[] { "parks" }, false));
            Assert.True(AdminPage.AddUpdateAdditionalGeognoSIS8Layer("j18 map", -1, "extra file", "town.swd"));

            var extra = ConfigurationManager.GetMapConfiguration("j18 map").AdditionalOverlays;
            Assert.Equal(2, extra.Length);
            string html = AdminPage.RefreshAdditionalLayersControl("additional", "ph", "j18 map");
            Assert.Contains("new Talbenor.UI.Admin.ManageLayers.AdditionalGeognoSIS8LayerControl(", html);
            Assert.Contains("extra file", AdminKit.Children(AdminKit.Build(new ManageAdditionalLayersControl { MapName = "j18 map" }, "manageExtra")));
            Assert.Contains("<option value=\"2\"", AdminKit.Children(AdminKit.Build(new AddAdditionalMapLayersContol { MapName = "j18 map" }, "addExtra")));

            Assert.True(AdminPage.RemoveAdditionalWMSLayer("j18 map", extra.OfType<WMSOverlay>().Single().LayerId));
            Assert.True(AdminPage.RemoveAdditionalGeognoSIS8Layer("j18 map", extra.OfType<AdditionalGeognoSIS8FileLayer>().Single().LayerId));
            Assert.Empty(ConfigurationManager.GetMapConfiguration("j18 map").AdditionalOverlays);
        }
    }
}
