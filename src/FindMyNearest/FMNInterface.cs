using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.FindMyNearest
{
    /// <summary>
    /// A spatial data connector for the find-my-nearest and about-my-property controls. The controls
    /// create it by reflection from their <c>ConnectorClass</c> (a public parameterless constructor).
    /// Coordinates are in the map's projected system and distances in metres.
    /// </summary>
    public interface FMNInterface
    {
        /// <summary>
        /// The overlays that can be searched, each with the number the searches take.
        /// </summary>
        WMLOverlay[] GetOverlays();

        /// <summary>
        /// The item of overlay <paramref name="overlayNo"/> nearest to the point, with its "Distance" attribute in
        /// metres; null when the overlay has no items.
        /// </summary>
        WMLData FindNearest(double easting, double northing, int overlayNo);

        /// <summary>
        /// The items of overlay <paramref name="overlayNo"/> within <paramref name="radius"/> metres of the
        /// point, nearest first, each with its "Distance" attribute in metres.
        /// </summary>
        WMLData[] FindInRadiusXY(double easting, double northing, int overlayNo, double radius);

        /// <summary>
        /// What every overlay has at the point: one entry per item found, its attributes as name, value pairs.
        /// </summary>
        AMPData[] AboutPropertyXY(double easting, double northing);
    }
}
