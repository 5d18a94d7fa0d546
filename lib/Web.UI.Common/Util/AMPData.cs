namespace Talbenor.Web.UI.Common.Util
{
    using System;

    /// <summary>
    /// What an about-my-property search found in one overlay: the overlay's name and its
    /// attributes as name, value pairs laid flat (name at even index, value after it).
    /// </summary>
    [Serializable]
    public class AMPData
    {
        /// <summary>
        /// The name of the overlay the data comes from.
        /// </summary>
        public string OverlayName { get; set; }

        /// <summary>
        /// Attribute names and values, alternating.
        /// </summary>
        public string[] Attributes { get; set; }
    }
}
