using System.ComponentModel;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// This class is used to display a button that will reset all connectors layers that are to the map instance
	/// to be reset whenever this button is pressed. This means that the latest information will be requested from
	/// the service that was configured in the connectors layer.
    /// </summary>
        [ToolboxData("<{0}:OLResetOverlays runat=server></{0}:OLResetOverlays>")]
        [ToolboxItem(true)]
        public class OLResetOverlays : OLButton
    {
		/// <summary>
		/// The constructor.
		/// </summary>
        public OLResetOverlays():base("ResetOverlays")
        {}
    }
}
