/*
 * Builds the client-side JavaScript that creates one OpenLayers marker and adds it to a marker
 * layer, for pages that do not use the MarkerManager. The constructors only fill the public
 * properties. RenderJS reads them and emits, in order, the icon size, offset, icon, location, an
 * optional projection transform, the marker, an optional click handler, its data value and the
 * addMarker call. Every generated variable name starts with ID, so each marker on a page needs a
 * distinct ID.
 */
using System;
using System.Text;
using System.Drawing;
using System.Globalization;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Class used when Displaying markers on a map without using the MarkerManager
    /// If the MarkerManager is used (see MarkerManager and Map members) all markers should be displayed using the manager
    /// </summary>
    public class Marker
    {
        public Marker(string Id, string imageUrl, Size size, PointD location, Size imageOffset)
        {
            ID = Id;
            ImageUrl = imageUrl;
            MarkerSize = size;
            Location = location;
            ImageOffset = imageOffset;
        }

        public Marker(string iD, string imageUrl, Size size, PointD location, Size imageOffset, string clientClickedFunction)
        {
            ID = iD;
            ImageUrl = imageUrl;
            MarkerSize = size;
            Location = location;
            ImageOffset = imageOffset;
            ClientClickedFunction = clientClickedFunction;
        }

        public Marker(string iD, string imageUrl, Size size, PointD location, Size imageOffset, string clientClickedFunction, string data)
        {
            ID = iD;
            ImageUrl = imageUrl;
            MarkerSize = size;
            Location = location;
            ImageOffset = imageOffset;
            ClientClickedFunction = clientClickedFunction;
            Data = data;
        }

        public string ID
        {
            get;
            set;
        }

        public string ImageUrl
        {
            get;
            set;
        }

        public Size MarkerSize
        {
            get;
            set;
        }

        public PointD Location
        {
            get;
            set;
        }

        public Size ImageOffset
        {
            get;
            set;
        }

        public string ClientClickedFunction
        {
            get;
            set;
        }

        public string Data
        {
            get;
            set;
        }

        public string RenderJS(string MarkerLayerName)
        {
            StringBuilder sb = new StringBuilder();

            // Example: ID "m1" with size 21x25 gives "var m1size = new OpenLayers.Size(21,25);".
            // The offset, icon, location and marker variables below reuse the same prefix.
            sb.AppendFormat("var {0}size = new OpenLayers.Size({1},{2});\r\n", ID, MarkerSize.Width, MarkerSize.Height);
            sb.AppendFormat("var {0}offset = new OpenLayers.Pixel({1}, {2});\r\n", ID, ImageOffset.Width, ImageOffset.Height);
            sb.AppendFormat("var {0}icon = new OpenLayers.Icon('{1}', {0}size, {0}offset);\r\n", ID, ImageUrl);
            // Invariant culture keeps '.' as the decimal separator, so a coordinate such as 1.5 is
            // not written as 1,5, which JavaScript would read as two arguments.
            sb.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "var {0}location = new OpenLayers.LonLat({1},{2});\r\n", ID, Location.X, Location.Y);

            // The location is reprojected only when it carries an EPSG code; otherwise its
            // coordinates are used as given.
            if (!String.IsNullOrEmpty(Location.EPSGCode))
            {
                // The script reaches the map through the layer variable, so the layer must already
                // be on a map when this line runs.
                sb.AppendFormat("{0}location.transform('EPSG:{1}', {2}.map.getProjectionObject());\r\n", ID, Location.EPSGCode, MarkerLayerName);
            }

            sb.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "var {0} = new OpenLayers.Marker({0}location, {0}icon);\r\n", ID);

            if (!string.IsNullOrEmpty(ClientClickedFunction))
            {
                sb.AppendFormat("{0}.events.register('click', {0}, {1});\r\n", ID, ClientClickedFunction);
            }

            // The else branch assigns an empty string, so the client marker always has a data
            // property.
            if (!string.IsNullOrEmpty(Data))
            {
                sb.AppendFormat("{0}.data = '{1}';\r\n", ID, Data);
            }
            else
                sb.AppendFormat("{0}.data = '';\r\n",ID);

                // The marker is added to the layer last, after its click handler and data are
                // attached.
                sb.AppendFormat("{0}.addMarker({1});\r\n", MarkerLayerName, ID);
            return sb.ToString();
        }
    }
}
