/*
 * Writes map configuration to a SQLite database, where every public method opens its own SqliteDb,
 * runs parameterised statements and calls Commit as its last step, so a throw partway through
 * skips the commit. Maps are looked up by name through GetMapId. Optional foreign keys pass
 * through Ref, which turns ids of zero or less into NULL. Creating a map either seeds a blank map
 * with default styles and font sizes or deep-copies an existing map through CopyMap, which gives
 * the copy its own extents, style set, bookmarks, layers and searches. Removal reads every
 * dependent id before deleting the Map row, then deletes shared extents and style sets only once
 * nothing refers to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration.Configuration.Exceptions;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// The SQLite implementation of <see cref="IDBConfigWriter"/> over the configuration database
    /// (<c>webMapLayersConfig.db</c>, schema <c>App_Data/webMapLayersConfig.sql</c>). Each call runs
    /// in its own transaction; every value is passed as a parameter.
    /// </summary>
    public partial class SQLiteConfigWriter : IDBConfigWriter
    {
        /// <summary>
        /// Kept exactly as passed in; the constructor opens nothing, and each Open builds a fresh
        /// SqliteDb from this string.
        /// </summary>
        private readonly string m_connectionString;

        /// <summary>
        /// Creates a writer for the database named by an ADO.NET SQLite connection string.
        /// </summary>
        public SQLiteConfigWriter(string connectionString)
        {
            m_connectionString = connectionString;
        }

        /// <summary>
        /// Opens the database in a new transaction.
        /// </summary>
        internal SqliteDb Open()
        {
            // Each call returns a separate SqliteDb, so every public method below works on its own
            // and must call Commit before the using block disposes it.
            return new SqliteDb(m_connectionString);
        }

        /// <summary>
        /// A foreign key value: ids of zero or less mean "none" and are stored as NULL.
        /// </summary>
        internal static object Ref(int id)
        {
            // For example, Ref(5) gives the boxed 5, while Ref(0) and Ref(-1) give null and the
            // column is written as NULL.
            return id > 0 ? (object)id : null;
        }

        /// <summary>
        /// The id of the named map.
        /// </summary>
        /// <exception cref="ArgumentException">No map has that name.</exception>
        internal static int GetMapId(SqliteDb db, string mapName)
        {
            var id = db.Scalar("SELECT MapID FROM Map WHERE MapName = @MapName", "@MapName", mapName);
            // Scalar yields null when the query finds no row, which is how an unknown name is
            // detected here.
            if (id == null)
            {
                throw new ArgumentException($"There is no map named {mapName}.", nameof(mapName));
            }
            // Convert.ToInt32 accepts whichever numeric type the scalar comes back as.
            return Convert.ToInt32(id, CultureInfo.InvariantCulture);
        }

        // ---- Maps -----------------------------------------------------------------------------------

        /// <summary>
        /// Creates a map, blank or as a copy of an existing map's settings, layers and searches.
        /// </summary>
        /// <exception cref="DefaultMapException">The map to copy does not exist, or the name is taken.</exception>
        public int AddNewMap(bool useExistingMap, string existingMapName, string mapName)
        {
            using (var db = Open())
            {
                // The name check runs before anything is written, so a duplicate name throws with
                // the database unchanged.
                if (db.Scalar("SELECT 1 FROM Map WHERE MapName = @MapName", "@MapName", mapName) != null)
                {
                    throw new DefaultMapException($"A map named {mapName} exists already.");
                }
                int mapId;
                // When copying, the source name is resolved in the same transaction, and an
                // unknown source throws before any row is inserted.
                if (useExistingMap)
                {
                    var sourceId = db.Scalar("SELECT MapID FROM Map WHERE MapName = @MapName", "@MapName", existingMapName);
                    if (sourceId == null)
                    {
                        throw new DefaultMapException($"There is no map named {existingMapName} to copy.");
                    }
                    mapId = CopyMap(db, Convert.ToInt32(sourceId, CultureInfo.InvariantCulture), mapName);
                }
                else
                {
                    // A blank map gets the first projection (the one the settings form shows first), the font sizes the style
                    // editor falls back to and the default styles of every intent and style type (a solid line, the first icon as
                    // its pin), as the admin page and the map page read them.
                    mapId = db.Insert("INSERT INTO Map (MapName, DefaultMap, ProjectionID, DisplayProjectionID) " +
                                      "SELECT @MapName, 0, MIN(ProjectionID), MIN(ProjectionID) FROM Projections", "@MapName", mapName);
                    // The new style set is inserted after the map and linked by the UPDATE below,
                    // because the map's id is needed first and the style set takes a name derived
                    // from the map's name.
                    int styleMapId = db.Insert("INSERT INTO StyleMaps (Name) VALUES (@Name)", "@Name", UniqueStyleMapName(db, mapName));
                    // The cross join of three intents (0, 1, 2) and two style types (0, 1)
                    // produces six Styles rows, each with LineDashStyleID 1 and the lowest IconID.
                    db.Execute("INSERT INTO Styles (StyleMapID, Intent, StyleType, LineDashStyleID, IconID) SELECT @StyleMapID, i.v, t.v, 1, (SELECT MIN(IconID) FROM Icons) " +
                               "FROM (SELECT 0 AS v UNION SELECT 1 UNION SELECT 2) i, (SELECT 0 AS v UNION SELECT 1) t",
                               "@StyleMapID", styleMapId);
                    db.Execute("UPDATE Map SET StyleMapID = @StyleMapID WHERE MapID = @MapID", "@StyleMapID", styleMapId, "@MapID", mapId);
                    // Six font sizes are seeded: 8, 10, 15, 20, 30 and 50.
                    db.Execute("INSERT INTO MapFontSizes (MapID, FontSize) VALUES (@MapID, 8), (@MapID, 10), (@MapID, 15), (@MapID, 20), (@MapID, 30), (@MapID, 50)", "@MapID", mapId);
                }
                db.Commit();
                return mapId;
            }
        }

        /// <summary>
        /// Copies the source map row and everything hanging off it, all inside the caller's
        /// transaction, and returns the new MapID. CopyRows is used as a pair map of old id to new
        /// id, which lets child rows be copied under each new parent.
        /// </summary>
        private static int CopyMap(SqliteDb db, int sourceId, string mapName)
        {
            // Every Map column except MapID, MapName and DefaultMap is copied as is. New columns
            // are picked up without changing this code.
            var columns = db.Columns("Map").Where(c => c != "MapID" && c != "MapName" && c != "DefaultMap").ToList();
            // Each column name is double-quoted as an SQL identifier; columns A and B become "A",
            // "B".
            string list = "\"" + string.Join("\", \"", columns) + "\"";
            // The copy always starts with DefaultMap 0, so the default flag stays with the source
            // map.
            int mapId = db.Insert($"INSERT INTO Map (MapName, DefaultMap, {list}) SELECT @MapName, 0, {list} FROM Map WHERE MapID = @SourceID",
                                  "@MapName", mapName, "@SourceID", sourceId);

            // Extents and the style set are the map's own, so that editing the copy leaves the original alone.
            var maxExtent = db.Scalar("SELECT MaxExtentID FROM Map WHERE MapID = @MapID", "@MapID", mapId);
            // The new row still points at the source's extent, so it is replaced by a fresh copy;
            // editing one map's maximum extent then leaves the other alone.
            if (maxExtent != null)
            {
                db.Execute("UPDATE Map SET MaxExtentID = @ExtentID WHERE MapID = @MapID", "@ExtentID", CopyExtent(db, maxExtent), "@MapID", mapId);
            }
            var styleMap = db.Scalar("SELECT StyleMapID FROM Map WHERE MapID = @MapID", "@MapID", mapId);
            if (styleMap != null)
            {
                // The copied style set gets a name not yet used in StyleMaps, because the map name
                // alone may already name a style set.
                int newStyleMap = db.Insert("INSERT INTO StyleMaps (Name) VALUES (@Name)", "@Name", UniqueStyleMapName(db, mapName));
                db.CopyRows("Styles", "StyleID", "StyleMapID", styleMap, newStyleMap);
                db.Execute("UPDATE Map SET StyleMapID = @StyleMapID WHERE MapID = @MapID", "@StyleMapID", newStyleMap, "@MapID", mapId);
            }
            // Bookmarks are read from the source map, and each one gets its own copied extent
            // rather than sharing the source's extent row.
            foreach (DataRow row in db.Query("SELECT ExtentID FROM Bookmarks WHERE MapID = @MapID", "@MapID", sourceId).Rows)
            {
                db.Execute("INSERT INTO Bookmarks (MapID, ExtentID) VALUES (@MapID, @ExtentID)", "@MapID", mapId, "@ExtentID", CopyExtent(db, row[0]));
            }

            foreach (var table in new[] { "Resolutions:ResolutionID", "MapFontSizes:MapFontSizeID", "MapControls:MapControlID", "MapAddIns:MapAddInID", "PrintTemplates:PrintTemplateID" })
            {
                // Each entry is "Table:IdColumn"; the split gives the table in parts[0] and its
                // key column in parts[1].
                var parts = table.Split(':');
                db.CopyRows(parts[0], parts[1], "MapID", sourceId, mapId);
            }

            foreach (var overlay in OverlayTables.Concat(new[] { AdditionalWms, AdditionalGeognoSIS }))
            {
                // ids pairs each source overlay row's id with the id of its copy.
                var ids = db.CopyRows(overlay.Table, overlay.IdColumn, "MapID", sourceId, mapId);
                // Overlays with no LayerType carry no per-layer rows, so only the overlay rows
                // themselves are copied.
                if (overlay.LayerType == null)
                {
                    continue;
                }
                foreach (var pair in ids)
                {
                    foreach (var shared in new[] { "LayerUrls:LayerUrlID", "LayerCredentials:LayerCredentialID", "LayerResolutions:LayerResolutionID" })
                    {
                        var parts = shared.Split(':');
                        // Shared layer tables are keyed by LayerID together with LayerType, so the
                        // type is passed to keep rows of other layer kinds with the same id out of
                        // the copy.
                        db.CopyRows(parts[0], parts[1], "LayerID", pair.Key, pair.Value, "LayerType", overlay.LayerType);
                    }
                    if (overlay == Wmts)
                    {
                        // WMTS overlays also carry matrix rows, keyed by WMTSOverlaysID, which are
                        // copied under the new overlay id.
                        db.CopyRows("WMTSMatrices", "WMTSMatrixID", "WMTSOverlaysID", pair.Key, pair.Value);
                    }
                }
            }

            // Single searches are copied first so that their columns can be re-parented onto the
            // new SearchID values.
            var searches = db.CopyRows("SingleSearches", "SearchID", "MapID", sourceId, mapId);
            foreach (var pair in searches)
            {
                db.CopyRows("SingleSearchColumns", "SearchColumnID", "SearchID", pair.Key, pair.Value);
            }
            db.CopyRows("OSPlacesSearches", "SearchID", "MapID", sourceId, mapId);
            db.CopyRows("OSOpenNamesSearches", "SearchID", "MapID", sourceId, mapId);
            return mapId;
        }

        /// <summary>
        /// Inserts a duplicate of the extent row and returns the new ExtentID.
        /// </summary>
        private static long CopyExtent(SqliteDb db, object extentId)
        {
            return db.Insert("INSERT INTO Extents (Name, MinX, MinY, MaxX, MaxY) SELECT Name, MinX, MinY, MaxX, MaxY FROM Extents WHERE ExtentID = @ExtentID",
                             "@ExtentID", extentId);
        }

        /// <summary>
        /// Starting at 2, a suffix is added until the name is free: if "Parks" is taken the result
        /// is "Parks (2)", then "Parks (3)". The suffix is always added to mapName itself, never to
        /// the previous attempt.
        /// </summary>
        private static string UniqueStyleMapName(SqliteDb db, string mapName)
        {
            string name = mapName;
            for (int i = 2; db.Scalar("SELECT 1 FROM StyleMaps WHERE Name = @Name", "@Name", name) != null; i++)
            {
                name = $"{mapName} ({i})";
            }
            return name;
        }

        /// <summary>
        /// Removes a map and everything stored for it; the default map cannot be removed.
        /// </summary>
        public bool RemoveMap(string mapName)
        {
            using (var db = Open())
            {
                // An unknown map name throws ArgumentException from GetMapId, not
                // DefaultMapException.
                int mapId = GetMapId(db, mapName);
                var isDefault = db.Scalar("SELECT DefaultMap FROM Map WHERE MapID = @MapID", "@MapID", mapId);
                // Any non-zero DefaultMap value counts as the default map.
                if (isDefault != null && Convert.ToInt64(isDefault, CultureInfo.InvariantCulture) != 0)
                {
                    throw new DefaultMapException($"{mapName} is the default map and cannot be removed.");
                }
                foreach (var overlay in OverlayTables.Concat(new[] { AdditionalWms, AdditionalGeognoSIS }))
                {
                    foreach (DataRow row in db.Query($"SELECT {overlay.IdColumn} FROM {overlay.Table} WHERE MapID = @MapID", "@MapID", mapId).Rows)
                    {
                        // Layer data is removed one overlay row at a time, for every overlay
                        // table, before the map itself goes.
                        RemoveLayerData(db, overlay, Convert.ToInt32(row[0], CultureInfo.InvariantCulture));
                    }
                }
                // Extent ids are gathered before the Map row is deleted, because MaxExtentID is
                // lost with that row. UNION also drops an id listed twice.
                var extents = db.Query("SELECT ExtentID FROM Bookmarks WHERE MapID = @MapID UNION SELECT MaxExtentID FROM Map WHERE MapID = @MapID AND MaxExtentID IS NOT NULL",
                                       "@MapID", mapId);
                // The style set id is likewise read while the Map row still exists.
                var styleMap = db.Scalar("SELECT StyleMapID FROM Map WHERE MapID = @MapID", "@MapID", mapId);
                int removed = db.Execute("DELETE FROM Map WHERE MapID = @MapID", "@MapID", mapId);
                foreach (DataRow row in extents.Rows)
                {
                    // Each gathered extent is deleted only if no map or bookmark still refers to
                    // it.
                    DeleteExtentIfUnused(db, row[0]);
                }
                if (styleMap != null)
                {
                    // The style set is deleted only when no map and no WFS overlay use it.
                    db.Execute("DELETE FROM StyleMaps WHERE StyleMapID = @StyleMapID AND NOT EXISTS (SELECT 1 FROM Map WHERE StyleMapID = @StyleMapID) AND NOT EXISTS (SELECT 1 FROM WFSOverlays WHERE StyleMapID = @StyleMapID)",
                               "@StyleMapID", styleMap);
                }
                db.Commit();
                // True when the Map row was deleted.
                return removed > 0;
            }
        }

        private static void DeleteExtentIfUnused(SqliteDb db, object extentId)
        {
            // The NOT EXISTS guards make this a no-op when the extent is missing, is still a map's
            // maximum extent or is still a bookmark.
            db.Execute("DELETE FROM Extents WHERE ExtentID = @ExtentID AND NOT EXISTS (SELECT 1 FROM Map WHERE MaxExtentID = @ExtentID) AND NOT EXISTS (SELECT 1 FROM Bookmarks WHERE ExtentID = @ExtentID)",
                       "@ExtentID", extentId);
        }

        /// <summary>
        /// Updates a map's general settings, its page controls and its add-ins. Making a map the
        /// default map takes the flag from every other map.
        /// </summary>
        public bool UpdateMapSettings(string mapName, bool kineticPan, int dpi, int projection, int displayProjection, string proxyHost, bool defaultMap, bool allowAnonymousAccess, int embeddableMapIcon, MapControl[] mapControls, string description, int localKnowledgeId, int searchByAreaIconId, int zoomToCoordinateIconId, AddIn[] addIns, bool watermarkEnabled, int watermarkId, int reportId, bool annotationLayerEnabled, double geolocationResolution)
        {
            using (var db = Open())
            {
                int mapId = GetMapId(db, mapName);
                // Other maps lose the flag only when this map takes it. Passing false clears this
                // map's flag without giving it to another map.
                if (defaultMap)
                {
                    db.Execute("UPDATE Map SET DefaultMap = 0 WHERE MapID <> @MapID", "@MapID", mapId);
                }
                // Every id parameter goes through Ref, so 0 or a negative value stores NULL for
                // that reference.
                int updated = db.Execute(
                    "UPDATE Map SET EnableKineticPan = @KineticPan, DPI = @DPI, ProjectionID = @ProjectionID, DisplayProjectionID = @DisplayProjectionID, " +
                    "ProxyHost = @ProxyHost, DefaultMap = @DefaultMap, AllowAnonymousAccess = @AllowAnonymousAccess, EmbeddableMapIconID = @EmbeddableMapIconID, " +
                    "Description = @Description, LocalKnowledgeID = @LocalKnowledgeID, SearchByAreaIconID = @SearchByAreaIconID, ZoomToCoordinateIconID = @ZoomToCoordinateIconID, " +
                    "EnableWatermark = @EnableWatermark, WatermarkID = @WatermarkID, ReportID = @ReportID, AnnotationLayerEnabled = @AnnotationLayerEnabled, " +
                    "GeolocationResolution = @GeolocationResolution WHERE MapID = @MapID",
                    "@KineticPan", kineticPan, "@DPI", dpi, "@ProjectionID", Ref(projection), "@DisplayProjectionID", Ref(displayProjection),
                    "@ProxyHost", proxyHost, "@DefaultMap", defaultMap, "@AllowAnonymousAccess", allowAnonymousAccess, "@EmbeddableMapIconID", Ref(embeddableMapIcon),
                    "@Description", description, "@LocalKnowledgeID", Ref(localKnowledgeId), "@SearchByAreaIconID", Ref(searchByAreaIconId), "@ZoomToCoordinateIconID", Ref(zoomToCoordinateIconId),
                    "@EnableWatermark", watermarkEnabled, "@WatermarkID", Ref(watermarkId), "@ReportID", Ref(reportId), "@AnnotationLayerEnabled", annotationLayerEnabled,
                    "@GeolocationResolution", geolocationResolution, "@MapID", mapId);

                // A null array leaves the map's controls as they are. An empty array deletes all
                // of them.
                if (mapControls != null)
                {
                    db.Execute("DELETE FROM MapControls WHERE MapID = @MapID", "@MapID", mapId);
                    foreach (var control in mapControls)
                    {
                        // INSERT OR IGNORE adds a Controls row, named by its own id, only when
                        // none exists, so the MapControls row below always has a control to point
                        // at.
                        db.Execute("INSERT OR IGNORE INTO Controls (ControlID, Name) VALUES (@ControlID, @ControlID)", "@ControlID", control.ControlID);
                        db.Execute("INSERT INTO MapControls (MapID, ControlID, Visible) VALUES (@MapID, @ControlID, @Visible)",
                                   "@MapID", mapId, "@ControlID", control.ControlID, "@Visible", control.Visible);
                    }
                }
                // As with controls, null keeps the existing add-ins and an empty array removes
                // them all.
                if (addIns != null)
                {
                    db.Execute("DELETE FROM MapAddIns WHERE MapID = @MapID", "@MapID", mapId);
                    foreach (var addIn in addIns)
                    {
                        db.Execute("INSERT INTO MapAddIns (MapID, AddInID, Allowed) VALUES (@MapID, @AddInID, @Allowed)",
                                   "@MapID", mapId, "@AddInID", addIn.AddInID, "@Allowed", addIn.Allowed);
                    }
                }
                db.Commit();
                return updated > 0;
            }
        }

        /// <summary>
        /// Updates a map's initial location, scale, resolution and marker.
        /// </summary>
        public bool UpdateInitialLocation(string mapName, double x, double y, int scale, double resolution, bool showMarker, int iconId)
        {
            using (var db = Open())
            {
                // The map is matched by name directly, so an unknown name returns false instead of
                // throwing. An iconId of 0 or less stores no marker icon.
                int updated = db.Execute(
                    "UPDATE Map SET InitialX = @X, InitialY = @Y, InitialScale = @Scale, InitialResolution = @Resolution, ShowMarker = @ShowMarker, MarkerIconID = @IconID WHERE MapName = @MapName",
                    "@X", x, "@Y", y, "@Scale", scale, "@Resolution", resolution, "@ShowMarker", showMarker, "@IconID", Ref(iconId), "@MapName", mapName);
                db.Commit();
                return updated > 0;
            }
        }

        /// <summary>
        /// Sets a map's maximum extent: -1 creates a new extent (extentId is set to it), -2 clears the
        /// map's maximum extent, any other id updates that extent and uses it.
        /// </summary>
        public bool UpdateMaxExtent(string mapName, ref int extentId, string title, double minX, double minY, double maxX, double maxY)
        {
            using (var db = Open())
            {
                int mapId = GetMapId(db, mapName);
                object maxExtent = null;
                // With -1 a new extent is created and its id is written back through the ref
                // parameter for the caller.
                if (extentId == -1)
                {
                    extentId = db.Insert("INSERT INTO Extents (Name, MinX, MinY, MaxX, MaxY) VALUES (@Name, @MinX, @MinY, @MaxX, @MaxY)",
                                         "@Name", title, "@MinX", minX, "@MinY", minY, "@MaxX", maxX, "@MaxY", maxY);
                    maxExtent = extentId;
                }
                else if (extentId >= 0)
                {
                    db.Execute("UPDATE Extents SET Name = @Name, MinX = @MinX, MinY = @MinY, MaxX = @MaxX, MaxY = @MaxY WHERE ExtentID = @ExtentID",
                               "@Name", title, "@MinX", minX, "@MinY", minY, "@MaxX", maxX, "@MaxY", maxY, "@ExtentID", extentId);
                    maxExtent = extentId;
                }
                // Any other negative id, such as -2, leaves maxExtent null and clears the map's
                // maximum extent. The extent rows themselves are kept.
                int updated = db.Execute("UPDATE Map SET MaxExtentID = @ExtentID WHERE MapID = @MapID", "@ExtentID", maxExtent, "@MapID", mapId);
                db.Commit();
                return updated > 0;
            }
        }

        /// <summary>
        /// Updates a map's front page (splash) content and size.
        /// </summary>
        public bool UpdateFrontPageContent(string mapName, string content, int width, int height)
        {
            using (var db = Open())
            {
                // Matched by name like UpdateInitialLocation, so an unknown map returns false.
                int updated = db.Execute("UPDATE Map SET FrontPageContent = @Content, FrontPageWidth = @Width, FrontPageHeight = @Height WHERE MapName = @MapName",
                                         "@Content", content, "@Width", width, "@Height", height, "@MapName", mapName);
                db.Commit();
                return updated > 0;
            }
        }

        /// <summary>
        /// Adds (bookmarkId -1; bookmarkId is set to the new extent id) or updates a map's bookmark.
        /// A bookmark is known by its extent's id.
        /// </summary>
        public bool UpdateBookmark(string mapName, string bookmarkName, ref int bookmarkId, double minX, double minY, double maxX, double maxY)
        {
            using (var db = Open())
            {
                int mapId = GetMapId(db, mapName);
                int changed;
                // Any negative id, not only -1, creates a new extent plus a Bookmarks row and
                // returns the extent id through the ref parameter.
                if (bookmarkId < 0)
                {
                    bookmarkId = db.Insert("INSERT INTO Extents (Name, MinX, MinY, MaxX, MaxY) VALUES (@Name, @MinX, @MinY, @MaxX, @MaxY)",
                                           "@Name", bookmarkName, "@MinX", minX, "@MinY", minY, "@MaxX", maxX, "@MaxY", maxY);
                    changed = db.Execute("INSERT INTO Bookmarks (MapID, ExtentID) VALUES (@MapID, @ExtentID)", "@MapID", mapId, "@ExtentID", bookmarkId);
                }
                else
                {
                    // The EXISTS guard updates the extent only when it is a bookmark of this map.
                    // An id belonging to another map changes nothing, and the method returns
                    // false.
                    changed = db.Execute("UPDATE Extents SET Name = @Name, MinX = @MinX, MinY = @MinY, MaxX = @MaxX, MaxY = @MaxY " +
                                         "WHERE ExtentID = @ExtentID AND EXISTS (SELECT 1 FROM Bookmarks WHERE MapID = @MapID AND ExtentID = @ExtentID)",
                                         "@Name", bookmarkName, "@MinX", minX, "@MinY", minY, "@MaxX", maxX, "@MaxY", maxY, "@ExtentID", bookmarkId, "@MapID", mapId);
                }
                db.Commit();
                return changed > 0;
            }
        }

        /// <summary>
        /// Removes a map's bookmark (by its extent id), and the extent when nothing else uses it.
        /// </summary>
        public bool RemoveBookmark(string mapName, int bookmarkId)
        {
            using (var db = Open())
            {
                // GetMapId is evaluated inside the argument list, so an unknown map throws before
                // the delete runs.
                int removed = db.Execute("DELETE FROM Bookmarks WHERE MapID = @MapID AND ExtentID = @ExtentID", "@MapID", GetMapId(db, mapName), "@ExtentID", bookmarkId);
                // Runs even when no bookmark row was removed. The extent is still kept while
                // anything else uses it, such as a map's maximum extent.
                DeleteExtentIfUnused(db, bookmarkId);
                db.Commit();
                return removed > 0;
            }
        }

        /// <summary>
        /// Replaces a map's zoom resolutions, keeping their order.
        /// </summary>
        public void ReplaceResolutions(string mapName, double[] resolutions)
        {
            using (var db = Open())
            {
                int mapId = GetMapId(db, mapName);
                db.Execute("DELETE FROM Resolutions WHERE MapID = @MapID", "@MapID", mapId);
                // ResolutionIndex is the array position; [1000, 500, 250] is stored with indexes
                // 0, 1 and 2. An empty array leaves the map with no resolutions.
                for (int i = 0; i < resolutions.Length; i++)
                {
                    db.Execute("INSERT INTO Resolutions (MapID, Resolution, ResolutionIndex) VALUES (@MapID, @Resolution, @Index)",
                               "@MapID", mapId, "@Resolution", resolutions[i], "@Index", i);
                }
                db.Commit();
            }
        }
    }
}
