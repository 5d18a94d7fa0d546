namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// How feature information is requested
    /// </summary>
    public enum FeatureInfoModeEnum
    {
        /// <summary>
        /// Values are explicit, so the stored numbers stay fixed if members are reordered.
        /// </summary>
        Click = 0,
        Hover = 1
    }

    /// <summary>
    /// Format of a feature information response
    /// </summary>
    public enum FeatureInfoResponseType
    {
        /// <summary>
        /// Lower-case names are kept as they are, since their text may be used as a format value.
        /// </summary>
        html = 0,
        xml = 1
    }

    /// <summary>
    /// Shapes of a regular polygon, valued by their number of sides
    /// </summary>
    public enum RegularPolygonShape
    {
        /// <summary>
        /// Each value is the number of sides passed on when the polygon is drawn.
        /// </summary>
        triangle = 3,
        rectangle = 4,
        penatgon = 5,
        hexagon = 6,
        /// <summary>
        /// A circle is approximated by a 40-sided polygon.
        /// </summary>
        circle = 40
    }
}
