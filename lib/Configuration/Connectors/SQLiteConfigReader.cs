using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Talbenor.Configuration.Configuration.Exceptions;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// Reads the SQLite configuration database (webMapLayersConfig.db).
    /// </summary>
    public partial class SQLiteConfigReader : SQLiteConfigConnection, IDBConfigReader
    {
        private const string MapColumns = "MapID, MapName, Description, DefaultMap, AllowAnonymousAccess";

        /// <summary>
        /// Creates a reader over a configuration database.
        /// </summary>
        /// <param name="connectionString">SQLite connection string.</param>
        public SQLiteConfigReader(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>All application settings, by key.</summary>
        /// <returns>Key to value.</returns>
        public Dictionary<string, string> GetAppSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (DataRow row in Query("SELECT Key, Value FROM AppSettings").Rows)
            {
                settings[(string)row["Key"]] = row["Value"] as string;
            }
            return settings;
        }

        /// <summary>Projection names to IDs (admin drop-downs).</summary>
        /// <returns>Name to ProjectionID.</returns>
        public Dictionary<string, int> GetAllProjections()
        {
            return GetLookup("SELECT Name, ProjectionID FROM Projections ORDER BY Name");
        }

        /// <summary>Image format names to IDs.</summary>
        /// <returns>Name to ImageFormatID.</returns>
        public Dictionary<string, int> GetAllImageFormats()
        {
            return GetLookup("SELECT Name, ImageFormatID FROM ImageFormats ORDER BY ImageFormatID");
        }

        /// <summary>Transition effect names to IDs.</summary>
        /// <returns>Name to TransitionEffectID.</returns>
        public Dictionary<string, int> GetAllTransitionEffects()
        {
            return GetLookup("SELECT Name, TransitionEffectID FROM TransitionEffects ORDER BY TransitionEffectID");
        }

        /// <summary>Photometric interpretation names to IDs (GeognoSIS layers).</summary>
        /// <returns>Name to PhotometricInterpretationID.</returns>
        public Dictionary<string, int> GetAllPhotometricInterpretations()
        {
            return GetLookup("SELECT Name, PhotometricInterpretationID FROM PhotometricInterpretations ORDER BY PhotometricInterpretationID");
        }

        /// <summary>Bing imagery set names to IDs.</summary>
        /// <returns>Name to BingOverlayTypeID.</returns>
        public Dictionary<string, int> GetAllBingOverlayTypes()
        {
            return GetLookup("SELECT Name, BingOverlayTypeID FROM BingOverlayTypes ORDER BY BingOverlayTypeID");
        }

        /// <summary>Google layer type names to IDs.</summary>
        /// <returns>Name to GoogleLayerTypeID.</returns>
        public Dictionary<string, int> GetAllGoogleLayerTypes()
        {
            return GetLookup("SELECT Name, GoogleLayerTypeID FROM GoogleLayerTypes ORDER BY GoogleLayerTypeID");
        }

        /// <summary>Style map names to IDs (the WFS layer style drop-down).</summary>
        /// <returns>Name to StyleMapID.</returns>
        public Dictionary<string, int> GetAllStyleMapNames()
        {
            return GetLookup("SELECT Name, StyleMapID FROM StyleMaps ORDER BY Name");
        }

        /// <summary>Watermark names to IDs.</summary>
        /// <returns>Name to WatermarkID.</returns>
        public Dictionary<string, int> GetAllWatermarks()
        {
            return GetLookup("SELECT Name, WatermarkID FROM Watermarks ORDER BY Name");
        }

        /// <summary>Every icon.</summary>
        /// <returns>The icons, by name.</returns>
        public ConfigurationDataSet.IconsDataTable GetAllIcons()
        {
            ConfigurationDataSet.IconsDataTable table = new ConfigurationDataSet.IconsDataTable();
            Fill(table, "SELECT IconID, Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY FROM Icons ORDER BY Name");
            return table;
        }

        /// <summary>Every named extent (ExtentID, Name, MinX, MinY, MaxX, MaxY).</summary>
        /// <returns>The extents.</returns>
        public DataTable GetAllExtents()
        {
            return Query("SELECT ExtentID, Name, MinX, MinY, MaxX, MaxY FROM Extents ORDER BY Name");
        }

        /// <summary>ID of an image format, or -1.</summary>
        /// <param name="name">Format name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        public int GetImageFormatIDFromName(string name)
        {
            return GetID("SELECT ImageFormatID FROM ImageFormats WHERE Name = @p0", name);
        }

        /// <summary>ID of a projection, or -1.</summary>
        /// <param name="name">Projection name, e.g. EPSG:27700.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        public int GetProjectionIDFromName(string name)
        {
            return GetID("SELECT ProjectionID FROM Projections WHERE Name = @p0", name);
        }

        /// <summary>ID of a photometric interpretation, or -1.</summary>
        /// <param name="name">Name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        public int GetPhotometricInterpretationIDFromName(string name)
        {
            return GetID("SELECT PhotometricInterpretationID FROM PhotometricInterpretations WHERE Name = @p0", name);
        }

        /// <summary>ID of a transition effect, or -1.</summary>
        /// <param name="name">Name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        public int GetTransitionEffectIDFromName(string name)
        {
            return GetID("SELECT TransitionEffectID FROM TransitionEffects WHERE Name = @p0", name);
        }

        /// <summary>ID of a style map, or -1.</summary>
        /// <param name="name">Style map name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        public int GetStyleMapIDFromName(string name)
        {
            return GetID("SELECT StyleMapID FROM StyleMaps WHERE Name = @p0", name);
        }

        /// <summary>Every map.</summary>
        /// <returns>The maps, by name.</returns>
        public ConfigurationDataSet.MapDataTable GetMaps()
        {
            ConfigurationDataSet.MapDataTable table = new ConfigurationDataSet.MapDataTable();
            Fill(table, "SELECT " + MapColumns + " FROM Map ORDER BY MapName");
            return table;
        }

        /// <summary>The map of a name (no row when there is none).</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The map table.</returns>
        public ConfigurationDataSet.MapDataTable GetMap(string mapName)
        {
            ConfigurationDataSet.MapDataTable table = new ConfigurationDataSet.MapDataTable();
            Fill(table, "SELECT " + MapColumns + " FROM Map WHERE MapName = @p0", mapName);
            return table;
        }

        /// <summary>A map's bookmarks.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The bookmarks, by name.</returns>
        public ConfigurationDataSet.BookmarksDataTable GetBookmarks(string mapName)
        {
            ConfigurationDataSet.BookmarksDataTable table = new ConfigurationDataSet.BookmarksDataTable();
            Fill(table, "SELECT e.ExtentID, e.Name, e.MinX, e.MinY, e.MaxX, e.MaxY FROM Bookmarks b JOIN Extents e ON e.ExtentID = b.ExtentID " +
                        "JOIN Map m ON m.MapID = b.MapID WHERE m.MapName = @p0 ORDER BY e.Name", mapName);
            return table;
        }

        /// <summary>A map's initial-location marker icon (none when it has no marker).</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The icons.</returns>
        public ConfigurationDataSet.IconsDataTable GetMapIcons(string mapName)
        {
            ConfigurationDataSet.IconsDataTable table = new ConfigurationDataSet.IconsDataTable();
            Fill(table, "SELECT i.IconID, i.Name, i.IconFile, i.IconWidth, i.IconHeight, i.OffsetX, i.OffsetY FROM Map m " +
                        "JOIN Icons i ON i.IconID = m.MarkerIconID WHERE m.MapName = @p0", mapName);
            return table;
        }

        /// <summary>A map's resolutions, in order.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The resolutions.</returns>
        public ConfigurationDataSet.ResolutionsDataTable GetResolutions(string mapName)
        {
            ConfigurationDataSet.ResolutionsDataTable table = new ConfigurationDataSet.ResolutionsDataTable();
            Fill(table, "SELECT r.ResolutionID, r.Resolution FROM Resolutions r JOIN Map m ON m.MapID = r.MapID " +
                        "WHERE m.MapName = @p0 ORDER BY r.ResolutionIndex, r.Resolution DESC", mapName);
            return table;
        }

        /// <summary>ID of a map's maximum extent, as text, or null when it has none.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The ExtentID or null.</returns>
        public string GetMapExtent(string mapName)
        {
            object id = Scalar("SELECT MaxExtentID FROM Map WHERE MapName = @p0", mapName);
            return id == null ? null : Convert.ToString(id, CultureInfo.InvariantCulture);
        }

        /// <summary>A map's font sizes.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The sizes, ascending.</returns>
        /// <exception cref="NoMapsException">The map has no stored font sizes.</exception>
        public int[] GetMapFontSizes(string mapName)
        {
            DataTable table = Query("SELECT f.FontSize FROM MapFontSizes f JOIN Map m ON m.MapID = f.MapID WHERE m.MapName = @p0 ORDER BY f.FontSize", mapName);
            if (table.Rows.Count == 0)
            {
                throw new NoMapsException(string.Format("No font sizes are stored for map '{0}'", mapName));
            }
            int[] sizes = new int[table.Rows.Count];
            for (int i = 0; i < sizes.Length; i++)
            {
                sizes[i] = Convert.ToInt32(table.Rows[i][0], CultureInfo.InvariantCulture);
            }
            return sizes;
        }

        /// <summary>The add-ins set for a map, with whether each is allowed.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The add-ins.</returns>
        public ConfigurationDataSet.AddInsDataTable GetAddInsForMap(string mapName)
        {
            ConfigurationDataSet.AddInsDataTable table = new ConfigurationDataSet.AddInsDataTable();
            Fill(table, "SELECT a.AddInID, a.AddInName, ma.Allowed FROM MapAddIns ma JOIN AddIns a ON a.AddInID = ma.AddInID " +
                        "JOIN Map m ON m.MapID = ma.MapID WHERE m.MapName = @p0 ORDER BY a.AddInName", mapName);
            return table;
        }

        /// <summary>Every add-in.</summary>
        /// <returns>The add-ins.</returns>
        public ConfigurationDataSet.AddInsDataTable GetAllAddIns()
        {
            ConfigurationDataSet.AddInsDataTable table = new ConfigurationDataSet.AddInsDataTable();
            Fill(table, "SELECT AddInID, AddInName FROM AddIns ORDER BY AddInName");
            return table;
        }

        /// <summary>How many maps and notice boards use a local knowledge configuration.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The number of users.</returns>
        public int CheckIfLocalKnowledgeIsInUse(int localKnowledgeId)
        {
            return Convert.ToInt32(Scalar("SELECT (SELECT COUNT(*) FROM Map WHERE LocalKnowledgeID = @p0) + " +
                                          "(SELECT COUNT(*) FROM NoticeBoards WHERE LocalKnowledgeID = @p0)", localKnowledgeId), CultureInfo.InvariantCulture);
        }

        /// <summary>The link-button urls.</summary>
        /// <returns>UrlID to url.</returns>
        public Dictionary<int, string> GetUrls()
        {
            Dictionary<int, string> urls = new Dictionary<int, string>();
            foreach (DataRow row in Query("SELECT UrlID, Url FROM Urls ORDER BY UrlID").Rows)
            {
                urls[Convert.ToInt32(row["UrlID"], CultureInfo.InvariantCulture)] = (string)row["Url"];
            }
            return urls;
        }

        /// <summary>
        /// Reads a two-column (name, id) query into a dictionary.
        /// </summary>
        /// <param name="sql">Query of name and ID.</param>
        /// <param name="values">Parameter values.</param>
        /// <returns>Name to ID.</returns>
        protected Dictionary<string, int> GetLookup(string sql, params object[] values)
        {
            Dictionary<string, int> lookup = new Dictionary<string, int>();
            foreach (DataRow row in Query(sql, values).Rows)
            {
                lookup[Convert.ToString(row[0], CultureInfo.InvariantCulture)] = Convert.ToInt32(row[1], CultureInfo.InvariantCulture);
            }
            return lookup;
        }

        /// <summary>
        /// Reads an ID, or -1 when the query finds none.
        /// </summary>
        /// <param name="sql">Query of one ID.</param>
        /// <param name="values">Parameter values.</param>
        /// <returns>The ID or -1.</returns>
        protected int GetID(string sql, params object[] values)
        {
            object id = Scalar(sql, values);
            return id == null ? -1 : Convert.ToInt32(id, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a nullable integer column.</summary>
        /// <param name="row">Row.</param>
        /// <param name="column">Column name.</param>
        /// <returns>The value or null.</returns>
        protected static int? GetNullableInt(DataRow row, string column)
        {
            return row.IsNull(column) ? (int?)null : Convert.ToInt32(row[column], CultureInfo.InvariantCulture);
        }

        /// <summary>Reads an integer column, 0 when NULL.</summary>
        /// <param name="row">Row.</param>
        /// <param name="column">Column name.</param>
        /// <returns>The value.</returns>
        protected static int GetInt(DataRow row, string column)
        {
            return row.IsNull(column) ? 0 : Convert.ToInt32(row[column], CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a real column, 0 when NULL.</summary>
        /// <param name="row">Row.</param>
        /// <param name="column">Column name.</param>
        /// <returns>The value.</returns>
        protected static double GetDouble(DataRow row, string column)
        {
            return row.IsNull(column) ? 0 : Convert.ToDouble(row[column], CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a 0/1 column, false when NULL.</summary>
        /// <param name="row">Row.</param>
        /// <param name="column">Column name.</param>
        /// <returns>The value.</returns>
        protected static bool GetBool(DataRow row, string column)
        {
            return !row.IsNull(column) && Convert.ToInt64(row[column], CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>Reads a text column, null when NULL.</summary>
        /// <param name="row">Row.</param>
        /// <param name="column">Column name.</param>
        /// <returns>The value.</returns>
        protected static string GetString(DataRow row, string column)
        {
            return row.IsNull(column) ? null : Convert.ToString(row[column], CultureInfo.InvariantCulture);
        }
    }
}
