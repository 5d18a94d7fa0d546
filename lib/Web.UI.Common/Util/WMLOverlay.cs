namespace Talbenor.Web.UI.Common.Util
{
    using System;

    /// <summary>
    /// An overlay that find-my-nearest can search, by number and name.
    /// </summary>
    [Serializable]
    public class WMLOverlay
    {
        /// <summary>
        /// The overlay's number, passed back to the connector when searching it.
        /// </summary>
        public int OverlayNo { get; set; }

        /// <summary>
        /// The overlay's display name.
        /// </summary>
        public string OverlayName { get; set; }
    }
}
