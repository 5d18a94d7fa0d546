using System;
using System.Collections.Generic;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A tile matrix of a WMTS tile matrix set (one zoom level).
    /// </summary>
    [Serializable]
    public partial class Matrix
    {
        /// <summary>The matrix identifier, e.g. "EPSG:27700:3".</summary>
        public string Identifier { get; set; }

        /// <summary>The scale denominator (resolution = denominator × 0.00028 m per pixel).</summary>
        public double ScaleDenominator { get; set; }

        /// <summary>X of the matrix's top left corner.</summary>
        public double TopLeftCornerX { get; set; }

        /// <summary>Y of the matrix's top left corner.</summary>
        public double TopLeftCornerY { get; set; }

        /// <summary>Tile width in pixels.</summary>
        public int TileWidth { get; set; }

        /// <summary>Tile height in pixels.</summary>
        public int TileHeight { get; set; }

        /// <summary>Number of tiles across.</summary>
        public int MatrixWidth { get; set; }

        /// <summary>Number of tiles down.</summary>
        public int MatrixHeight { get; set; }

        /// <summary>
        /// The matrix as an OpenLayers WMTS matrixIds entry.
        /// </summary>
        public string ToJSON()
        {
            return new JsObjectBuilder()
                .Add("identifier", JsWriter.Str(Identifier))
                .Add("scaleDenominator", JsWriter.Num(ScaleDenominator))
                .Add("topLeftCorner", string.Format("new OpenLayers.LonLat({0}, {1})", JsWriter.Num(TopLeftCornerX), JsWriter.Num(TopLeftCornerY)))
                .Add("tileWidth", JsWriter.Num(TileWidth))
                .Add("tileHeight", JsWriter.Num(TileHeight))
                .ToString();
        }
    }

    /// <summary>
    /// A layer of a WMTS.
    /// </summary>
    [Serializable]
    public partial class WMTS : HttpOverlay
    {
        /// <summary>Creates a WMTS layer with no matrices.</summary>
        public WMTS()
        {
            MatrixIds = new Matrix[0];
        }

        /// <summary>Key sent with every request when the service needs one.</summary>
        public string ApiKey { get; set; }

        /// <summary>The query parameter name the key goes in.</summary>
        public string ApiKeyParam { get; set; }

        /// <summary>Tiles loaded beyond the view on each side.</summary>
        public int Buffer { get; set; }

        /// <summary>Tile file suffix for REST requests, e.g. "png".</summary>
        public string FormatSuffix { get; set; }

        /// <summary>Layer identifiers; the first is drawn.</summary>
        public string[] Layers { get; set; }

        /// <summary>The tile matrices of the matrix set, largest scale denominator first.</summary>
        public Matrix[] MatrixIds { get; set; }

        /// <summary>The tile matrix set identifier.</summary>
        public string MatrixSet { get; set; }

        /// <summary>"KVP" or "REST".</summary>
        public string RequestEncoding { get; set; }

        /// <summary>The capabilities document the layer was configured from.</summary>
        public string SerialisedCapabilities { get; set; }

        /// <summary>The layer style identifier.</summary>
        public string Style { get; set; }

        /// <summary>
        /// The server addresses, each carrying the api key parameter when one is set.
        /// </summary>
        public override Url[] GetUrls()
        {
            Url[] urls = BaseUrl;
            if (urls != null && !string.IsNullOrEmpty(ApiKey) && !string.IsNullOrEmpty(ApiKeyParam))
            {
                Url[] keyed = new Url[urls.Length];
                for (int i = 0; i < urls.Length; i++)
                {
                    Url u = new Url(urls[i] == null ? string.Empty : urls[i].GetFullUrl());
                    u.AddParameter(ApiKeyParam, ApiKey);
                    keyed[i] = u;
                }
                urls = keyed;
            }
            if (urls == null || !UseProxy || string.IsNullOrEmpty(ProxyUrl))
            {
                return urls;
            }
            Url[] proxied = new Url[urls.Length];
            for (int i = 0; i < urls.Length; i++)
            {
                proxied[i] = ProxiedUrl(urls[i]);
            }
            return proxied;
        }

        /// <summary>
        /// <c>new OpenLayers.Layer.WMTS({...})</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            List<string> matrices = new List<string>();
            if (MatrixIds != null)
            {
                foreach (Matrix m in MatrixIds)
                {
                    matrices.Add(m.ToJSON());
                }
            }
            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("name", JsWriter.Str(Name))
                .Add("url", GetUrlArrayJS(urlIndex, urlArrayName))
                .Add("layer", JsWriter.Str(Layers != null && Layers.Length > 0 ? Layers[0] : null))
                .Add("matrixSet", JsWriter.Str(MatrixSet))
                .Add("matrixIds", "[" + string.Join(", ", matrices.ToArray()) + "]")
                .Add("format", JsWriter.Str(string.IsNullOrEmpty(ImageFormat) ? "image/png" : ImageFormat))
                .Add("style", JsWriter.Str(string.IsNullOrEmpty(Style) ? "default" : Style))
                .Add("requestEncoding", JsWriter.Str(string.IsNullOrEmpty(RequestEncoding) ? "KVP" : RequestEncoding))
                .Add("buffer", JsWriter.Num(Buffer));
            if (!string.IsNullOrEmpty(FormatSuffix))
            {
                options.Add("formatSuffix", JsWriter.Str(FormatSuffix));
            }
            return string.Format("new OpenLayers.Layer.WMTS({0})", options);
        }
    }

    /// <summary>
    /// A layer of a TileCache server.
    /// </summary>
    [Serializable]
    public partial class TileCacheOverlay : HttpOverlay
    {
        /// <summary>The cache's layer name.</summary>
        public string Layer { get; set; }

        /// <summary>
        /// <c>new OpenLayers.Layer.TileCache(name, urls, layer, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("format", JsWriter.Str(string.IsNullOrEmpty(ImageFormat) ? "image/png" : ImageFormat));
            return string.Format("new OpenLayers.Layer.TileCache({0}, {1}, {2}, {3})", JsWriter.Str(Name),
                GetUrlArrayJS(urlIndex, urlArrayName), JsWriter.Str(Layer), options);
        }
    }

    /// <summary>
    /// A GeognoSIS tile service layer: tiles addressed from an origin and a scale factor.
    /// </summary>
    [Serializable]
    public partial class TileService : HttpOverlay
    {
        /// <summary>Scale factor between tile levels.</summary>
        public double f { get; set; }

        /// <summary>Tile origin x.</summary>
        public double ox { get; set; }

        /// <summary>Tile origin y.</summary>
        public double oy { get; set; }

        /// <summary>Zoom increment between tile levels.</summary>
        public int Increment { get; set; }

        /// <summary>Zoom initial size.</summary>
        public int InitialSize { get; set; }

        /// <summary>Tiles loaded beyond the view on each side.</summary>
        public int Buffer { get; set; }

        /// <summary>Layer names; the first is drawn.</summary>
        public string[] Layers { get; set; }

        /// <summary>
        /// Talbenor's tile service layer class.
        /// </summary>
        protected override string LayerClassName
        {
            get { return "OpenLayers.Layer.TalbenorTileService"; }
        }

        /// <summary>
        /// <c>new OpenLayers.Layer.TalbenorTileService(name, urls, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("layer", JsWriter.Str(Layers != null && Layers.Length > 0 ? Layers[0] : null))
                .Add("format", JsWriter.Str(ImageFormat))
                .Add("f", JsWriter.Num(f))
                .Add("ox", JsWriter.Num(ox))
                .Add("oy", JsWriter.Num(oy));
            return string.Format("new {0}({1}, {2}, {3})", LayerClassName, JsWriter.Str(Name),
                GetUrlArrayJS(urlIndex, urlArrayName), options);
        }
    }

    /// <summary>
    /// A layer of tiles addressed by ${x}, ${y} and ${z} in the url.
    /// </summary>
    [Serializable]
    public partial class XYZOverlay : HttpOverlay
    {
        /// <summary>
        /// <c>new OpenLayers.Layer.XYZ(name, urls, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            return string.Format("new OpenLayers.Layer.XYZ({0}, {1}, {2})", JsWriter.Str(Name),
                GetUrlArrayJS(urlIndex, urlArrayName), GetOptions(urlIndex, urlArrayName));
        }
    }

    /// <summary>
    /// An OpenStreetMap tile layer (its own urls, or OpenLayers' default servers when none).
    /// </summary>
    [Serializable]
    public partial class OSM : HttpOverlay
    {
        /// <summary>Whether the layer uses spherical mercator.</summary>
        public bool SphericalMercator { get; set; }

        /// <summary>
        /// <c>new OpenLayers.Layer.OSM(name, urls, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("sphericalMercator", JsWriter.Bool(SphericalMercator));
            return string.Format("new OpenLayers.Layer.OSM({0}, {1}, {2})", JsWriter.Str(Name),
                GetUrlArrayJS(urlIndex, urlArrayName), options);
        }
    }

    /// <summary>
    /// A GeognoSIS 8 layer drawn through its REST interface.
    /// </summary>
    [Serializable]
    public partial class GeognoSIS8Overlay : HttpOverlay
    {
        /// <summary>The photometric interpretation of the images (e.g. "RGB").</summary>
        public string PhotometricInterpretation { get; set; }

        /// <summary>Path of the GeognoSIS workspace definition (swd) drawn.</summary>
        public string Swd { get; set; }

        /// <summary>Whether the layer is one image for the view rather than tiles.</summary>
        public bool SingleTile { get; set; }

        /// <summary>Whether the layer tree shows the data layer groups expanded.</summary>
        public bool ExpandDataLayerGroups { get; set; }

        /// <summary>
        /// GeognoSIS' REST layer class.
        /// </summary>
        protected override string LayerClassName
        {
            get { return "Talbenor.OpenLayers.Layer.GeognoSISRest"; }
        }

        /// <summary>
        /// <c>new Talbenor.OpenLayers.Layer.GeognoSISRest(name, urls, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("swd", JsWriter.Str(Swd))
                .Add("photometricInterpretation", JsWriter.Str(PhotometricInterpretation))
                .Add("singleTile", JsWriter.Bool(SingleTile));
            return string.Format("new {0}({1}, {2}, {3})", LayerClassName, JsWriter.Str(Name),
                GetUrlArrayJS(urlIndex, urlArrayName), options);
        }
    }

    /// <summary>
    /// A user's file layer drawn on the map's GeognoSIS 8 layer.
    /// </summary>
    [Serializable]
    public partial class AdditionalGeognoSIS8FileLayer : Overlay
    {
        /// <summary>Path (or address) of the file.</summary>
        public string Path { get; set; }

        /// <summary>The file path as the layer's one url.</summary>
        public override Url[] GetUrls()
        {
            if (string.IsNullOrEmpty(Path))
            {
                return new Url[0];
            }
            return new[] { new Url(Path) };
        }

        /// <summary>
        /// The file layer class the map adds to its GeognoSIS 8 layer.
        /// </summary>
        protected override string LayerClassName
        {
            get { return "Talbenor.GeognoSIS8AdditionalFileLayer"; }
        }

        /// <summary>
        /// <c>new Talbenor.GeognoSIS8AdditionalFileLayer(name, path, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            return string.Format("new {0}({1}, {2}, {3})", LayerClassName, JsWriter.Str(Name),
                GetFirstUrlJS(urlIndex, urlArrayName), GetOptions(urlIndex, urlArrayName));
        }
    }

    /// <summary>
    /// A Bing Maps layer.
    /// </summary>
    [Serializable]
    public partial class Bing : Overlay
    {
        /// <summary>The Bing Maps key.</summary>
        public string ApiKey { get; set; }

        /// <summary>The imagery set, e.g. "Road", "Aerial".</summary>
        public string Type { get; set; }

        /// <summary>
        /// <c>new OpenLayers.Layer.Bing({...})</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("name", JsWriter.Str(Name))
                .Add("key", JsWriter.Str(ApiKey))
                .Add("type", JsWriter.Str(Type));
            return string.Format("new OpenLayers.Layer.Bing({0})", options);
        }
    }

    /// <summary>
    /// A Google Maps layer.
    /// </summary>
    [Serializable]
    public partial class Google : Overlay
    {
        /// <summary>Whether the layer is listed in the layer tree.</summary>
        public bool IncludeInLayerTree { get; set; }

        /// <summary>Whether the layer uses spherical mercator.</summary>
        public bool SphericalMercator { get; set; }

        /// <summary>The map type, e.g. "roadmap", "satellite".</summary>
        public string Type { get; set; }

        /// <summary>
        /// <c>new OpenLayers.Layer.Google(name, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("type", JsWriter.Str(Type))
                .Add("sphericalMercator", JsWriter.Bool(SphericalMercator))
                .Add("includeInLayerTree", JsWriter.Bool(IncludeInLayerTree));
            return string.Format("new OpenLayers.Layer.Google({0}, {1})", JsWriter.Str(Name), options);
        }
    }
}
