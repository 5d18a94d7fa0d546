using System.Collections.Generic;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.Configuration.Proxy;
using Talbenor.Configuration.Reporting;
using Talbenor.Configuration.Security;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// The records the configuration objects are built from.
    /// </summary>
    public partial interface IDBConfigReader
    {
        /// <summary>The name of the default map (the first map when none is marked), or null when there is no map.</summary>
        /// <returns>The map name or null.</returns>
        string GetDefaultMapName();

        /// <summary>A map's whole configuration, or null when there is no map of that name.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The configuration or null.</returns>
        MapConfiguration GetMapConfiguration(string mapName);

        /// <summary>A map's overlays, or its additional (user-addable) overlays, in their order.</summary>
        /// <param name="mapName">Map name.</param>
        /// <param name="additional">True for the additional overlays.</param>
        /// <returns>The overlays.</returns>
        Overlay[] GetOverlays(string mapName, bool additional);

        /// <summary>The icon of a map's embeddable version, or null.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The icon or null.</returns>
        ImageInfo GetEmbeddableMapIcon(string mapName);

        /// <summary>A map's front page, or null when there is no map of that name.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The front page or null.</returns>
        FrontPage GetMapFrontPage(string mapName);

        /// <summary>The page controls set for a map.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The controls.</returns>
        MapControl[] GetControls(string mapName);

        /// <summary>Names and descriptions of the given maps (those that exist), by name.</summary>
        /// <param name="mapNames">Map names.</param>
        /// <returns>The descriptions.</returns>
        MapDescription[] GetMapDescriptions(string[] mapNames);

        /// <summary>A map's style of an intent and style type.</summary>
        /// <param name="mapName">Map name.</param>
        /// <param name="intent">Intent.</param>
        /// <param name="styleType">Style type.</param>
        /// <returns>The settings, with the line dash styles offered.</returns>
        /// <exception cref="Talbenor.Configuration.Configuration.Exceptions.NoMapsException">No style of that kind is stored for the map.</exception>
        DefaultStyleSettings GetAllStylesByMapNameAndIntent(string mapName, IntentTypeEnum intent, StyleTypeEnum styleType);

        /// <summary>Every icon.</summary>
        /// <returns>The icons.</returns>
        ImageInfo[] GetIcons();

        /// <summary>Every watermark image.</summary>
        /// <returns>The watermarks.</returns>
        ImageInfo[] GetWatermarks();

        /// <summary>Every template.</summary>
        /// <returns>The templates, by name.</returns>
        TemplateData[] GetAllTemplates();

        /// <summary>Every local knowledge configuration.</summary>
        /// <returns>The configurations, by name.</returns>
        LocalKnowledgeData[] GetLocalKnowledgeData();

        /// <summary>The layer templates of a local knowledge configuration.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The layer templates.</returns>
        LayerTemplateData[] GetLocalKnowledgeLayerTemplates(int localKnowledgeId);

        /// <summary>A local knowledge configuration with its templates and icons, or null.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The configuration or null.</returns>
        LocalKnowledge GetLocalKnowledge(int localKnowledgeId);

        /// <summary>Every report-it configuration with its problem types.</summary>
        /// <returns>The configurations, by name.</returns>
        ReportItData[] GetAllReportItConfigurations();

        /// <summary>The report-it configuration of a name, as the report controls use it, or null.</summary>
        /// <param name="reportName">Report name.</param>
        /// <returns>The problems or null.</returns>
        Problems GetReportConfiguration(string reportName);

        /// <summary>The proxy credential stored for a layer, or an empty one (the layer editors read it unchecked).</summary>
        /// <param name="layerId">Layer ID.</param>
        /// <param name="layerType">Layer kind: "wms", "wmsfromcapabilities", "tilecache", "xyz", "wmts"...</param>
        /// <returns>The credential.</returns>
        Credential GetCredentialByLayerId(int layerId, string layerType);

        /// <summary>Every notice board, with its columns, notices and layers (admin).</summary>
        /// <returns>The notice boards.</returns>
        NoticeBoardData[] GetNoticeBoardData();

        /// <summary>The notice board of a name, as its control shows it, or null.</summary>
        /// <param name="noticeBoardName">Notice board name.</param>
        /// <returns>The notice board or null.</returns>
        NoticeBoard.NoticeBoardConfiguration GetNoticeBoardConfiguration(string noticeBoardName);

        /// <summary>Every stored search (single and OS searches), by map and name.</summary>
        /// <returns>The searches.</returns>
        SearchDataBase[] GetSearches();

        /// <summary>Every search as the search controls configure their client.</summary>
        /// <returns>The searches.</returns>
        SingleSearchConfigurationBase[] GetSearchConfigurations();

        /// <summary>The OS Open Names local type filters.</summary>
        /// <returns>The filters.</returns>
        List<OSOpenNameFilterType> GetOsOpenNameFilterTypes();

        /// <summary>Every database and web-service connection.</summary>
        /// <returns>The connections, by name.</returns>
        DBConnectionBase[] GetConnectionStrings();

        /// <summary>Every coordinate reference system.</summary>
        /// <returns>The CRS values.</returns>
        CRSValues[] GetCRSValues();

        /// <summary>The hosts the proxy may forward to.</summary>
        /// <returns>The proxy configuration.</returns>
        ProxyConfiguration GetProxyConfiguration();

        /// <summary>The print layouts offered on a map.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The print templates.</returns>
        PrintTemplate[] GetPrintTemplatesForMap(string mapName);
    }
}
