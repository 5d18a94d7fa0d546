using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Talbenor.Configuration.Connectors
{
    public partial class SQLiteConfigWriter
    {
        // ---- Icons and watermarks (ConfigurationManager's write methods) ----------------------------

        /// <summary>
        /// Stores an uploaded icon.
        /// </summary>
        /// <returns>The new icon id.</returns>
        public int AddIcon(ImageInfo icon)
        {
            using (var db = Open())
            {
                int id = db.Insert("INSERT INTO Icons (Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY) VALUES (@Name, @File, @Width, @Height, @OffsetX, @OffsetY)",
                                   "@Name", icon.ImageName ?? icon.FileName, "@File", icon.FileName, "@Width", icon.Width, "@Height", icon.Height,
                                   "@OffsetX", icon.OffsetX, "@OffsetY", icon.OffsetY);
                db.Commit();
                return id;
            }
        }

        /// <summary>
        /// Renames an icon and sets its offsets.
        /// </summary>
        public bool UpdateIcon(int iconId, string name, int offsetX, int offsetY)
        {
            using (var db = Open())
            {
                int updated = db.Execute("UPDATE Icons SET Name = @Name, OffsetX = @OffsetX, OffsetY = @OffsetY WHERE IconID = @IconID",
                                         "@Name", name, "@OffsetX", offsetX, "@OffsetY", offsetY, "@IconID", iconId);
                db.Commit();
                return updated > 0;
            }
        }

        /// <summary>
        /// Removes an icon; the maps, styles, searches and layer templates that used it are left without one.
        /// </summary>
        public bool DeleteIcon(int iconId)
        {
            using (var db = Open())
            {
                foreach (var use in new[] { "Map:MarkerIconID", "Map:EmbeddableMapIconID", "Map:SearchByAreaIconID", "Map:ZoomToCoordinateIconID",
                                            "Styles:IconID", "ReportIt:IconID", "LocalKnowledgeLayerTemplates:IconID",
                                            "SingleSearches:IconID", "OSPlacesSearches:IconID", "OSOpenNamesSearches:IconID" })
                {
                    var parts = use.Split(':');
                    db.Execute($"UPDATE {parts[0]} SET {parts[1]} = NULL WHERE {parts[1]} = @IconID", "@IconID", iconId);
                }
                int removed = db.Execute("DELETE FROM Icons WHERE IconID = @IconID", "@IconID", iconId);
                db.Commit();
                return removed > 0;
            }
        }

        /// <summary>
        /// Stores an uploaded watermark image.
        /// </summary>
        /// <returns>The new watermark id.</returns>
        public int AddWatermark(ImageInfo watermark)
        {
            using (var db = Open())
            {
                int id = db.Insert("INSERT INTO Watermarks (Name, FileName, Width, Height) VALUES (@Name, @File, @Width, @Height)",
                                   "@Name", watermark.ImageName ?? watermark.FileName, "@File", watermark.FileName, "@Width", watermark.Width, "@Height", watermark.Height);
                db.Commit();
                return id;
            }
        }

        /// <summary>
        /// Renames a watermark.
        /// </summary>
        public bool UpdateWatermark(int watermarkId, string name)
        {
            using (var db = Open())
            {
                int updated = db.Execute("UPDATE Watermarks SET Name = @Name WHERE WatermarkID = @ID", "@Name", name, "@ID", watermarkId);
                db.Commit();
                return updated > 0;
            }
        }

        /// <summary>
        /// Removes a watermark; maps that showed it no longer do.
        /// </summary>
        public bool DeleteWatermark(int watermarkId)
        {
            using (var db = Open())
            {
                db.Execute("UPDATE Map SET WatermarkID = NULL, EnableWatermark = 0 WHERE WatermarkID = @ID", "@ID", watermarkId);
                int removed = db.Execute("DELETE FROM Watermarks WHERE WatermarkID = @ID", "@ID", watermarkId);
                db.Commit();
                return removed > 0;
            }
        }

        // ---- Resolutions, layer order, styles ------------------------------------------------------

        /// <summary>
        /// Adds a zoom resolution to a map (resolutions are kept largest first).
        /// </summary>
        public bool AddResolution(string mapName, double resolution)
        {
            using (var db = Open())
            {
                int mapId = GetMapId(db, mapName);
                int added = db.Execute("INSERT INTO Resolutions (MapID, Resolution) VALUES (@MapID, @Resolution)", "@MapID", mapId, "@Resolution", resolution);
                IndexResolutions(db, mapId);
                db.Commit();
                return added > 0;
            }
        }

        /// <summary>
        /// Removes a zoom resolution from a map.
        /// </summary>
        public bool DeleteResolution(string mapName, double resolution)
        {
            using (var db = Open())
            {
                int mapId = GetMapId(db, mapName);
                int removed = db.Execute("DELETE FROM Resolutions WHERE MapID = @MapID AND ABS(Resolution - @Resolution) <= 1e-9 * MAX(ABS(@Resolution), 1)",
                                         "@MapID", mapId, "@Resolution", resolution);
                IndexResolutions(db, mapId);
                db.Commit();
                return removed > 0;
            }
        }

        private static void IndexResolutions(SqliteDb db, int mapId)
        {
            var rows = db.Query("SELECT ResolutionID FROM Resolutions WHERE MapID = @MapID ORDER BY Resolution DESC", "@MapID", mapId);
            for (int i = 0; i < rows.Rows.Count; i++)
            {
                db.Execute("UPDATE Resolutions SET ResolutionIndex = @Index WHERE ResolutionID = @ID", "@Index", i, "@ID", rows.Rows[i][0]);
            }
        }

        /// <summary>
        /// Sets the display order of one layer. <paramref name="table"/> must be an overlay table and
        /// <paramref name="idColumn"/> its id column (or SQLite's rowId).
        /// </summary>
        /// <exception cref="ArgumentException">The table or column is not an overlay table's.</exception>
        public bool SetOverlayIndex(string table, string index, string idColumn, string id)
        {
            var overlay = OverlayTables.Concat(new[] { AdditionalWms, AdditionalGeognoSIS }).FirstOrDefault(o => o.Table == table);
            if (overlay == null)
            {
                throw new ArgumentException($"{table} is not an overlay table.", nameof(table));
            }
            if (idColumn != overlay.IdColumn && !string.Equals(idColumn, "rowId", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"{idColumn} is not the id column of {table}.", nameof(idColumn));
            }
            using (var db = Open())
            {
                int updated = db.Execute($"UPDATE {overlay.Table} SET OverlayIndex = @Index WHERE {idColumn} = @ID",
                                         "@Index", int.Parse(index, CultureInfo.InvariantCulture), "@ID", long.Parse(id, CultureInfo.InvariantCulture));
                db.Commit();
                return updated > 0;
            }
        }

        /// <summary>
        /// Stores one style (intent and type) of a map's style set; a map without a style set gets one.
        /// </summary>
        public bool UpdateStyle(string mapName, IntentTypeEnum intent, StyleTypeEnum styleType, int styleMapId, string lineColour, string fillColour, int lineStyleId, int pinId, double strokeOpacity, double fillOpacity, int lineWidth, string textColour, int fontSize, int pointRadius)
        {
            using (var db = Open())
            {
                int mapId = GetMapId(db, mapName);
                if (styleMapId <= 0)
                {
                    var current = db.Scalar("SELECT StyleMapID FROM Map WHERE MapID = @MapID", "@MapID", mapId);
                    if (current != null)
                    {
                        styleMapId = Convert.ToInt32(current, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        styleMapId = db.Insert("INSERT INTO StyleMaps (Name) VALUES (@Name)", "@Name", UniqueStyleMapName(db, mapName));
                        db.Execute("UPDATE Map SET StyleMapID = @StyleMapID WHERE MapID = @MapID", "@StyleMapID", styleMapId, "@MapID", mapId);
                    }
                }
                var values = new object[]
                {
                    "@StyleMapID", styleMapId, "@Intent", (int)intent, "@StyleType", (int)styleType, "@LineColour", lineColour, "@FillColour", fillColour,
                    "@LineDashStyleID", Ref(lineStyleId), "@IconID", Ref(pinId), "@StrokeOpacity", strokeOpacity, "@FillOpacity", fillOpacity,
                    "@LineWidth", lineWidth, "@TextColour", textColour, "@FontSize", fontSize, "@PointRadius", pointRadius
                };
                int changed = db.Execute("UPDATE Styles SET LineColour = @LineColour, FillColour = @FillColour, LineDashStyleID = @LineDashStyleID, IconID = @IconID, " +
                                         "StrokeOpacity = @StrokeOpacity, FillOpacity = @FillOpacity, LineWidth = @LineWidth, TextColour = @TextColour, " +
                                         "FontSize = @FontSize, PointRadius = @PointRadius WHERE StyleMapID = @StyleMapID AND Intent = @Intent AND StyleType = @StyleType",
                                         values);
                if (changed == 0)
                {
                    changed = db.Execute("INSERT INTO Styles (StyleMapID, Intent, StyleType, LineColour, FillColour, LineDashStyleID, IconID, StrokeOpacity, FillOpacity, LineWidth, TextColour, FontSize, PointRadius) " +
                                         "VALUES (@StyleMapID, @Intent, @StyleType, @LineColour, @FillColour, @LineDashStyleID, @IconID, @StrokeOpacity, @FillOpacity, @LineWidth, @TextColour, @FontSize, @PointRadius)",
                                         values);
                }
                db.Commit();
                return changed > 0;
            }
        }

        // ---- Settings, add-ins, search connectors ---------------------------------------------------

        /// <summary>
        /// Stores an application setting (adding the key when it is new).
        /// </summary>
        public bool UpdateAppSettings(string key, string value)
        {
            using (var db = Open())
            {
                int changed = db.Execute("INSERT OR REPLACE INTO AppSettings (Key, Value) VALUES (@Key, @Value)", "@Key", key, "@Value", value);
                db.Commit();
                return changed > 0;
            }
        }

        /// <summary>
        /// Makes sure a loaded add-in is listed.
        /// </summary>
        public void CheckAddIn(string addInName)
        {
            using (var db = Open())
            {
                db.Execute("INSERT OR IGNORE INTO AddIns (AddInName) VALUES (@Name)", "@Name", addInName);
                db.Commit();
            }
        }

        /// <summary>
        /// Makes sure a search connector class is listed with its configuration class.
        /// </summary>
        public void CheckAddConnectorInfo(string connectorClass, string configurationClass)
        {
            using (var db = Open())
            {
                if (db.Execute("UPDATE SearchConnectors SET ConfigurationClass = @Config WHERE ConnectorClass = @Class AND ConfigurationClass <> @Config",
                               "@Class", connectorClass, "@Config", configurationClass) == 0)
                {
                    db.Execute("INSERT OR IGNORE INTO SearchConnectors (ConnectorClass, ConfigurationClass) VALUES (@Class, @Config)",
                               "@Class", connectorClass, "@Config", configurationClass);
                }
                db.Commit();
            }
        }

        // ---- Proxy allowed hosts ------------------------------------------------------------------

        /// <summary>
        /// Adds a host the proxy may forward to.
        /// </summary>
        /// <returns>The new row's id.</returns>
        public int AddProxy(string allowedHost)
        {
            using (var db = Open())
            {
                int id = db.Insert("INSERT INTO ProxyAllowedHosts (Host) VALUES (@Host)", "@Host", allowedHost);
                db.Commit();
                return id;
            }
        }

        /// <summary>
        /// Removes a host the proxy may forward to.
        /// </summary>
        public bool RemoveProxy(int id)
        {
            using (var db = Open())
            {
                int removed = db.Execute("DELETE FROM ProxyAllowedHosts WHERE AllowedHostID = @ID", "@ID", id);
                db.Commit();
                return removed > 0;
            }
        }

        // ---- Connection strings and coordinate reference systems ----------------------------------

        /// <summary>
        /// Adds (ID &lt;= 0) or updates a database or web-service connection.
        /// </summary>
        /// <returns>The connection's id.</returns>
        public long AddUpdateConnectionString(ConnectionStrings.DBConnectionBase connection)
        {
            int type = connection is ConnectionStrings.AccessConnection ? 1
                     : connection is ConnectionStrings.SQLServerConnection ? 2
                     : connection is ConnectionStrings.OracleConnection ? 3
                     : connection is ConnectionStrings.PostGisConnection ? 4
                     : connection is ConnectionStrings.SQLiteConnection ? 5
                     : 6;
            return Save("ConnectionStrings", "ConnectionStringID", (int)connection.ID,
                        "Name", connection.Name, "ConnectionType", type, "ProviderName", connection.ProviderName,
                        "ConnectionString", connection.ConnectionString ?? string.Empty);
        }

        /// <summary>
        /// Removes a connection; report-its and searches using it are left without one.
        /// </summary>
        public bool RemoveConnectionString(int connectionStringId)
        {
            using (var db = Open())
            {
                db.Execute("UPDATE ReportIt SET ConnectionStringID = NULL, WriteToDB = 0 WHERE ConnectionStringID = @ID", "@ID", connectionStringId);
                db.Execute("UPDATE SingleSearches SET ConnectionStringID = NULL WHERE ConnectionStringID = @ID", "@ID", connectionStringId);
                int removed = db.Execute("DELETE FROM ConnectionStrings WHERE ConnectionStringID = @ID", "@ID", connectionStringId);
                db.Commit();
                return removed > 0;
            }
        }

        /// <summary>
        /// Adds (ID &lt;= 0) or updates a coordinate reference system (a projection named "EPSG:code").
        /// </summary>
        /// <returns>The values with their id set.</returns>
        public CRSValues AddUpdateCRSValues(CRSValues crs)
        {
            crs.ID = Save("Projections", "ProjectionID", crs.ID,
                          "Name", "EPSG:" + crs.EPSGCode.ToString(CultureInfo.InvariantCulture), "Units", crs.Units ?? "m",
                          "MinX", crs.MinX, "MinY", crs.MinY, "MaxX", crs.MaxX, "MaxY", crs.MaxY, "ReverseAxis", crs.ReverseAxis);
            return crs;
        }

        /// <summary>
        /// Removes a coordinate reference system.
        /// </summary>
        /// <returns>Whether it was stored.</returns>
        public bool RemoveCRS(int crsId)
        {
            return Remove("Projections", "ProjectionID", crsId);
        }
    }
}
