using System;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A WMS layer: the named layers of a WMS drawn as image tiles.
    /// </summary>
    [Serializable]
    public partial class WMSOverlay : GridOverlay
    {
        /// <summary>
        /// Address of the legend image; empty for none.
        /// </summary>
        public string LegendUrl { get; set; }

        /// <summary>
        /// Legend image width in pixels.
        /// </summary>
        public int LegendImageWidth { get; set; }

        /// <summary>
        /// Legend image height in pixels.
        /// </summary>
        public int LegendImageHeight { get; set; }

        /// <summary>
        /// The WMS EXCEPTIONS format, e.g. "application/vnd.ogc.se_inimage"; empty for the default.
        /// </summary>
        public string Exceptions { get; set; }

        /// <summary>
        /// Talbenor's WMS layer class.
        /// </summary>
        protected override string LayerClassName
        {
            get { return "OpenLayers.Layer.TalbenorWMS"; }
        }

        /// <summary>
        /// <c>new OpenLayers.Layer.TalbenorWMS(name, urls, params, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            return string.Format("new {0}({1}, {2}, {3}, {4})", LayerClassName, JsWriter.Str(Name),
                GetUrlArrayJS(urlIndex, urlArrayName), GetParams(), GetOptions(urlIndex, urlArrayName));
        }

        /// <summary>
        /// The WMS request parameters.
        /// </summary>
        internal virtual JsObjectBuilder GetParams()
        {
            JsObjectBuilder p = new JsObjectBuilder()
                .Add("layers", JsWriter.Str(LayersParameter))
                .Add("format", JsWriter.Str(string.IsNullOrEmpty(ImageFormat) ? "image/png" : ImageFormat))
                .Add("transparent", JsWriter.Bool(!IsBaseLayer));
            if (!string.IsNullOrEmpty(Version))
            {
                p.Add("version", JsWriter.Str(Version));
            }
            if (!string.IsNullOrEmpty(Exceptions))
            {
                p.Add("exceptions", JsWriter.Str(Exceptions));
            }
            return p;
        }

        /// <inheritdoc />
        internal override JsObjectBuilder GetOptions(int urlIndex, string urlArrayName)
        {
            return base.GetOptions(urlIndex, urlArrayName)
                .Add("legendUrl", JsWriter.Str(LegendUrl))
                .Add("legendImageSize", string.Format("new OpenLayers.Size({0}, {1})", JsWriter.Num(LegendImageWidth), JsWriter.Num(LegendImageHeight)))
                .Add("layerAbstract", JsWriter.Str(Abstract));
        }
    }

    /// <summary>
    /// A WMS whose layers and groups the client reads from the service's capabilities.
    /// </summary>
    [Serializable]
    public partial class WMSFromCapabilities : GridOverlay
    {
        /// <summary>Image format for base layers.</summary>
        public string BaseLayerImageFormat { get; set; }

        /// <summary>Image format for data layers.</summary>
        public string DataLayerImageFormat { get; set; }

        /// <summary>Whether the data layers are drawn as one composite layer.</summary>
        public bool CompositeDataLayers { get; set; }

        /// <summary>Whether data layers are initially visible.</summary>
        public bool DataLayersIntialyVisible { get; set; }

        /// <summary>The WMS EXCEPTIONS format.</summary>
        public string Exceptions { get; set; }

        /// <summary>Whether the base layer group is expanded in the layer tree.</summary>
        public bool ExpandBaseLayerGroup { get; set; }

        /// <summary>Whether the data layer groups are expanded in the layer tree.</summary>
        public bool ExpandDatalayerGroups { get; set; }

        /// <summary>Whether each base layer is its own layer.</summary>
        public bool IndividualBaseLayers { get; set; }

        /// <summary>Whether each data layer is its own layer.</summary>
        public bool IndividualDataLayers { get; set; }

        /// <summary>Name of the base layer shown first.</summary>
        public string InitialVisibleBaseLayer { get; set; }

        /// <summary>Whether only leaf layers of the capabilities tree are added.</summary>
        public bool OnlyAddLeafLayers { get; set; }

        /// <summary>Address of a styled layer descriptor; empty for none.</summary>
        public string SLD { get; set; }

        /// <summary>Whether groups are sorted by name.</summary>
        public bool SortGroups { get; set; }

        /// <summary>
        /// Talbenor's capabilities-driven WMS layer class.
        /// </summary>
        protected override string LayerClassName
        {
            get { return "Talbenor.OpenLayers.Layer.WMSFromCapabilities"; }
        }

        /// <summary>
        /// <c>new Talbenor.OpenLayers.Layer.WMSFromCapabilities(name, urls, options)</c>.
        /// </summary>
        protected override string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            return string.Format("new {0}({1}, {2}, {3})", LayerClassName, JsWriter.Str(Name),
                GetUrlArrayJS(urlIndex, urlArrayName), GetOptions(urlIndex, urlArrayName));
        }

        /// <inheritdoc />
        internal override JsObjectBuilder GetOptions(int urlIndex, string urlArrayName)
        {
            return base.GetOptions(urlIndex, urlArrayName)
                .Add("baseLayerImageFormat", JsWriter.Str(BaseLayerImageFormat))
                .Add("dataLayerImageFormat", JsWriter.Str(DataLayerImageFormat))
                .Add("compositeDataLayers", JsWriter.Bool(CompositeDataLayers))
                .Add("dataLayersInitiallyVisible", JsWriter.Bool(DataLayersIntialyVisible))
                .Add("exceptions", JsWriter.Str(Exceptions))
                .Add("individualBaseLayers", JsWriter.Bool(IndividualBaseLayers))
                .Add("individualDataLayers", JsWriter.Bool(IndividualDataLayers))
                .Add("initialVisibleBaseLayer", JsWriter.Str(InitialVisibleBaseLayer))
                .Add("onlyAddLeafLayers", JsWriter.Bool(OnlyAddLeafLayers))
                .Add("sld", JsWriter.Str(SLD));
        }

        /// <summary>
        /// The group settings the layers dialog needs for this service.
        /// </summary>
        internal override JsObjectBuilder GetSimpleLayerConfigObject(string mapId)
        {
            return base.GetSimpleLayerConfigObject(mapId)
                .Add("fromCapabilities", "true")
                .Add("expandBaseLayerGroup", JsWriter.Bool(ExpandBaseLayerGroup))
                .Add("expandDataLayerGroups", JsWriter.Bool(ExpandDatalayerGroups))
                .Add("sortGroups", JsWriter.Bool(SortGroups));
        }
    }
}
