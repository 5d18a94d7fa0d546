using System;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A WFS feature type drawn as vector features, styled by the layer's drawing styles.
    /// </summary>
    [Serializable]
    public partial class WFSOverlay : OGCOverlay
    {
        /// <summary>The styles the features are drawn with (their style map name).</summary>
        public DrawingStyles DrawingStyles { get; set; }

        /// <summary>Whether the client reads the feature type's schema (DescribeFeatureType).</summary>
        public bool GetSchemaData { get; set; }

        /// <summary>Whether the layer is served by a GeognoSIS WFS server.</summary>
        public bool IsServer { get; set; }

        /// <summary>Maximum features per request; 0 for no limit.</summary>
        public int MaxFeatures { get; set; }

        /// <summary>The feature type's namespace URI.</summary>
        public string WfsFeatureNamespace { get; set; }

        /// <summary>The feature type's namespace prefix.</summary>
        public string WfsFeaturePrefix { get; set; }

        /// <summary>The name of the geometry property.</summary>
        public string WfsGeometryName { get; set; }

        /// <summary>
        /// A vector layer reading the feature type through the WFS protocol with a bounding-box strategy.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            JsObjectBuilder protocol = new JsObjectBuilder()
                .Add("url", GetFirstUrlJS(urlIndex, urlArrayName))
                .Add("version", JsWriter.Str(string.IsNullOrEmpty(Version) ? "1.1.0" : Version))
                .Add("featureType", JsWriter.Str(Layers != null && Layers.Length > 0 ? Layers[0] : null))
                .Add("featureNS", JsWriter.Str(WfsFeatureNamespace))
                .Add("featurePrefix", JsWriter.Str(WfsFeaturePrefix))
                .Add("geometryName", JsWriter.Str(WfsGeometryName));
            if (!string.IsNullOrEmpty(Projection))
            {
                protocol.Add("srsName", JsWriter.Str(Projection.IndexOf(':') < 0 ? "EPSG:" + Projection : Projection));
            }
            if (MaxFeatures > 0)
            {
                protocol.Add("maxFeatures", JsWriter.Num(MaxFeatures));
            }

            JsObjectBuilder options = GetOptions(urlIndex, urlArrayName)
                .Add("strategies", "[new OpenLayers.Strategy.BBOX()]")
                .Add("protocol", string.Format("new OpenLayers.Protocol.WFS({0})", protocol))
                .Add("getSchemaData", JsWriter.Bool(GetSchemaData))
                .Add("isServer", JsWriter.Bool(IsServer));
            if (DrawingStyles != null && DrawingStyles.RenderIntent.Length > 0)
            {
                options.Add("styleMap", string.Format("window[{0}]", JsWriter.Str(string.IsNullOrEmpty(DrawingStyles.MapName) ? DrawingStyles.DefaultMapName : DrawingStyles.MapName)));
            }
            return string.Format("new OpenLayers.Layer.Vector({0}, {1})", JsWriter.Str(Name), options);
        }

        /// <summary>
        /// The layer script, preceded by the script of its own style map when it has one.
        /// </summary>
        public override string RenderOverlayJS(int urlIndex, string urlArrayName)
        {
            string styles = string.Empty;
            if (DrawingStyles != null && DrawingStyles.RenderIntent.Length > 0)
            {
                styles = DrawingStyles.ToString();
            }
            return styles + base.RenderOverlayJS(urlIndex, urlArrayName);
        }
    }

    /// <summary>
    /// A WFS layer served by a GeognoSIS WFS server.
    /// </summary>
    [Serializable]
    public partial class WFSServerOverlay : WFSOverlay
    {
        /// <summary>
        /// Creates a server WFS layer.
        /// </summary>
        public WFSServerOverlay()
        {
            IsServer = true;
        }
    }
}
