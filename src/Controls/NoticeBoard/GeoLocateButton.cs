/*
 * Renders a notice board geolocation button as an image input plus a hidden activity container,
 * and creates a client-side Talbenor.UI.NoticeBoard.GeoLocateButton. CreateChildControls builds
 * the markup and GetConfig supplies the texts and IDs. OnPreRender emits jQuery, the debug script
 * and a script block that constructs the client object, then registers any handlers named in the
 * ClientSide properties. Child controls and script are produced only when the control is visible
 * and licensed.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Talbenor.Web.UI.Controls.NoticeBoard
{
	[ToolboxData("<{0}:GeoLocateButton runat=server></{0}:GeoLocateButton>")]
	public class GeoLocateButton : ControlBase
    {
        #region Public Properties

        /// <summary>
        /// The image URL and alt text go onto the input element; the other text properties reach
        /// the client through GetConfig.
        /// </summary>
        public string GeolocateImageURL { get; set; }
        public string GeolocateImageAltText { get; set; }
        public string GeolocateTooltipText { get; set; }
        public string GeolocateCurrentText { get; set; }
        public string GeolocateFailedText { get; set; }
        public string GeolocateUncapableText { get; set; }
        /// <summary>
        /// Each of these three properties holds a JavaScript function expression. An empty value
        /// means no handler is registered for that event.
        /// </summary>
        public string ClientSideLocationUpdated { get; set; }
        public string ClientSideLocationError { get; set; }
        public string ClientSideLocationUncapable { get; set; }
        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.Visible && IsLicenced())
            {
                // jQuery and jQuery UI are emitted in every mode, and the button script only in
                // debug mode.
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
                //Javascript for this control has been merged into the OpenLayers.Talbenor.MergedUICOntrols.js file
                if(System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("NoticeBoardGeolocate.js", "Talbenor.Web.UI.Controls.NoticeBoard.Resources.GeoLocateButton.js");
                }


                // Each call returns either one registration statement or an empty string, so the
                // {2}{3}{4} slots simply drop any handler that was not set.
                string locationUpdatedEvent = GetEvent("locationUpdated", ClientSideLocationUpdated);
                string locationErrorEvent = GetEvent("locationError", ClientSideLocationError);
                string locationUncapableEvent = GetEvent("locationUpcapable", ClientSideLocationUncapable);

                // The handler registrations follow the constructor in the same block, because they
                // use the Talbenor object it creates.
                var proposedScript = "<script type=\"text/javascript\">\r\n" +
                                     "//<![CDATA[\r\n" +
                                     "Talbenor.{0} = new Talbenor.UI.NoticeBoard.GeoLocateButton({{ {1} }} );\r\n" +
                                     "{2}{3}{4}" + 
                                     "//]]\r\n" +
                                     "</script>";
                RenderJavascript(this.ID, String.Format(proposedScript, this.ID, GetConfig(),
                                                              locationUpdatedEvent, locationErrorEvent, locationUncapableEvent));
            }
        }

        /// <summary>
        /// Produces something like Talbenor.btn.events.register('locationError', Talbenor.btn,
        /// onErr); with the object itself as the scope.
        /// </summary>
        private string GetEvent(string eventString, string eventHandler)
        {
            // Starts empty so that a missing handler adds nothing to the script.
            string eventHandlerString = "";
            if (!string.IsNullOrEmpty(eventHandler))
            {
                // The handler text is inserted as is, so it must be a JavaScript expression such
                // as a function name, not a quoted string.
                eventHandlerString = string.Format("Talbenor.{0}.events.register('{1}', Talbenor.{0}, {2});\r\n", ID, eventString, eventHandler);
            }
            return eventHandlerString;
        }

        #region Overriden Base Methods       

        /// <summary>
        /// Adds nothing when the control is hidden or unlicensed, and Render then writes nothing.
        /// The image input takes this control's own ID.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (this.Visible && IsLicenced())
            {
                //Look after the actual button
                var link = new HtmlInputImage()
                {
                    ID = this.ID,
                    Src = GeolocateImageURL,
                    Alt = GeolocateImageAltText,
                };
                link.Attributes.Add("class", CssClass);
                Controls.Add(link);

                //Add a container for the widget to flip through
                var animationContainer = new HtmlGenericControl("div")
                {
                    ID = string.Format("{0}_activity", ID),
                };
                // The activity container gets the ID suffix _activity and starts with the hidden
                // class.
                animationContainer.Attributes.Add("class", "geolocateActivityContainer hidden");
                var animation = new HtmlGenericControl("div");
                animation.Attributes.Add("class", "geolocateActivity");
                animationContainer.Controls.Add(animation);
                Controls.Add(animationContainer);
            }
        }

        /// <summary>
        /// Returns the object literal body without braces. The four texts are escaped and
        /// JSON-encoded, id is the server ID, and prefix is the ClientID.
        /// </summary>
        protected string GetConfig()
        {
            return String.Format("geolocateCurrentText:{0},geolocateFailedText:{1},geolocateUncapableText:{2}, toolTip:{3},id:'{4}',prefix:'{5}'",
                GetJsonString(EscapeInvalidJavascriptChars(GeolocateCurrentText)),
                GetJsonString(EscapeInvalidJavascriptChars(GeolocateFailedText)),
                GetJsonString(EscapeInvalidJavascriptChars(GeolocateUncapableText)),
                GetJsonString(EscapeInvalidJavascriptChars(GeolocateTooltipText)),
                this.ID, this.ClientID);
        }

        /// <summary>
        /// Writes only the children, with no wrapping element.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            this.RenderChildren(writer);
        }
        #endregion        

        #region ControlBase Implementation
        /// <summary>
        /// Is licenced test. 
        /// </summary>
        /// <returns>true if licenced</returns>
        public override bool IsLicenced() {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        #endregion
    }
}
