using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.Configuration.Exceptions;
using Talbenor.Configuration.Proxy;
using Talbenor.Configuration.Reporting;
using Talbenor.Configuration.Templates;
using Talbenor.Configuration.Util;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Static facade of the configuration database: reads maps, overlays, searches, templates and settings,
    /// and keeps what it read in caches that the Reset methods clear after a change. Records without a Reset
    /// method (icons, watermarks, connections...) are read afresh on every call.
    /// The write methods are in ConfigurationManager.Write.cs.
    /// </summary>
    public static partial class ConfigurationManager
    {
        private static readonly object m_lock = new object();

        private static Dictionary<string, string> m_appSettings;
        private static readonly Dictionary<string, MapConfiguration> m_maps = new Dictionary<string, MapConfiguration>();
        private static SearchDataBase[] m_searches;
        private static SingleSearchConfigurationBase[] m_searchConfigurations;
        private static readonly Dictionary<string, Problems> m_reports = new Dictionary<string, Problems>();
        private static TemplateCache m_templates;
        private static TemplateData[] m_adminTemplateData;
        private static LocalKnowledgeData[] m_adminLocalKnowledgeData;
        private static NoticeBoardData[] m_adminNoticeBoardData;
        private static readonly Dictionary<string, NoticeBoard.NoticeBoardConfiguration> m_noticeBoards = new Dictionary<string, NoticeBoard.NoticeBoardConfiguration>();
        private static readonly Dictionary<int, LocalKnowledge> m_localKnowledge = new Dictionary<int, LocalKnowledge>();
        private static readonly Dictionary<int, LayerTemplateData[]> m_layerTemplates = new Dictionary<int, LayerTemplateData[]>();

        #region Application settings

        /// <summary>
        /// Returns an application setting stored in the configuration database.
        /// </summary>
        /// <param name="key">Setting key.</param>
        /// <returns>The value, or null when the key is not stored.</returns>
        public static string GetAppSetting(string key)
        {
            string value;
            return GetAllAppSettings().TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Returns every application setting stored in the configuration database (cached).
        /// </summary>
        /// <returns>Key to value.</returns>
        public static Dictionary<string, string> GetAllAppSettings()
        {
            lock (m_lock)
            {
                if (m_appSettings == null)
                {
                    m_appSettings = Utilities.GetConfigConnector().GetAppSettings();
                }
                return m_appSettings;
            }
        }

        /// <summary>
        /// Drops the cached application settings so the next read comes from the database.
        /// </summary>
        public static void RefreshAppSettings()
        {
            lock (m_lock)
            {
                m_appSettings = null;
            }
        }

        #endregion

        #region Maps

        /// <summary>
        /// The default map's name (the first map when none is marked default), or null when there is no map.
        /// </summary>
        /// <returns>The map name or null.</returns>
        public static string GetDefaultMapName()
        {
            return Utilities.GetConfigConnector().GetDefaultMapName();
        }

        /// <summary>
        /// A map's configuration (cached); an empty name means the default map.
        /// </summary>
        /// <param name="mapName">Map name, or null/empty for the default map.</param>
        /// <returns>The configuration.</returns>
        /// <exception cref="NoMapsException">The database holds no map.</exception>
        /// <exception cref="MapNotFoundException">No map has that name.</exception>
        public static MapConfiguration GetMapConfiguration(string mapName)
        {
            string name = string.IsNullOrEmpty(mapName) ? ResolveMapName(mapName) : mapName;
            lock (m_lock)
            {
                MapConfiguration map;
                if (m_maps.TryGetValue(name, out map))
                {
                    return map;
                }
            }
            return ResetMapConfiguration(name);
        }

        /// <summary>
        /// Reads a map's configuration again and caches it.
        /// </summary>
        /// <param name="mapName">Map name, or null/empty for the default map.</param>
        /// <returns>The configuration as now stored.</returns>
        /// <exception cref="NoMapsException">The database holds no map.</exception>
        /// <exception cref="MapNotFoundException">No map has that name.</exception>
        public static MapConfiguration ResetMapConfiguration(string mapName)
        {
            string name = ResolveMapName(mapName);
            MapConfiguration map = Utilities.GetConfigConnector().GetMapConfiguration(name);
            lock (m_lock)
            {
                if (map == null)
                {
                    m_maps.Remove(name);
                    throw new MapNotFoundException(name);
                }
                m_maps[name] = map;
            }
            return map;
        }

        /// <summary>Every map.</summary>
        /// <returns>The maps, by name.</returns>
        public static ConfigurationDataSet.MapDataTable GetAllMaps()
        {
            return Utilities.GetConfigConnector().GetMaps();
        }

        /// <summary>
        /// The icon shown for a map's embeddable version, or null when it has none.
        /// </summary>
        /// <param name="mapName">Map name, or null/empty for the default map.</param>
        /// <returns>The icon (ImageName = icon name) or null.</returns>
        /// <exception cref="NoMapsException">The database holds no map.</exception>
        /// <exception cref="MapNotFoundException">No map has that name.</exception>
        public static ImageInfo GetEmbeddableMapConfiguration(string mapName)
        {
            string name = ResolveMapName(mapName);
            CheckMapExists(name);
            return Utilities.GetConfigConnector().GetEmbeddableMapIcon(name);
        }

        /// <summary>A map's front page.</summary>
        /// <param name="mapName">Map name, or null/empty for the default map.</param>
        /// <returns>The front page.</returns>
        /// <exception cref="NoMapsException">The database holds no map.</exception>
        /// <exception cref="MapNotFoundException">No map has that name.</exception>
        public static FrontPage GetMapFrontPage(string mapName)
        {
            string name = ResolveMapName(mapName);
            FrontPage frontPage = Utilities.GetConfigConnector().GetMapFrontPage(name);
            if (frontPage == null)
            {
                throw new MapNotFoundException(name);
            }
            return frontPage;
        }

        /// <summary>The page controls a map shows or hides.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The controls.</returns>
        public static MapControl[] GetControls(string mapName)
        {
            return Utilities.GetConfigConnector().GetControls(mapName);
        }

        /// <summary>The add-ins set for a map, with whether each is allowed there.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The add-ins.</returns>
        public static AddIn[] GetAddIns(string mapName)
        {
            return Utilities.GetConfigConnector().GetAddInsForMap(mapName).Select(row => new AddIn(row)).ToArray();
        }

        /// <summary>Every add-in.</summary>
        /// <returns>The add-ins.</returns>
        public static ConfigurationDataSet.AddInsDataTable GetAllAddIns()
        {
            return Utilities.GetConfigConnector().GetAllAddIns();
        }

        /// <summary>A map's resolutions, by their invariant text, to their stored IDs, in order.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>Resolution text to ResolutionID.</returns>
        public static Dictionary<string, int> GetResolutions(string mapName)
        {
            Dictionary<string, int> resolutions = new Dictionary<string, int>();
            foreach (ConfigurationDataSet.ResolutionsRow row in Utilities.GetConfigConnector().GetResolutions(mapName))
            {
                resolutions[row.Resolution.ToString("R", CultureInfo.InvariantCulture)] = row.ResolutionID;
            }
            return resolutions;
        }

        /// <summary>A map's style of an intent and style type.</summary>
        /// <param name="mapName">Map name.</param>
        /// <param name="intent">Intent.</param>
        /// <param name="styleType">Style type.</param>
        /// <returns>The style settings.</returns>
        /// <exception cref="NoMapsException">No such style is stored for the map.</exception>
        public static DefaultStyleSettings GetAllStylesByMapNameAndIntent(string mapName, IntentTypeEnum intent, StyleTypeEnum styleType)
        {
            return Utilities.GetConfigConnector().GetAllStylesByMapNameAndIntent(ResolveMapName(mapName), intent, styleType);
        }

        /// <summary>The print layouts offered on a map.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The print templates.</returns>
        public static PrintTemplate[] GetPrintTemplatesForMap(string mapName)
        {
            return Utilities.GetConfigConnector().GetPrintTemplatesForMap(mapName);
        }

        #endregion

        #region Lookups, images and site settings

        /// <summary>Projection names to IDs.</summary>
        /// <returns>Name to ProjectionID.</returns>
        public static Dictionary<string, int> GetProjections()
        {
            return Utilities.GetConfigConnector().GetAllProjections();
        }

        /// <summary>Every icon.</summary>
        /// <returns>The icons.</returns>
        public static ImageInfo[] GetIcons()
        {
            return Utilities.GetConfigConnector().GetIcons();
        }

        /// <summary>Every watermark image.</summary>
        /// <returns>The watermarks.</returns>
        public static ImageInfo[] GetWatermarks()
        {
            return Utilities.GetConfigConnector().GetWatermarks();
        }

        /// <summary>Every database and web-service connection.</summary>
        /// <returns>The connections.</returns>
        public static DBConnectionBase[] GetConnectionStrings()
        {
            return Utilities.GetConfigConnector().GetConnectionStrings();
        }

        /// <summary>Every coordinate reference system.</summary>
        /// <returns>The CRS values.</returns>
        public static CRSValues[] GetCRSValues()
        {
            return Utilities.GetConfigConnector().GetCRSValues();
        }

        /// <summary>The hosts the proxy may forward to.</summary>
        /// <returns>The proxy configuration.</returns>
        public static ProxyConfiguration GetProxyConfiguration()
        {
            return Utilities.GetConfigConnector().GetProxyConfiguration();
        }

        /// <summary>The link-button urls.</summary>
        /// <returns>UrlID to url.</returns>
        public static Dictionary<int, string> GetUrls()
        {
            return Utilities.GetConfigConnector().GetUrls();
        }

        /// <summary>The OS Open Names local type filters.</summary>
        /// <returns>The filters.</returns>
        public static List<OSOpenNameFilterType> GetOsOpenNameFilterTypes()
        {
            return Utilities.GetConfigConnector().GetOsOpenNameFilterTypes();
        }

        #endregion

        #region Searches

        /// <summary>Every stored search (cached).</summary>
        /// <returns>The searches.</returns>
        public static SearchDataBase[] GetSearches()
        {
            lock (m_lock)
            {
                if (m_searches == null)
                {
                    m_searches = Utilities.GetConfigConnector().GetSearches();
                }
                return m_searches;
            }
        }

        /// <summary>The stored searches of a map.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The searches.</returns>
        public static SearchDataBase[] GetSearchesForMapName(string mapName)
        {
            return GetSearches().Where(s => s.MapName == mapName).ToArray();
        }

        /// <summary>Every search as the search controls configure their client (cached).</summary>
        /// <returns>The searches.</returns>
        public static IEnumerable<SingleSearchConfigurationBase> GetQuickSearches()
        {
            lock (m_lock)
            {
                if (m_searchConfigurations == null)
                {
                    m_searchConfigurations = Utilities.GetConfigConnector().GetSearchConfigurations();
                }
                return m_searchConfigurations;
            }
        }

        /// <summary>A map's searches as the search controls configure their client.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The searches.</returns>
        public static SingleSearchConfigurationBase[] GetSearchesForMap(string mapName)
        {
            return GetQuickSearches().Where(s => s.MapName == mapName).ToArray();
        }

        /// <summary>Drops the cached searches.</summary>
        public static void ResetSearches()
        {
            lock (m_lock)
            {
                m_searches = null;
                m_searchConfigurations = null;
            }
        }

        #endregion

        #region Report it

        /// <summary>
        /// The report-it configuration of a name (cached); an empty list of problems when there is none.
        /// </summary>
        /// <param name="reportName">Report name.</param>
        /// <returns>The problems.</returns>
        public static Problems GetReportConfiguration(string reportName)
        {
            string key = reportName ?? string.Empty;
            lock (m_lock)
            {
                Problems problems;
                if (!m_reports.TryGetValue(key, out problems))
                {
                    problems = Utilities.GetConfigConnector().GetReportConfiguration(reportName) ?? new Problems();
                    m_reports[key] = problems;
                }
                return problems;
            }
        }

        /// <summary>Drops the cached report-it configurations (and the maps, which carry their report's name).</summary>
        public static void ResetReports()
        {
            lock (m_lock)
            {
                m_reports.Clear();
                m_maps.Clear();
            }
        }

        #endregion

        #region Templates

        /// <summary>Every template's HTML by name (cached).</summary>
        /// <returns>The templates.</returns>
        public static TemplateCache GetTemplates()
        {
            lock (m_lock)
            {
                if (m_templates == null)
                {
                    TemplateCache templates = new TemplateCache();
                    foreach (TemplateData template in Utilities.GetConfigConnector().GetAllTemplates())
                    {
                        templates.Templates[template.TemplateName] = template.TemplateHtml;
                    }
                    m_templates = templates;
                }
                return m_templates;
            }
        }

        /// <summary>Drops the cached templates.</summary>
        public static void ResetTemplates()
        {
            lock (m_lock)
            {
                m_templates = null;
            }
        }

        /// <summary>Every template, for the admin (cached).</summary>
        /// <returns>The templates.</returns>
        public static TemplateData[] GetAdminTemplateData()
        {
            lock (m_lock)
            {
                if (m_adminTemplateData == null)
                {
                    m_adminTemplateData = Utilities.GetConfigConnector().GetAllTemplates();
                }
                return m_adminTemplateData;
            }
        }

        /// <summary>Reads the admin's templates again.</summary>
        /// <returns>The templates as now stored.</returns>
        public static TemplateData[] ResetAdminTemplateData()
        {
            lock (m_lock)
            {
                m_adminTemplateData = null;
            }
            return GetAdminTemplateData();
        }

        #endregion

        #region Local knowledge

        /// <summary>A local knowledge configuration with its templates and icons (cached), or null.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The configuration or null.</returns>
        public static LocalKnowledge GetLocalKnowledgeConfiguration(int localKnowledgeId)
        {
            lock (m_lock)
            {
                LocalKnowledge localKnowledge;
                if (!m_localKnowledge.TryGetValue(localKnowledgeId, out localKnowledge))
                {
                    localKnowledge = Utilities.GetConfigConnector().GetLocalKnowledge(localKnowledgeId);
                    if (localKnowledge != null)
                    {
                        m_localKnowledge[localKnowledgeId] = localKnowledge;
                    }
                }
                return localKnowledge;
            }
        }

        /// <summary>The layer templates of a local knowledge configuration (cached).</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The layer templates.</returns>
        public static LayerTemplateData[] GetLocalKnowledgeLayerTemplates(int localKnowledgeId)
        {
            lock (m_lock)
            {
                LayerTemplateData[] layerTemplates;
                if (!m_layerTemplates.TryGetValue(localKnowledgeId, out layerTemplates))
                {
                    layerTemplates = Utilities.GetConfigConnector().GetLocalKnowledgeLayerTemplates(localKnowledgeId);
                    m_layerTemplates[localKnowledgeId] = layerTemplates;
                }
                return layerTemplates;
            }
        }

        /// <summary>Every local knowledge configuration, for the admin (cached).</summary>
        /// <returns>The configurations.</returns>
        public static LocalKnowledgeData[] GetAdminLocalKnowledgeData()
        {
            lock (m_lock)
            {
                if (m_adminLocalKnowledgeData == null)
                {
                    m_adminLocalKnowledgeData = Utilities.GetConfigConnector().GetLocalKnowledgeData();
                }
                return m_adminLocalKnowledgeData;
            }
        }

        /// <summary>Drops every cached local knowledge configuration (after a template changed).</summary>
        public static void ResetLocalKnowledge()
        {
            lock (m_lock)
            {
                m_localKnowledge.Clear();
            }
        }

        /// <summary>
        /// Drops one cached local knowledge configuration; when it was removed, also the maps (which referred to it).
        /// </summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <param name="removed">Whether it was removed.</param>
        public static void ResetLocalKnowledge(int localKnowledgeId, bool removed)
        {
            lock (m_lock)
            {
                m_localKnowledge.Remove(localKnowledgeId);
                if (removed)
                {
                    m_layerTemplates.Remove(localKnowledgeId);
                    m_maps.Clear();
                }
            }
        }

        /// <summary>Drops the cached layer templates of a local knowledge configuration.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        public static void ResetLocalKnowledgeLayerTemplates(int localKnowledgeId)
        {
            lock (m_lock)
            {
                m_layerTemplates.Remove(localKnowledgeId);
            }
        }

        /// <summary>Drops the admin's cached local knowledge list.</summary>
        public static void ResetAdminLocalKnowledgeData()
        {
            lock (m_lock)
            {
                m_adminLocalKnowledgeData = null;
            }
        }

        #endregion

        #region Notice boards

        /// <summary>The notice board of a name, as its control shows it (cached), or null.</summary>
        /// <param name="noticeBoardName">Notice board name.</param>
        /// <returns>The notice board or null.</returns>
        public static NoticeBoard.NoticeBoardConfiguration GetNoticeBoardConfiguration(string noticeBoardName)
        {
            lock (m_lock)
            {
                NoticeBoard.NoticeBoardConfiguration board;
                if (!m_noticeBoards.TryGetValue(noticeBoardName ?? string.Empty, out board))
                {
                    board = Utilities.GetConfigConnector().GetNoticeBoardConfiguration(noticeBoardName);
                    if (board != null)
                    {
                        m_noticeBoards[noticeBoardName] = board;
                    }
                }
                return board;
            }
        }

        /// <summary>Every notice board with its columns, notices and layers, for the admin (cached).</summary>
        /// <returns>The notice boards.</returns>
        public static NoticeBoardData[] GetAdminNoticeBoardData()
        {
            lock (m_lock)
            {
                if (m_adminNoticeBoardData == null)
                {
                    m_adminNoticeBoardData = Utilities.GetConfigConnector().GetNoticeBoardData();
                }
                return m_adminNoticeBoardData;
            }
        }

        /// <summary>Drops the cached notice boards (admin list and board configurations).</summary>
        public static void ResetAdminNoticeBoardData()
        {
            lock (m_lock)
            {
                m_adminNoticeBoardData = null;
                m_noticeBoards.Clear();
            }
        }

        #endregion

        /// <summary>
        /// The name to read: the given name, or the default map's when it is empty.
        /// </summary>
        /// <exception cref="NoMapsException">The database holds no map.</exception>
        private static string ResolveMapName(string mapName)
        {
            string defaultMap = Utilities.GetConfigConnector().GetDefaultMapName();
            if (defaultMap == null)
            {
                throw new NoMapsException("The configuration database holds no map");
            }
            return string.IsNullOrEmpty(mapName) ? defaultMap : mapName;
        }

        /// <summary>Throws MapNotFoundException when there is no map of the name.</summary>
        private static void CheckMapExists(string mapName)
        {
            if (Utilities.GetConfigConnector().GetMap(mapName).Count == 0)
            {
                throw new MapNotFoundException(mapName);
            }
        }
    }
}
