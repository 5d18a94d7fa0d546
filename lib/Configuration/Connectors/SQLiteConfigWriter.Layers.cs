/*
 * Writes a map's overlay layers to the SQLite configuration. Each overlay kind is an OverlayTable
 * that ties its own table and id column to the key its rows use in the shared LayerUrls,
 * LayerCredentials and LayerResolutions tables. The public AddUpdate methods turn their arguments
 * into column name/value pairs and pass them, with optional urls, proxy credentials, resolutions
 * and an extra step, to SaveLayer. SaveLayer inserts or updates the row, then replaces the shared
 * rows on the same open database before a single Commit. The Remove methods go through
 * RemoveLayer, which deletes the row of that map and then its shared rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration.Security;

namespace Talbenor.Configuration.Connectors
{
    public partial class SQLiteConfigWriter
    {
        /// <summary>
        /// An overlay table: its name, its id column (as AdminPage.GetColumnForTable names it) and the
        /// key its rows use in the shared LayerUrls / LayerCredentials / LayerResolutions tables.
        /// </summary>
        internal sealed class OverlayTable
        {
            public OverlayTable(string table, string idColumn, string layerType)
            {
                Table = table;
                IdColumn = idColumn;
                LayerType = layerType;
            }

            public string Table { get; }

            public string IdColumn { get; }

            /// <summary>
            /// When null, SaveLayer neither reads nor deletes credentials, and RemoveLayerData
            /// leaves all three shared tables alone, so such a layer must never be given urls, a
            /// proxy user or resolutions.
            /// </summary>
            public string LayerType { get; }
        }

        /// <summary>
        /// The id column names are not uniform: some end in "s", and Google's is plain LayerID.
        /// Each is written exactly as its table has it, because SaveLayer and RemoveLayer put
        /// IdColumn straight into their WHERE clauses.
        /// </summary>
        internal static readonly OverlayTable Wms = new OverlayTable("WMSOverlays", "WMSOverlayID", "wms");
        internal static readonly OverlayTable WmsFromCapabilities = new OverlayTable("WMSFromCapabilitiesOverlays", "WMSFromCapabilitiesOverlayID", "wmsfromcapabilities");
        internal static readonly OverlayTable Wfs = new OverlayTable("WFSOverlays", "WFSOverlayID", "wfs");
        internal static readonly OverlayTable TileCache = new OverlayTable("TileCacheOverlays", "TileCacheOverlaysID", "tilecache");
        internal static readonly OverlayTable Xyz = new OverlayTable("XYZOverlays", "XYZOverlayID", "xyz");
        internal static readonly OverlayTable Osm = new OverlayTable("OSMOverlays", "OSMOverlayID", "osm");
        internal static readonly OverlayTable GeognoSIS8 = new OverlayTable("GeognoSIS8Overlays", "GeognoSIS8OverlaysID", "geognosis8");
        internal static readonly OverlayTable TileService = new OverlayTable("TileServiceOverlays", "TileServiceOverlayID", "tileservice");
        internal static readonly OverlayTable Wmts = new OverlayTable("WMTSOverlays", "WMTSOverlaysID", "wmts");
        /// <summary>
        /// Bing, Google and the additional GeognoSIS table have no layer type key, so their layers
        /// have no rows in the shared url, credential or resolution tables.
        /// </summary>
        internal static readonly OverlayTable Bing = new OverlayTable("BingOverlay", "BingOverlayID", null);
        internal static readonly OverlayTable Google = new OverlayTable("GoogleOverlays", "LayerID", null);
        /// <summary>
        /// The two additional tables are left out of OverlayTables. SaveLayer numbers their rows
        /// only against each other, so they form a second order, separate from the main overlays.
        /// </summary>
        internal static readonly OverlayTable AdditionalWms = new OverlayTable("MapAdditionalWMSLayers", "MapAdditionalWMSLayersID", "additionalwms");
        internal static readonly OverlayTable AdditionalGeognoSIS = new OverlayTable("MapAdditionalGeognoSISLayers", "MapAdditionalGeognoSISLayersID", null);

        /// <summary>
        /// The map's overlay tables (their rows share one order, set by SaveLayersOrder).
        /// </summary>
        internal static readonly OverlayTable[] OverlayTables = { Wms, WmsFromCapabilities, Wfs, TileCache, Xyz, Osm, GeognoSIS8, TileService, Wmts, Bing, Google };

        /// <summary>
        /// Adds (layerId &lt;= 0) or updates one overlay row of the map with its urls, proxy
        /// credentials and resolutions, in one transaction.
        /// </summary>
        /// <param name="columns">Column name / value pairs (the names are this class's constants).</param>
        /// <returns>The layer id, or 0 when no row of this map has layerId.</returns>
        private int SaveLayer(string mapName, OverlayTable overlay, int layerId, object[] columns, string[] urls = null,
                              bool useProxy = false, string proxyUserName = null, string proxyPassword = null,
                              double[] resolutions = null, Action<SqliteDb, int> saveMore = null)
        {
            // The open database is used for every step below and committed once at the end. An
            // early return or an exception therefore ends the method before Commit is reached.
            using (var db = Open())
            {
                // The map id is looked up once and scopes both the insert and the update, so a
                // layer id never reaches a row of another map.
                int mapId = GetMapId(db, mapName);
                var names = new List<string>();
                var parameters = new List<object>();
                // columns must hold an even number of items, name then value. An odd count makes
                // columns[i + 1] throw on the last name before anything is written.
                for (int i = 0; i < columns.Length; i += 2)
                {
                    names.Add((string)columns[i]);
                    // The parameter name is the column name with "@" in front. Together with the
                    // next line this builds the flat name, value, name, value list that the db
                    // calls also take inline below.
                    parameters.Add("@" + columns[i]);
                    parameters.Add(columns[i + 1]);
                }
                // @MapID goes in after the columns, so a column pair named MapID could not replace
                // it in the insert. The insert lists MapID itself.
                parameters.Add("@MapID");
                parameters.Add(mapId);

                // Any id of zero or below means a new row. The id that db.Insert yields then
                // becomes layerId for all the shared-table writes below.
                if (layerId <= 0)
                {
                    // A new main overlay is placed after every overlay of the map, whatever its
                    // table. A new additional layer is placed only after the map's additional WMS
                    // and GeognoSIS rows.
                    var siblings = overlay == AdditionalWms || overlay == AdditionalGeognoSIS ? new[] { AdditionalWms, AdditionalGeognoSIS } : OverlayTables;
                    // Builds one COALESCE subquery per sibling table, each giving that table's
                    // highest OverlayIndex for the map, or 0 when the map has no rows in it. They
                    // are joined with commas to become the arguments of SQLite's scalar MAX.
                    string maxIndex = string.Join(", ", siblings.Select(o => $"COALESCE((SELECT MAX(OverlayIndex) FROM {o.Table} WHERE MapID = @MapID), 0)"));
                    // Example: the map has WMS rows up to index 3 and an XYZ row at 5, and the
                    // other tables are empty. MAX(3, 0, 0, 0, 5, ...) + 1 gives 6. A map with no
                    // overlays at all gets 1. The listed names become columns and parameters, e.g.
                    // (MapID, OverlayIndex, Name, Visible) VALUES (@MapID, ..., @Name, @Visible).
                    layerId = db.Insert($"INSERT INTO {overlay.Table} (MapID, OverlayIndex, {string.Join(", ", names)}) " +
                                        $"VALUES (@MapID, MAX({maxIndex}) + 1, @{string.Join(", @", names)})",
                                        parameters.ToArray());
                }
                else
                {
                    // @LayerID is added only for the update, after the column pairs and @MapID.
                    parameters.Add("@LayerID");
                    parameters.Add(layerId);
                    // Only the given columns are set. OverlayIndex and MapID stay as they are, so
                    // an update never moves a layer in the order.
                    int updated = db.Execute($"UPDATE {overlay.Table} SET {string.Join(", ", names.Select(n => $"{n} = @{n}"))} " +
                                             $"WHERE {overlay.IdColumn} = @LayerID AND MapID = @MapID",
                                             parameters.ToArray());
                    // Zero rows means the id is unknown or belongs to another map. The method
                    // returns 0 before touching urls, credentials or resolutions and before
                    // Commit.
                    if (updated == 0)
                    {
                        return 0;
                    }
                }

                // A null array keeps the stored urls. An empty array deletes them all and inserts
                // none.
                if (urls != null)
                {
                    db.Execute("DELETE FROM LayerUrls WHERE LayerType = @LayerType AND LayerID = @LayerID", "@LayerType", overlay.LayerType, "@LayerID", layerId);
                    // UrlIndex stores each url's position in the array, so the order given by the
                    // caller can be rebuilt when reading.
                    for (int i = 0; i < urls.Length; i++)
                    {
                        db.Execute("INSERT INTO LayerUrls (LayerType, LayerID, Url, UrlIndex) VALUES (@LayerType, @LayerID, @Url, @UrlIndex)",
                                   "@LayerType", overlay.LayerType, "@LayerID", layerId, "@Url", urls[i], "@UrlIndex", i);
                    }
                }

                // The layer editors never hold the stored password, so an empty one keeps what is stored for the same user.
                object storedPassword = null;
                if (overlay.LayerType != null)
                {
                    // The stored password is read only when no new one is given, and only for a
                    // row whose UserName matches. If the user name changed, nothing is found, and
                    // the insert below encrypts an empty password.
                    if (string.IsNullOrEmpty(proxyPassword))
                    {
                        storedPassword = db.Scalar("SELECT Password FROM LayerCredentials WHERE LayerType = @LayerType AND LayerID = @LayerID AND UserName = @UserName",
                                                   "@LayerType", overlay.LayerType, "@LayerID", layerId, "@UserName", proxyUserName);
                    }
                    // This delete has to follow the read above, or the kept password would already
                    // be gone. Every save of a typed layer clears its credentials, so callers that
                    // pass no proxy arguments also remove any stored ones.
                    db.Execute("DELETE FROM LayerCredentials WHERE LayerType = @LayerType AND LayerID = @LayerID", "@LayerType", overlay.LayerType, "@LayerID", layerId);
                }
                // A credential row is written only when the proxy is used and a user name is
                // given. Otherwise the layer ends up with no credentials.
                if (useProxy && !string.IsNullOrEmpty(proxyUserName))
                {
                    // storedPassword came from the table and is used as read, while a newly given
                    // password is encrypted here. A null password is encrypted as the empty
                    // string.
                    db.Execute("INSERT INTO LayerCredentials (LayerType, LayerID, UserName, Password) VALUES (@LayerType, @LayerID, @UserName, @Password)",
                               "@LayerType", overlay.LayerType, "@LayerID", layerId, "@UserName", proxyUserName,
                               "@Password", storedPassword ?? CredentialEncryption.Encrypt(proxyPassword ?? string.Empty));
                }

                // Same rule as for urls: null keeps the stored resolutions, and an empty array
                // clears them. ResolutionIndex keeps the array order.
                if (resolutions != null)
                {
                    db.Execute("DELETE FROM LayerResolutions WHERE LayerType = @LayerType AND LayerID = @LayerID", "@LayerType", overlay.LayerType, "@LayerID", layerId);
                    for (int i = 0; i < resolutions.Length; i++)
                    {
                        db.Execute("INSERT INTO LayerResolutions (LayerType, LayerID, Resolution, ResolutionIndex) VALUES (@LayerType, @LayerID, @Resolution, @Index)",
                                   "@LayerType", overlay.LayerType, "@LayerID", layerId, "@Resolution", resolutions[i], "@Index", i);
                    }
                }

                // The extra step runs on the same database after the row and shared data are
                // written and before Commit, so it is committed together with them and receives
                // the final layer id.
                saveMore?.Invoke(db, layerId);
                db.Commit();
                return layerId;
            }
        }

        /// <summary>
        /// Removes one overlay row of the map with its urls, credentials and resolutions.
        /// </summary>
        /// <returns>The number of overlay rows removed.</returns>
        private int RemoveLayer(string mapName, OverlayTable overlay, int layerId)
        {
            using (var db = Open())
            {
                // The delete is limited to the map, so an id belonging to another map removes
                // nothing.
                int removed = db.Execute($"DELETE FROM {overlay.Table} WHERE {overlay.IdColumn} = @LayerID AND MapID = @MapID",
                                         "@LayerID", layerId, "@MapID", GetMapId(db, mapName));
                // The shared rows are deleted only when the overlay row was really removed. A
                // layer id that failed the map check keeps its urls, credentials and resolutions.
                if (removed > 0)
                {
                    RemoveLayerData(db, overlay, layerId);
                }
                // Commit runs even when nothing was removed. Callers tell the two cases apart by
                // the returned count.
                db.Commit();
                return removed;
            }
        }

        private static void RemoveLayerData(SqliteDb db, OverlayTable overlay, int layerId)
        {
            // Without a layer type key there is nothing stored in the shared tables for this
            // layer.
            if (overlay.LayerType == null)
            {
                return;
            }
            // The table names are fixed literals, so putting them into the SQL text affects only
            // these three tables.
            foreach (var table in new[] { "LayerUrls", "LayerCredentials", "LayerResolutions" })
            {
                db.Execute($"DELETE FROM {table} WHERE LayerType = @LayerType AND LayerID = @LayerID", "@LayerType", overlay.LayerType, "@LayerID", layerId);
            }
        }

        private static object[] WmsColumns(string name, string copyright, int buffer, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectId, int imageFormatId, bool showLegendButton, bool imageCheckbox, string legendUrl, int legendImageHeight, int legendImageWidth, string exceptions, string abstractText, int tileHeight, int tileWidth, bool displayOutsideMaxExtent, int numOfZoomLevels, string[] layers, bool singleTile)
        {
            // Shared by the WMS and additional WMS writers, which differ only in the proxy
            // columns. layers is stored as one comma-joined string, e.g. { "roads", "rivers" }
            // becomes "roads,rivers", and null stays null.
            return new object[]
            {
                "Name", name, "Copyright", copyright, "Buffer", buffer, "Version", version, "IsBaseLayer", isBaseLayer,
                "IncludeInLayerTree", includeInLayerTree, "Visible", visible, "ProjectionID", Ref(projectionId),
                "TransitionEffectID", Ref(transitionEffectId), "ImageFormatID", Ref(imageFormatId), "ShowLegendButton", showLegendButton,
                "ImageCheckBox", imageCheckbox, "LegendUrl", legendUrl, "LegendImageHeight", legendImageHeight, "LegendImageWidth", legendImageWidth,
                "Exceptions", exceptions, "Abstract", abstractText, "TileHeight", tileHeight, "TileWidth", tileWidth,
                "DisplayOutsideMaxExtent", displayOutsideMaxExtent, "NumZoomLevels", numOfZoomLevels,
                "Layers", layers == null ? null : string.Join(",", layers), "SingleTile", singleTile
            };
        }

        /// <summary>
        /// Adds or updates a WMTS layer, with the matrices of its matrix set.
        /// </summary>
        public bool AddUpdateWMTSLayer(string mapName, int layerId, string name, string copyright, string[] url, string layerName, string matrixSet, int buffer, string requestEncoding, bool visible, int imageFormatId, string formatSuffix, int transitionEffectId, bool imageCheckBox, bool includeInLayerTree, int projectionId, bool isBaseLayer, string style, WMTSSettings settings, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword, string apiKey, string apiKeyParam)
        {
            // The WMTS capabilities are stored as JSON, or null when settings is null. No
            // resolutions are passed, and the matrices are written by the saveMore step inside the
            // same transaction. The int result is turned into a bool, so an update of an unknown
            // id gives false.
            return SaveLayer(mapName, Wmts, layerId, new object[]
            {
                "Name", name, "Copyright", copyright, "LayerName", layerName, "MatrixSet", matrixSet, "Buffer", buffer,
                "RequestEncoding", requestEncoding, "Visible", visible, "ImageFormatID", Ref(imageFormatId), "FormatSuffix", formatSuffix,
                "TransitionEffectID", Ref(transitionEffectId), "ImageCheckBox", imageCheckBox, "IncludeInLayerTree", includeInLayerTree,
                "ProjectionID", Ref(projectionId), "IsBaseLayer", isBaseLayer, "Style", style,
                "SerialisedCapabilities", settings == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(settings),
                "UseProxy", useProxy, "ProxyUrl", proxyUrl, "ApiKey", apiKey, "ApiKeyParam", apiKeyParam
            }, url, useProxy, proxyUserName, proxyPassword, null, (db, id) => SaveWMTSMatrices(db, id, settings, matrixSet)) > 0;
        }

        /// <summary>
        /// Replaces a WMTS layer's matrices with those of its matrix set in the capabilities read.
        /// </summary>
        private static void SaveWMTSMatrices(SqliteDb db, int layerId, WMTSSettings settings, string matrixSet)
        {
            // The first matrix set whose Identifier equals matrixSet is used. A null settings, a
            // null MatrixSets or no match all lead to the return below.
            var set = settings?.MatrixSets?.FirstOrDefault(m => m.Identifier == matrixSet);
            // Returning here leaves the layer's stored matrices untouched rather than clearing
            // them.
            if (set == null)
            {
                return;
            }
            // Existing matrices of the layer are replaced as a whole, never merged.
            db.Execute("DELETE FROM WMTSMatrices WHERE WMTSOverlaysID = @LayerID", "@LayerID", layerId);
            // MatrixIndex keeps each matrix at its position within the set.
            for (int i = 0; i < set.Matrices.Count; i++)
            {
                var m = set.Matrices[i];
                db.Execute("INSERT INTO WMTSMatrices (WMTSOverlaysID, Identifier, ScaleDenominator, TopLeftCornerX, TopLeftCornerY, TileWidth, TileHeight, MatrixWidth, MatrixHeight, MatrixIndex) " +
                           "VALUES (@LayerID, @Identifier, @Scale, @X, @Y, @TileWidth, @TileHeight, @MatrixWidth, @MatrixHeight, @Index)",
                           "@LayerID", layerId, "@Identifier", m.Identifier, "@Scale", m.ScaleDenominator, "@X", m.TopLeftCornerX, "@Y", m.TopLeftCornerY,
                           "@TileWidth", m.TileWidth, "@TileHeight", m.TileHeight, "@MatrixWidth", m.MatrixWidth, "@MatrixHeight", m.MatrixHeight, "@Index", i);
            }
        }

        /// <summary>
        /// Adds or updates a WMS layer.
        /// </summary>
        public int AddUpdateWMSLayer(string mapName, int layerId, string name, string[] url, string copyright, int buffer, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectId, int imageFormatId, bool showLegendButton, bool imageCheckbox, string legendUrl, int legendImageHeight, int legendImageWidth, string exceptions, string abstractText, int tileHeight, int tileWidth, bool displayOutsideMaxExtent, int numOfZoomLevels, string[] layers, bool singleTile, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword)
        {
            // The proxy columns are appended to the common WMS pairs. The proxy url is stored in
            // the row, while the user name and password go to LayerCredentials through SaveLayer.
            var columns = WmsColumns(name, copyright, buffer, version, isBaseLayer, includeInLayerTree, visible, projectionId, transitionEffectId, imageFormatId, showLegendButton, imageCheckbox, legendUrl, legendImageHeight, legendImageWidth, exceptions, abstractText, tileHeight, tileWidth, displayOutsideMaxExtent, numOfZoomLevels, layers, singleTile)
                .Concat(new object[] { "UseProxy", useProxy, "ProxyUrl", proxyUrl }).ToArray();
            return SaveLayer(mapName, Wms, layerId, columns, url, useProxy, proxyUserName, proxyPassword);
        }

        /// <summary>
        /// Adds or updates an additional (user-addable) WMS layer.
        /// </summary>
        public int AddUpdateAdditionalWMSLayer(string mapName, int layerId, string name, string[] url, string copyright, int buffer, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectId, int imageFormatId, bool showLegendButton, bool imageCheckbox, string legendUrl, int legendImageHeight, int legendImageWidth, string exceptions, string abstractText, int tileHeight, int tileWidth, bool displayOutsideMaxExtent, int numOfZoomLevels, string[] layers, bool singleTile)
        {
            var columns = WmsColumns(name, copyright, buffer, version, isBaseLayer, includeInLayerTree, visible, projectionId, transitionEffectId, imageFormatId, showLegendButton, imageCheckbox, legendUrl, legendImageHeight, legendImageWidth, exceptions, abstractText, tileHeight, tileWidth, displayOutsideMaxExtent, numOfZoomLevels, layers, singleTile);
            // No proxy arguments are passed, so each save clears any credentials stored under this
            // layer's additionalwms key.
            return SaveLayer(mapName, AdditionalWms, layerId, columns, url);
        }

        /// <summary>
        /// Adds or updates a WMS layer built from the server's capabilities.
        /// </summary>
        public int AddUpdateWMSFromCapabilitiesLayer(string mapName, int layerId, string name, string[] url, bool individualDataLayers, bool individualBaseLayers, int baseLayerImageFormatId, int dataLayerImageFormatId, bool onlyAddLeafLayers, bool dataLayersInitiallyVisible, int transitionEffectId, bool expandBaseLayerGroup, bool expandDataLayerGroup, bool singleTile, string copyright, int buffer, string initialVisibleBaseLayer, string sld, bool showLegendButton, bool imageCheckBox, bool compositeDataLayer, int projectionId, string exceptions, int tileWidth, int tileHeight, bool sortGroups, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword)
        {
            // Column names are taken as the table has them, e.g. the expandDataLayerGroup argument
            // is stored in ExpandDataLayerGroups and compositeDataLayer in CompositeDataLayers.
            return SaveLayer(mapName, WmsFromCapabilities, layerId, new object[]
            {
                "Name", name, "IndividualDataLayers", individualDataLayers, "IndividualBaseLayers", individualBaseLayers,
                "BaseLayerImageFormatID", Ref(baseLayerImageFormatId), "DataLayerImageFormatID", Ref(dataLayerImageFormatId),
                "OnlyAddLeafLayers", onlyAddLeafLayers, "DataLayersInitiallyVisible", dataLayersInitiallyVisible,
                "TransitionEffectID", Ref(transitionEffectId), "ExpandBaseLayerGroup", expandBaseLayerGroup, "ExpandDataLayerGroups", expandDataLayerGroup,
                "SingleTile", singleTile, "Copyright", copyright, "Buffer", buffer, "InitialVisibleBaseLayer", initialVisibleBaseLayer, "SLD", sld,
                "ShowLegendButton", showLegendButton, "ImageCheckBox", imageCheckBox, "CompositeDataLayers", compositeDataLayer,
                "ProjectionID", Ref(projectionId), "Exceptions", exceptions, "TileWidth", tileWidth, "TileHeight", tileHeight,
                "SortGroups", sortGroups, "UseProxy", useProxy, "ProxyUrl", proxyUrl
            }, url, useProxy, proxyUserName, proxyPassword);
        }

        /// <summary>
        /// Adds or updates a WFS layer (a WFS server layer when isServer).
        /// </summary>
        public int AddUpdateWFSLayer(string mapName, int layerId, string name, string[] url, string copyright, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectId, bool imageCheckbox, string geometryName, string featurePrefix, string featureNamespace, string maxFeatures, bool getSchemaData, int mapStyleId, string layerName, bool isServer)
        {
            // maxFeatures arrives as text and is stored as a number.
            int max;
            // The invariant culture and NumberStyles.Integer accept a plain signed number such as
            // "250" or "-1". Text that does not parse, including "", null and "1,000", leaves max
            // at 0, and 0 is what gets stored.
            int.TryParse(maxFeatures, NumberStyles.Integer, CultureInfo.InvariantCulture, out max);
            return SaveLayer(mapName, Wfs, layerId, new object[]
            {
                "Name", name, "Copyright", copyright, "Version", version, "IsBaseLayer", isBaseLayer, "IncludeInLayerTree", includeInLayerTree,
                "Visible", visible, "ProjectionID", Ref(projectionId), "TransitionEffectID", Ref(transitionEffectId), "ImageCheckBox", imageCheckbox,
                "GeometryName", geometryName, "FeaturePrefix", featurePrefix, "FeatureNamespace", featureNamespace, "MaxFeatures", max,
                "GetSchemaData", getSchemaData, "StyleMapID", Ref(mapStyleId), "LayerName", layerName, "IsServer", isServer
            }, url);
        }

        /// <summary>
        /// Adds or updates a tile cache layer with the cache's resolutions.
        /// </summary>
        public int AddUpdateTileCacheLayer(string mapName, int layerId, string name, string[] url, string layer, int imageFormatId, bool imageCheckBox, int transitionEffectId, bool includeInLayerTree, int projectionId, bool visible, int tileHeight, int tileWidth, string copyright, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword, double[] resolutions)
        {
            // Urls, proxy credentials and resolutions are all written. A null resolutions array
            // keeps the stored ones.
            return SaveLayer(mapName, TileCache, layerId, new object[]
            {
                "Name", name, "Layer", layer, "ImageFormatID", Ref(imageFormatId), "ImageCheckBox", imageCheckBox,
                "TransitionEffectID", Ref(transitionEffectId), "IncludeInLayerTree", includeInLayerTree, "ProjectionID", Ref(projectionId),
                "Visible", visible, "TileHeight", tileHeight, "TileWidth", tileWidth, "Copyright", copyright, "UseProxy", useProxy, "ProxyUrl", proxyUrl
            }, url, useProxy, proxyUserName, proxyPassword, resolutions);
        }

        /// <summary>
        /// Adds or updates an XYZ (regular tile cache) layer with the cache's resolutions.
        /// </summary>
        public int AddUpdateXYZLayer(string mapName, int layerId, string name, string[] url, bool visible, bool showImageCheckBox, int projectionId, string copyright, int tileHeight, int tileWidth, int transitionEffectId, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword, double[] resolutions)
        {
            // Like the tile cache writer, with fewer columns. The resolutions passed replace the
            // stored ones when not null.
            return SaveLayer(mapName, Xyz, layerId, new object[]
            {
                "Name", name, "Visible", visible, "ImageCheckBox", showImageCheckBox, "ProjectionID", Ref(projectionId), "Copyright", copyright,
                "TileHeight", tileHeight, "TileWidth", tileWidth, "TransitionEffectID", Ref(transitionEffectId), "UseProxy", useProxy, "ProxyUrl", proxyUrl
            }, url, useProxy, proxyUserName, proxyPassword, resolutions);
        }

        /// <summary>
        /// Adds or updates an OpenStreetMap layer.
        /// </summary>
        public int AddUpdateOSMLayer(string mapName, int layerId, string name, string[] url, bool sphericalMercator, bool showImageCheckBox, bool visible, string copyright, int numZoomLevels)
        {
            // Urls are written, but no proxy arguments are passed, so any stored credentials of
            // the layer are cleared.
            return SaveLayer(mapName, Osm, layerId, new object[]
            {
                "Name", name, "SphericalMercator", sphericalMercator, "ImageCheckBox", showImageCheckBox, "Visible", visible,
                "Copyright", copyright, "NumZoomLevels", numZoomLevels
            }, url);
        }

        /// <summary>
        /// Adds or updates a GeognoSIS 8 layer.
        /// </summary>
        public int AddUpdateGeognoSIS8Layer(string mapName, int layerId, string name, string url, int projectionId, bool expandDataLayerGroups, string copyright, int tileHeight, int tileWidth, string swdPath, int photometricInterpretationId, bool includeInLayerTree, bool singleTile)
        {
            // The single url is wrapped in a one-item array. A null url keeps the stored urls
            // instead of clearing them.
            return SaveLayer(mapName, GeognoSIS8, layerId, new object[]
            {
                "Name", name, "ProjectionID", Ref(projectionId), "ExpandDataLayerGroups", expandDataLayerGroups, "Copyright", copyright,
                "TileHeight", tileHeight, "TileWidth", tileWidth, "SwdPath", swdPath,
                "PhotometricInterpretationID", Ref(photometricInterpretationId), "IncludeInLayerTree", includeInLayerTree, "SingleTile", singleTile
            }, url == null ? null : new[] { url });
        }

        /// <summary>
        /// Adds or updates a Bing layer (layerType is a BingOverlayTypes id).
        /// </summary>
        public int AddUpdateBingLayer(string mapName, int layerId, string layerName, int layerType, string apiKey, bool layerVisible)
        {
            // Bing has no layer type key, and no urls or proxy are passed, so only the BingOverlay
            // row is written.
            return SaveLayer(mapName, Bing, layerId, new object[]
            {
                "Name", layerName, "BingOverlayTypeID", Ref(layerType), "ApiKey", apiKey, "Visible", layerVisible
            });
        }

        /// <summary>
        /// Adds or updates a Google layer (layerTypeValue is a GoogleLayerTypes id).
        /// </summary>
        public int AddUpdateGoogleLayer(string mapName, int layerId, string name, bool isBaseLayer, bool includeInLayerTree, bool sphericalMercator, int layerTypeValue)
        {
            // As with Bing, only the GoogleOverlays row is written. Its id column is LayerID.
            return SaveLayer(mapName, Google, layerId, new object[]
            {
                "Name", name, "IsBaseLayer", isBaseLayer, "IncludeInLayerTree", includeInLayerTree, "SphericalMercator", sphericalMercator,
                "GoogleLayerTypeID", Ref(layerTypeValue)
            });
        }

        /// <summary>
        /// Adds or updates a GeognoSIS tile service layer.
        /// </summary>
        public int AddUpdateGeognoSISTileServiceLayer(string mapName, int layerId, string name, bool visible, string url, string copyright, string layer, bool isBaseLayer, bool includeInLayerTree, int projectionId, int imageFormatId, double factor, int increment, int initialSize, double originX, double originY, int tileWidth, int tileHeight, int transitionEffect, int buffer)
        {
            // The single url is handled as for GeognoSIS 8. The transitionEffect argument is
            // stored in TransitionEffectID.
            return SaveLayer(mapName, TileService, layerId, new object[]
            {
                "Name", name, "Visible", visible, "Copyright", copyright, "Layer", layer, "IsBaseLayer", isBaseLayer,
                "IncludeInLayerTree", includeInLayerTree, "ProjectionID", Ref(projectionId), "ImageFormatID", Ref(imageFormatId),
                "Factor", factor, "Increment", increment, "InitialSize", initialSize, "OriginX", originX, "OriginY", originY,
                "TileWidth", tileWidth, "TileHeight", tileHeight, "TransitionEffectID", Ref(transitionEffect), "Buffer", buffer
            }, url == null ? null : new[] { url });
        }

        /// <summary>
        /// Adds or updates an additional (user-addable) GeognoSIS 8 file layer.
        /// </summary>
        public int AddUpdateAdditionalGeognoSIS8Layer(string mapName, int layerId, string layerName, string path)
        {
            // This row shares the additional layers' order with the additional WMS rows. With no
            // layer type key, it writes nothing to the shared tables.
            return SaveLayer(mapName, AdditionalGeognoSIS, layerId, new object[] { "Name", layerName, "Path", path });
        }

        /// <summary>Removes a WMTS layer (and its matrices).</summary>
        public int RemoveWMTSLayer(string mapName, int layerId) => RemoveLayer(mapName, Wmts, layerId);

        /// <summary>Removes a WMS layer.</summary>
        public int RemoveWMSLayer(string mapName, int layerId) => RemoveLayer(mapName, Wms, layerId);

        /// <summary>Removes a WMS-from-capabilities layer.</summary>
        public int RemoveWMSFromCapabilitiesLayer(string mapName, int layerId) => RemoveLayer(mapName, WmsFromCapabilities, layerId);

        /// <summary>Removes a WFS layer.</summary>
        public int RemoveWFSLayer(string mapName, int layerId) => RemoveLayer(mapName, Wfs, layerId);

        /// <summary>Removes a tile cache layer.</summary>
        public int RemoveTileCacheLayer(string mapName, int layerId) => RemoveLayer(mapName, TileCache, layerId);

        /// <summary>Removes an XYZ layer.</summary>
        public int RemoveXYZLayer(string mapName, int layerId) => RemoveLayer(mapName, Xyz, layerId);

        /// <summary>Removes an OpenStreetMap layer.</summary>
        public int RemoveOSMLayer(string mapName, int layerId) => RemoveLayer(mapName, Osm, layerId);

        /// <summary>Removes a GeognoSIS 8 layer.</summary>
        public int RemoveGeognoSIS8Layer(string mapName, int layerId) => RemoveLayer(mapName, GeognoSIS8, layerId);

        /// <summary>Removes a Bing layer.</summary>
        public int RemoveBingLayer(string mapName, int layerId) => RemoveLayer(mapName, Bing, layerId);

        /// <summary>Removes a Google layer.</summary>
        public int RemoveGoogleLayer(string mapName, int layerId) => RemoveLayer(mapName, Google, layerId);

        /// <summary>Removes a GeognoSIS tile service layer.</summary>
        public int RemoveGeognoSISTileServiceLayer(string mapName, int layerId) => RemoveLayer(mapName, TileService, layerId);

        /// <summary>Removes an additional GeognoSIS 8 file layer.</summary>
        public int RemoveGeognoSIS8AdditionalLayer(string mapName, int layerId) => RemoveLayer(mapName, AdditionalGeognoSIS, layerId);

        /// <summary>Removes an additional WMS layer.</summary>
        public int RemoveAdditionalWMSLayer(string mapName, int layerId) => RemoveLayer(mapName, AdditionalWms, layerId);
    }
}
