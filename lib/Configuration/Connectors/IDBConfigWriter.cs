using System;
using Talbenor.Configuration;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// The write side of the configuration store: every change the admin pages make to maps, layers,
    /// report-it set-ups, notice boards, local knowledge, templates and searches.
    /// Obtained from <see cref="Talbenor.Configuration.Util.Utilities.GetWriterConfigConnector"/>.
    /// </summary>
    public interface IDBConfigWriter
    {
        // ---- Report it ------------------------------------------------------------------------------

        /// <summary>
        /// Adds (reportId &lt;= 0) or updates a report-it configuration with its problem types.
        /// </summary>
        /// <returns>The report as stored, with its ids set.</returns>
        ReportItData AddUpdateReportIt(ReportItData report);

        /// <summary>
        /// Removes a report-it configuration.
        /// </summary>
        /// <exception cref="Talbenor.Configuration.Configuration.Exceptions.ReportInUseException">A map uses the report.</exception>
        bool RemoveReportIt(int reportId);

        // ---- Notice boards --------------------------------------------------------------------------

        /// <summary>Adds or updates a notice board.</summary>
        NoticeBoardData AddUpdateNoticeBoard(NoticeBoardData noticeBoard);

        /// <summary>Adds or updates a notice board column.</summary>
        NoticeBoardColumnData AddUpdateNoticeBoardColumn(NoticeBoardColumnData column);

        /// <summary>Adds or updates a notice in a column.</summary>
        NoticeBoardNoticeData AddUpdateNoticeBoardNotice(NoticeBoardNoticeData notice);

        /// <summary>Adds or updates a layer of a notice.</summary>
        NoticeBoardLayerData AddUpdateNoticeBoardLayer(NoticeBoardLayerData layer);

        /// <summary>Removes a notice board with its columns, notices and layers.</summary>
        bool RemoveNoticeBoard(int noticeBoardId);

        /// <summary>Removes a notice board column with its notices.</summary>
        bool RemoveNoticeBoardColumn(int columnId);

        /// <summary>Removes a notice with its layers.</summary>
        bool RemoveNoticeBoardNotice(int noticeId);

        /// <summary>Removes a notice layer.</summary>
        bool RemoveNoticeBoardLayer(int layerId);

        // ---- Local knowledge and templates ----------------------------------------------------------

        /// <summary>
        /// Adds (localKnowledgeId &lt;= 0) or updates a local knowledge set-up and replaces its layer templates.
        /// </summary>
        /// <returns>The id of the local knowledge set-up.</returns>
        int AddUpdateLocalKnowledge(int localKnowledgeId, string name, string swdPath, int nothingFoundTemplateId, int fullTemplateId, int summaryTemplateId, LayerTemplateData[] layerTemplates);

        /// <summary>Removes a local knowledge set-up and its layer templates.</summary>
        bool RemoveLocalKnowledge(int localKnowledgeId);

        /// <summary>Adds (TemplateId &lt;= 0) or updates an HTML template.</summary>
        TemplateData AddUpdateTemplate(TemplateData template);

        /// <summary>Removes an HTML template.</summary>
        bool RemoveTemplate(int templateId);

        // ---- Maps -----------------------------------------------------------------------------------

        /// <summary>
        /// Creates a map, blank or as a copy of an existing map's settings, layers and searches.
        /// </summary>
        /// <returns>The new map's id.</returns>
        int AddNewMap(bool useExistingMap, string existingMapName, string mapName);

        /// <summary>Removes a map and everything stored for it.</summary>
        /// <exception cref="Talbenor.Configuration.Configuration.Exceptions.DefaultMapException">The map is the default map.</exception>
        bool RemoveMap(string mapName);

        /// <summary>Updates a map's general settings, its page controls and its add-ins.</summary>
        bool UpdateMapSettings(string mapName, bool kineticPan, int dpi, int projection, int displayProjection, string proxyHost, bool defaultMap, bool allowAnonymousAccess, int embeddableMapIcon, MapControl[] mapControls, string description, int localKnowledgeId, int searchByAreaIconId, int zoomToCoordinateIconId, AddIn[] addIns, bool watermarkEnabled, int watermarkId, int reportId, bool annotationLayerEnabled, double geolocationResolution);

        /// <summary>Updates a map's initial location, scale, resolution and marker.</summary>
        bool UpdateInitialLocation(string mapName, double x, double y, int scale, double resolution, bool showMarker, int iconId);

        /// <summary>
        /// Sets a map's maximum extent: -1 creates a new extent (extentId is set to it), -2 clears the
        /// map's maximum extent, any other id updates that extent and uses it.
        /// </summary>
        bool UpdateMaxExtent(string mapName, ref int extentId, string title, double minX, double minY, double maxX, double maxY);

        /// <summary>Updates a map's front page (splash) content and size.</summary>
        bool UpdateFrontPageContent(string mapName, string content, int width, int height);

        /// <summary>
        /// Adds (bookmarkId -1; bookmarkId is set to the new extent id) or updates a map's bookmark.
        /// </summary>
        bool UpdateBookmark(string mapName, string bookmarkName, ref int bookmarkId, double minX, double minY, double maxX, double maxY);

        /// <summary>Removes a map's bookmark (by its extent id).</summary>
        bool RemoveBookmark(string mapName, int bookmarkId);

        /// <summary>Replaces a map's zoom resolutions.</summary>
        void ReplaceResolutions(string mapName, double[] resolutions);

        // ---- Layers (each AddUpdate returns the layer id, 0 when nothing was stored; each Remove the rows removed) ----

        /// <summary>Adds or updates a WMTS layer.</summary>
        bool AddUpdateWMTSLayer(string mapName, int layerId, string name, string copyright, string[] url, string layerName, string matrixSet, int buffer, string requestEncoding, bool visible, int imageFormatId, string formatSuffix, int transitionEffectId, bool imageCheckBox, bool includeInLayerTree, int projectionId, bool isBaseLayer, string style, WMTSSettings settings, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword, string apiKey, string apiKeyParam);

        /// <summary>Adds or updates a WMS layer.</summary>
        int AddUpdateWMSLayer(string mapName, int layerId, string name, string[] url, string copyright, int buffer, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectId, int imageFormatId, bool showLegendButton, bool imageCheckbox, string legendUrl, int legendImageHeight, int legendImageWidth, string exceptions, string abstractText, int tileHeight, int tileWidth, bool displayOutsideMaxExtent, int numOfZoomLevels, string[] layers, bool singleTile, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword);

        /// <summary>Adds or updates a WMS layer built from the server's capabilities.</summary>
        int AddUpdateWMSFromCapabilitiesLayer(string mapName, int layerId, string name, string[] url, bool individualDataLayers, bool individualBaseLayers, int baseLayerImageFormatId, int dataLayerImageFormatId, bool onlyAddLeafLayers, bool dataLayersInitiallyVisible, int transitionEffectId, bool expandBaseLayerGroup, bool expandDataLayerGroup, bool singleTile, string copyright, int buffer, string initialVisibleBaseLayer, string sld, bool showLegendButton, bool imageCheckBox, bool compositeDataLayer, int projectionId, string exceptions, int tileWidth, int tileHeight, bool sortGroups, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword);

        /// <summary>Adds or updates a WFS layer (a WFS server layer when isServer).</summary>
        int AddUpdateWFSLayer(string mapName, int layerId, string name, string[] url, string copyright, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectId, bool imageCheckbox, string geometryName, string featurePrefix, string featureNamespace, string maxFeatures, bool getSchemaData, int mapStyleId, string layerName, bool isServer);

        /// <summary>Adds or updates a tile cache layer with the cache's resolutions.</summary>
        int AddUpdateTileCacheLayer(string mapName, int layerId, string name, string[] url, string layer, int imageFormatId, bool imageCheckBox, int transitionEffectId, bool includeInLayerTree, int projectionId, bool visible, int tileHeight, int tileWidth, string copyright, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword, double[] resolutions);

        /// <summary>Adds or updates an XYZ (regular tile cache) layer with the cache's resolutions.</summary>
        int AddUpdateXYZLayer(string mapName, int layerId, string name, string[] url, bool visible, bool showImageCheckBox, int projectionId, string copyright, int tileHeight, int tileWidth, int transitionEffectId, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword, double[] resolutions);

        /// <summary>Adds or updates an OpenStreetMap layer.</summary>
        int AddUpdateOSMLayer(string mapName, int layerId, string name, string[] url, bool sphericalMercator, bool showImageCheckBox, bool visible, string copyright, int numZoomLevels);

        /// <summary>Adds or updates a GeognoSIS 8 layer.</summary>
        int AddUpdateGeognoSIS8Layer(string mapName, int layerId, string name, string url, int projectionId, bool expandDataLayerGroups, string copyright, int tileHeight, int tileWidth, string swdPath, int photometricInterpretationId, bool includeInLayerTree, bool singleTile);

        /// <summary>Adds or updates a Bing layer.</summary>
        int AddUpdateBingLayer(string mapName, int layerId, string layerName, int layerType, string apiKey, bool layerVisible);

        /// <summary>Adds or updates a Google layer.</summary>
        int AddUpdateGoogleLayer(string mapName, int layerId, string name, bool isBaseLayer, bool includeInLayerTree, bool sphericalMercator, int layerTypeValue);

        /// <summary>Adds or updates a GeognoSIS tile service layer.</summary>
        int AddUpdateGeognoSISTileServiceLayer(string mapName, int layerId, string name, bool visible, string url, string copyright, string layer, bool isBaseLayer, bool includeInLayerTree, int projectionId, int imageFormatId, double factor, int increment, int initialSize, double originX, double originY, int tileWidth, int tileHeight, int transitionEffect, int buffer);

        /// <summary>Adds or updates an additional (user-addable) GeognoSIS 8 file layer.</summary>
        int AddUpdateAdditionalGeognoSIS8Layer(string mapName, int layerId, string layerName, string path);

        /// <summary>Adds or updates an additional (user-addable) WMS layer.</summary>
        int AddUpdateAdditionalWMSLayer(string mapName, int layerId, string name, string[] url, string copyright, int buffer, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectId, int imageFormatId, bool showLegendButton, bool imageCheckbox, string legendUrl, int legendImageHeight, int legendImageWidth, string exceptions, string abstractText, int tileHeight, int tileWidth, bool displayOutsideMaxExtent, int numOfZoomLevels, string[] layers, bool singleTile);

        /// <summary>Removes a WMTS layer.</summary>
        int RemoveWMTSLayer(string mapName, int layerId);

        /// <summary>Removes a WMS layer.</summary>
        int RemoveWMSLayer(string mapName, int layerId);

        /// <summary>Removes a WMS-from-capabilities layer.</summary>
        int RemoveWMSFromCapabilitiesLayer(string mapName, int layerId);

        /// <summary>Removes a WFS layer.</summary>
        int RemoveWFSLayer(string mapName, int layerId);

        /// <summary>Removes a tile cache layer.</summary>
        int RemoveTileCacheLayer(string mapName, int layerId);

        /// <summary>Removes an XYZ layer.</summary>
        int RemoveXYZLayer(string mapName, int layerId);

        /// <summary>Removes an OpenStreetMap layer.</summary>
        int RemoveOSMLayer(string mapName, int layerId);

        /// <summary>Removes a GeognoSIS 8 layer.</summary>
        int RemoveGeognoSIS8Layer(string mapName, int layerId);

        /// <summary>Removes a Bing layer.</summary>
        int RemoveBingLayer(string mapName, int layerId);

        /// <summary>Removes a Google layer.</summary>
        int RemoveGoogleLayer(string mapName, int layerId);

        /// <summary>Removes a GeognoSIS tile service layer.</summary>
        int RemoveGeognoSISTileServiceLayer(string mapName, int layerId);

        /// <summary>Removes an additional GeognoSIS 8 file layer.</summary>
        int RemoveGeognoSIS8AdditionalLayer(string mapName, int layerId);

        /// <summary>Removes an additional WMS layer.</summary>
        int RemoveAdditionalWMSLayer(string mapName, int layerId);

        // ---- Searches -------------------------------------------------------------------------------

        /// <summary>Adds (SearchID &lt;= 0) or updates a connector-based search.</summary>
        SingleSearchData AddUpdateSingleSearch(SingleSearchData search);

        /// <summary>Removes a connector-based search.</summary>
        bool RemoveSingleSearch(int searchId);

        /// <summary>Removes an OS Open Names search.</summary>
        bool RemoveOSSearch(int searchId);

        /// <summary>Removes an OS Places search.</summary>
        bool RemoveOSPlaces(int searchId);
    }
}
