using System;
using System.Text;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A configured layer of a map (a row of one of the layer tables), with the settings every
    /// layer kind shares.
    /// </summary>
    [Serializable]
    public partial class Overlay : OverlayBase
    {
        /// <summary>
        /// The layer's id in its layer table.
        /// </summary>
        public int LayerId { get; set; }

        /// <summary>
        /// The name shown in the layer tree.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether the layer is initially shown.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Whether the layer is a base layer (only one shown at a time) rather than an overlay.
        /// </summary>
        public bool IsBaseLayer { get; set; }

        /// <summary>
        /// True for the map's additional ("more mapping") layers; their script variables are named
        /// apart from the map's own layers so both can be on one page.
        /// </summary>
        public bool IsAdditional { get; set; }

        /// <summary>
        /// The JavaScript class that draws this kind of layer.
        /// </summary>
        protected virtual string LayerClassName
        {
            get { return "OpenLayers.Layer"; }
        }

        /// <summary>
        /// A variable name unique per layer kind and id, e.g. <c>talbenorLayer_WMSOverlay_3</c>.
        /// </summary>
        public override string GetJavaScriptVariableName()
        {
            return string.Format("talbenor{0}Layer_{1}_{2}",
                IsAdditional ? "Additional" : string.Empty,
                JsWriter.Identifier(GetType().Name),
                JsWriter.Identifier(LayerId.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// <c>var name = new Class(...);</c> for this layer.
        /// </summary>
        public override string RenderOverlayJS(int urlIndex, string urlArrayName)
        {
            return string.Format("var {0} = {1};\r\n", GetJavaScriptVariableName(),
                GetLayerConstructorJS(urlIndex, urlArrayName));
        }

        /// <summary>
        /// Script for this layer when it is one of the map's additional layers; the same layer
        /// script, assigned to the variable <see cref="GetJavaScriptVariableName"/> names.
        /// </summary>
        public virtual string RenderAdditionalOverlayJS(int urlIndex, string urlArrayName)
        {
            return RenderOverlayJS(urlIndex, urlArrayName);
        }

        /// <summary>
        /// A small JSON object describing the layer for the layers dialog (e.g. its groups).
        /// </summary>
        public virtual string GetSimpleLayerConfig(string mapId)
        {
            return GetSimpleLayerConfigObject(mapId).ToString();
        }

        /// <summary>
        /// The members of <see cref="GetSimpleLayerConfig"/>.
        /// </summary>
        internal virtual JsObjectBuilder GetSimpleLayerConfigObject(string mapId)
        {
            return new JsObjectBuilder()
                .Add("id", JsWriter.Num(LayerId))
                .Add("name", JsWriter.Str(Name))
                .Add("mapId", JsWriter.Str(mapId))
                .Add("layerName", JsWriter.Str(GetJavaScriptVariableName()))
                .Add("type", JsWriter.Str(GetType().Name))
                .Add("visible", JsWriter.Bool(Visible))
                .Add("isBaseLayer", JsWriter.Bool(IsBaseLayer));
        }

        /// <summary>
        /// The expression that creates the layer, e.g. <c>new OpenLayers.Layer.XYZ(...)</c>.
        /// </summary>
        protected virtual string GetLayerConstructorJS(int urlIndex, string urlArrayName)
        {
            return string.Format("new {0}({1}, {2})", LayerClassName, JsWriter.Str(Name),
                GetOptions(urlIndex, urlArrayName));
        }

        /// <summary>
        /// The layer options every kind shares; kinds add their own.
        /// </summary>
        internal virtual JsObjectBuilder GetOptions(int urlIndex, string urlArrayName)
        {
            return new JsObjectBuilder()
                .Add("isBaseLayer", JsWriter.Bool(IsBaseLayer))
                .Add("visibility", JsWriter.Bool(Visible))
                .Add("layerId", JsWriter.Num(LayerId))
                .Add("TalbenorOverlayType", JsWriter.Str(GetType().Name));
        }

        /// <summary>
        /// Script for this overlay's urls in the shared array: <c>window.arr.slice(i, i + n)</c>,
        /// or <c>null</c> when it has none.
        /// </summary>
        protected string GetUrlArrayJS(int urlIndex, string urlArrayName)
        {
            Url[] urls = GetUrls();
            if (urls == null || urls.Length == 0)
            {
                return "null";
            }
            return string.Format("window.{0}.slice({1}, {2})", urlArrayName,
                JsWriter.Num(urlIndex), JsWriter.Num(urlIndex + urls.Length));
        }

        /// <summary>
        /// Script for this overlay's first url in the shared array: <c>window.arr[i]</c>, or
        /// <c>null</c> when it has none.
        /// </summary>
        protected string GetFirstUrlJS(int urlIndex, string urlArrayName)
        {
            Url[] urls = GetUrls();
            if (urls == null || urls.Length == 0)
            {
                return "null";
            }
            return string.Format("window.{0}[{1}]", urlArrayName, JsWriter.Num(urlIndex));
        }

        /// <summary>
        /// <c>new OpenLayers.Projection('EPSG:code')</c> for a configured code (with or without
        /// the EPSG prefix), or <c>null</c>.
        /// </summary>
        internal static string ProjectionJS(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return "null";
            }
            string full = code.IndexOf(':') < 0 ? "EPSG:" + code : code;
            return string.Format("new OpenLayers.Projection({0})", JsWriter.Str(full));
        }
    }
}
