using System;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Everything a map is configured with: its projections, zoom levels, layers, styles,
    /// bookmarks, initial location and the icons and options of its tools.
    /// </summary>
    [Serializable]
    public partial class MapConfiguration
    {
        /// <summary>
        /// Creates an empty configuration: no layers, the built-in projection definitions, 96 DPI.
        /// </summary>
        public MapConfiguration()
        {
            Overlays = new Overlay[0];
            AdditionalOverlays = new Overlay[0];
            Resolutions = new double[0];
            Scales = new double[0];
            Bookmarks = new Bookmark[0];
            KnownProjections = new KnownProjections();
            DPI = 96;
            Units = "m";
            GeolocationResolution = -1;
        }

        /// <summary>The map's id in the map table.</summary>
        public int MapID { get; set; }

        /// <summary>The map's name.</summary>
        public string Name { get; set; }

        /// <summary>The map's description (shown when choosing a map).</summary>
        public string Description { get; set; }

        /// <summary>Whether this is the map shown when none is named.</summary>
        public bool DefaultMap { get; set; }

        /// <summary>Whether the map is open to anonymous users.</summary>
        public bool AllowAnonymousAccess { get; set; }

        /// <summary>Whether the annotation layer is enabled.</summary>
        public bool AnnotationLayerEnabled { get; set; }

        /// <summary>
        /// EPSG code of the map's projection. The map writes it after "EPSG:" and looks its
        /// embedded definition up by it, so it should be the bare code, e.g. "27700".
        /// </summary>
        public string Projection { get; set; }

        /// <summary>EPSG code coordinates are shown and entered in, the bare code, e.g. "4326".</summary>
        public string DisplayProjection { get; set; }

        /// <summary>OpenLayers units of the projection, e.g. "m" or "degrees".</summary>
        public string Units { get; set; }

        /// <summary>Dots per inch the scales are computed with.</summary>
        public int DPI { get; set; }

        /// <summary>The OpenLayers proxy host for cross-domain requests; empty for none.</summary>
        public string ProxyHost { get; set; }

        /// <summary>Whether dragging the map pans on kinetically.</summary>
        public bool EnableKineticPan { get; set; }

        /// <summary>The map's zoom resolutions (map units per pixel), as configured.</summary>
        public double[] Resolutions { get; set; }

        /// <summary>The map's zoom scales, used when it has no resolutions.</summary>
        public double[] Scales { get; set; }

        /// <summary>The extent the map may not be panned beyond; null for none.</summary>
        public Extent RestrictedExtent { get; set; }

        /// <summary>Where the map opens.</summary>
        public InitialLocation InitialLocation { get; set; }

        /// <summary>The projection definitions the map's pages load.</summary>
        public KnownProjections KnownProjections { get; set; }

        /// <summary>The map's layers in drawing order.</summary>
        public Overlay[] Overlays { get; set; }

        /// <summary>The extra layers users may add from the layers dialog.</summary>
        public Overlay[] AdditionalOverlays { get; set; }

        /// <summary>The map's named extents.</summary>
        public Bookmark[] Bookmarks { get; set; }

        /// <summary>Styles of the drawing layer.</summary>
        public DrawingStyles DrawingStyles { get; set; }

        /// <summary>Styles of the measuring tools.</summary>
        public DrawingStyles MeasuringStyles { get; set; }

        /// <summary>Styles of the editing tools.</summary>
        public DrawingStyles EditingStyles { get; set; }

        /// <summary>Whether the watermark is drawn.</summary>
        public bool EnableWatermark { get; set; }

        /// <summary>The watermark image; null for the built-in one.</summary>
        public Watermark Watermark { get; set; }

        /// <summary>Resolution the map zooms to on geolocation; negative for none.</summary>
        public double GeolocationResolution { get; set; }

        /// <summary>The map's local knowledge configuration; null for none.</summary>
        public int? LocalKnowledgeID { get; set; }

        /// <summary>The map's report-it configuration id; null for none.</summary>
        public int? ReportId { get; set; }

        /// <summary>The map's report-it configuration name; null for none.</summary>
        public string ReportName { get; set; }

        /// <summary>Icon of search-by-area results; null for the default.</summary>
        public ImageInfo SearchByAreaIcon { get; set; }

        /// <summary>Icon of the zoom-to-coordinate pin; null for the default.</summary>
        public ImageInfo ZoomToCoordinateIcon { get; set; }

        /// <summary>
        /// Reloads the map's layers from the configuration store (after they were edited).
        /// </summary>
        public void RefreshOverlays(string mapName)
        {
            OnRefreshOverlays(mapName);
        }

        /// <summary>
        /// Implemented by the configuration reader: replaces <see cref="Overlays"/> and
        /// <see cref="AdditionalOverlays"/> with those stored for the map.
        /// </summary>
        partial void OnRefreshOverlays(string mapName);
    }
}
