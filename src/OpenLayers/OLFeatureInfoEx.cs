using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Drawing.Design;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls;
namespace Talbenor.Web.UI.OpenLayers {    
    /// <summary>
    /// Provides information such as the attributes of a feature or the value of a 
    /// layer at a given mouse click point
    /// </summary>
    [ToolboxData("<{0}:OLFeatureInfoEx runat=server></{0}:OLFeatureInfoEx>")]
    public class OLFeatureInfoEx : OLGenericControlBase {

        #region Client side javascript constants

        /// <summary>
        /// Client constructor used when the pop-out app setting parses as true.
        /// </summary>
        private const string ResultDisplayConstructor = "Talbenor.OpenLayers.FeatureInfoResultsDisplay";

        /// <summary>
        /// Client constructor used whenever the pop-out setting is missing, unparsable or false, on
        /// desktop and mobile alike.
        /// </summary>
        private const string MobileResultDisplayConstructor = "Talbenor.OpenLayers.FeatureInfoMobileResultsDisplay";

        #endregion Client side javascript constants

        #region Private members
        private String m_showAllText;
        private Int32 m_geognosisFeatureLimit;
        private String m_showingText;
        private String m_showMoreText;
        private Int32 m_searchTolerance;
        private String m_searchToleranceVendorParameter;
        private String m_searchToleranceAppSetting;
        private String m_mobileSearchToleranceAppSetting;
        private String m_nothingFoundText;
        private String m_noVisibleLayersText;
        private Boolean m_showNothingFoundMessage;
        private String m_clientSideNoVisibleLayers;
        private Boolean m_showNoVisibleLayersMessage;
        private FeatureInfoResponseType m_responseType;
        private String m_dialogControllerID;
        private String m_menuId;
        private String m_footerId;
        private String m_titleText;
        private String m_moreInfoTitleText;
        private Int32 m_popupWidth;
        private Int32 m_popupHeight;
        #endregion Private members

        #region Public properties

        /// <summary>
        /// Initialises a new instance of the <see cref="OLFeatureInfoEx"/> control
        /// </summary>
        public OLFeatureInfoEx() :
            base()
        {
            // -1 means no vendor tolerance parameter is emitted unless an app setting supplies a
            // positive value.
            this.m_searchTolerance = -1;
            this.m_nothingFoundText = "No features found";
            this.m_searchToleranceVendorParameter = "PIXEL_RADIUS";
            this.m_showNothingFoundMessage = true;
            this.m_responseType = FeatureInfoResponseType.xml;
            this.m_popupHeight = 150;
            this.m_popupWidth = 400;
            this.m_geognosisFeatureLimit = 5;
            this.m_searchToleranceAppSetting = "Talbenor.Web.UI.FeatureInfo.SearchTolerance";
            this.m_mobileSearchToleranceAppSetting = "Talbenor.Web.UI.FeatureInfo.MobileSearchTolerance";
            this.MobileDialogHeightFactorAppSetting = "Talbenor.Web.UI.FeatureInfo.MobileDialogHeightFactor";
            this.DialogHeightFactorAppSetting = "Talbenor.Web.UI.FeatureInfo.DialogHeightFactor";
            this.NextButtonText = "Next";
            this.BackButtonText = "Back";
            this.ClickTolerance = 20;
        }

