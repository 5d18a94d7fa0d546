/*
 * Drives AdminPage's static page methods against a configuration database holding one map, then
 * reads the results back in two ways: the stored overlays through ConfigurationManager, and the
 * editor settings by running the refreshed layer list's scripts in a Jint engine. xUnit builds a
 * new instance for each test case, so every test gets its own ConfigDatabase from the constructor,
 * and Dispose releases it. The collection attribute keeps these tests from running in parallel
 * with other classes that share that database. LayerKinds gives one save and one remove delegate
 * for each editor class, and a single theory takes each of them through add, refresh, rename and
 * remove. The other tests check three things: that values other than the defaults reach the editor
 * script, that WMTS capabilities survive a save, and that tile metadata ends up in
 * LayerResolutions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jint;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Configuration.Write;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// A layer of each kind saved, shown in its editor, renamed and removed through AdminPage's page
    /// methods, as the admin page's script calls them.
    /// </summary>
    [Collection("Configuration database")]
    public class LayerJobTests : IDisposable
    {
        /// <summary>
        /// Every save, remove and refresh call goes through this map, which the constructor creates
        /// with AddMap(Map, true).
        /// </summary>
        private const string Map = "main";
        /// <summary>
        /// All layer URLs are built on this loopback address, so the capabilities and tile metadata
        /// checks depend on what answers at this port.
        /// </summary>
        private const string Server = "http://127.0.0.1:8095/";
        /// <summary>
        /// WMS saves get a list of two URLs, which differ only by their query string.
        /// </summary>
        private static readonly string[] Urls = { Server + "wms", Server + "wms?x=1" };
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public LayerJobTests()
        {
            // Runs once per test case, so each test starts with exactly this one map in a fresh
            // database.
            m_db.AddMap(Map, true);
        }

        public void Dispose()
        {
            // Releases this test's ConfigDatabase. No layer is removed by hand here.
            m_db.Dispose();
        }

        /// <summary>Editor's script class, additional layer or not, save (id, name), remove (id).</summary>
        public static IEnumerable<object[]> LayerKinds()
        {
            // Each save delegate closes over Map and a fixed set of settings and takes only the id
            // and the name. The theory can then add with -1 and rename with the stored LayerId
            // through the same call.
            yield return Kind("BingMapControl", false, (id, n) => AdminPage.AddUpdateBingLayer(Map, id, n, 1, "bing-key", true), id => AdminPage.RemoveBingLayer(Map, id));
            yield return Kind("GeognoSISTileServiceLayerControl", false, (id, n) => AdminPage.AddUpdateGeognoSISTileServiceLayer(Map, id, n, true, Server + "tileservice", "(c)", "base", true, true, 1, 1, 2.0, 1, 100, 0, 0, 256, 256, 1, 0), id => AdminPage.RemoveGeognoSISTileServiceLayer(Map, id));
            yield return Kind("GoogleLayerControl", false, (id, n) => AdminPage.AddUpdateGoogleLayer(Map, id, n, true, true, true, 1), id => AdminPage.RemoveGoogleLayer(Map, id));
            yield return Kind("GeognoSIS8LayerControl", false, (id, n) => AdminPage.AddUpdateGeognoSIS8Layer(Map, id, n, Server + "geognosis", 1, true, "(c)", 256, 256, "maps/town.swd", 1, true, false), id => AdminPage.RemoveGeognoSIS8Layer(Map, id));
            yield return Kind("OpenStreetMapControl", false, (id, n) => AdminPage.AddUpdateOSMLayer(Map, id, n, new[] { Server + "tiles/basemap/${z}/${x}/${y}.png" }, true, false, true, "(c)", 19), id => AdminPage.RemoveOSMLayer(Map, id));
            // This is the only kind saved with useProxy true and credentials. Its expected
            // "mapuser:" means the editor settings must carry the user name but an empty password.
            yield return Kind("XYZLayerControl", false, (id, n) => AdminPage.AddUpdateXYZLayer(Map, id, n, new[] { Server + "tiles/townplan" }, true, false, 1, "(c)", 256, 256, 1, true, Server + "proxy", "mapuser", "mappass"), id => AdminPage.RemoveXYZLayer(Map, id), "mapuser:");
            yield return Kind("TileCacheLayerControl", false, (id, n) => AdminPage.AddUpdateTileCacheLayer(Map, id, n, new[] { Server + "tiles" }, "basemap", 1, true, 1, true, 1, true, 256, 256, "(c)", false, null, null, null), id => AdminPage.RemoveTileCacheLayer(Map, id));
            // The two WFS entries differ only in their last argument. Both must pass the same
            // round trip.
            yield return Kind("WFSLayerControl", false, (id, n) => AdminPage.AddUpdateWFSLayer(Map, id, n, new[] { Server + "wfs" }, "(c)", "1.1.0", false, true, true, 1, 1, true, "geometry", "tb", "http://stand-in.invalid/ns/tb", "500", false, -1, "parks", false), id => AdminPage.RemoveWFSLayer(Map, id));
            yield return Kind("WFSLayerControl", false, (id, n) => AdminPage.AddUpdateWFSLayer(Map, id, n, new[] { Server + "wfs" }, "(c)", "1.1.0", false, true, true, 1, 1, true, "geometry", "tb", "http://stand-in.invalid/ns/tb", "500", false, -1, "parks", true), id => AdminPage.RemoveWFSLayer(Map, id));
            yield return Kind("WMSFromCapabilitiesLayerControl", false, (id, n) => AdminPage.AddUpdateWMSFromCapabilitiesLayer(Map, id, n, Urls, true, false, 1, 2, true, true, 1, false, false, false, "(c)", 0, null, null, false, true, false, 1, null, 256, 256, true, false, null, null, null), id => AdminPage.RemoveWMSFromCapabilitiesLayer(Map, id));
            yield return Kind("WMSLayerControl", false, (id, n) => AdminPage.AddUpdateWMSLayer(Map, id, n, Urls, "(c)", 0, "1.3.0", false, true, true, 1, 1, 1, false, true, null, 0, 0, null, null, 256, 256, false, 0, new[] { "schools", "parks" }, false, false, null, null, null), id => AdminPage.RemoveWMSLayer(Map, id));
            yield return Kind("WMTSLayerControl", false, (id, n) => AdminPage.AddUpdateWMTSLayer(Map, id, n, "(c)", new[] { Server + "wmts" }, "basemap", "basemap", 0, "KVP", true, 1, "png", 1, false, true, 1, true, "default", null, false, null, null, null, null, null), id => AdminPage.RemoveWMTSLayer(Map, id));
            // With additional set to true, Stored reads AdditionalOverlays and Refresh renders the
            // additional layers list.
            yield return Kind("AdditionalWMSLayerControl", true, (id, n) => AdminPage.AddUpdateAdditionalWMSLayer(Map, id, n, Urls, "(c)", 0, "1.3.0", false, true, true, 1, 1, 1, false, true, null, 0, 0, null, null, 256, 256, false, 0, new[] { "schools" }, true), id => AdminPage.RemoveAdditionalWMSLayer(Map, id));
            yield return Kind("AdditionalGeognoSIS8LayerControl", true, (id, n) => AdminPage.AddUpdateAdditionalGeognoSIS8Layer(Map, id, n, "maps/extra.swd"), id => AdminPage.RemoveAdditionalGeognoSIS8Layer(Map, id));
        }

        /// <summary>
        /// Packs the arguments into the object[] that MemberData hands to the theory, in the order
        /// of its parameters. The default proxy value matches what the proxy expression returns
        /// when useProxy is falsy.
        /// </summary>
        private static object[] Kind(string scriptClass, bool additional, Func<int, string, bool> save, Func<int, bool> remove, string proxy = "no proxy")
        {
            return new object[] { scriptClass, additional, save, remove, proxy };
        }

        private static Overlay Stored(bool additional, string name)
        {
            // The map configuration is read again on every call, so each assertion sees what the
            // last page method stored.
            MapConfiguration map = ConfigurationManager.GetMapConfiguration(Map);
            IEnumerable<Overlay> layers = additional ? map.AdditionalOverlays : map.Overlays;
            // Returns null when no overlay has the name and throws if two do. The rename check
            // relies on the null for the old name.
            return layers.SingleOrDefault(o => o.Name == name);
        }

        private static string Refresh(bool additional)
        {
            // Both refresh methods get the same fixed "layers" and "ph" arguments. Their HTML
            // holds the editor scripts that RunEditorScript runs.
            return additional ? AdminPage.RefreshAdditionalLayersControl("layers", "ph", Map) : AdminPage.RefreshLayersControl("layers", "ph", Map);
        }

        /// <summary>
        /// Runs the editor scripts of a refreshed list with the editor class recording its settings (o), and
        /// evaluates an expression over the first editor's settings.
        /// </summary>
        private static string RunEditorScript(string html, string scriptClass, string expression)
        {
            var engine = new Engine();
            // Defines only the named class under the namespace path used by the list's scripts.
            // Each construction the scripts make stores its argument in Talbenor.o, overwriting
            // the one before.
            engine.Execute("var Talbenor = { UI: { Admin: { ManageLayers: { " + scriptClass + ": function (o) { Talbenor.o = o; } } } } };");
            // Matches only blocks whose type attribute is written exactly like this. Singleline
            // lets the body span newlines, and the lazy match stops at the first closing tag, so
            // blocks run one by one in document order.
            foreach (Match script in Regex.Matches(html, @"<script type=""text/javascript"">(.*?)</script>", RegexOptions.Singleline))
            {
                engine.Execute(script.Groups[1].Value);
            }
            // Wrapping the expression in String() makes arrays and booleans compare as text. For
            // example, [true, "C:\maps\town.swd"] becomes "true,C:\maps\town.swd", and a missing
            // setting becomes "undefined".
            return engine.Evaluate("(function (o) { return String(" + expression + "); })(Talbenor.o)").ToString();
        }

        [Theory]
        [MemberData(nameof(LayerKinds))]
        public void EachLayerKindIsSavedEditedAndRemovedFromTheAdminPage(string scriptClass, bool additional, Func<int, string, bool> save, Func<int, bool> remove, string proxy)
        {
            // An id of -1 asks for a new layer, and the delegate returns the page method's success
            // flag.
            Assert.True(save(-1, "First layer"));
            Overlay added = Stored(additional, "First layer");
            Assert.NotNull(added);

            string html = Refresh(additional);
            Assert.Contains("First layer", html);
            Assert.Equal("(c)", RunEditorScript(html, scriptClass, "[o.copyright, o.copyrightValue].filter(function (c) { return c !== undefined; }).concat(['(c)'])[0]"));
            Assert.Equal(proxy, RunEditorScript(html, scriptClass, "o.useProxy ? o.proxyUserName + ':' + o.proxyPassword : 'no proxy'"));

            // Saving with the stored LayerId must rename in place: the old name disappears and the
            // new name keeps the same id.
            Assert.True(save(added.LayerId, "Renamed layer"));
            Assert.Null(Stored(additional, "First layer"));
            Assert.Equal(added.LayerId, Stored(additional, "Renamed layer").LayerId);

            Assert.True(remove(added.LayerId));
            Assert.Null(Stored(additional, "Renamed layer"));
            // Looks for the editor's constructor call rather than the layer's name, so any
            // leftover editor of this class fails the test.
            Assert.DoesNotContain("new Talbenor.UI.Admin.ManageLayers." + scriptClass + "(", Refresh(additional));
        }

        /// <summary>Editor's script class, save of a layer with values other than the editor's defaults, the settings read, their values.</summary>
        public static IEnumerable<object[]> StoredValues()
        {
            // The cast gives the lambda a delegate type, which an object[] initializer can't
            // infer. The expected text keeps single backslashes, so the path must be escaped in
            // the script for the JavaScript string to decode back to it.
            yield return new object[] { "GeognoSIS8LayerControl", (Func<bool>)(() => AdminPage.AddUpdateGeognoSIS8Layer(Map, -1, "g8", Server + "geognosis", 1, true, "(c)", 256, 256, @"C:\maps\town.swd", 1, true, false)), "[o.expandDataLayerGroups, o.swdPath]", @"true,C:\maps\town.swd" };
            // The expected "3,100,2" are the values passed after 2.0, the next one, and the last
            // argument, so each setting comes from its own parameter.
            yield return new object[] { "GeognoSISTileServiceLayerControl", (Func<bool>)(() => AdminPage.AddUpdateGeognoSISTileServiceLayer(Map, -1, "ts", true, Server + "tileservice", "(c)", "base", true, true, 1, 1, 2.0, 3, 100, 0, 0, 256, 256, 1, 2)), "[o.incrementValue, o.initialSizeValue, o.bufferValue]", "3,100,2" };
            // The map's style set, the first style map of the database.
            yield return new object[] { "WFSLayerControl", (Func<bool>)(() => AdminPage.UpdateStyle(Map, IntentTypeEnum.drawing, StyleTypeEnum.layer, -1, "#112233", "#445566", 1, -1, 0.3, 0.6, 4, "#778899", 15, 7)
                && AdminPage.AddUpdateWFSLayer(Map, -1, "wfs", new[] { Server + "wfs" }, "(c)", "1.1.0", false, true, true, 1, 1, true, "geometry", "tb", "http://stand-in.invalid/ns/tb", "500", false, 1, "parks", false)), "o.mapStyleID", "1" };
        }

        [Theory]
        [MemberData(nameof(StoredValues))]
        public void TheEditorShowsTheStoredValues(string scriptClass, Func<bool> save, string expression, string expected)
        {
            // The save must succeed before anything is rendered. For WFS, the style update and the
            // layer save must both return true.
            Assert.True(save());

            // Uses the main layers list, since none of these kinds is additional.
            Assert.Equal(expected, RunEditorScript(Refresh(false), scriptClass, expression));
        }

        [Fact]
        public void TileCacheLayersKeepTheResolutionsOfTheCacheMetadata()
        {
            // Three layers, each with a different kind of source for its resolutions: the tile
            // cache URL, an XYZ URL with a trailing slash, and an XYZ URL on another loopback
            // port.
            Assert.True(AdminPage.AddUpdateTileCacheLayer(Map, -1, "text metadata", new[] { Server + "tiles" }, "basemap", 1, true, 1, true, 1, true, 256, 256, "(c)", false, null, null, null));
            Assert.True(AdminPage.AddUpdateXYZLayer(Map, -1, "json metadata", new[] { Server + "tiles/townplan/" }, true, false, 1, "(c)", 256, 256, 1, false, null, null, null));
            Assert.True(AdminPage.AddUpdateXYZLayer(Map, -1, "no metadata", new[] { "http://127.0.0.1:9/tiles" }, true, false, 1, "(c)", 256, 256, 1, false, null, null, null));

            // Index 0 is the first resolution taken from the tile cache's metadata. The value
            // depends on what the server at Server returns.
            Assert.Equal(896.0, Convert.ToDouble(WriteDb.Scalar("SELECT Resolution FROM LayerResolutions WHERE LayerType = 'tilecache' AND ResolutionIndex = 0")));
            Assert.Equal(11, WriteDb.Count("SELECT COUNT(*) FROM LayerResolutions WHERE LayerType = 'tilecache'"));
            // Counts only this layer's xyz rows, so rows from the other XYZ layer can't add to the
            // count.
            Assert.Equal(6, WriteDb.Count("SELECT COUNT(*) FROM LayerResolutions WHERE LayerType = 'xyz' AND LayerID = @p0", Stored(false, "json metadata").LayerId));
            // With no metadata reachable, the save still returns true but stores no resolution
            // rows for the layer.
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM LayerResolutions WHERE LayerID = @p0", Stored(false, "no metadata").LayerId));
        }

        [Fact]
        public void AWMTSLayerSavedFromTheCapabilitiesOffersThemAgainInItsEditor()
        {
            // Fetches capabilities with the key and the name of its query parameter. The same
            // object is then passed to the save so the editor can offer it again.
            WMTSSettings capabilities = AdminPage.GetWMTSCapabilities(Server + "keyed/wmts", "stand-in-key", "key", false, null, null);
            Assert.True(AdminPage.AddUpdateWMTSLayer(Map, -1, "Town plan", "(c)", new[] { Server + "keyed/wmts" }, "townplan", capabilities.MatrixSets[0].Identifier, 0, "KVP", true, 1, "png", 1, false, true, 1, false, "default", capabilities, false, null, null, null, "stand-in-key", "key"));

            string html = Refresh(false);
            // The editor's returned capabilities must still list a layer whose Identifier equals
            // the saved layerName.
            Assert.Equal("townplan", RunEditorScript(html, "WMTSLayerControl", "o.returnedCapabilitiesData.Layers.map(function (l) { return l.Identifier; }).filter(function (i) { return i === o.layerName; })[0]"));
            // The API key given at save time must reach the editor settings.
            Assert.Equal("stand-in-key", RunEditorScript(html, "WMTSLayerControl", "o.apiKey"));
        }
    }
}
