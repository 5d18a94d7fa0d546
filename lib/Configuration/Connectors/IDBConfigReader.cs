using System.Collections.Generic;
using System.Data;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// Reads the configuration database: the admin lookup lists, the map tables and the records the
    /// ConfigurationManager builds its configuration objects from.
    /// </summary>
    public partial interface IDBConfigReader
    {
        /// <summary>All application settings, by key.</summary>
        /// <returns>Key to value.</returns>
        Dictionary<string, string> GetAppSettings();

        /// <summary>Projection names to IDs (admin drop-downs).</summary>
        /// <returns>Name to ProjectionID.</returns>
        Dictionary<string, int> GetAllProjections();

        /// <summary>Image format names to IDs.</summary>
        /// <returns>Name to ImageFormatID.</returns>
        Dictionary<string, int> GetAllImageFormats();

        /// <summary>Transition effect names to IDs.</summary>
        /// <returns>Name to TransitionEffectID.</returns>
        Dictionary<string, int> GetAllTransitionEffects();

        /// <summary>Photometric interpretation names to IDs (GeognoSIS layers).</summary>
        /// <returns>Name to PhotometricInterpretationID.</returns>
        Dictionary<string, int> GetAllPhotometricInterpretations();

        /// <summary>Bing imagery set names to IDs.</summary>
        /// <returns>Name to BingOverlayTypeID.</returns>
        Dictionary<string, int> GetAllBingOverlayTypes();

        /// <summary>Google layer type names to IDs.</summary>
        /// <returns>Name to GoogleLayerTypeID.</returns>
        Dictionary<string, int> GetAllGoogleLayerTypes();

        /// <summary>Style map names to IDs (the WFS layer style drop-down).</summary>
        /// <returns>Name to StyleMapID.</returns>
        Dictionary<string, int> GetAllStyleMapNames();

        /// <summary>Watermark names to IDs.</summary>
        /// <returns>Name to WatermarkID.</returns>
        Dictionary<string, int> GetAllWatermarks();

        /// <summary>Every icon.</summary>
        /// <returns>The icons, by name.</returns>
        ConfigurationDataSet.IconsDataTable GetAllIcons();

        /// <summary>Every named extent (ExtentID, Name, MinX, MinY, MaxX, MaxY).</summary>
        /// <returns>The extents.</returns>
        DataTable GetAllExtents();

        /// <summary>ID of an image format, or -1.</summary>
        /// <param name="name">Format name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        int GetImageFormatIDFromName(string name);

        /// <summary>ID of a projection, or -1.</summary>
        /// <param name="name">Projection name, e.g. EPSG:27700.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        int GetProjectionIDFromName(string name);

        /// <summary>ID of a photometric interpretation, or -1.</summary>
        /// <param name="name">Name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        int GetPhotometricInterpretationIDFromName(string name);

        /// <summary>ID of a transition effect, or -1.</summary>
        /// <param name="name">Name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        int GetTransitionEffectIDFromName(string name);

        /// <summary>ID of a style map, or -1.</summary>
        /// <param name="name">Style map name.</param>
        /// <returns>The ID, or -1 when unknown.</returns>
        int GetStyleMapIDFromName(string name);

        /// <summary>Every map.</summary>
        /// <returns>The maps, by name.</returns>
        ConfigurationDataSet.MapDataTable GetMaps();

        /// <summary>The map of a name (no row when there is none).</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The map table.</returns>
        ConfigurationDataSet.MapDataTable GetMap(string mapName);

        /// <summary>A map's bookmarks.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The bookmarks, by name.</returns>
        ConfigurationDataSet.BookmarksDataTable GetBookmarks(string mapName);

        /// <summary>A map's initial-location marker icon (none when it has no marker).</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The icons.</returns>
        ConfigurationDataSet.IconsDataTable GetMapIcons(string mapName);

        /// <summary>A map's resolutions, in order.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The resolutions.</returns>
        ConfigurationDataSet.ResolutionsDataTable GetResolutions(string mapName);

        /// <summary>ID of a map's maximum extent, as text, or null when it has none.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The ExtentID or null.</returns>
        string GetMapExtent(string mapName);

        /// <summary>A map's font sizes.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The sizes, ascending.</returns>
        /// <exception cref="Talbenor.Configuration.Configuration.Exceptions.NoMapsException">The map has no stored font sizes.</exception>
        int[] GetMapFontSizes(string mapName);

        /// <summary>The add-ins set for a map, with whether each is allowed.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The add-ins.</returns>
        ConfigurationDataSet.AddInsDataTable GetAddInsForMap(string mapName);

        /// <summary>Every add-in.</summary>
        /// <returns>The add-ins.</returns>
        ConfigurationDataSet.AddInsDataTable GetAllAddIns();

        /// <summary>How many maps and notice boards use a local knowledge configuration.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The number of users.</returns>
        int CheckIfLocalKnowledgeIsInUse(int localKnowledgeId);

        /// <summary>The link-button urls.</summary>
        /// <returns>UrlID to url.</returns>
        Dictionary<int, string> GetUrls();
    }
}
