/*
 * Tests how the configuration writer adds, updates and removes each overlay kind for map "main",
 * checking the results with SQL counts and with a map configuration reloaded from the database.
 * LayerKinds yields one row per kind: table, id column, expected number of LayerUrls rows, a save
 * delegate and a remove delegate. The theory puts every row through the same steps: insert with id
 * -1, update by that id, reload, then remove twice. Separate facts cover stored proxy credentials
 * and cache resolutions, overlay order across tables, and which WMTS matrices a layer keeps. The
 * shared collection name stops xUnit from running these classes in parallel with others that use
 * the configuration database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Write
{
    /// <summary>
    /// AddUpdate…Layer / Remove…Layer as AdminPage calls them, read back from the overlay tables.
    /// </summary>
    [Collection("Configuration database")]
    public class LayerWriteTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own ConfigDatabase, and
        /// Dispose releases it after that test.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public LayerWriteTests()
        {
            // Every save delegate writes into map "main", so the map must exist before any test
            // runs.
            m_db.AddMap("main", true);
        }

        public void Dispose()
        {
            m_db.Dispose();
        }

        /// <summary>
        /// Kinds that take a url list store both entries, so they expect two LayerUrls rows.
        /// Single-url kinds pass Urls[0] and expect one row. Kinds without urls expect none.
        /// </summary>
        private static readonly string[] Urls = { "http://127.0.0.1/a/", "http://127.0.0.1/b/" };

        /// <summary>Table, id column, urls stored, save (writer, id, name → id), remove.</summary>
        public static IEnumerable<object[]> LayerKinds()
        {
            // Each save delegate passes the given id and name straight to the writer and returns
            // the id the writer reports. The third value of each row is the number of LayerUrls
            // rows that id should own after saving.
            yield return Kind("WMSOverlays", "WMSOverlayID", 2, (w, id, n) => w.AddUpdateWMSLayer("main", id, n, Urls, "c", 0, "1.3.0", false, true, true, 1, 1, 1, false, true, null, 0, 0, null, null, 256, 256, false, 0, new[] { "roads", "rivers" }, false, false, null, null, null), (w, id) => w.RemoveWMSLayer("main", id));
            yield return Kind("MapAdditionalWMSLayers", "MapAdditionalWMSLayersID", 2, (w, id, n) => w.AddUpdateAdditionalWMSLayer("main", id, n, Urls, "c", 0, "1.1.1", false, true, true, 1, 1, 1, false, true, null, 0, 0, null, null, 256, 256, false, 0, new[] { "roads" }, true), (w, id) => w.RemoveAdditionalWMSLayer("main", id));
            yield return Kind("WMSFromCapabilitiesOverlays", "WMSFromCapabilitiesOverlayID", 2, (w, id, n) => w.AddUpdateWMSFromCapabilitiesLayer("main", id, n, Urls, true, false, 1, 2, true, true, 1, false, false, false, "c", 0, null, null, false, true, false, 1, null, 256, 256, true, false, null, null, null), (w, id) => w.RemoveWMSFromCapabilitiesLayer("main", id));
            yield return Kind("WFSOverlays", "WFSOverlayID", 2, (w, id, n) => w.AddUpdateWFSLayer("main", id, n, Urls, "c", "1.1.0", false, true, true, 1, 1, true, "geom", "ns", "http://127.0.0.1/ns", "500", false, -1, "parks", false), (w, id) => w.RemoveWFSLayer("main", id));
            yield return Kind("TileCacheOverlays", "TileCacheOverlaysID", 2, (w, id, n) => w.AddUpdateTileCacheLayer("main", id, n, Urls, "base", 1, true, 1, true, 1, true, 256, 256, "c", false, null, null, null, new[] { 100.0, 50.0 }), (w, id) => w.RemoveTileCacheLayer("main", id));
            yield return Kind("XYZOverlays", "XYZOverlayID", 2, (w, id, n) => w.AddUpdateXYZLayer("main", id, n, Urls, true, false, 1, "c", 256, 256, 1, false, null, null, null, null), (w, id) => w.RemoveXYZLayer("main", id));
            yield return Kind("OSMOverlays", "OSMOverlayID", 2, (w, id, n) => w.AddUpdateOSMLayer("main", id, n, Urls, true, false, true, "c", 19), (w, id) => w.RemoveOSMLayer("main", id));
            // This kind and the next take one url string instead of the list, so they expect one
            // url row.
            yield return Kind("GeognoSIS8Overlays", "GeognoSIS8OverlaysID", 1, (w, id, n) => w.AddUpdateGeognoSIS8Layer("main", id, n, Urls[0], 1, true, "c", 256, 256, "maps/town.swd", 1, true, false), (w, id) => w.RemoveGeognoSIS8Layer("main", id));
            yield return Kind("TileServiceOverlays", "TileServiceOverlayID", 1, (w, id, n) => w.AddUpdateGeognoSISTileServiceLayer("main", id, n, true, Urls[0], "c", "base", true, true, 1, 1, 2.0, 1, 100, 0, 0, 256, 256, 1, 0), (w, id) => w.RemoveGeognoSISTileServiceLayer("main", id));
            // This kind and the next two take no url at all, so no LayerUrls rows are expected.
            yield return Kind("BingOverlay", "BingOverlayID", 0, (w, id, n) => w.AddUpdateBingLayer("main", id, n, 2, "key", true), (w, id) => w.RemoveBingLayer("main", id));
            yield return Kind("GoogleOverlays", "LayerID", 0, (w, id, n) => w.AddUpdateGoogleLayer("main", id, n, true, true, true, 1), (w, id) => w.RemoveGoogleLayer("main", id));
            yield return Kind("MapAdditionalGeognoSISLayers", "MapAdditionalGeognoSISLayersID", 0, (w, id, n) => w.AddUpdateAdditionalGeognoSIS8Layer("main", id, n, "maps/extra.swd"), (w, id) => w.RemoveGeognoSIS8AdditionalLayer("main", id));
            // AddUpdateWMTSLayer returns a bool, so the delegate turns success into the highest
            // WMTSOverlaysID and failure into 0. A failed save then breaks the theory's id > 0
            // check. On the update step the table holds one row, so MAX returns that row's id.
            yield return Kind("WMTSOverlays", "WMTSOverlaysID", 2, (w, id, n) => w.AddUpdateWMTSLayer("main", id, n, "c", Urls, "roads", "grid", 0, "KVP", true, 1, "png", 1, false, true, 1, true, "default", null, false, null, null, null, null, null)
                                                                          ? Convert.ToInt32(WriteDb.Scalar("SELECT MAX(WMTSOverlaysID) FROM WMTSOverlays")) : 0, (w, id) => w.RemoveWMTSLayer("main", id));
        }

        /// <summary>
        /// MemberData rows must match the theory's parameters in order, so the five values are
        /// packed in that same order.
        /// </summary>
        private static object[] Kind(string table, string idColumn, int urls, Func<IDBConfigWriter, int, string, int> save, Func<IDBConfigWriter, int, int> remove)
        {
            return new object[] { table, idColumn, urls, save, remove };
        }

        [Theory]
        [MemberData(nameof(LayerKinds))]
        public void EachLayerKindIsAddedUpdatedAndRemoved(string table, string idColumn, int urls, Func<IDBConfigWriter, int, string, int> save, Func<IDBConfigWriter, int, int> remove)
        {
            // The same writer is used for insert, update and remove, so all three steps go through
            // one connector.
            IDBConfigWriter writer = Utilities.GetWriterConfigConnector();

            // Id -1 asks for an insert, and the writer must answer with a new positive id.
            int id = save(writer, -1, "first");
            Assert.True(id > 0);
            Assert.Equal(urls, WriteDb.Count("SELECT COUNT(*) FROM LayerUrls WHERE LayerID = @p0", id));

            // Saving again with the returned id and a new name must update the layer and return
            // the same id, not add a second row. The table-wide count below confirms this.
            Assert.Equal(id, save(writer, id, "second"));
            // Reloading "main" makes the renamed layer come from the database. The kind may be
            // listed among either the overlays or the additional overlays, so both are searched,
            // and Single demands exactly one layer named "second".
            MapConfiguration map = ConfigurationManager.ResetMapConfiguration("main");
            Assert.Equal(id, map.Overlays.Concat(map.AdditionalOverlays).Single(o => o.Name == "second").LayerId);
            Assert.Equal(1, WriteDb.Count($"SELECT COUNT(*) FROM {table}"));
            // The url count stays the same after the update, so url rows are replaced rather than
            // added.
            Assert.Equal(urls, WriteDb.Count("SELECT COUNT(*) FROM LayerUrls WHERE LayerID = @p0", id));

            // Remove returns how many layer rows it deleted. Removing the same id again returns 0
            // instead of failing.
            Assert.Equal(1, remove(writer, id));
            Assert.Equal(0, WriteDb.Count($"SELECT COUNT(*) FROM {table}"));
            // This counts the whole LayerUrls table, so the layer's url rows must be deleted along
            // with it.
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM LayerUrls"));
            Assert.Equal(0, remove(writer, id));
        }

        [Fact]
        public void ProxyPasswordIsStoredEncryptedWithTheCacheResolutions()
        {
            IDBConfigWriter writer = Utilities.GetWriterConfigConnector();
            // The proxy flag is on, with a user and password, and three cache resolutions are
            // given. The credentials and resolutions are stored under layer type 'xyz' and the new
            // id.
            int id = writer.AddUpdateXYZLayer("main", -1, "tiles", Urls, true, false, 1, "c", 256, 256, 1, true, "http://127.0.0.1/proxy", "mapuser", "s3cret", new[] { 200.0, 100.0, 50.0 });

            string stored = (string)WriteDb.Scalar("SELECT Password FROM LayerCredentials WHERE LayerType = 'xyz' AND LayerID = @p0", id);
            // The stored value must differ from the plain text, yet the reading connector must
            // decrypt it back to the same password.
            Assert.NotEqual("s3cret", stored);
            Assert.Equal("s3cret", Utilities.GetConfigConnector().GetCredentialByLayerId(id, "xyz").GetDecryptedPassword());
            Assert.Equal(3, WriteDb.Count("SELECT COUNT(*) FROM LayerResolutions WHERE LayerType = 'xyz' AND LayerID = @p0", id));

            // The layer editor holds no password and sends an empty one back: the stored one stays.
            writer.AddUpdateXYZLayer("main", id, "tiles", Urls, true, false, 1, "c", 256, 256, 1, true, "http://127.0.0.1/proxy", "mapuser", "", null);
            // Saving with an empty password keeps the earlier stored one, as the comment above
            // explains.
            Assert.Equal("s3cret", Utilities.GetConfigConnector().GetCredentialByLayerId(id, "xyz").GetDecryptedPassword());

            // Saving with the proxy flag off and null credentials deletes the credentials row. The
            // count covers the whole table.
            writer.AddUpdateXYZLayer("main", id, "tiles", Urls, true, false, 1, "c", 256, 256, 1, false, null, null, null, null);
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM LayerCredentials"));
        }

        [Fact]
        public void NewLayersGoLastAndSaveLayersOrderReordersThem()
        {
            IDBConfigWriter writer = Utilities.GetWriterConfigConnector();
            // New layers get the next OverlayIndex across the map's overlay tables: OSM gets 1,
            // and the later layer in another table gets 2.
            int osm = writer.AddUpdateOSMLayer("main", -1, "osm", Urls, true, false, true, "c", 19);
            int bing = writer.AddUpdateBingLayer("main", -1, "bing", 1, "key", true);
            // The database returns 64-bit integers and Assert.Equal compares boxed objects here,
            // so the expected value must be a long, because a boxed int 1 would not equal it.
            Assert.Equal(1L, WriteDb.Scalar("SELECT OverlayIndex FROM OSMOverlays"));
            Assert.Equal(2L, WriteDb.Scalar("SELECT OverlayIndex FROM BingOverlay"));

            // SetOverlayIndex takes table, index, id column and id as strings. These two calls
            // swap the two layers' positions.
            ConfigurationManager.SetOverlayIndex("BingOverlay", "1", "BingOverlayID", bing.ToString());
            ConfigurationManager.SetOverlayIndex("OSMOverlays", "2", "OSMOverlayID", osm.ToString());
            Assert.Equal(1L, WriteDb.Scalar("SELECT OverlayIndex FROM BingOverlay"));
            Assert.Equal(2L, WriteDb.Scalar("SELECT OverlayIndex FROM OSMOverlays"));

            // A table that is not an overlay table, such as Map, is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => ConfigurationManager.SetOverlayIndex("Map", "1", "MapID", "1"));
        }

        [Fact]
        public void AWMTSLayerKeepsTheMatricesOfItsMatrixSet()
        {
            var settings = new WMTSSettings();
            // Two matrix sets, "grid" and "other", each get two matrices with identifiers prefixed
            // by the set name.
            foreach (var set in new[] { "grid", "other" })
            {
                var info = new WMTSMatrixSetInfo { Identifier = set };
                info.Matrices.Add(new Matrix { Identifier = set + ":0", ScaleDenominator = 1000000 });
                info.Matrices.Add(new Matrix { Identifier = set + ":1", ScaleDenominator = 500000 });
                settings.MatrixSets.Add(info);
            }

            // The layer is saved using the "grid" set out of the two in the settings.
            Assert.True(Utilities.GetWriterConfigConnector().AddUpdateWMTSLayer("main", -1, "wmts", "c", Urls, "roads", "grid", 0, "KVP", true, 1, "png", 1, false, true, 1, true, "default", settings, false, null, null, null, "key", "apikey"));

            WMTS layer = ConfigurationManager.ResetMapConfiguration("main").Overlays.OfType<WMTS>().Single();
            // The reloaded layer keeps only the matrices of "grid", in their added order, and none
            // from "other".
            Assert.Equal(new[] { "grid:0", "grid:1" }, layer.MatrixIds.Select(m => m.Identifier));
            // Each matrix's scale denominator survives the round trip. The second matrix was added
            // with 500000.
            Assert.Equal(500000, layer.MatrixIds[1].ScaleDenominator);
        }
    }
}