        /// <summary>
        /// Licence check shared by OnPreRender and Render; when it fails, no script is emitted and
        /// Render returns an empty string.
        /// </summary>
        public override bool IsLicenced()
        {
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        /// <summary>
        /// Gets or sets the text displayed to display all results from one query
        /// </summary>
        public String ShowAllText {
            get { return this.m_showAllText; }
            set { this.m_showAllText = value; }
        }
        
        /// <summary>
        /// Gets or sets the __geognosisFeatureLimit value sent to Geognosis for overlays which support spatial queries.
        /// </summary>
        /// <remarks>
        /// The __geognosisFeatureLimit is the number of features to return in a GetFeatureInfo request for overlays using a 
        /// Geognosis data source.
        /// </remarks>
        public Int32 GeognosisFeatureLimit {
            get { return this.m_geognosisFeatureLimit; }
            set { this.m_geognosisFeatureLimit = value; }
        }

        /// <summary>
        /// Gets or sets the text to the left of the currently selected layer's name which shows
        /// which layer is currently viewing results
        /// </summary>
        public String ShowingText {
            get { return this.m_showingText; }
            set { this.m_showingText = value; }
        }

        /// <summary>
        /// Gets or sets the text describing the 'show more' button which is shown for each query result row
        /// </summary>
        public String ShowMoreText {
            get { return this.m_showMoreText; }
            set { this.m_showMoreText = value; }
        }

        /// <summary>
        /// Gets or sets the search tolerance set on this control. The search tolerance will be sent
        /// to the server as a WMS vendor parameter in the GetFeatureInfo HTTP POST request
        /// </summary>
        /// <remarks>Set this to -1 to turn off this setting</remarks>
        public Int32 SearchTolerance {
            get { return this.m_searchTolerance; }
            set { this.m_searchTolerance = value; }
        }

        /// <summary>
        /// Gets or sets the click tolerance set on this control. The click tolerance is used to find the clicked
        /// features in the given layers.
        /// </summary>
        public Int32 ClickTolerance { get; set; }

        /// <summary>
        /// Gets or sets the WMS vendor parameter name sent with the HTTP POST to the server for a GetFeatureInfo request. This
        /// value relates to the server side control set on the WMSGetFeatureInfo parameter on Webmap server side
        /// </summary>
        public String SearchToleranceVendorParameter {
            get { return this.m_searchToleranceVendorParameter; }
            set { this.m_searchToleranceVendorParameter = value; }
        }

        /// <summary>
        /// Gets or sets the app setting key that the <see cref="SearchTolerance"/> will use to try and retrieve the 
        /// search tolerance value from the web.config file. This allows the user to set the search tolerance
        /// setting through the web.config file if required and override the default behaviour.
        /// </summary>
        /// <remarks>
        /// This property should really only be set by developers working on extending the default functionality and
        /// only if that work requires the user to be able to reset the key that the OLFeatureInfoEx control gets the
        /// search tolerance setting from the web.config file.
        /// </remarks>
        public String SearchToleranceAppSetting {
            get { return this.m_searchToleranceAppSetting; }
            set { this.m_searchToleranceAppSetting = value; }
        }

        /// <summary>
        /// Gets or sets the app setting key that the <see cref="SearchTolerance"/> will use to try and retrieve the 
        /// search tolerance value from the web.config file for a mobile device. This allows the user to set the search tolerance
        /// setting through the web.config file if required and override the default behaviour.
        /// </summary>
        /// <remarks>
        /// This property should really only be set by developers working on extending the default functionality and
        /// only if that work requires the user to be able to reset the key that the OLFeatureInfoEx control gets the
        /// search tolerance setting from the web.config file.
        /// </remarks>
        public String MobileSearchToleranceAppSetting {
            get { return this.m_mobileSearchToleranceAppSetting; }
            set { this.m_mobileSearchToleranceAppSetting = value; }
        }
                
        /// <summary>
        /// Gets or sets the text displayed when a GetFeatureInfo request on a given overlay returns no features
        /// </summary>
        public String NothingFoundText {
            get { return this.m_nothingFoundText; }
            set { this.m_nothingFoundText = value; }
        }

        /// <summary>
        /// Gets or sets the text displayed when there is no overlay with an active visiblity state
        /// </summary>
        public String NoVisibleLayersText {
            get { return this.m_noVisibleLayersText; }
            set { this.m_noVisibleLayersText = value; }
        }
        
        /// <summary>
        /// Gets or sets whether the control displays a nothing found message on a GetFeatureInfo request on an overlay for
        /// which there are no features in the response
        /// </summary>
        public Boolean ShowNothingFoundMessage {
            get { return this.m_showNothingFoundMessage; }
            set { this.m_showNothingFoundMessage = value; }
        }

        /// <summary>
        /// Gets or sets the client side javascript function to call when there are no active overlays to query
        /// </summary>
        public String ClientSideNoVisibleLayers {
            get { return this.m_clientSideNoVisibleLayers; }
            set { this.m_clientSideNoVisibleLayers = value; }
        }

        /// <summary>
        /// Gets or sets whether the control displays a no visible layers message when there are no overlays with
        /// an active visibility state
        /// </summary>
        public Boolean ShowNoVisibleLayersMessage {
            get { return this.m_showNoVisibleLayersMessage; }
            set { this.m_showNoVisibleLayersMessage = value; }
        }

        /// <summary>
        /// Gets or sets the response content type FeatureInfo should expect from the WMS GetFeatureInfo
        /// requests
        /// </summary>
        public FeatureInfoResponseType ResponseType {
            get { return this.m_responseType; }
            set { this.m_responseType = value; }
        }

        /// <summary>
        /// Gets or sets the ID of a <see cref="Talbenor.Web.UI.Controls.Dialog">Talbenor.Web.UI.Controls.Dialog</see> control
        /// that detects a click action in this control to trigger it's display
        /// </summary>
        public String DialogControllerID {
            get { return this.m_dialogControllerID; }
            set { this.m_dialogControllerID = value; }
        }

        /// <summary>
        /// Gets or sets the HTML element ID that represents the menu area of the popup
        /// </summary>
        public String MenuId {
            get { return this.m_menuId; }
            set { this.m_menuId = value; }
        }

        /// <summary>
        /// Gets or sets the HTML element Id that represents the footer of the popup
        /// </summary>
        public String FooterId {
            get { return this.m_footerId; }
            set { this.m_footerId = value; }
        }

        /// <summary>
        /// Gets or sets the title of the featureinfo popup dialog control
        /// </summary>
        public String TitleText {
            get { return this.m_titleText; }
            set { this.m_titleText = value; }
        }

        /// <summary>
        /// Gets or sets the title of the more featureinfo popup dialog control
        /// </summary>
        public String MoreInfoTitleText {
            get { return this.m_moreInfoTitleText; }
            set { this.m_moreInfoTitleText = value; }
        }

        /// <summary>
        /// Gets or sets the width of the popup control used to display results
        /// </summary>
        public Int32 PopupWidth {
            get { return this.m_popupWidth; }
            set { this.m_popupWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height of the popup control used to display results
        /// </summary>
        public Int32 PopupHeight {
            get { return this.m_popupHeight; }
            set { this.m_popupHeight = value; }
        }
        /// <summary>
        /// Gets/Sets the App Setting that controls the dialog height. Default value is "Talbenor.Web.UI.FeatureInfo.DialogHeightFactor"
        /// </summary>
        public String DialogHeightFactorAppSetting {
            get; set;
        }

        /// <summary>
        /// Gets/Sets the Next Button text
        /// </summary>
        public String NextButtonText
        {
            get; set;
        }

        /// <summary>
        /// Gets/Sets the Back Button text
        /// </summary>
        public String BackButtonText
        {
            get; set;
        }
        /// <summary>
        /// Gets/Sets the App Setting that controls the mobile dialog height. Default value is "Talbenor.Web.UI.FeatureInfo.MobileDialogHeightFactor"
        /// </summary>
        public String MobileDialogHeightFactorAppSetting {
            get; set;
        }

        /// <summary>
        /// gets or sets the width of the featureinfo dialog
        /// </summary>
        public DialogWidthEnum DialogWidth {
            get; set;
        }

        /// <summary>
        /// Gets/Sets the text used for the more info dialog close all button
        /// </summary>
        public String CloseAllText {
            get; set;
        }
        /// <summary>
        /// Gets/Sets the template for the summary action.
        /// </summary>
        /// <remarks>
        /// Contains caclulation engine syntax, such as @ObjectID@
        /// </remarks>
        public String SummaryTemplate { get; set; } 
    #endregion Public properties

        #region Protected methods

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            
            // Scripts are registered only for a visible, licensed control, so Render output from a
            // hidden control has no client classes to run against.
            if (this.Visible && this.IsLicenced()) {

                HttpContext oContext = HttpContext.Current;
                // With debugging enabled each script is sent separately, in dependency order;
                // otherwise the minimised bundle replaces the Talbenor scripts. Keep both lists in
                // step when adding a client file.
                if(oContext.IsDebuggingEnabled) {
                    this.EmitJavascriptFrom("ModalDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ModalDialog.js");
                    this.EmitJavascriptFrom("ErrorDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ErrorDialog.js");
                    this.EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
                    this.EmitJavascriptFrom("talbenorOpenLayersPRJ", "Talbenor.Web.UI.Script.proj4js.proj4js-compressed.js");
                    this.EmitJavascriptFrom("DialogBase.js", "Talbenor.Web.UI.Controls.Dialog.Resources.DialogBase.js");
                    this.EmitJavascriptFrom("MoreInfoDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.MoreInfoDialog.js");
                    this.EmitJavascriptFrom("QueryHelper.js", "Talbenor.Web.UI.Script.GeognoSIS.QueryHelper.js");
                    this.EmitJavascriptFrom("JoinedOverlayQueryHelper.js", "Talbenor.Web.UI.Script.GeognoSIS.JoinedOverlayQueryHelper.js");
                    this.EmitJavascriptFrom("Talbenor.FeatureInfoEx.js", "Talbenor.Web.UI.OpenLayers.Resources.GetFeatureInfoEx.js");
                    this.EmitJavascriptFrom("Talbenor.FeatureInfoLayerResultsUIBase.js", "Talbenor.Web.UI.OpenLayers.Resources.FeatureInfoLayerResultsUIBase.js");
                    this.EmitJavascriptFrom("Talbenor.FeatureInfoLayerResultsUI.js", "Talbenor.Web.UI.OpenLayers.Resources.FeatureInfoLayerResultsUI.js");
                    this.EmitJavascriptFrom("Talbenor.FeatureInfoLayerHTMLResultsUI.js", "Talbenor.Web.UI.OpenLayers.Resources.FeatureInfoLayerHTMLResultsUI.js");
                    this.EmitJavascriptFrom("Talbenor.GeognoSisFeatureInfoLayerResultsUI.js", "Talbenor.Web.UI.OpenLayers.Resources.GeognoSisFeatureInfoLayerResultsUI.js");
                    this.EmitJavascriptFrom("Talbenor.FeatureInfoResultsDisplayBase.js", "Talbenor.Web.UI.OpenLayers.Resources.FeatureInfoResultsDisplayBase.js");
                    this.EmitJavascriptFrom("Talbenor.FeatureInfoResultsDisplay.js", "Talbenor.Web.UI.OpenLayers.Resources.FeatureInfoResultsDisplay.js");
                    this.EmitJavascriptFrom("Talbenor.FeatureInfoMobileResultsDisplay.js", "Talbenor.Web.UI.OpenLayers.Resources.FeatureInfoMobileResultsDisplay.js");
                } else {
                    this.EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                    this.EmitJavascriptFrom("talbenorOpenLayersPRJ", "Talbenor.Web.UI.Script.proj4js.proj4js-compressed.js");
                    this.EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }
        #endregion Protected methods

        #region Overridden methods

        /// <summary>
        /// Generates the Talbenor.OpenLayers.WMSGetFeatureInfoEx JavaScript code required to initialise
        /// this control on the client side
        /// </summary>
        /// <param name="mapID">
        /// The id used on the client side to identify a specific client side map control. This id is used in 
        /// several places on the client side for things such as to control what map object is the 
        /// target of a control.
        /// </param>
        /// <returns>
        /// The 'OpenLayersJS' string for the OpenLayers client side code to create an 'OLFeatureInfoEx'
        /// instance, or an empty string if the control is not licensed.
        /// </returns>
        public override string Render(string mapID)
        {
            base.Render(mapID);
            string sResult = "";

            // Render does not check Visible, unlike OnPreRender, so a hidden but licensed control
            // still emits its constructor.
            if (this.IsLicenced()) {
                StringBuilder sOLJS = new StringBuilder();

                // Doubled braces give literal braces in the format string; queryVisible is always
                // sent as false after the other options.
                sOLJS.AppendFormat("var {0} = new Talbenor.OpenLayers.WMSGetFeatureInfoEx({{{1},  queryVisible: false}});\r\n",
                    this.ID,
                    this.GetOptionsJS()
                );

                string sClientSideEventHandlers = this.GetClientEventHandlers();
                if (!String.IsNullOrEmpty(sClientSideEventHandlers)) {
                    sOLJS.AppendFormat("{0}.events.on({{ {1} }});\r\n", this.ID, sClientSideEventHandlers);
                }

                sResult = sOLJS.ToString();
            }
            return sResult;
        }

        /// <summary>
        /// Gets a javascript string representing the programmatically set properties
        /// on this control. 
        /// </summary>
        protected override String GetOptionsJS() {

            System.Text.StringBuilder oControlOptions = new System.Text.StringBuilder(base.GetOptionsJS());
            double heightFactor = GetHeightFactor();

            // Invariant culture keeps the decimal point in heightFactor a period, so for example
            // 0.5 does not become "0,5" and break the script on a comma-decimal server.
            oControlOptions.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                ",noVisibleLayersText:{0},showNoVisibleLayersMessage:{1},showMoreText:{2},dialogControllerId:{3},menuId:{4},footerId:{5},titleText:{6},moreInfoTitleText:{7},popupWidth:{8},popupHeight:{9},showingTemplate:{10}, geognosisFeatureLimit:{11},showAllText:{12},dialogHeightFactor:{13},resultDisplayConstructor:{14},nextButtonText:{15}, backButtonText:{16}, dialogWidth:{17},",
                GetJsonString(this.EscapeInvalidJavascriptChars(this.m_noVisibleLayersText)),
                this.m_showNoVisibleLayersMessage.ToString().ToLower(),
                GetJsonString(this.EscapeInvalidJavascriptChars(this.m_showMoreText)),
                GetJsonString(this.m_dialogControllerID),
                GetJsonString(m_menuId),
                GetJsonString(m_footerId),
                GetJsonString(this.EscapeInvalidJavascriptChars(m_titleText)),
                GetJsonString(this.EscapeInvalidJavascriptChars(m_moreInfoTitleText)),
                GetJsonInt(m_popupWidth.ToString()),
                GetJsonInt(m_popupHeight.ToString()),
                GetJsonString(this.EscapeInvalidJavascriptChars(m_showingText)),
                this.m_geognosisFeatureLimit,
                GetJsonString(this.EscapeInvalidJavascriptChars(m_showAllText)),
                heightFactor,
                GetResultDisplayConstructor(),
                GetJsonString(this.EscapeInvalidJavascriptChars(this.NextButtonText)),
                GetJsonString(this.EscapeInvalidJavascriptChars(this.BackButtonText)),
                (int)this.DialogWidth
            );

            // Any response type other than html is requested as XML.
            if (ResponseType == FeatureInfoResponseType.html)
                oControlOptions.Append("infoFormat: 'text/html',");
            else
                oControlOptions.Append("infoFormat: 'text/xml',");

            oControlOptions.AppendFormat("displayNothingFoundText:{0},nothingFoundText:{1},summaryTemplate:{2},", 
                this.m_showNothingFoundMessage.ToString().ToLower(),
                GetJsonString(this.EscapeInvalidJavascriptChars(this.m_nothingFoundText)),
                GetJsonString(this.EscapeInvalidJavascriptChars(this.SummaryTemplate)));

            // Zero and negative values, including -1 from a failed parse, leave out vendorParams
            // entirely.
            int searchTolerance = GetSearchTolerance();
            if( searchTolerance > 0 )
                oControlOptions.AppendFormat("vendorParams: {{ {0}:{1} }},", m_searchToleranceVendorParameter, searchTolerance);
            oControlOptions.AppendFormat("clickTolerance:{0},", ClickTolerance);
            oControlOptions.AppendFormat("closeAllText:{0}",
                GetJsonString(this.EscapeInvalidJavascriptChars(CloseAllText)));

            // Strips the trailing comma left by the options fragments so the object literal stays
            // valid in older browsers.
            if (oControlOptions.Length > 0 && oControlOptions[oControlOptions.Length - 1] == ',')
                oControlOptions.Remove(oControlOptions.Length - 1, 1);

            return oControlOptions.ToString();
        }
        #endregion Overridden methods

        #region Protected methods

        /// <summary>
        /// The mobile app setting applies only when the browser capability IsMobile parses as true.
        /// A non-empty setting overrides the SearchTolerance property, and an unparsable one yields
        /// -1, which turns the tolerance off rather than falling back to the property.
        /// </summary>
        protected int GetSearchTolerance() {
            //try to determine if the device is a mobile device
            String sIsMobile = HttpContext.Current.Request.Browser["IsMobile"];
            Boolean bIsMobile = false;
            if (!String.IsNullOrEmpty(sIsMobile)) {
                Boolean.TryParse(sIsMobile, out bIsMobile);
            }

            
            //
            // use the app setting for the search tolerancce
            String sSearchTolerance = "";
            if (bIsMobile)
                sSearchTolerance = Talbenor.Configuration.ConfigurationManager.GetAppSetting(m_mobileSearchToleranceAppSetting);
            else
                sSearchTolerance = Talbenor.Configuration.ConfigurationManager.GetAppSetting(m_searchToleranceAppSetting);    
            
            int searchTolerance = m_searchTolerance;
            if (!String.IsNullOrEmpty(sSearchTolerance)) {
                if (!Int32.TryParse(sSearchTolerance, out searchTolerance))
                    searchTolerance = -1;
            }
            return searchTolerance;
        }


        /// <summary>
        /// Falls back to 0.5 when the setting is missing or unparsable. Parsing uses the current
        /// culture, so "0.75" may fail and give 0.5 on comma-decimal servers.
        /// </summary>
        protected double GetHeightFactor() {
            //try to determine if the device is a mobile device
            String sIsMobile = HttpContext.Current.Request.Browser["IsMobile"];
            Boolean bIsMobile = false;
            if (!String.IsNullOrEmpty(sIsMobile)) {
                Boolean.TryParse(sIsMobile, out bIsMobile);
            }


            //
            // use the app setting for the dialog height factor
            String sHeightFactor = "";
            if (bIsMobile)
                sHeightFactor = Talbenor.Configuration.ConfigurationManager.GetAppSetting(this.MobileDialogHeightFactorAppSetting);
            else
                sHeightFactor = Talbenor.Configuration.ConfigurationManager.GetAppSetting(this.DialogHeightFactorAppSetting);

            double heightFactor = 0.5;
            if (!String.IsNullOrEmpty(sHeightFactor)) {
                if (!Double.TryParse(sHeightFactor, out heightFactor))
                    heightFactor = 0.5;
            }
            return heightFactor;
        }

        /// <summary>
        /// Gets the result display constructor to use from the configuration settings
        /// </summary>
        /// <returns>returns the name of the constructor to use for this device</returns>
        protected virtual string GetResultDisplayConstructor() {
            //try to determine if the device is a mobile device
            String sIsMobile = HttpContext.Current.Request.Browser["IsMobile"];
            Boolean bIsMobile = false;
            if (!String.IsNullOrEmpty(sIsMobile)) {
                Boolean.TryParse(sIsMobile, out bIsMobile);
            }

            String sResultDisplayConstructor = null;


            String sShowPopOut = "";
            if (bIsMobile)
                sShowPopOut = Talbenor.Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.FeatureInfo.MobileShowPopOut");
            else
                sShowPopOut = Talbenor.Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.FeatureInfo.ShowPopOut");
            bool popoutSetting = false;
            if (!String.IsNullOrEmpty(sShowPopOut)) {
                Boolean.TryParse(sShowPopOut, out popoutSetting);
            }

            if (popoutSetting) {
                sResultDisplayConstructor = OLFeatureInfoEx.ResultDisplayConstructor;
            } else {
                sResultDisplayConstructor = OLFeatureInfoEx.MobileResultDisplayConstructor;
            }


            // now return it
            return sResultDisplayConstructor;
        }
        #endregion Protected methods
    }
}
