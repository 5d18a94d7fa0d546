namespace Talbenor.Web.UI.Common.Util
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One item found by a find-my-nearest search: its name, overlay, position and attributes
    /// (including its "Distance").
    /// </summary>
    [Serializable]
    public class WMLData
    {
        private Dictionary<string, string> m_attributes = new Dictionary<string, string>();

        /// <summary>
        /// The item's name.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// The name of the overlay the item belongs to.
        /// </summary>
        public string OverlayName { get; set; }

        /// <summary>
        /// The item's X coordinate (easting).
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// The item's Y coordinate (northing).
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// The item's attributes by name.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get { return m_attributes; }
            set { m_attributes = value; }
        }
    }
}
