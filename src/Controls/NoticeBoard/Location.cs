/*
 * Holds a named point with coordinates and an EPSG code. ToString serializes it as a JavaScript
 * object literal, and GetUrlParams serializes it as URL query parameters.
 */
using System;
using System.Globalization;

using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.NoticeBoard
{
    public class Location
    {
        public string Text { get; set; }
        public string CurrentLocationText { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public int epsgCode { get; set; }
        public Location() { }
        public Location(string text, double x, double y, int epsgCode) {
            Text = text;
            this.x = x;
            this.y = y;
            this.epsgCode = epsgCode;
        }

        public override string ToString()
        {
            // Numbers use the invariant culture, so an x of 1.5 is written X:1.5. Both text values
            // are escaped before JSON encoding.
            return string.Format(CultureInfo.InvariantCulture.NumberFormat, "{{ text:{0},X:{1},Y:{2},epsgCode:{3},currentLocationText:{4} }}", Utilities.GetJsonString(EscapeString(Text)),x,y,epsgCode, Utilities.GetJsonString(EscapeString(CurrentLocationText)));
        }
        /// <summary>
        /// Escapes JavaScript characters, then replaces angle brackets with HTML entities. Null or
        /// empty input is returned unchanged.
        /// </summary>
        private string EscapeString(string stringToEscape)
        {
            if (!string.IsNullOrEmpty(stringToEscape))
            {
                stringToEscape = Utilities.EscapeInvalidJavascriptChars(stringToEscape);
                stringToEscape = stringToEscape.Replace("<", "&lt;");
                stringToEscape = stringToEscape.Replace(">", "&gt;");
            }
            return stringToEscape;
        }

        /// <summary>
        /// Text is sent as the currentLocation parameter, and CurrentLocationText as
        /// currentLocationText.
        /// </summary>
        public string GetUrlParams()
        {
            // The text values are URL encoded, so an '&' or '=' in them stays inside its own
            // parameter.
            return String.Format(CultureInfo.InvariantCulture.NumberFormat, "x={0}&y={1}&epsgCode={2}&currentLocation={3}&currentLocationText={4}",x,y, epsgCode, UrlEncodeText(Text), UrlEncodeText(CurrentLocationText));
        }

        /// <summary>
        /// Null or empty text is returned unchanged, and String.Format then writes null as an empty
        /// value. Other text is encoded, so "A &amp; B" becomes A%20%26%20B.
        /// </summary>
        private static string UrlEncodeText(string text)
        {
            return string.IsNullOrEmpty(text) ? text : Uri.EscapeDataString(text);
        }
    }
}
