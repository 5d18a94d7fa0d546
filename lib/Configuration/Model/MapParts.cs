using System;
using System.Xml;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A rectangle in map units.
    /// </summary>
    [Serializable]
    public partial class Extent
    {
        /// <summary>Creates an empty extent.</summary>
        public Extent()
        {
        }

        /// <summary>Creates an extent from its corners.</summary>
        public Extent(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        /// <summary>Left.</summary>
        public double MinX { get; set; }

        /// <summary>Bottom.</summary>
        public double MinY { get; set; }

        /// <summary>Right.</summary>
        public double MaxX { get; set; }

        /// <summary>Top.</summary>
        public double MaxY { get; set; }

        /// <summary>
        /// <c>new OpenLayers.Bounds(minX, minY, maxX, maxY)</c>, numbers in the invariant culture.
        /// </summary>
        public string GetNewBoundsJSON()
        {
            return string.Format("new OpenLayers.Bounds({0}, {1}, {2}, {3})",
                JsWriter.Num(MinX), JsWriter.Num(MinY), JsWriter.Num(MaxX), JsWriter.Num(MaxY));
        }
    }

    /// <summary>
    /// A named extent of a map.
    /// </summary>
    [Serializable]
    public partial class Bookmark
    {
        /// <summary>The bookmark's id.</summary>
        public int Id { get; set; }

        /// <summary>The bookmark's name.</summary>
        public string Name { get; set; }

        /// <summary>The extent it zooms to.</summary>
        public Extent Extent { get; set; }

        /// <summary>
        /// The bookmark for the bookmarks dialog: <c>{id: 1, name: 'x', minX: .., minY: .., maxX: .., maxY: ..}</c>.
        /// </summary>
        public string GetDialogJson()
        {
            Extent e = Extent ?? new Extent();
            return new JsObjectBuilder()
                .Add("id", JsWriter.Num(Id))
                .Add("name", JsWriter.Str(Name))
                .Add("minX", JsWriter.Num(e.MinX))
                .Add("minY", JsWriter.Num(e.MinY))
                .Add("maxX", JsWriter.Num(e.MaxX))
                .Add("maxY", JsWriter.Num(e.MaxY))
                .ToString();
        }
    }

    /// <summary>
    /// Where a map opens: a centre with a scale or resolution, and an optional marker.
    /// </summary>
    [Serializable]
    public partial class InitialLocation
    {
        /// <summary>Centre x; 0 for none.</summary>
        public double X { get; set; }

        /// <summary>Centre y; 0 for none.</summary>
        public double Y { get; set; }

        /// <summary>Scale to open at; 0 for none.</summary>
        public int Scale { get; set; }

        /// <summary>Resolution to open at; 0 for none.</summary>
        public decimal Resolution { get; set; }

        /// <summary>Whether a marker is shown at the centre.</summary>
        public bool ShowMarker { get; set; }

        /// <summary>The marker icon.</summary>
        public ImageInfo Marker { get; set; }
    }

    /// <summary>
    /// A map's watermark image.
    /// </summary>
    [Serializable]
    public partial class Watermark
    {
        /// <summary>The watermark's id.</summary>
        public int Id { get; set; }

        /// <summary>The watermark's name.</summary>
        public string Name { get; set; }

        /// <summary>The image address.</summary>
        public string Url { get; set; }

        /// <summary>Image width in pixels.</summary>
        public int Width { get; set; }

        /// <summary>Image height in pixels.</summary>
        public int Height { get; set; }
    }

    /// <summary>
    /// A control (tool) configured on a map, shown or hidden.
    /// </summary>
    [Serializable]
    public partial class MapControl
    {
        /// <summary>The control's id on the page.</summary>
        public string ControlID { get; set; }

        /// <summary>The control's display name.</summary>
        public string Name { get; set; }

        /// <summary>Whether the control is shown on the map.</summary>
        public bool Visible { get; set; }

        /// <summary>
        /// The control's members, without braces: <c>controlId:'x', name:'y', visible:true</c>.
        /// </summary>
        public string GetJSON()
        {
            return string.Format("controlId:{0}, name:{1}, visible:{2}",
                JsWriter.Str(ControlID), JsWriter.Str(Name), JsWriter.Bool(Visible));
        }
    }

    /// <summary>
    /// A map's name and description, for choosing a map.
    /// </summary>
    [Serializable]
    public partial class MapDescription
    {
        /// <summary>The map's name.</summary>
        public string Name { get; set; }

        /// <summary>The map's description.</summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// A map's front page: an HTML template shown over the map when it opens.
    /// </summary>
    [Serializable]
    public partial class FrontPage
    {
        /// <summary>Whether the front page is shown.</summary>
        public bool Show { get; set; }

        /// <summary>Width in pixels.</summary>
        public int Width { get; set; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; set; }

        /// <summary>The page's content.</summary>
        public FrontPageTemplate Template { get; set; }
    }

    /// <summary>
    /// The HTML of a front page.
    /// </summary>
    [Serializable]
    public partial class FrontPageTemplate
    {
        /// <summary>The HTML.</summary>
        public string TemplateString { get; set; }
    }
}
