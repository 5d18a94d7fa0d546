using System.Collections.Generic;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Controls.Menu;
using Talbenor.Web.UI.OpenLayers;
using Talbenor.Web.UI.Controls;

namespace Talbenor.Web.UI.Util
{
    /// <summary>
    /// Structure to describe Add-In to the Talbenor GeognoSIS Webmap Client.
    /// </summary>
    public class AddIn
    {
        public AddIn()
        {
            // Every collection starts empty rather than null, so callers can add without a null
            // check.
            Dialogs = new List<DialogBase>();
            MenuItems = new List<MenuItem>();
            Buttons = new List<ButtonBase>();
            MapControls = new List<OLControlBase>();
            WebResources = new Dictionary<string, System.Type>();
        }

        public string AddInName { get; set; }

        /// <summary>
        /// Add-In dialogs
        /// </summary>
        public List<DialogBase> Dialogs { get; set; }

        /// <summary>
        /// Add-In menu items
        /// </summary>
        public List<MenuItem> MenuItems { get; set; }

        /// <summary>
        /// Buttons
        /// </summary>
        public List<ButtonBase> Buttons { get; set; }

        /// <summary>
        /// Map controls
        /// </summary>
        public List<OLControlBase> MapControls { get; set; }

        /// <summary>
        /// Authentication Required
        /// </summary>
        public bool IsAuthenticated { get; set; }

        /// <summary>
        /// Maps a resource name to the type whose assembly holds it, presumably for
        /// GetWebResourceUrl.
        /// </summary>
        public Dictionary<string,System.Type> WebResources { get; set; }

        /// <summary>
        /// Name text of this addin for use in webmap UI
        /// </summary>
        public string FriendlyName { get; set; }
    }
}
