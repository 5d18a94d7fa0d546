/*
 * Reads a map's stored configuration out of the SQLite configuration database and assembles the
 * objects the map page is built from. GetMapConfiguration fetches the map row with its projection
 * and report names joined in, then derives scales from the zoom resolutions and adds the extent,
 * initial location, watermark, bookmarks, known projections, drawing styles and both overlay
 * lists. GetOverlays walks one table per layer kind through AddOverlays, which hands each row to
 * an OverlayReader for the kind-specific fields; most readers pass through Http for the columns
 * all HTTP layers share. The overlays are then sorted into a single order. Each query opens and
 * closes its own connection through the shared Query and Scalar helpers, so no state is held
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration.Configuration.Exceptions;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// Reading of maps with their overlays, bookmarks, styles and controls.
    /// </summary>
    public partial class SQLiteConfigReader
    {
        /// <summary>Inches per map unit, for scales from resolutions (OpenLayers' values).</summary>
        private static readonly Dictionary<string, double> s_inchesPerUnit = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            { "m", 39.37 }, { "km", 39370 }, { "ft", 12 }, { "mi", 63360 }, { "degrees", 4374754 }, { "dd", 4374754 }
        };

        /// <summary>The name of the default map (the first map when none is marked), or null when there is no map.</summary>
        /// <returns>The map name or null.</returns>
        public string GetDefaultMapName()
        {
            // A map flagged DefaultMap sorts first, and a NULL flag counts as 0. Ties go to the
            // lowest MapID, so with several flagged maps the oldest wins, and with none flagged
            // the first map created is used. Scalar gives null when the table is empty, and
            // casting null to string leaves null.
            return (string)Scalar("SELECT MapName FROM Map ORDER BY COALESCE(DefaultMap, 0) DESC, MapID LIMIT 1");
        }

        /// <summary>A map's whole configuration, or null when there is no map of that name.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The configuration or null.</returns>
        public MapConfiguration GetMapConfiguration(string mapName)
        {
            // The LEFT JOINs keep the map row when its projection, display projection or report is
            // missing. In that case the joined name columns come back NULL instead of the map
            // being dropped.
            DataTable maps = Query("SELECT m.*, p.Name AS ProjectionName, p.Units AS ProjectionUnits, d.Name AS DisplayProjectionName, r.Name AS ReportName " +
                                   "FROM Map m LEFT JOIN Projections p ON p.ProjectionID = m.ProjectionID " +
                                   "LEFT JOIN Projections d ON d.ProjectionID = m.DisplayProjectionID " +
                                   "LEFT JOIN ReportIt r ON r.ReportID = m.ReportID WHERE m.MapName = @p0", mapName);
            // An unknown map name gives no row. Callers get null rather than an exception.
            if (maps.Rows.Count == 0)
            {
                return null;
            }
            // Only the first row is used. This relies on MapName selecting a single map.
            DataRow row = maps.Rows[0];
            MapConfiguration map = new MapConfiguration
            {
                MapID = GetInt(row, "MapID"),
                Name = GetString(row, "MapName"),
                Description = GetString(row, "Description"),
                DefaultMap = GetBool(row, "DefaultMap"),
                AllowAnonymousAccess = GetBool(row, "AllowAnonymousAccess"),
                AnnotationLayerEnabled = GetBool(row, "AnnotationLayerEnabled"),
                Projection = BareCode(GetString(row, "ProjectionName")),
                DisplayProjection = BareCode(GetString(row, "DisplayProjectionName")),
                DPI = GetInt(row, "DPI"),
                ProxyHost = GetString(row, "ProxyHost"),
                EnableKineticPan = GetBool(row, "EnableKineticPan"),
                EnableWatermark = GetBool(row, "EnableWatermark"),
                GeolocationResolution = GetDouble(row, "GeolocationResolution"),
                LocalKnowledgeID = GetNullableInt(row, "LocalKnowledgeID"),
                ReportId = GetNullableInt(row, "ReportID"),
                ReportName = GetString(row, "ReportName"),
                SearchByAreaIcon = GetIcon(GetNullableInt(row, "SearchByAreaIconID")),
                ZoomToCoordinateIcon = GetIcon(GetNullableInt(row, "ZoomToCoordinateIconID"))
            };
            // Units are set only when the joined projection has them. Otherwise map.Units keeps
            // the value the object was created with, and the scale step below treats null as
            // metres.
            if (!row.IsNull("ProjectionUnits"))
            {
                map.Units = GetString(row, "ProjectionUnits");
            }

            // Smallest first: the map writes them in reverse, largest first, as OpenLayers takes them.
            map.Resolutions = GetResolutions(mapName).Select(r => r.Resolution).OrderBy(r => r).ToArray();
            // Scale is resolution times inches per unit times DPI, rounded. For example, a
            // resolution of 0.5 in metres at 96 DPI gives 0.5 × 39.37 × 96 = 1889.76, which rounds
            // to 1890. Null or unrecognised units fall back to the metre factor.
            double inches;
            if (!s_inchesPerUnit.TryGetValue(map.Units ?? "m", out inches))
            {
                inches = s_inchesPerUnit["m"];
            }
            // Scales are derived from the already sorted resolutions, so they come out smallest
            // first and each one lines up by index with its resolution.
            map.Scales = map.Resolutions.Select(r => Math.Round(r * inches * map.DPI)).ToArray();

            // A MaxExtentID that points at no Extents row leaves RestrictedExtent unset, just as a
            // NULL MaxExtentID does.
            int? maxExtentId = GetNullableInt(row, "MaxExtentID");
            if (maxExtentId.HasValue)
            {
                DataTable extent = Query("SELECT MinX, MinY, MaxX, MaxY FROM Extents WHERE ExtentID = @p0", maxExtentId.Value);
                if (extent.Rows.Count > 0)
                {
                    DataRow e = extent.Rows[0];
                    map.RestrictedExtent = new Extent(GetDouble(e, "MinX"), GetDouble(e, "MinY"), GetDouble(e, "MaxX"), GetDouble(e, "MaxY"));
                }
            }

            // An initial location is built only when both X and Y are stored. The stored scale is
            // read as a double and rounded to an int, and the resolution is converted to decimal.
            if (!row.IsNull("InitialX") && !row.IsNull("InitialY"))
            {
                map.InitialLocation = new InitialLocation
                {
                    X = GetDouble(row, "InitialX"),
                    Y = GetDouble(row, "InitialY"),
                    Scale = (int)Math.Round(GetDouble(row, "InitialScale")),
                    Resolution = (decimal)GetDouble(row, "InitialResolution"),
                    ShowMarker = GetBool(row, "ShowMarker"),
                    Marker = GetIcon(GetNullableInt(row, "MarkerIconID"))
                };
            }

            // The watermark is loaded only when the map references one that still exists in
            // Watermarks.
            int? watermarkId = GetNullableInt(row, "WatermarkID");
            if (watermarkId.HasValue)
            {
                DataTable watermark = Query("SELECT WatermarkID, Name, FileName, Width, Height FROM Watermarks WHERE WatermarkID = @p0", watermarkId.Value);
                if (watermark.Rows.Count > 0)
                {
                    DataRow w = watermark.Rows[0];
                    // The ImageInfo here is built only to turn the stored FileName into a URL. Its
                    // zero sizes and id of -1 are not used, and the width and height come from the
                    // watermark row instead.
                    map.Watermark = new Watermark
                    {
                        Id = GetInt(w, "WatermarkID"),
                        Name = GetString(w, "Name"),
                        Url = new ImageInfo(GetString(w, "FileName"), 0, 0, 0, 0, -1).GetImageUrl(),
                        Width = GetInt(w, "Width"),
                        Height = GetInt(w, "Height")
                    };
                }
            }

            // Each bookmark's Id is its ExtentID. This is the id UpdateBookmark and RemoveBookmark
            // of the writer take.
            map.Bookmarks = GetBookmarks(mapName).Select(b => new Bookmark
            {
                Id = b.ExtentID,
                Name = b.Name,
                Extent = new Extent(b.MinX, b.MinY, b.MaxX, b.MaxY)
            }).ToArray();

            // Every projection that has a Definition is loaded, not only the ones this map uses.
            // This lets the client transform between any of them.
            map.KnownProjections.Projections = Query("SELECT Name, Definition FROM Projections WHERE Definition IS NOT NULL ORDER BY ProjectionID").Rows
                .Cast<DataRow>().Select(p => new Projection(GetString(p, "Name"), GetString(p, "Definition"))).ToArray();

            // Drawing styles are loaded only when the map has a style map. The client keeps them
            // under the window property "drawingStyleMap".
            int? styleMapId = GetNullableInt(row, "StyleMapID");
            if (styleMapId.HasValue)
            {
                map.DrawingStyles = GetDrawingStyles(styleMapId.Value, "drawingStyleMap");
            }

            // The ordinary and the additional overlays are two separate passes. Each pass looks
            // the map id up again by name.
            map.Overlays = GetOverlays(mapName, false);
            map.AdditionalOverlays = GetOverlays(mapName, true);
            return map;
        }

        /// <summary>A map's overlays, or its additional (user-addable) overlays, in their order.</summary>
        /// <param name="mapName">Map name.</param>
        /// <param name="additional">True for the additional overlays.</param>
        /// <returns>The overlays.</returns>
        public Overlay[] GetOverlays(string mapName, bool additional)
        {
            // The overlay tables are keyed by MapID, so the name is resolved first. An unknown map
            // gives an empty array rather than null.
            object mapIdValue = Scalar("SELECT MapID FROM Map WHERE MapName = @p0", mapName);
            if (mapIdValue == null)
            {
                return new Overlay[0];
            }
            // The boxed id is converted with the invariant culture, whatever numeric type the
            // provider returned, and is then passed to each table query.
            long mapId = Convert.ToInt64(mapIdValue, CultureInfo.InvariantCulture);
            List<KeyValuePair<int, Overlay>> overlays = new List<KeyValuePair<int, Overlay>>();
            // Additional overlays come from two tables only, and every one of them is flagged
            // IsAdditional. GeognoSIS file layers pass a null layer type, so no LayerUrls lookup
            // is made for them.
            if (additional)
            {
                // Additional WMS rows reuse ReadWMS. Their URLs are stored under the layer type
                // "additionalwms", which keeps them apart from the ordinary WMS layers that share
                // LayerUrls.
                AddOverlays(overlays, mapId, "MapAdditionalWMSLayers", "MapAdditionalWMSLayersID", "additionalwms", ReadWMS);
                AddOverlays(overlays, mapId, "MapAdditionalGeognoSISLayers", "MapAdditionalGeognoSISLayersID", null, ReadAdditionalGeognoSIS);
                foreach (KeyValuePair<int, Overlay> overlay in overlays)
                {
                    overlay.Value.IsAdditional = true;
                }
            }
            else
            {
                // The order of these calls fixes the order of overlays that share an OverlayIndex,
                // because the final sort is stable. Bing and Google pass a null layer type and so
                // get no URLs.
                AddOverlays(overlays, mapId, "WMSOverlays", "WMSOverlayID", "wms", ReadWMS);
                AddOverlays(overlays, mapId, "WMSFromCapabilitiesOverlays", "WMSFromCapabilitiesOverlayID", "wmsfromcapabilities", ReadWMSFromCapabilities);
                AddOverlays(overlays, mapId, "WFSOverlays", "WFSOverlayID", "wfs", ReadWFS);
                AddOverlays(overlays, mapId, "TileCacheOverlays", "TileCacheOverlaysID", "tilecache", ReadTileCache);
                AddOverlays(overlays, mapId, "XYZOverlays", "XYZOverlayID", "xyz", ReadXYZ);
                AddOverlays(overlays, mapId, "OSMOverlays", "OSMOverlayID", "osm", ReadOSM);
                AddOverlays(overlays, mapId, "GeognoSIS8Overlays", "GeognoSIS8OverlaysID", "geognosis8", ReadGeognoSIS8);
                AddOverlays(overlays, mapId, "TileServiceOverlays", "TileServiceOverlayID", "tileservice", ReadTileService);
                AddOverlays(overlays, mapId, "WMTSOverlays", "WMTSOverlaysID", "wmts", ReadWMTS);
                AddOverlays(overlays, mapId, "BingOverlay", "BingOverlayID", null, ReadBing);
                // The Google table's key column is LayerID. AddOverlays reads each row's id from
                // whichever column is named here.
                AddOverlays(overlays, mapId, "GoogleOverlays", "LayerID", null, ReadGoogle);
            }
            // One order across the tables (OverlayIndex, set by SaveLayersOrder); the stable sort keeps table order for ties.
            return overlays.OrderBy(o => o.Key).Select(o => o.Value).ToArray();
        }

        /// <summary>The icon of a map's embeddable version, or null.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The icon or null.</returns>
        public ImageInfo GetEmbeddableMapIcon(string mapName)
        {
            // This gives null when the map does not exist, when its EmbeddableMapIconID is NULL,
            // or when the icon row is gone.
            return GetIcon(GetNullableIntScalar("SELECT EmbeddableMapIconID FROM Map WHERE MapName = @p0", mapName));
        }

        /// <summary>A map's front page, or null when there is no map of that name.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The front page or null.</returns>
        public FrontPage GetMapFrontPage(string mapName)
        {
            // Width and height are read even when there is no content. Show is true, and a
            // template is attached, only when the content is a non-empty string.
            DataTable table = Query("SELECT FrontPageContent, FrontPageWidth, FrontPageHeight FROM Map WHERE MapName = @p0", mapName);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            string content = GetString(row, "FrontPageContent");
            return new FrontPage
            {
                Show = !string.IsNullOrEmpty(content),
                Width = GetInt(row, "FrontPageWidth"),
                Height = GetInt(row, "FrontPageHeight"),
                Template = string.IsNullOrEmpty(content) ? null : new FrontPageTemplate { TemplateString = content }
            };
        }

        /// <summary>The page controls set for a map.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The controls.</returns>
        public MapControl[] GetControls(string mapName)
        {
            // Controls are joined through the map name and listed alphabetically by control name.
            // Visible is the per-map setting stored in MapControls.
            return Query("SELECT c.ControlID, c.Name, mc.Visible FROM MapControls mc JOIN Controls c ON c.ControlID = mc.ControlID " +
                         "JOIN Map m ON m.MapID = mc.MapID WHERE m.MapName = @p0 ORDER BY c.Name", mapName).Rows.Cast<DataRow>()
                .Select(r => new MapControl { ControlID = GetString(r, "ControlID"), Name = GetString(r, "Name"), Visible = GetBool(r, "Visible") })
                .ToArray();
        }

        /// <summary>Names and descriptions of the given maps (those that exist), by name.</summary>
        /// <param name="mapNames">Map names.</param>
        /// <returns>The descriptions.</returns>
        public MapDescription[] GetMapDescriptions(string[] mapNames)
        {
            // A null array is treated as empty, which gives an empty result. The output follows
            // GetMaps' order, not the order of the names asked for, and a repeated name yields one
            // entry. Matching is case-sensitive.
            HashSet<string> wanted = new HashSet<string>(mapNames ?? new string[0]);
            return GetMaps().Where(m => wanted.Contains(m.MapName))
                .Select(m => new MapDescription { Name = m.MapName, Description = m.Description }).ToArray();
        }

        /// <summary>A map's style of an intent and style type.</summary>
        /// <param name="mapName">Map name.</param>
        /// <param name="intent">Intent.</param>
        /// <param name="styleType">Style type.</param>
        /// <returns>The settings, with the line dash styles offered.</returns>
        /// <exception cref="NoMapsException">No style of that kind is stored for the map.</exception>
        public DefaultStyleSettings GetAllStylesByMapNameAndIntent(string mapName, IntentTypeEnum intent, StyleTypeEnum styleType)
        {
            // Intent and style type are compared as their integer enum values. When several rows
            // match, only the first is used.
            DataTable table = Query("SELECT s.*, l.Name AS DashName, l.ImageUrl AS DashImageUrl FROM Styles s JOIN Map m ON m.StyleMapID = s.StyleMapID " +
                                    "LEFT JOIN LineDashStyles l ON l.LineDashStyleID = s.LineDashStyleID " +
                                    "WHERE m.MapName = @p0 AND s.Intent = @p1 AND s.StyleType = @p2", mapName, (int)intent, (int)styleType);
            if (table.Rows.Count == 0)
            {
                // A map that does not exist and a map with no style of this intent and type both
                // end here.
                throw new NoMapsException(string.Format("No {0} {1} style is stored for map '{2}'", intent, styleType, mapName));
            }
            DataRow row = table.Rows[0];
            DefaultStyleSettings settings = new DefaultStyleSettings
            {
                StyleMapId = GetInt(row, "StyleMapID"),
                LineColour = GetString(row, "LineColour"),
                FillColour = GetString(row, "FillColour"),
                TextColour = GetString(row, "TextColour"),
                FontFamily = GetString(row, "FontFamily"),
                FontSize = GetInt(row, "FontSize"),
                LineWidth = GetInt(row, "LineWidth"),
                PointRadius = GetInt(row, "PointRadius"),
                StrokeOpacity = GetDouble(row, "StrokeOpacity"),
                FillOpacity = GetDouble(row, "FillOpacity"),
                PointStyle = GetIcon(GetNullableInt(row, "IconID"))
            };
            // Every line dash style is offered, keyed by name, so a later row with the same name
            // replaces an earlier one in the dictionary.
            foreach (DataRow dash in Query("SELECT LineDashStyleID, Name, ImageUrl FROM LineDashStyles ORDER BY LineDashStyleID").Rows)
            {
                LineDashStyle style = new LineDashStyle { id = GetInt(dash, "LineDashStyleID"), name = GetString(dash, "Name"), imageUrl = GetString(dash, "ImageUrl") };
                settings.AvailableLineDashStyles[style.name] = style;
            }
            // The selected dash is looked up by the name joined from LineDashStyles. That name was
            // loaded into the dictionary above, so it is found there.
            if (!row.IsNull("DashName"))
            {
                settings.LineStyle = settings.AvailableLineDashStyles[GetString(row, "DashName")];
                settings.LineStyleImage = settings.LineStyle.imageUrl;
            }
            return settings;
        }

        /// <summary>
        /// Builds the OpenLayers style map of a stored style set: the drawing style is the "default" render intent, the
        /// highlight style "select" and the marker style "temporary"; each gives the point, line and polygon symbolizers.
        /// </summary>
        /// <param name="styleMapId">StyleMapID.</param>
        /// <param name="variableName">Window property the client keeps the style map in.</param>
        /// <returns>The styles.</returns>
        private DrawingStyles GetDrawingStyles(int styleMapId, string variableName)
        {
            // Only layer-type styles take part. Each stored intent becomes one render intent, in
            // ascending Intent order.
            List<Intent> intents = new List<Intent>();
            DataTable styles = Query("SELECT s.*, l.Name AS DashName FROM Styles s LEFT JOIN LineDashStyles l ON l.LineDashStyleID = s.LineDashStyleID " +
                                     "WHERE s.StyleMapID = @p0 AND s.StyleType = @p1 ORDER BY s.Intent", styleMapId, (int)StyleTypeEnum.layer);
            foreach (DataRow row in styles.Rows)
            {
                IntentTypeEnum intentType = (IntentTypeEnum)GetInt(row, "Intent");
                // Drawing maps to "default" and highlight to "select". Any other intent value
                // becomes "temporary".
                Intent intent = new Intent
                {
                    Name = intentType == IntentTypeEnum.drawing ? "default" : intentType == IntentTypeEnum.highlight ? "select" : "temporary"
                };
                // These stroke properties are common to all three geometry kinds. Each symbolizer
                // gets its own copy of the dictionary, so adding fill or point keys to one does
                // not change the others.
                Dictionary<string, object> common = new Dictionary<string, object>
                {
                    { "strokeColor", GetString(row, "LineColour") },
                    { "strokeOpacity", GetDouble(row, "StrokeOpacity") },
                    { "strokeWidth", GetInt(row, "LineWidth") }
                };
                if (!row.IsNull("DashName"))
                {
                    common["strokeDashstyle"] = GetString(row, "DashName");
                }
                DrawingStyle line = new DrawingStyle { Name = "line", Properties = new Dictionary<string, object>(common) };
                DrawingStyle polygon = new DrawingStyle { Name = "polygon", Properties = new Dictionary<string, object>(common) };
                polygon.Properties["fillColor"] = GetString(row, "FillColour");
                polygon.Properties["fillOpacity"] = GetDouble(row, "FillOpacity");
                // The point symbolizer copies the polygon's properties, so it carries stroke and
                // fill as well as the radius.
                DrawingStyle point = new DrawingStyle { Name = "point", Properties = new Dictionary<string, object>(polygon.Properties) };
                point.Properties["pointRadius"] = GetInt(row, "PointRadius");
                ImageInfo icon = GetIcon(GetNullableInt(row, "IconID"));
                if (icon != null)
                {
                    point.Properties["externalGraphic"] = icon.GetImageUrl();
                    point.Properties["graphicWidth"] = icon.Width;
                    point.Properties["graphicHeight"] = icon.Height;
                    // The icon's offsets are negated. OpenLayers positions the graphic's top-left
                    // corner relative to the point, so an icon offset of 8 becomes -8 and shifts
                    // the image 8 pixels left.
                    point.Properties["graphicXOffset"] = -icon.OffsetX;
                    point.Properties["graphicYOffset"] = -icon.OffsetY;
                }
                intent.DrawingStyles["point"] = point;
                intent.DrawingStyles["line"] = line;
                intent.DrawingStyles["polygon"] = polygon;
                intents.Add(intent);
            }
            // MapName carries the client variable name, not a map's name.
            return new DrawingStyles { MapName = variableName, RenderIntent = intents.ToArray() };
        }

        /// <summary>
        /// Builds the kind-specific overlay from a row. AddOverlays then sets the id, name,
        /// visibility and base-layer flag on the result.
        /// </summary>
        private delegate Overlay OverlayReader(DataRow row, long layerId, Url[] urls, string layerType);

        /// <summary>Reads the overlays of one table of a map, with their urls, keyed by their OverlayIndex.</summary>
        private void AddOverlays(List<KeyValuePair<int, Overlay>> overlays, long mapId, string table, string idColumn, string layerType, OverlayReader read)
        {
            // The table and id column names are formatted into the SQL, and only the map id is a
            // parameter. LookupJoins always defines the p, f and e aliases, so the select list is
            // valid for every table. Within a table, equal OverlayIndex values fall back to id
            // order.
            DataTable rows = Query(string.Format("SELECT t.*, p.Name AS ProjectionName, f.Name AS ImageFormatName, e.Name AS TransitionEffectName " +
                                                 "FROM {0} t {1} WHERE t.MapID = @p0 ORDER BY t.OverlayIndex, t.{2}", table, LookupJoins(table), idColumn), mapId);
            foreach (DataRow row in rows.Rows)
            {
                // Each table names its key differently, so the id is read from the column given by
                // the caller.
                long layerId = Convert.ToInt64(row[idColumn], CultureInfo.InvariantCulture);
                // A null layer type means the kind stores no URLs, and the query is skipped. URLs
                // keep their UrlIndex order, with the row id breaking ties.
                Url[] urls = layerType == null ? new Url[0] :
                    Query("SELECT Url FROM LayerUrls WHERE LayerType = @p0 AND LayerID = @p1 ORDER BY UrlIndex, LayerUrlID", layerType, layerId).Rows
                        .Cast<DataRow>().Select(u => new Url(GetString(u, "Url"))).ToArray();
                Overlay overlay = read(row, layerId, urls, layerType);
                overlay.LayerId = (int)layerId;
                overlay.Name = GetString(row, "Name");
                // Visible and IsBaseLayer are copied only when the table has such a column. A
                // value a reader set itself, such as Bing's IsBaseLayer or Google's Visible,
                // stands only where the column is absent.
                if (row.Table.Columns.Contains("Visible"))
                {
                    overlay.Visible = GetBool(row, "Visible");
                }
                if (row.Table.Columns.Contains("IsBaseLayer"))
                {
                    overlay.IsBaseLayer = GetBool(row, "IsBaseLayer");
                }
                // The key is the OverlayIndex that GetOverlays sorts all tables by.
                overlays.Add(new KeyValuePair<int, Overlay>(GetInt(row, "OverlayIndex"), overlay));
            }
        }

        /// <summary>Joins of an overlay table's projection, image format and transition effect names (NULL where it has none).</summary>
        private static string LookupJoins(string table)
        {
            // These tables have none of the three lookup columns. Joining on 0 still defines the
            // aliases, and because it is a LEFT JOIN each row is kept with the names NULL.
            string[] noColumns = { "OSMOverlays", "BingOverlay", "GoogleOverlays", "MapAdditionalGeognoSISLayers" };
            if (noColumns.Contains(table))
            {
                return "LEFT JOIN Projections p ON 0 LEFT JOIN ImageFormats f ON 0 LEFT JOIN TransitionEffects e ON 0";
            }
            string projection = "LEFT JOIN Projections p ON p.ProjectionID = t.ProjectionID";
            // These tables carry a projection and usually a transition effect but no
            // ImageFormatID, so only the format join is turned off. GeognoSIS8Overlays also has no
            // transition effect.
            string format = table == "WMSFromCapabilitiesOverlays" || table == "WFSOverlays" || table == "XYZOverlays" || table == "GeognoSIS8Overlays"
                ? "LEFT JOIN ImageFormats f ON 0" : "LEFT JOIN ImageFormats f ON f.ImageFormatID = t.ImageFormatID";
            string effect = table == "GeognoSIS8Overlays" ? "LEFT JOIN TransitionEffects e ON 0" : "LEFT JOIN TransitionEffects e ON e.TransitionEffectID = t.TransitionEffectID";
            return projection + " " + format + " " + effect;
        }

        /// <summary>Sets what every HTTP overlay has from its row (the columns it has).</summary>
        private static T Http<T>(T overlay, DataRow row, Url[] urls) where T : HttpOverlay
        {
            // The projection, format and effect names come from the joins in AddOverlays and may
            // be null. The other fields are set only when the row's table has the column, so an
            // overlay keeps its own values for columns its table lacks.
            DataColumnCollection columns = row.Table.Columns;
            overlay.BaseUrl = urls;
            overlay.Projection = GetString(row, "ProjectionName");
            overlay.ImageFormat = GetString(row, "ImageFormatName");
            overlay.TransitionEffect = GetString(row, "TransitionEffectName");
            if (columns.Contains("Copyright")) overlay.Copyright = GetString(row, "Copyright");
            if (columns.Contains("IncludeInLayerTree")) overlay.IncludeInLayerTree = GetBool(row, "IncludeInLayerTree");
            if (columns.Contains("ImageCheckBox")) overlay.ImageCheckBox = GetBool(row, "ImageCheckBox");
            if (columns.Contains("ShowLegendButton")) overlay.ShowLegendButton = GetBool(row, "ShowLegendButton");
            if (columns.Contains("DisplayOutsideMaxExtent")) overlay.DisplayOutsideMaxExtent = GetBool(row, "DisplayOutsideMaxExtent");
            if (columns.Contains("NumZoomLevels")) overlay.NumZoomLevels = GetInt(row, "NumZoomLevels");
            if (columns.Contains("UseProxy")) overlay.UseProxy = GetBool(row, "UseProxy");
            if (columns.Contains("ProxyUrl")) overlay.ProxyUrl = GetString(row, "ProxyUrl");
            // A tile size needs both dimensions. A table with only one of them leaves TileSize
            // unchanged.
            if (columns.Contains("TileWidth") && columns.Contains("TileHeight"))
            {
                overlay.TileSize = new Size(GetInt(row, "TileWidth"), GetInt(row, "TileHeight"));
            }
            return overlay;
        }

        private static string[] SplitLayers(string layers)
        {
            // Layer names are stored as one comma-separated string and split without trimming.
            // Null or empty gives an empty array, so "a,b" gives two names and "" gives none.
            return string.IsNullOrEmpty(layers) ? new string[0] : layers.Split(',');
        }

        private Overlay ReadWMS(DataRow row, long layerId, Url[] urls, string layerType)
        {
            WMSOverlay wms = Http(new WMSOverlay(), row, urls);
            wms.Buffer = GetInt(row, "Buffer");
            wms.Version = GetString(row, "Version");
            wms.LegendUrl = GetString(row, "LegendUrl");
            wms.LegendImageHeight = GetInt(row, "LegendImageHeight");
            wms.LegendImageWidth = GetInt(row, "LegendImageWidth");
            wms.Exceptions = GetString(row, "Exceptions");
            wms.Abstract = GetString(row, "Abstract");
            wms.Layers = SplitLayers(GetString(row, "Layers"));
            wms.SingleTile = GetBool(row, "SingleTile");
            return wms;
        }

        private Overlay ReadWMSFromCapabilities(DataRow row, long layerId, Url[] urls, string layerType)
        {
            WMSFromCapabilities wms = Http(new WMSFromCapabilities(), row, urls);
            wms.IndividualDataLayers = GetBool(row, "IndividualDataLayers");
            wms.IndividualBaseLayers = GetBool(row, "IndividualBaseLayers");
            // The format IDs are resolved to names one query at a time. A NULL ID matches no row,
            // so the name comes back null.
            wms.BaseLayerImageFormat = (string)Scalar("SELECT Name FROM ImageFormats WHERE ImageFormatID = @p0", GetNullableInt(row, "BaseLayerImageFormatID"));
            wms.DataLayerImageFormat = (string)Scalar("SELECT Name FROM ImageFormats WHERE ImageFormatID = @p0", GetNullableInt(row, "DataLayerImageFormatID"));
            wms.OnlyAddLeafLayers = GetBool(row, "OnlyAddLeafLayers");
            wms.DataLayersIntialyVisible = GetBool(row, "DataLayersInitiallyVisible");
            wms.ExpandBaseLayerGroup = GetBool(row, "ExpandBaseLayerGroup");
            wms.ExpandDatalayerGroups = GetBool(row, "ExpandDataLayerGroups");
            wms.SingleTile = GetBool(row, "SingleTile");
            wms.Buffer = GetInt(row, "Buffer");
            wms.InitialVisibleBaseLayer = GetString(row, "InitialVisibleBaseLayer");
            wms.SLD = GetString(row, "SLD");
            wms.CompositeDataLayers = GetBool(row, "CompositeDataLayers");
            wms.Exceptions = GetString(row, "Exceptions");
            wms.SortGroups = GetBool(row, "SortGroups");
            return wms;
        }

        private Overlay ReadWFS(DataRow row, long layerId, Url[] urls, string layerType)
        {
            // IsServer picks the WFSServerOverlay subclass. The rest of the reading is the same
            // for both.
            WFSOverlay wfs = Http(GetBool(row, "IsServer") ? new WFSServerOverlay() : new WFSOverlay(), row, urls);
            wfs.Version = GetString(row, "Version");
            wfs.WfsGeometryName = GetString(row, "GeometryName");
            wfs.WfsFeaturePrefix = GetString(row, "FeaturePrefix");
            wfs.WfsFeatureNamespace = GetString(row, "FeatureNamespace");
            wfs.MaxFeatures = GetInt(row, "MaxFeatures");
            wfs.GetSchemaData = GetBool(row, "GetSchemaData");
            wfs.IsServer = GetBool(row, "IsServer");
            string layerName = GetString(row, "LayerName");
            // A WFS layer holds at most one feature type name, wrapped as a one-element array.
            wfs.Layers = string.IsNullOrEmpty(layerName) ? new string[0] : new[] { layerName };
            int? styleMapId = GetNullableInt(row, "StyleMapID");
            // Named as its stored style map (the admin editor looks the ID up by it); none gives an empty style set.
            wfs.DrawingStyles = styleMapId.HasValue ? GetDrawingStyles(styleMapId.Value, (string)Scalar("SELECT Name FROM StyleMaps WHERE StyleMapID = @p0", styleMapId.Value)) : new DrawingStyles();
            return wfs;
        }

        private Overlay ReadTileCache(DataRow row, long layerId, Url[] urls, string layerType)
        {
            TileCacheOverlay tileCache = Http(new TileCacheOverlay(), row, urls);
            // Only the Layer column is added to the shared HTTP fields.
            tileCache.Layer = GetString(row, "Layer");
            return tileCache;
        }

        private Overlay ReadXYZ(DataRow row, long layerId, Url[] urls, string layerType)
        {
            // XYZ layers need nothing beyond the shared HTTP fields.
            return Http(new XYZOverlay(), row, urls);
        }

        private Overlay ReadOSM(DataRow row, long layerId, Url[] urls, string layerType)
        {
            OSM osm = Http(new OSM(), row, urls);
            osm.SphericalMercator = GetBool(row, "SphericalMercator");
            return osm;
        }

        private Overlay ReadGeognoSIS8(DataRow row, long layerId, Url[] urls, string layerType)
        {
            GeognoSIS8Overlay geognosis = Http(new GeognoSIS8Overlay(), row, urls);
            // SwdPath is copied as stored, and the photometric interpretation is resolved to its
            // name below.
            geognosis.Swd = GetString(row, "SwdPath");
            geognosis.SingleTile = GetBool(row, "SingleTile");
            geognosis.ExpandDataLayerGroups = GetBool(row, "ExpandDataLayerGroups");
            geognosis.PhotometricInterpretation = (string)Scalar("SELECT Name FROM PhotometricInterpretations WHERE PhotometricInterpretationID = @p0",
                                                                 GetNullableInt(row, "PhotometricInterpretationID"));
            return geognosis;
        }

        private Overlay ReadTileService(DataRow row, long layerId, Url[] urls, string layerType)
        {
            TileService tileService = Http(new TileService(), row, urls);
            // Factor, OriginX and OriginY are copied into f, ox and oy as they stand.
            tileService.f = GetDouble(row, "Factor");
            tileService.ox = GetDouble(row, "OriginX");
            tileService.oy = GetDouble(row, "OriginY");
            tileService.Increment = GetInt(row, "Increment");
            tileService.InitialSize = GetInt(row, "InitialSize");
            tileService.Buffer = GetInt(row, "Buffer");
            string layer = GetString(row, "Layer");
            // As with WFS and WMTS, the single stored layer becomes a one-element array, or an
            // empty one when it is blank.
            tileService.Layers = string.IsNullOrEmpty(layer) ? new string[0] : new[] { layer };
            return tileService;
        }

        private Overlay ReadWMTS(DataRow row, long layerId, Url[] urls, string layerType)
        {
            WMTS wmts = Http(new WMTS(), row, urls);
            wmts.ApiKey = GetString(row, "ApiKey");
            wmts.ApiKeyParam = GetString(row, "ApiKeyParam");
            wmts.Buffer = GetInt(row, "Buffer");
            wmts.FormatSuffix = GetString(row, "FormatSuffix");
            string layerName = GetString(row, "LayerName");
            wmts.Layers = string.IsNullOrEmpty(layerName) ? new string[0] : new[] { layerName };
            wmts.MatrixSet = GetString(row, "MatrixSet");
            wmts.RequestEncoding = GetString(row, "RequestEncoding");
            wmts.SerialisedCapabilities = GetString(row, "SerialisedCapabilities");
            wmts.Style = GetString(row, "Style");
            // Matrices are looked up by the overlay's id and kept in MatrixIndex order, with the
            // row id breaking ties.
            wmts.MatrixIds = Query("SELECT * FROM WMTSMatrices WHERE WMTSOverlaysID = @p0 ORDER BY MatrixIndex, WMTSMatrixID", layerId).Rows.Cast<DataRow>()
                .Select(m => new Matrix
                {
                    Identifier = GetString(m, "Identifier"),
                    ScaleDenominator = GetDouble(m, "ScaleDenominator"),
                    TopLeftCornerX = GetDouble(m, "TopLeftCornerX"),
                    TopLeftCornerY = GetDouble(m, "TopLeftCornerY"),
                    TileWidth = GetInt(m, "TileWidth"),
                    TileHeight = GetInt(m, "TileHeight"),
                    MatrixWidth = GetInt(m, "MatrixWidth"),
                    MatrixHeight = GetInt(m, "MatrixHeight")
                }).ToArray();
            return wmts;
        }

        private Overlay ReadBing(DataRow row, long layerId, Url[] urls, string layerType)
        {
            // Bing layers have no URLs and are always marked as base layers. The stored type ID is
            // resolved to its name.
            return new Bing
            {
                ApiKey = GetString(row, "ApiKey"),
                Type = (string)Scalar("SELECT Name FROM BingOverlayTypes WHERE BingOverlayTypeID = @p0", GetNullableInt(row, "BingOverlayTypeID")),
                IsBaseLayer = true
            };
        }

        private Overlay ReadGoogle(DataRow row, long layerId, Url[] urls, string layerType)
        {
            // Google layers are always visible. Their type is resolved to the stored TypeValue.
            return new Google
            {
                IncludeInLayerTree = GetBool(row, "IncludeInLayerTree"),
                SphericalMercator = GetBool(row, "SphericalMercator"),
                Type = (string)Scalar("SELECT TypeValue FROM GoogleLayerTypes WHERE GoogleLayerTypeID = @p0", GetNullableInt(row, "GoogleLayerTypeID")),
                Visible = true
            };
        }

        private Overlay ReadAdditionalGeognoSIS(DataRow row, long layerId, Url[] urls, string layerType)
        {
            // Additional GeognoSIS file layers carry only a path, with no URLs or lookups.
            return new AdditionalGeognoSIS8FileLayer { Path = GetString(row, "Path") };
        }

        /// <summary>
        /// A projection name's bare EPSG code ("EPSG:27700" gives "27700"), as the map writes it after "EPSG:".
        /// </summary>
        private static string BareCode(string projectionName)
        {
            // Everything after the first colon is kept. A name without a colon is returned whole,
            // because IndexOf gives -1 and the substring starts at 0.
            return projectionName == null ? null : projectionName.Substring(projectionName.IndexOf(':') + 1);
        }

        /// <summary>The icon of an ID, or null when the ID is null or unknown.</summary>
        /// <param name="iconId">IconID or null.</param>
        /// <returns>The icon or null.</returns>
        protected ImageInfo GetIcon(int? iconId)
        {
            // Both a null ID and an ID with no Icons row give null, so callers need no separate
            // checks.
            if (!iconId.HasValue)
            {
                return null;
            }
            DataTable table = Query("SELECT IconID, Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY FROM Icons WHERE IconID = @p0", iconId.Value);
            return table.Rows.Count == 0 ? null : ToIcon(table.Rows[0]);
        }

        /// <summary>An icon from its row.</summary>
        /// <param name="row">Row of the Icons table.</param>
        /// <returns>The icon.</returns>
        protected static ImageInfo ToIcon(DataRow row)
        {
            // The ImageInfo is built from the file, size, offsets and id of the row, and the
            // icon's Name is set as its ImageName.
            return new ImageInfo(GetString(row, "IconFile"), GetInt(row, "IconWidth"), GetInt(row, "IconHeight"), GetInt(row, "OffsetX"), GetInt(row, "OffsetY"), GetInt(row, "IconID"))
            {
                ImageName = GetString(row, "Name")
            };
        }

        /// <summary>A nullable integer from a query, null when it finds no row or NULL.</summary>
        protected int? GetNullableIntScalar(string sql, params object[] values)
        {
            // This is null both when there is no row and when the value is NULL, since Scalar maps
            // DBNull to null. Otherwise the value is converted to int with the invariant culture.
            object value = Scalar(sql, values);
            return value == null ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
