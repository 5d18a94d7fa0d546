using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{
    [ToolboxData("<{0}:OLFeatureInfo runat=server></{0}:OLFeatureInfo>")]
    public class OLFeatureInfo : OLGenericControlBase
    {
        public OLFeatureInfo()
        {
            // -1 means no tolerance; only values above zero are sent.
            m_searchTolerance = -1;
            m_nothingFoundText = "No features found";
            m_searchToleranceVendorParameter = "PIXEL_RADIUS";
            m_showNoVisiblelayersMessage = true;
            m_showNothingFoundMessage = true;
            m_hoverDelay = 0;
            m_mode = FeatureInfoModeEnum.Click;
            m_responseType = FeatureInfoResponseType.html;
            m_showResultsAsTooltip = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // These scripts are emitted without checking the licence or visibility.
            EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
            EmitJavascriptFrom("talbenorOpenLayersPRJ", "Talbenor.Web.UI.Script.proj4js.proj4js-compressed.js");            
            EmitJavascriptFrom("Talbenor.FeatureInfo", "Talbenor.Web.UI.Script.Talbenor.GetFeatureInfo.js");
        }

        /// <summary>
        /// Specify the distance in pixels from the point clicked that allows map layers to be returned
        /// Used for vector layers.
        /// </summary>
        public int SearchTolerance
        {
            get { return m_searchTolerance; }
            set { m_searchTolerance = value; }
        }

        /// <summary>
        /// Some wms servers use a different parameter to the standard to denote the search distance
        /// </summary>
        public string SearchToleranceVendorParameter
        {
            get {return m_searchToleranceVendorParameter;}
            set {m_searchToleranceVendorParameter = value;}
        }

        /// <summary>
        /// This is the text that will appear if no features are returned.  If not 
        /// specified then there is no text displayed
		/// </summary>
		public string NothingFoundText
		{
			get { return m_nothingFoundText;}
			set { m_nothingFoundText = value;}
        }

        /// <summary>
        /// Determines whether the user is alerted that no features are found
        /// </summary>
        public bool ShowNothingFoundMessage
        {
            get {return m_showNothingFoundMessage;}
            set {m_showNothingFoundMessage = value;}
        }

        /// <summary>
        /// Method to call if there are no visibile layers on the map (otherwise the default message will be shown)
        /// 
        /// Useful for loading layers when the event fires (otherwise there is no context for the function)
        /// </summary>
        public string ClientSideNoVisibleLayers
        {
            get {return m_clientSideNoVisibleLayers;}
            set {m_clientSideNoVisibleLayers = value;}
        }

        /// <summary>
        /// determines whether a message is shown to the user indicating no layers are visible
        /// 
        /// eg. if set to false, no message is shown if the user clicks the map when no layers are visibile
        /// </summary>
        public bool ShowNoVisiblelayersMessage
        {
            get {return m_showNoVisiblelayersMessage;}
            set {m_showNoVisiblelayersMessage = value;}
        }

        /// <summary>
        /// Get the search tolerance from web.config, or from SearchTolerance if not specified there
        /// </summary>
        /// <returns></returns>
        protected Int32 GetSearchTolerance()
        {
            string GFTolerance = ConfigurationManager.AppSettings["Talbenor.Web.UI.FeatureInfo.SearchTolerance"];
            Int32 parsedTolerance = m_searchTolerance;

            if (!string.IsNullOrEmpty(GFTolerance))
            {
                // if the web.config value is not a valid number, no tolerance is used
                if (!Int32.TryParse(GFTolerance, out parsedTolerance))
                    parsedTolerance = -1;
            }

            return parsedTolerance;
        }


        /// <summary>
        /// Gets or sets a delay in milliseconds to wait before showing feature info on hover.
        /// Setting the delay to 0 will, in all likelihood, cause a flood of GetFeatureInfo requests with associated flickering popups as the user slowly moves the cursor over the map.
        /// </summary>        
        public Int32 HoverDelay
        {
            get {return m_hoverDelay;}
            set {m_hoverDelay = value;}
        }

        /// <summary>
        /// Gets or sets the mode of the control; possibilities are a click type mode, or a hover mode.
        /// </summary>        
        public FeatureInfoModeEnum Mode
        {
            get {return m_mode;}
            set {m_mode = value;}
        }

        public FeatureInfoResponseType ResponseType
        {
            get {return m_responseType;}
            set {m_responseType = value;}
        }

        public bool ShowResultsAsTooltip
        {
            get {return m_showResultsAsTooltip;}
            set {m_showResultsAsTooltip = value;}
        }


        /// <summary>
        /// Options are built as a comma-separated list and the trailing comma is trimmed at the
        /// end.
        /// </summary>
        protected override string GetOptionsJS()
        {
            System.Text.StringBuilder options = new StringBuilder(base.GetOptionsJS());
            // With the message off, the no-visible-layers handler is null. The leading comma
            // assumes the base options are not empty, which holds whenever ID is set.
            string noLayers = ",eventListeners: {nogetfeatureinfo: null},";

            if (m_showNoVisiblelayersMessage)
            {
                if (string.IsNullOrEmpty(m_clientSideNoVisibleLayers))
                {
                    noLayers = ",eventListeners: {nogetfeatureinfo:Talbenor.noVisibleOverlays},";
                }
                else
                {
                    noLayers = string.Format(",eventListeners: {{ nogetfeatureinfo:{0} }},",m_clientSideNoVisibleLayers);
                }
            }

            options.Append(noLayers);

            if (Mode == FeatureInfoModeEnum.Hover)
            {
                options.Append("hover: true,");

                // A zero delay adds no delay option at all, rather than writing a delay of zero.
                if (HoverDelay != 0)
                    options.AppendFormat("handlerOptions: {{hover: {{ delay: {0} }} }},", m_hoverDelay);
            }

            if (ResponseType == FeatureInfoResponseType.html)
                options.Append("infoFormat: 'text/html',");
            else
                options.Append("infoFormat: 'text/xml',");

            // Boolean.ToString gives "True" or "False", so it is lowercased to a script literal.
            options.AppendFormat("showResultsAsTooltip:{0},", m_showResultsAsTooltip.ToString().ToLower());

            options.AppendFormat("displayNothingFoundText:{0},", m_showNothingFoundMessage.ToString().ToLower());

            // The text is escaped for the single quotes it is put in.
            if (m_showNothingFoundMessage && !string.IsNullOrEmpty(m_nothingFoundText))
                options.AppendFormat("nothingFoundText:'{0}',", EscapeInvalidJavascriptChars(NothingFoundText));

            Int32 searchTol = GetSearchTolerance();

            // Argument {0} (ID) is unused; the format writes only the parameter name and the
            // tolerance, e.g. "vendorParams: { PIXEL_RADIUS:5 }".
            if (searchTol > 0)
                options.AppendFormat("vendorParams: {{ {1}:{2} }},", ID, m_searchToleranceVendorParameter ,searchTol);

            if (options.Length > 0 && options[options.Length - 1] == ',')
            {
                options.Remove(options.Length - 1, 1);
            }

            return options.ToString();
        }

        public override string Render(string mapID)
        {
            base.Render(mapID);

            string jscript = "";

            if (IsLicenced())
            {
                System.Text.StringBuilder script = new StringBuilder();

                // No var keyword, so the control is assigned to a global script variable.
                script.AppendFormat("{0} = new Talbenor.OpenLayers.WMSGetFeatureInfo({{{1},  queryVisible: false}});\r\n",
                    this.ID, GetOptionsJS());

                // The query layers are captured once, when the script runs: visible WMS overlays
                // only, never base layers. Layers shown later are not included.
                script.AppendFormat("(function (map, featureInfoCntrl) {{ var queryLayers = new Array(); for (var indx = 0; indx < map.layers.length; indx++) {{ var layer = map.layers[indx]; if (layer.CLASS_NAME == 'OpenLayers.Layer.WMS' && !layer.isBaseLayer && layer.visibility) {{ queryLayers.push(layer); }}}} featureInfoCntrl.layers = queryLayers;}})(Talbenor.{0}, {1});", mapID, this.ID);

                string events = GetClientEventHandlers();  

                if (!string.IsNullOrEmpty(events))
                {
                    script.AppendFormat("{0}.events.on({{ {1} }});\r\n", this.ID, events);
                }

                jscript = script.ToString();
            }

            return jscript;
        }



        private int m_searchTolerance;

        private string m_searchToleranceVendorParameter;

        private string m_nothingFoundText;

        private bool m_showNothingFoundMessage;

        private string m_clientSideNoVisibleLayers;

        private bool m_showNoVisiblelayersMessage;

        private int m_hoverDelay ;

        private FeatureInfoModeEnum m_mode;
        
        private FeatureInfoResponseType m_responseType;

        private bool m_showResultsAsTooltip;
    }
}
