using System;
using System.Drawing;

namespace Talbenor.Configuration
{
    /// <summary>
    /// An overlay drawn from one or more map servers over HTTP.
    /// </summary>
    [Serializable]
    public partial class HttpOverlay : Overlay
    {
        /// <summary>
        /// Creates an overlay with OpenLayers' default tile size of 256 x 256.
        /// </summary>
        public HttpOverlay()
        {
            TileSize = new Size(256, 256);
            BaseUrl = new Url[0];
        }

        /// <summary>
        /// The server addresses (several when tiles are spread over hosts).
        /// </summary>
        public Url[] BaseUrl { get; set; }

        /// <summary>
        /// Attribution text shown on the map.
        /// </summary>
        public string Copyright { get; set; }

        /// <summary>
        /// EPSG code of the layer's projection, e.g. "27700".
        /// </summary>
        public string Projection { get; set; }

        /// <summary>
        /// OpenLayers transition effect name (e.g. "resize"); empty or "none" for none.
        /// </summary>
        public string TransitionEffect { get; set; }

        /// <summary>
        /// Image MIME type requested, e.g. "image/png".
        /// </summary>
        public string ImageFormat { get; set; }

        /// <summary>
        /// Whether the layer is listed in the layer tree.
        /// </summary>
        public bool IncludeInLayerTree { get; set; }

        /// <summary>
        /// Whether the layer tree shows an image check box for it.
        /// </summary>
        public bool ImageCheckBox { get; set; }

        /// <summary>
        /// Whether the layer tree shows a legend button for it.
        /// </summary>
        public bool ShowLegendButton { get; set; }

        /// <summary>
        /// Whether tiles are requested outside the map's maximum extent.
        /// </summary>
        public bool DisplayOutsideMaxExtent { get; set; }

        /// <summary>
        /// Number of zoom levels; 0 leaves the map's default.
        /// </summary>
        public int NumZoomLevels { get; set; }

        /// <summary>
        /// Whether requests go through the proxy at <see cref="ProxyUrl"/>.
        /// </summary>
        public bool UseProxy { get; set; }

        /// <summary>
        /// The proxy that requests go through when <see cref="UseProxy"/> is set.
        /// </summary>
        public string ProxyUrl { get; set; }

        /// <summary>
        /// Tile size in pixels.
        /// </summary>
        public Size TileSize { get; set; }

        /// <summary>
        /// The server addresses; through the proxy when one is used.
        /// </summary>
        public override Url[] GetUrls()
        {
            if (BaseUrl == null)
            {
                return null;
            }
            if (!UseProxy || string.IsNullOrEmpty(ProxyUrl))
            {
                return BaseUrl;
            }
            Url[] result = new Url[BaseUrl.Length];
            for (int i = 0; i < BaseUrl.Length; i++)
            {
                result[i] = ProxiedUrl(BaseUrl[i]);
            }
            return result;
        }

        /// <summary>
        /// The given server address wrapped in the proxy address (<c>proxy?url=</c>, escaped).
        /// </summary>
        protected Url ProxiedUrl(Url url)
        {
            string full = url == null ? string.Empty : url.GetFullUrl();
            string proxy = ProxyUrl;
            if (proxy.EndsWith("?") || proxy.EndsWith("="))
            {
                return new Url(proxy + Uri.EscapeDataString(full));
            }
            string separator = proxy.IndexOf('?') < 0 ? "?" : "&";
            return new Url(proxy + separator + "url=" + Uri.EscapeDataString(full));
        }

        /// <inheritdoc />
        internal override JsObjectBuilder GetOptions(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder options = base.GetOptions(urlIndex, urlArrayName)
                .Add("projection", ProjectionJS(Projection))
                .Add("transitionEffect", string.IsNullOrEmpty(TransitionEffect) || string.Equals(TransitionEffect, "none", StringComparison.OrdinalIgnoreCase) ? "null" : JsWriter.Str(TransitionEffect))
                .Add("attribution", JsWriter.Str(Copyright))
                .Add("tileSize", string.Format("new OpenLayers.Size({0}, {1})", JsWriter.Num(TileSize.Width), JsWriter.Num(TileSize.Height)))
                .Add("displayOutsideMaxExtent", JsWriter.Bool(DisplayOutsideMaxExtent))
                .Add("includeInLayerTree", JsWriter.Bool(IncludeInLayerTree))
                .Add("imageCheckBox", JsWriter.Bool(ImageCheckBox))
                .Add("showLegendButton", JsWriter.Bool(ShowLegendButton));
            if (NumZoomLevels > 0)
            {
                options.Add("numZoomLevels", JsWriter.Num(NumZoomLevels));
            }
            return options;
        }
    }

    /// <summary>
    /// An overlay from an OGC web service (WMS, WFS): named layers of a service version.
    /// </summary>
    [Serializable]
    public partial class OGCOverlay : HttpOverlay
    {
        /// <summary>
        /// The service's layer names.
        /// </summary>
        public string[] Layers { get; set; }

        /// <summary>
        /// The service version, e.g. "1.1.1".
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The layer's abstract (description).
        /// </summary>
        public string Abstract { get; set; }

        /// <summary>
        /// The layer names joined with commas, as OGC requests take them.
        /// </summary>
        protected string LayersParameter
        {
            get { return Layers == null ? string.Empty : string.Join(",", Layers); }
        }
    }

    /// <summary>
    /// An OGC overlay drawn as a grid of image tiles (or one image when <see cref="SingleTile"/>).
    /// </summary>
    [Serializable]
    public partial class GridOverlay : OGCOverlay
    {
        /// <summary>
        /// Number of tiles loaded beyond the view on each side.
        /// </summary>
        public int Buffer { get; set; }

        /// <summary>
        /// Whether the layer is one image for the view rather than tiles.
        /// </summary>
        public bool SingleTile { get; set; }

        /// <inheritdoc />
        internal override JsObjectBuilder GetOptions(int urlIndex, string urlArrayName)
        {
            return base.GetOptions(urlIndex, urlArrayName)
                .Add("buffer", JsWriter.Num(Buffer))
                .Add("singleTile", JsWriter.Bool(SingleTile));
        }
    }
}
