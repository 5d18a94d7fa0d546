using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Talbenor.Configuration;


namespace Talbenor.Web.UI.OpenLayers {
    /// <summary>
    /// Used to gather the location of the current browser session
    /// </summary>
    [System.Web.UI.ToolboxData("<{0}:OLGeolocate runat=server></{0}:OLGeolocate>")]
    [System.ComponentModel.ToolboxItem(true)]
    public class OLGeolocate : OLGenericControlBase
    {
        private String m_locationUpdatedFunction;
        private String m_locationFailedFunction;
        private String m_locationUnCapableFunction;
        private Boolean m_bind;
        private Boolean m_watch;
        private string m_geolocationOptions;

        public OLGeolocate() : base() {

        }

        /// <summary>
        /// Gets or sets the name of the function on the client side that will be
        /// called when the location has been updated
        /// </summary>
        public String onClientLocationUpdated {
            get { return this.m_locationUpdatedFunction; }
            set { this.m_locationUpdatedFunction = value; }
        }

        public String onClientLocationFailed {
            get { return this.m_locationFailedFunction; }
            set { this.m_locationFailedFunction = value; }
        }
        public String onClientLocationUnCapable {
            get { return this.m_locationUnCapableFunction; }
            set { this.m_locationUnCapableFunction = value; }
        }

        public Boolean Bind {
            get { return this.m_bind; }
            set { this.m_bind = value; }
        }
        public Boolean Watch {
            get { return this.m_watch; }
            set { this.m_watch = value; }
        }

        public string GeolocationOptions {
            get { return this.m_geolocationOptions; }
            set { this.m_geolocationOptions = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
        }

        /// <summary>
        /// Gets a boolean value that states whether the OLGeolocate control 
        /// has a valid product licence
        /// </summary>
        /// <returns>Returns boolean true if the control is licensed to run</returns>
        public override Boolean IsLicenced() {
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        /// <summary>
        /// Gets a string representation of all the settable properties on this 
        /// OLGeolocate
        /// </summary>
        protected override String GetOptionsJS() {

            // Own options come first, and each ends with a comma so the base options can follow
            // directly. The string is wrapped in braces by Render.
            System.Text.StringBuilder sControlOptions = new System.Text.StringBuilder();

            sControlOptions.AppendFormat("bind: {0},", this.m_bind.ToString().ToLower());
            sControlOptions.AppendFormat("watch: {0},", this.m_watch.ToString().ToLower());

            // Inserted raw inside braces, so the setting must already be valid JavaScript property
            // syntax, such as "enableHighAccuracy: true".
            if (!string.IsNullOrEmpty(this.m_geolocationOptions))
                sControlOptions.AppendFormat("geolocationOptions: {{ {0} }},", this.m_geolocationOptions);

            string baseJS = base.GetOptionsJS();
            if( !string.IsNullOrEmpty(baseJS) )
                sControlOptions.AppendFormat("{0}",baseJS);

            return sControlOptions.ToString();
        }

        protected override String GetClientEventHandlers() {
            string sBaseJS = base.GetClientEventHandlers();

            StringBuilder oEventHandlers = new System.Text.StringBuilder();

            // Handler values are emitted unquoted as function references, so each must name a
            // client-side function.
            if (!String.IsNullOrEmpty(this.m_locationFailedFunction))
                oEventHandlers.AppendFormat("locationfailed: {0},", m_locationFailedFunction);
            if (!String.IsNullOrEmpty(this.m_locationUnCapableFunction))
                oEventHandlers.AppendFormat("locationuncapable: {0},", m_locationUnCapableFunction);
            if (!String.IsNullOrEmpty(this.m_locationUpdatedFunction))
                oEventHandlers.AppendFormat("locationupdated: {0},", m_locationUpdatedFunction);

            if(!String.IsNullOrEmpty(sBaseJS))
                oEventHandlers.Append(sBaseJS);

            // Removes the trailing comma whether it came from these handlers or from the base
            // handlers.
            if( oEventHandlers.Length > 0 && oEventHandlers[oEventHandlers.Length-1] == ',')
                oEventHandlers.Remove(oEventHandlers.Length - 1, 1);

            return oEventHandlers.ToString();
        }


        /// <summary>
        /// Gets the 'OpenLayersJS' string for this control
        /// </summary>
        /// <param name="mapID">The id of the client side map object</param>
        /// <returns>The client side code to create this control</returns>
        public override string Render(String mapID) {
            
            
            String sResult = "";
            StringBuilder sOLJS = new StringBuilder();

            // Unlike the feature-info control, both Visible and the licence are checked here.
            if (this.Visible && this.IsLicenced()) {
                sOLJS.AppendFormat("var {0} = new OpenLayers.Control.Geolocate({{ {1} }});\r\n",
                    this.ID,
                    this.GetOptionsJS()
                );
                String sClientSideEventHandlers = this.GetClientEventHandlers();
                if (!String.IsNullOrEmpty(sClientSideEventHandlers)) {
                    sOLJS.AppendFormat("{0}.events.on({{ {1} }});\r\n", this.ID, sClientSideEventHandlers);
                }
                
                sResult = sOLJS.ToString();
            }
            return sResult;
        }
    }
}
