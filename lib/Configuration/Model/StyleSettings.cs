using System;
using System.Collections.Generic;

namespace Talbenor.Configuration
{
    /// <summary>
    /// What a style is for.
    /// </summary>
    public enum IntentTypeEnum
    {
        /// <summary>Features users draw.</summary>
        drawing = 0,
        /// <summary>Markers placed on the map.</summary>
        marker = 1,
        /// <summary>Highlighted (selected) features.</summary>
        highlight = 2
    }

    /// <summary>
    /// Which part of a style is edited.
    /// </summary>
    public enum StyleTypeEnum
    {
        /// <summary>Lines, fills and points.</summary>
        layer = 0,
        /// <summary>Text.</summary>
        font = 1
    }

    /// <summary>
    /// A line dash pattern users can choose, with the image that shows it.
    /// </summary>
    [Serializable]
    public partial class LineDashStyle
    {
        /// <summary>The stored id.</summary>
        public int id { get; set; }

        /// <summary>The pattern's name; also its OpenLayers strokeDashstyle (e.g. "dash", "dot").</summary>
        public string name { get; set; }

        /// <summary>The address of the image showing the pattern.</summary>
        public string imageUrl { get; set; }

        /// <summary>
        /// <c>{ id: 1, name: 'dash', imageUrl: '...' }</c>.
        /// </summary>
        public string ToJSON()
        {
            return new JsObjectBuilder()
                .Add("id", JsWriter.Num(id))
                .Add("name", JsWriter.Str(name))
                .Add("imageUrl", JsWriter.Str(imageUrl))
                .ToString();
        }
    }

    /// <summary>
    /// The styles of one intent and style type of a map, as the style editors show them.
    /// </summary>
    [Serializable]
    public partial class DefaultStyleSettings
    {
        /// <summary>Creates settings with OpenLayers' default look.</summary>
        public DefaultStyleSettings()
        {
            StyleMapId = -1;
            LineColour = "#ee9900";
            FillColour = "#ee9900";
            TextColour = "#000000";
            FontFamily = "Arial";
            FontSize = 12;
            LineWidth = 1;
            PointRadius = 6;
            StrokeOpacity = 1;
            FillOpacity = 0.4;
            AvailableLineDashStyles = new Dictionary<string, LineDashStyle>();
        }

        /// <summary>The stored style map id; -1 when not stored.</summary>
        public int StyleMapId { get; set; }

        /// <summary>Line colour, e.g. "#ee9900".</summary>
        public string LineColour { get; set; }

        /// <summary>Fill colour.</summary>
        public string FillColour { get; set; }

        /// <summary>Text colour.</summary>
        public string TextColour { get; set; }

        /// <summary>Font family.</summary>
        public string FontFamily { get; set; }

        /// <summary>Font size in pixels.</summary>
        public int FontSize { get; set; }

        /// <summary>Line width in pixels.</summary>
        public int LineWidth { get; set; }

        /// <summary>Point radius in pixels.</summary>
        public int PointRadius { get; set; }

        /// <summary>Line opacity 0..1.</summary>
        public double StrokeOpacity { get; set; }

        /// <summary>Fill opacity 0..1.</summary>
        public double FillOpacity { get; set; }

        /// <summary>The line dash pattern; null for solid.</summary>
        public LineDashStyle LineStyle { get; set; }

        /// <summary>Address of the line pattern's image.</summary>
        public string LineStyleImage { get; set; }

        /// <summary>The point icon; null for a plain point.</summary>
        public ImageInfo PointStyle { get; set; }

        /// <summary>The patterns users can choose, by name.</summary>
        public Dictionary<string, LineDashStyle> AvailableLineDashStyles { get; set; }
    }
}
