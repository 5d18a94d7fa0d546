using System;
using System.Collections.Generic;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Configuration
{
    /// <summary>
    /// The write methods of the configuration facade. Each writes through the SQLite writer and then
    /// drops the cached data it changed, so the next read comes from the database.
    /// </summary>
    public static partial class ConfigurationManager
    {
        private static SQLiteConfigWriter Writer
        {
            get { return new SQLiteConfigWriter(Utilities.GetConfigConnectionString()); }
        }

        /// <summary>
        /// Stores an uploaded icon.
        /// </summary>
        /// <param name="icon">File name (relative url), size, offsets and display name.</param>
        /// <returns>The new icon id.</returns>
        public static int AddIcon(ImageInfo icon)
        {
            int id = Writer.AddIcon(icon);
            ClearIconCaches();
            return id;
        }

        /// <summary>
        /// Renames an icon and sets its offsets.
        /// </summary>
        /// <returns>Whether the icon exists.</returns>
        public static bool UpdateIcon(int iconId, string iconName, int offsetX, int offsetY)
        {
            bool result = Writer.UpdateIcon(iconId, iconName, offsetX, offsetY);
            ClearIconCaches();
            return result;
        }

        /// <summary>
        /// Removes an icon; what used it is left without one.
        /// </summary>
        /// <returns>Whether the icon existed.</returns>
        public static bool DeleteIcon(int iconId)
        {
            bool result = Writer.DeleteIcon(iconId);
            ClearIconCaches();
            return result;
        }

        /// <summary>
        /// Stores an uploaded watermark.
        /// </summary>
        /// <returns>The new watermark id.</returns>
        public static int AddWatermark(ImageInfo watermark)
        {
            int id = Writer.AddWatermark(watermark);
            ClearWatermarkCaches();
            return id;
        }

        /// <summary>
        /// Renames a watermark.
        /// </summary>
        /// <returns>Whether the watermark exists.</returns>
        public static bool UpdateWatermark(int watermarkId, string watermarkName)
        {
            bool result = Writer.UpdateWatermark(watermarkId, watermarkName);
            ClearWatermarkCaches();
            return result;
        }

        /// <summary>
        /// Removes a watermark; maps showing it no longer do.
        /// </summary>
        /// <returns>Whether the watermark existed.</returns>
        public static bool DeleteWatermark(int watermarkId)
        {
            bool result = Writer.DeleteWatermark(watermarkId);
            ClearWatermarkCaches();
            return result;
        }

        /// <summary>
        /// Adds a zoom resolution to a map.
        /// </summary>
        public static bool AddResolution(string mapName, double resolution)
        {
            bool result = Writer.AddResolution(mapName, resolution);
            ClearMapCaches(mapName);
            return result;
        }

        /// <summary>
        /// Removes a zoom resolution from a map.
        /// </summary>
        public static bool DeleteResolution(string mapName, double resolution)
        {
            bool result = Writer.DeleteResolution(mapName, resolution);
            ClearMapCaches(mapName);
            return result;
        }

        /// <summary>
        /// Sets the display order of one layer (SaveLayersOrder: table, 1-based position, id column, id).
        /// </summary>
        /// <exception cref="ArgumentException">The table is not an overlay table, or the column not its id.</exception>
        public static bool SetOverlayIndex(string table, string index, string idColumn, string id)
        {
            return Writer.SetOverlayIndex(table, index, idColumn, id);
        }

        /// <summary>
        /// Stores one of a map's default styles (drawing, marker or highlight; layer or font).
        /// </summary>
        public static bool UpdateStyle(string mapName, IntentTypeEnum intent, StyleTypeEnum styleType, int styleMapId, string lineColour, string fillColour, int lineStyleId, int pinId, double strokeOpacity, double fillOpacity, int lineWidth, string textColour, int fontSize, int pointRadius)
        {
            bool result = Writer.UpdateStyle(mapName, intent, styleType, styleMapId, lineColour, fillColour, lineStyleId, pinId, strokeOpacity, fillOpacity, lineWidth, textColour, fontSize, pointRadius);
            ClearMapCaches(mapName);
            return result;
        }

        /// <summary>
        /// Stores an application setting.
        /// </summary>
        public static bool UpdateAppSettings(string key, string value)
        {
            bool result = Writer.UpdateAppSettings(key, value);
            RefreshAppSettings();
            return result;
        }

        /// <summary>
        /// Makes sure a loaded add-in is listed, so maps and users can be given it.
        /// </summary>
        public static void CheckAddIn(string addInName)
        {
            Writer.CheckAddIn(addInName);
        }

        /// <summary>
        /// Makes sure a search connector class is listed with its configuration class.
        /// </summary>
        public static void CheckAddConnectorInfo(string connectorClass, string configurationClass)
        {
            Writer.CheckAddConnectorInfo(connectorClass, configurationClass);
        }

        /// <summary>
        /// Adds a host the proxy may forward to.
        /// </summary>
        /// <returns>The stored host with its id.</returns>
        public static AllowedHost AddProxy(string allowedHost)
        {
            return new AllowedHost { ID = Writer.AddProxy(allowedHost), Host = allowedHost };
        }

        /// <summary>
        /// Removes a host the proxy may forward to.
        /// </summary>
        /// <returns>Whether it was stored.</returns>
        public static bool RemoveProxy(int id)
        {
            return Writer.RemoveProxy(id);
        }

        /// <summary>
        /// Adds (ID &lt;= 0) or updates a database or web-service connection.
        /// </summary>
        /// <returns>The connection's id.</returns>
        public static long AddUpdateConnectionString(ConnectionStrings.DBConnectionBase connection)
        {
            long id = Writer.AddUpdateConnectionString(connection);
            ClearConnectionCaches();
            return id;
        }

        /// <summary>
        /// Removes a connection; report-its and searches using it are left without one.
        /// </summary>
        /// <returns>Whether it was stored.</returns>
        public static bool RemoveConnectionString(int connectionStringId)
        {
            bool result = Writer.RemoveConnectionString(connectionStringId);
            ClearConnectionCaches();
            return result;
        }

        /// <summary>
        /// Adds (ID &lt;= 0) or updates a coordinate reference system.
        /// </summary>
        /// <returns>The values with their id set.</returns>
        public static CRSValues AddUpdateCRSValues(CRSValues crs)
        {
            var result = Writer.AddUpdateCRSValues(crs);
            ClearCrsCaches();
            return result;
        }

        /// <summary>
        /// Removes a coordinate reference system.
        /// </summary>
        /// <returns>Whether it was stored.</returns>
        public static bool RemoveCRS(int crsId)
        {
            bool result = Writer.RemoveCRS(crsId);
            ClearCrsCaches();
            return result;
        }

        /// <summary>
        /// Adds an OS Places search to a map (searchId is not used).
        /// </summary>
        /// <returns>The stored search.</returns>
        public static Configuration.OSSearchData AddOSPlacesSearch(string name, int searchId, int mapId, int zoomResolutionId, int iconId, int zoomScaleId, string northingProperty, string eastingProperty, string resultProperty, string apiKey, string secondaryResultProperty, string resultDelimiter)
        {
            return SaveOSSearch(true, SQLiteConfigWriter.OSPlacesClass, name, searchId, mapId, zoomResolutionId, iconId, zoomScaleId, northingProperty, eastingProperty, resultProperty, apiKey, -1, secondaryResultProperty, resultDelimiter);
        }

        /// <summary>
        /// Updates an OS Places search.
        /// </summary>
        /// <returns>The stored search, or null when there is none with searchId.</returns>
        public static Configuration.OSSearchData UpdateOSPlacesSearch(string name, int searchId, int mapId, int zoomResolutionId, int iconId, int zoomScaleId, string northingProperty, string eastingProperty, string resultProperty, string apiKey, string secondaryResultProperty, string resultDelimiter)
        {
            return SaveOSSearch(false, SQLiteConfigWriter.OSPlacesClass, name, searchId, mapId, zoomResolutionId, iconId, zoomScaleId, northingProperty, eastingProperty, resultProperty, apiKey, -1, secondaryResultProperty, resultDelimiter);
        }

        /// <summary>
        /// Adds an OS Open Names search to a map (searchId is not used).
        /// </summary>
        /// <returns>The stored search.</returns>
        public static Configuration.OSSearchData AddOSOpenNamesSearch(string name, int searchId, int mapId, int zoomResolutionId, int iconId, int zoomScaleId, string northingProperty, string eastingProperty, string resultProperty, string apiKey, int localTypeFilterId, string secondaryResultProperty, string resultDelimiter)
        {
            return SaveOSSearch(true, SQLiteConfigWriter.OSOpenNamesClass, name, searchId, mapId, zoomResolutionId, iconId, zoomScaleId, northingProperty, eastingProperty, resultProperty, apiKey, localTypeFilterId, secondaryResultProperty, resultDelimiter);
        }

        /// <summary>
        /// Updates an OS Open Names search.
        /// </summary>
        /// <returns>The stored search, or null when there is none with searchId.</returns>
        public static Configuration.OSSearchData UpdateOSOpenNamesSearch(string name, int searchId, int mapId, int zoomResolutionId, int iconId, int zoomScaleId, string northingProperty, string eastingProperty, string resultProperty, string apiKey, int localTypeFilterId, string secondaryResultProperty, string resultDelimiter)
        {
            return SaveOSSearch(false, SQLiteConfigWriter.OSOpenNamesClass, name, searchId, mapId, zoomResolutionId, iconId, zoomScaleId, northingProperty, eastingProperty, resultProperty, apiKey, localTypeFilterId, secondaryResultProperty, resultDelimiter);
        }

        private static Configuration.OSSearchData SaveOSSearch(bool add, string searchClass, string name, int searchId, int mapId, int zoomResolutionId, int iconId, int zoomScaleId, string northingProperty, string eastingProperty, string resultProperty, string apiKey, int localTypeFilterId, string secondaryResultProperty, string resultDelimiter)
        {
            var result = Writer.AddUpdateOSSearch(add, searchClass, name, searchId, mapId, zoomResolutionId, iconId, zoomScaleId, northingProperty, eastingProperty, resultProperty, apiKey, localTypeFilterId, secondaryResultProperty, resultDelimiter);
            ClearSearchCaches();
            return result;
        }

        /// <summary>
        /// Copies a search to another map; searchClass is the search's connector class, or
        /// "OSPlaces" / "OSOpenNames".
        /// </summary>
        /// <returns>The copy, or null when there is no such search.</returns>
        public static SearchDataBase CopySearch(int searchId, int mapId, string searchClass)
        {
            var result = Writer.CopySearch(searchId, mapId, searchClass);
            ClearSearchCaches();
            return result;
        }

        // ---- Caches the writes make stale ------------------------------------------------------------

        /// <summary>Icons show in map configurations (markers, search icons) and in the searches.</summary>
        private static void ClearIconCaches()
        {
            lock (m_lock)
            {
                m_maps.Clear();
            }
            ResetSearches();
        }

        /// <summary>A map configuration carries its watermark.</summary>
        private static void ClearWatermarkCaches()
        {
            lock (m_lock)
            {
                m_maps.Clear();
            }
        }

        private static void ClearMapCaches(string mapName)
        {
            lock (m_lock)
            {
                m_maps.Remove(mapName);
            }
        }

        /// <summary>Searches and report-its carry their connection.</summary>
        private static void ClearConnectionCaches()
        {
            ResetSearches();
            ResetReports();
        }

        /// <summary>A map configuration carries its known projections.</summary>
        private static void ClearCrsCaches()
        {
            lock (m_lock)
            {
                m_maps.Clear();
            }
        }

        private static void ClearSearchCaches()
        {
            ResetSearches();
        }
    }
}
