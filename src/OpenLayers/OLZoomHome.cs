using System;
using System.ComponentModel;
using System.Drawing.Design;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls;



namespace Talbenor.Web.UI.OpenLayers {
    /// <summary>
    /// A special control which is used with standard navigation to provide 
    /// either the default Zoom to max extent, or if the InitialLocation is set 
    /// on the overlay configuration, it will zoom to be centered on the InitialLocation
    /// with the inital zoom as zoom level
    /// </summary>
    [System.Web.UI.ToolboxData("<{0}:OLZoomHome runat=server></{0}:OLZoomHome>")]
    [System.ComponentModel.ToolboxItem(true)]
    public class OLZoomHome : OLGenericControl    {

        public OLZoomHome() : base() {
            // Default control type for the fallback path, used when no usable initial location is
            // configured.
            this.ControlType = "ZoomToMaxExtent";
        }
    
        /// <summary>
        /// Gets the 'OpenLayers' string for the OpenLayers client side code to create this OpenLayers
        /// control instance Reference this in the GetCustomOLControls event handler to have 
        /// a control initialised on the client side
        /// </summary>
        /// <param name="mapID">The id used on the client side to identify a specific
        /// client side map control. This id is used in several places on the client side
        /// for things such as to control what map object is the target of a control. Check the 
        /// OpenLayers documentation for an idea of how this parameter is used.</param>
        /// <returns>The 'OpenLayers' string for the OpenLayers client side code to create an 'OLZoomHome'
        /// instance, or an empty string if the control is not licensed.</returns>
        public override String Render(String mapID)
        {
            String sResult = "";

            if (this.IsLicenced()) {
                Map oMap = (Map)this.ReallyFindControl(this.Page.Controls, mapID);

                Talbenor.Configuration.MapConfiguration mapConfig = oMap.GetMapConfiguration();

                // A zero X or Y counts as unset, so a location on an axis falls back to
                // zoom-to-max-extent. Scale or resolution must also be non-zero.
                if (mapConfig.InitialLocation != null && mapConfig.InitialLocation.X != 0 &&
                    mapConfig.InitialLocation.Y != 0 &&
                    (mapConfig.InitialLocation.Scale != 0 || mapConfig.InitialLocation.Resolution != 0)) {

                    String sControlOptions = GetButtonOptionsJS(mapID);

                    sResult = String.Format("var {0} = new OpenLayers.Control.Button({{ {1} }});\r\n",
                        this.ID,
                        sControlOptions);

                }
                else {
                   
                    // just use base
                    sResult = base.Render(mapID);
                }
            }


            return sResult;
        }

        private String GetButtonOptionsJS(String mapID) {

            String sControlOptions = this.GetOptionsJS();

            // Resolution wins over scale when both are set on the client map. Doubled braces are
            // literal braces in the format string.
            String sButtonOptions = String.Format("trigger: function() {{ " +
                    "if(Talbenor.{0}.initialLocation) {{ Talbenor.{0}.setCenter(Talbenor.{0}.initialLocation); }} " +
                    "if(Talbenor.{0}.initialResolution) {{ Talbenor.{0}.zoomTo(Talbenor.{0}.getZoomForResolution(Talbenor.{0}.initialResolution), true); }} "  +
                    "else if( Talbenor.{0}.initialScale ) {{ Talbenor.{0}.zoomToScale(Talbenor.{0}.initialScale, true); }} " +
                   " }}", mapID);

            if (string.IsNullOrEmpty(sControlOptions))
                sControlOptions = sButtonOptions;
            else
                sControlOptions = String.Format("{0},{1}", sControlOptions, sButtonOptions);

            return sControlOptions;
        }

    }
}
