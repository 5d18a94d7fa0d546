/*
 * Builds a "find my nearest" map search panel: on creation it writes client script objects, an
 * overlay dropdown, nearest/within radio buttons with a radius box and units list, search and
 * clear buttons, hidden inputs carrying prompts and settings, and a results area, and it hooks a
 * single-click control onto the associated map. Two callbacks serve the client script: one fills
 * the overlay dropdown from the FMN connector, caching the overlay list in session state, and the
 * other runs a nearest or radius search and returns HTML result tables grouped by overlay plus
 * script that adds a marker for each hit. Distances come back in metres and are shown as
 * metres/kilometres or yards/miles according to the units code.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using Talbenor.Web.UI.OpenLayers;
using ComponentArt.Web.UI;
using System.Globalization;
using Talbenor.Util;
using Talbenor.Web.UI.Common.Util;
using System.Web.UI.Design;

namespace Talbenor.Web.UI.FindMyNearest
{
    /// <summary>
    /// Naming container, so child IDs such as cboFMNOverlays are prefixed with this control's ID on
    /// the client; children are built only when the control is visible and licensed.
    /// </summary>
    [ToolboxData("<{0}:FMNControl runat=server></{0}:FMNControl>")]
    [ToolboxItemAttribute(true)]
    public class FMNControl : CompassAboutBase, System.Web.UI.INamingContainer
    {
        #region Protected & Private Fields

        /// <summary>
        /// Results callback created in CreateChildControls; FMNCallback_Callback writes its output.
        /// </summary>
        private CallBack fmnCallback;
        /// <summary>
        /// Overlay dropdown: the first entry is the select prompt with value -1, followed by
        /// overlay names keyed by overlay number once the overlay callback has filled it.
        /// </summary>
        private DropDownList cboOverlays;

        private RadioButton rdoNearest;
        private RadioButton rdoAllWithin;

        private TextBox txtRadius;
        private DropDownList cboUnits;

        private HtmlGenericControl searchButton;
        private HtmlGenericControl clearButton;

        /// <summary>
        /// Per-request copy of the overlay list; the Overlays property falls back to it from
        /// session state and writes through to session state.
        /// </summary>
        private WMLOverlay[] m_overlays;
        private CallBackContent m_callbackContent;

        private string m_overlayComboCssClass;
        private string m_labelCssClas;
        private string m_radioButtonCssClass;
        private string m_FMNOverlaysContainerCssClass;
        private string m_resultsContainerCssClass;
        /// <summary>
        /// Side of each radio button on which its label sits; the constructor sets Right.
        /// </summary>
        private TextAlign m_radioTextAlignment;

        private string m_fMNNearestContainerCssClass;
        private string m_fMNWithinContainerCssClass;

        private string m_overlayLabelText;
        private string m_overlaysLoadingText;
        private string m_overlaysErrorText;
        private string m_searchButtonContainerCssClass;
        private string m_searchButtonCssClass;

        private string m_clearButtonCssClass;
        private string m_radiusCssClass;

        private string m_unitsCssClass;
        /// <summary>
        /// When true each marker popup row shows attribute name and value; when false only the
        /// value.
        /// </summary>
        private bool m_showPropertyNamesInResults;

        private string m_singleClickEnablerContainerCSSClass;

        #endregion

        #region Constructors
        /// <summary>
        /// Defaults: label text Find, property names shown in popups, radio labels on the right;
        /// the other CSS classes and texts stay null until set.
        /// </summary>
        public FMNControl()
            : base("FMN")
        {
            m_overlayLabelText = "Find";
            m_showPropertyNamesInResults = true;

            m_radioTextAlignment = TextAlign.Right;
        }
        #endregion

        #region Event handling
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The script file is emitted only when the control is visible and IsLicenced passes;
            // the debug build of the page gets the full script, otherwise the minified one.
            if (Visible && IsLicenced())
            {
                //show the debug or release version of the javascript depending one if compilation debug settings are on or not
                if (HttpContext.Current.IsDebuggingEnabled)
                    EmitJavascriptFrom("FMN", "Talbenor.Web.UI.FindMyNearest.Resources.FMN.js");
                else
                    EmitJavascriptFrom("FMN", "Talbenor.Web.UI.FindMyNearest.Resources.FMNMini.js");
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        #endregion

        #region Overrides
        protected override void Render(HtmlTextWriter writer)
        {
            // Wraps all children in a single div whose id is the ClientID; the control's own tag
            // and attributes are not written, so when CreateChildControls adds nothing only this
            // empty div appears.
            writer.Write(string.Format("<div id=\"{0}\">", ClientID));
            RenderChildren(writer);
            writer.Write("</div>");
        }

        /// <summary>
        /// Builds an inline script block that sets Talbenor.FMN.Icons, Styles and Messages, a
        /// template Binder, the location callback, the marker text and the single-click control id.
        /// </summary>
        private string GetJsonObjects()
        {
            //Get Icons
            var sb = new StringBuilder("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n");

            sb.Append("Talbenor.FMN.Icons = {");

            // The fmnIcons section must come from a handler returning Dictionary<string,
            // ImageInfo>, as FMNIconConfigHandler does; a missing section gives null and Icons is
            // written as an empty object.
            var Icons = (Dictionary<string, ImageInfo>)ConfigurationManager.GetSection("fmnIcons");

            if (Icons != null)
            {
                foreach (var icon in Icons)
                {
                    // Overlay names become JavaScript property names; RenderResults applies the
                    // same ReplaceInvalidChars mapping when it builds Talbenor.FMN.Icons.<name>,
                    // so the two must stay in step.
                    var Key = ReplaceInvalidChars(icon.Key);
                    sb.AppendFormat("{0} : {1},", Key, icon.Value.GetIconJSON());
                }

                //tidy up it end in a comma
                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);
            }

            // With no icons this closes as {}; otherwise the trailing comma has already been
            // trimmed, so two icons give {a : ..., b : ...}.
            sb.Append("};");

            sb.AppendFormat("Talbenor.FMN.Styles = {{ LoadingPanelCssClass:'{0}' }};\r\n", LoadingPanelCssClass);

            // Message texts go through EscapeInvalidJavascriptChars because they sit inside
            // single-quoted JavaScript strings.
            sb.AppendFormat("Talbenor.FMN.Messages = {{ OverlaysErrorText:'{0}', NoItemsFoundText:'{1}', ErrorText:'{2}' }};\r\n", EscapeInvalidJavascriptChars(OverlaysErrorText), EscapeInvalidJavascriptChars(NoItemsFoundText), EscapeInvalidJavascriptChars(ErrorText));

            // The binder uses the fmn templates from Talbenor.Templates and is given
            // Talbenor.FMN.formatDistance for distance display.
            sb.Append("Talbenor.FMN.Binder = new Talbenor.Binder( { templates: Talbenor.Templates['fmn'] } );\r\n");
            sb.Append("Talbenor.FMN.Binder.formatDistance=Talbenor.FMN.formatDistance;");

            // GetJsonFunction and GetJsonString turn these properties into JavaScript literals for
            // the map-click location handler and the marker label.
            sb.AppendFormat("Talbenor.FMN.clientSideUserSelectedLocation={0};\r\n", GetJsonFunction(ClientSideUserSelectedLocation));
            sb.AppendFormat("Talbenor.FMN.userSelectedLocationMarkerText={0};\r\n", GetJsonString(UserSelectedLocationMarkerText));

            // This id matches the ID given to the OLSingleClick control that CreateChildControls
            // adds to the map.
            sb.AppendFormat("Talbenor.FMN.controlId='FMN_singleClick';\r\n", ID);

            sb.Append("//]]></script>");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the whole panel only when licensed for GeognoSIS|Webmap 9.0 and visible;
        /// otherwise no children are added. Both callbacks are created and their handlers attached
        /// here, so their handlers run only when this method has built the tree for the request.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (IsLicenced("GeognoSIS|Webmap", "9.0") && Visible == true)
            {
                // ControlsContainer is used only after this call, so the base must run first.
                base.CreateChildControls();

                #region Javascript object definitions
                // The icon, style and message script goes in ahead of the form controls.
                ControlsContainer.Controls.Add(new Literal(){ Text = GetJsonObjects() });
                #endregion

                #region Find Controls

                #region find overlays and controls
                var FMNoverlaysContainer = new HtmlGenericControl("div");
                FMNoverlaysContainer.ID = "FMNoverlaysContainer";

                if (!string.IsNullOrEmpty(m_FMNOverlaysContainerCssClass))
                    FMNoverlaysContainer.Attributes.Add("class", m_FMNOverlaysContainerCssClass);

                Literal loadingDiv = new Literal();
                // Hidden loading indicator for the overlay list: {0} is OverlaysLoadingText used
                // as both text and alt, {1} and {3} are the image height and width, {2} is the
                // image URL.
                loadingDiv.Text = string.Format("<div id=\"FMNOverlaysSearchingDiv\" class=\"hidden\">{0}&nbsp;<img class=\"spinner\" height=\"{1}\" alt=\"{0}\" src=\"{2}\" width=\"{3}\" /></div>", OverlaysLoadingText, LoadingImageHeight.Value, LoadingImage, LoadingImageWidth.Value);
                FMNoverlaysContainer.Controls.Add(loadingDiv);

                //wrap this in a div to absolutely position the DLL
                ControlsContainer.Controls.Add(FMNoverlaysContainer);

                //overlays div
                var overlaysContainer = new HtmlGenericControl("div");
                overlaysContainer.ID = "overlaysDDLContainer";

                //overlays dll
                this.cboOverlays = new DropDownList();
                cboOverlays.ID = "cboFMNOverlays";

                if (!string.IsNullOrEmpty(m_overlayComboCssClass))
                    cboOverlays.CssClass = m_overlayComboCssClass;

                // When GetValue gives null or empty the English default is used; the same pattern
                // repeats for every text below.
                string selectText = GetValue("FMN_SelectOverlay");

                if (string.IsNullOrEmpty(selectText))
                    selectText = "Select";

                // Placeholder entry with value -1, marked enabled; real entries use overlay
                // numbers as values.
                ListItem li = new ListItem(selectText, "-1", true);

                cboOverlays.Items.Add(li);

                //overlays label
                var label = new HtmlGenericControl("span");

                if (!string.IsNullOrEmpty(m_labelCssClas))
                    label.Attributes.Add("class", m_labelCssClas);

                label.InnerHtml = m_overlayLabelText;
                overlaysContainer.Controls.Add(label);

                //add the dropdownlist after the label
                overlaysContainer.Controls.Add(cboOverlays);

                FMNoverlaysContainer.Controls.Add(overlaysContainer);

                // The dropdown rendered now holds only the placeholder;
                // fmnOverlaysCallback_Callback renders a filled copy through this callback.
                var fmnOverlaysCallback = new CallBack() { ID = "fmnOverlaysCallback" };
                // CallbackPrefix is applied only when set, leaving the CallBack's own setting
                // otherwise; the results callback below does the same.
                if (!string.IsNullOrEmpty(CallbackPrefix))
                    fmnOverlaysCallback.CallbackPrefix = CallbackPrefix;
                fmnOverlaysCallback.Callback += new CallBack.CallbackEventHandler(fmnOverlaysCallback_Callback);
                FMNoverlaysContainer.Controls.Add(fmnOverlaysCallback);

                #endregion

                #region Radio buttons

                //search type container
                var searchTypeContainer = new HtmlGenericControl("div");
                ControlsContainer.Controls.Add(searchTypeContainer);

                //Nearest radio container
                var nearestContainer = new HtmlGenericControl("div");
                searchTypeContainer.Controls.Add(nearestContainer);

                if (!string.IsNullOrEmpty(m_fMNNearestContainerCssClass))
                    nearestContainer.Attributes.Add("class", m_fMNNearestContainerCssClass);

                //Nearest radio
                this.rdoNearest = new RadioButton();
                rdoNearest.ID = "rdoNearest";
                rdoNearest.TextAlign = m_radioTextAlignment;

                string nearestText = GetValue("FMN_NearestText");
                if (string.IsNullOrEmpty(nearestText))
                    nearestText = "Nearest";

                rdoNearest.Text = nearestText;
                // Both radios share GroupName FMN, so only one of nearest or all-within can be
                // checked; nearest starts checked.
                rdoNearest.GroupName = "FMN";
                rdoNearest.Checked = true;
                rdoNearest.CssClass = RadioButtonCssClass;
                nearestContainer.Controls.Add(rdoNearest);

                var withinContainer = new HtmlGenericControl("div");
                searchTypeContainer.Controls.Add(withinContainer);

                if (!string.IsNullOrEmpty(m_fMNWithinContainerCssClass))
                    withinContainer.Attributes.Add("class", m_fMNWithinContainerCssClass);

                this.rdoAllWithin = new RadioButton();
                rdoAllWithin.ID = "rdoWithin";
                rdoAllWithin.TextAlign = m_radioTextAlignment;

                string allWithinText = GetValue("FMN_AllWithinText");

                if (string.IsNullOrEmpty(allWithinText))
                    allWithinText = "All within";

                rdoAllWithin.Text = allWithinText;
                rdoAllWithin.GroupName = "FMN";
                rdoAllWithin.CssClass = RadioButtonCssClass;
                withinContainer.Controls.Add(rdoAllWithin);

                #region Radius search setup

                //Radius search textbox
                this.txtRadius = new TextBox();
                txtRadius.ID = "txtRadius";

                if (!string.IsNullOrEmpty(m_radiusCssClass))
                    txtRadius.CssClass = m_radiusCssClass;

                withinContainer.Controls.Add(txtRadius);

                //Units DDL
                this.cboUnits = new DropDownList();
                cboUnits.ID = "cboUnits";

                if (!string.IsNullOrEmpty(m_unitsCssClass))
                    cboUnits.CssClass = m_unitsCssClass;

                withinContainer.Controls.Add(cboUnits);

                string milesText = GetValue("FMN_UnitsMiles");

                if (string.IsNullOrEmpty(milesText))
                    milesText = "miles";

                // Unit values m (miles) and km must match the strings tested in
                // FMNCallback_Callback and FormatDistance; any other value leaves the radius
                // unscaled and the distance unformatted.
                li = new ListItem(milesText, "m");
                cboUnits.Items.Add(li);

                string kmtext = GetValue("FMN_UnitsKilometers");

                if (string.IsNullOrEmpty(kmtext))
                    kmtext = "kilometres";

                li = new ListItem(kmtext, "km");
                cboUnits.Items.Add(li);
                #endregion

                //search buttons
                var searchButtonsContainer = new HtmlGenericControl("div");
                ControlsContainer.Controls.Add(searchButtonsContainer);

                if (!string.IsNullOrEmpty(m_searchButtonContainerCssClass))
                    searchButtonsContainer.Attributes.Add("class", m_searchButtonContainerCssClass);

                this.searchButton = new HtmlGenericControl("button");
                searchButton.ID = "btnSearch";

                string searchText = GetValue("FMN_SearchButtonText");

                if (string.IsNullOrEmpty(searchText))
                    searchText = "Search";

                searchButton.InnerHtml = searchText;
                // Plain HTML buttons whose onclick returns false, so a click runs only the client
                // search or clear and does not submit the form.
                searchButton.Attributes["onclick"] = "Talbenor.FMN.Search(); return false;";
                searchButton.Attributes["class"] = m_searchButtonCssClass;

                this.clearButton = new HtmlGenericControl("button");
                clearButton.ID = "btnClear";

                string clearText = GetValue("FMN_ClearButtonText");

                if (string.IsNullOrEmpty(clearText))
                    clearText = "Clear";

                clearButton.InnerHtml = clearText;
                clearButton.Attributes["onclick"] = "Talbenor.FMN.ClearResults(); return false;";
                clearButton.Attributes["class"] = m_clearButtonCssClass;

                // Clear is added before Search, so it renders first.
                searchButtonsContainer.Controls.Add(clearButton);
                searchButtonsContainer.Controls.Add(searchButton);

                //Put this in to clear css stuff after the buttons
                var spacer = new HtmlGenericControl("div");
                // Spacer div with class spacer after the buttons, for clearing floated styling.
                spacer.Attributes.Add("class", "spacer");
                searchButtonsContainer.Controls.Add(spacer);

                #endregion

                #region Hidden items
                //prefix
                Controls.Add(new Literal() { Text = string.Format("<input type=\"hidden\" id=\"FMNPreifx\" value=\"{0}\" />", GetControlPrefix()) });
                //regex for radius
                Controls.Add(new Literal() { Text = string.Format("<input type=\"hidden\" id=\"FMNValidnumberRegEx\" value=\"{0}\" />", GetRegEx()) });
                //Contol name for singleclick
                Controls.Add(new Literal() { Text = string.Format("<input type=\"hidden\" id=\"FMNSingleClick\" value=\"{0}_singleClick\" />", ID) });
                //Container classes
                Controls.Add(new Literal() { Text = string.Format("<input type=\"hidden\" id=\"FMNContainerClasses\" value=\"{0}:{1}\" />", CssClass, NoCoordinatesContainerCssClass) });

                // The hidden inputs here are added to this control's own Controls, not
                // ControlsContainer, and are found by fixed id; the earlier ones carry the control
                // prefix, the radius regex, the single-click name and the CSS class and
                // no-coordinates class joined by a colon.
                string text = GetValue("FMN_NoItemSelected");
                if (string.IsNullOrEmpty(text))
                    text = "You must select an item to search for";

                Controls.Add(new Literal() { Text = string.Format("<input type=\"hidden\" id=\"FMNNoItemSelected\" value=\"{0}\" />", text) });

                text = GetValue("FMN_InvalidRadius");
                if (string.IsNullOrEmpty(text))
                    text = "The radius must be a number";

                Controls.Add(new Literal() { Text = string.Format("<input type=\"hidden\" id=\"FMNInvalidRadius\" value=\"{0}\" />", text) });

                #endregion

                #region Find sinle click events

                // ReallyFindControl searches the page controls for AssociatedMapID; if no Map is
                // found no click control is added and map clicks have no FMN handler.
                var map = ReallyFindControl(Page.Controls, AssociatedMapID) as Map;

                if (map != null)
                {
                    OLSingleClick singleClickControl = new OLSingleClick();
                    singleClickControl.ID = "FMN_singleClick";
                    // Binds Talbenor.FMN.MapClicked with Talbenor.FMN as its this; stopSingle:true
                    // is passed as the control options.
                    singleClickControl.OnClientClick = "Talbenor.Util.createDelegate(Talbenor.FMN,Talbenor.FMN.MapClicked)";
                    singleClickControl.Options = "stopSingle:true";

                    map.OLControls.Add(singleClickControl);
                }
                #endregion

                #region Results
                var results = new HtmlGenericControl("div");
                // Same id as the container RenderResults builds for callback output.
                results.ID = "FMNResultsContainer";
                results.Attributes.Add("class", m_resultsContainerCssClass);

                loadingDiv = new Literal();
                // Search loading indicator uses LoadingText for text and alt, and the same image
                // settings as the overlay indicator.
                loadingDiv.Text = string.Format("<div id=\"FMNSearchingDiv\" class=\"hidden\">{1}&nbsp;<img class=\"spinner\" height=\"{2}\" alt=\"{1}\" src=\"{3}\" width=\"{4}\" /></div>", LoadingPanelCssClass, LoadingText, LoadingImageHeight.Value, LoadingImage, LoadingImageWidth.Value);
                results.Controls.Add(loadingDiv);

                // Results callback; FMNCallback_Callback answers NEAREST and RADIUS requests into
                // its output.
                fmnCallback = new CallBack() { ID = "FMNCallback" };
                if (!string.IsNullOrEmpty(CallbackPrefix))
                    fmnCallback.CallbackPrefix = CallbackPrefix;
                fmnCallback.Callback += new CallBack.CallbackEventHandler(FMNCallback_Callback);
                results.Controls.Add(fmnCallback);

                ControlsContainer.Controls.Add(results);
                #endregion

            #endregion
            }
        }
        #endregion

        #region Private Methods

        // Determine the appropriate (client-side valid) regular expression for the page
        // (or at least something to that effect)
        private string GetRegEx()
        {
            // Uses the current thread culture's decimal separator, the same culture double.Parse
            // uses for the radius in FMNCallback_Callback, so client validation and server parsing
            // agree.
            string decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The separator is backslash-escaped so a dot is literal. With a dot separator 2.5, .5
            // and 10 match the first branch and 10. the second, while 0, 0.0, -1 and 1,5 match
            // neither, so only positive values with a non-zero digit pass.
            return string.Format("(^\\d*\\{0}?\\d*[1-9]+\\d*$)|(^[1-9]+\\d*\\{0}\\d*$)", decimalSeparator);
        }

        //Get the list of overlays for the dropdown
        void fmnOverlaysCallback_Callback(object sender, CallBackEventArgs e)
        {
            // Any failure is logged and OverlaysErrorText is rendered in place of the dropdown.
            try
            {
                // A fresh div wraps the output so only the label and the dropdown are sent back,
                // not the rest of the panel.
                HtmlGenericControl container = new HtmlGenericControl("div");

                if (!string.IsNullOrEmpty(m_overlayComboCssClass))
                    cboOverlays.CssClass = m_overlayComboCssClass;

                // GetOverlays appends to cboOverlays, which CreateChildControls must already have
                // created.
                GetOverlays();

                var label = new HtmlGenericControl("span");

                if (!string.IsNullOrEmpty(m_labelCssClas))
                    label.Attributes.Add("class", m_labelCssClas);

                label.InnerHtml = m_overlayLabelText;
                container.Controls.Add(label);

                //add the dropdownlist after the label
                container.Controls.Add(cboOverlays);

                container.RenderControl(e.Output);

            }
            catch (Exception ex)
            {
                var message = "FMN Error getting overlays";
                ErrorReporter.WriteError(message, ex, Utilities.GetErrorLogFolder());

                RenderMessage(OverlaysErrorText, e.Output);
            }
        }
        #endregion

        #region Protected & Private Methods
        /// <summary>
        /// Fills cboOverlays from the cached Overlays list, asking the FMN connector only when
        /// nothing is cached. A load failure is logged and swallowed, leaving just the placeholder;
        /// a successful load is kept for later requests in the session.
        /// </summary>
        private void GetOverlays()
        {
            WMLOverlay[] overlays = Overlays;

            if (overlays == null)
            {
                try
                {
                    FMNInterface fmnConnector = GetFMNConnector();
                    overlays = fmnConnector.GetOverlays();
                    // Assigned through the property so the list is also stored in session under
                    // WMLOverlays.
                    Overlays = overlays;
                }
                catch (Exception e)
                {
                    ErrorReporter.WriteError("Error getting overlays", e, Utilities.GetErrorLogFolder());
                }
            }

            string selectText = GetValue("FMN_SelectOverlay");

            if (string.IsNullOrEmpty(selectText))
                selectText = "Select";

            ListItem li = new ListItem(selectText, "-1", true);

            cboOverlays.Items.Add(li);

            if (overlays != null && overlays.Length > 0)
            {
                for (int i = 0; i < overlays.Length; i++)
                {
                    // The item value is the overlay number as text, which the search callback
                    // parses back as Parameters[1].
                    ListItem li2 = new ListItem(overlays[i].OverlayName, overlays[i].OverlayNo.ToString());

                    cboOverlays.Items.Add(li2);
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Reads the WMLOverlays session entry when the field is null and writes every assignment
        /// to both field and session, so one list serves all requests in a session; needs Page and
        /// its Session.
        /// </summary>
        public WMLOverlay[] Overlays
        {
            get
            {
                if (m_overlays == null)
                {
                    m_overlays = (WMLOverlay[])Page.Session["WMLOverlays"];
                }
                return m_overlays;
            }
            set
            {
                m_overlays = value;
                Page.Session["WMLOverlays"] = value;
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Parameters[0] picks the mode: NEAREST expects overlay number, easting and northing;
        /// RADIUS adds radius and units. Overlay number and coordinates are parsed with invariant
        /// culture; an unknown mode writes nothing.
        /// </summary>
        protected void FMNCallback_Callback(object sender, CallBackEventArgs e)
        {
            switch (e.Parameters[0])
            {
                case "NEAREST":
                    try
                    {
                        int overlayNo = int.Parse(e.Parameters[1], CultureInfo.InvariantCulture.NumberFormat);
                        double easting = double.Parse(e.Parameters[2], CultureInfo.InvariantCulture.NumberFormat);
                        double northing = double.Parse(e.Parameters[3], CultureInfo.InvariantCulture.NumberFormat);

                        FMNInterface fmnConnector = GetFMNConnector();

                        // Nearest gives at most one record; null goes to RenderResults as no
                        // results so the not-found label shows. Distances are shown in metric.
                        WMLData foundRecord = fmnConnector.FindNearest(easting, northing, overlayNo);

                        if(foundRecord != null)
                          RenderResults(new WMLData[] { foundRecord }, e.Output, "km");
                        else
                            RenderResults(null, e.Output, "km");
                    }
                    catch (Exception ex)
                    {
                        // Parse or search failures render ErrorText to the client and are logged
                        // with the raw parameters.
                        RenderMessage(ErrorText, e.Output);
                        var message = string.Format("Error finding nearest on overlay {0} at easting {1} northing {2}", e.Parameters[1], e.Parameters[2], e.Parameters[3]);
                        
                        ErrorReporter.WriteError(message, ex, Utilities.GetErrorLogFolder());
                    }
                    break;
                case "RADIUS":
                    try
                    {
                        int overlayNo = int.Parse(e.Parameters[1], CultureInfo.InvariantCulture.NumberFormat);
                        double easting = double.Parse(e.Parameters[2], CultureInfo.InvariantCulture.NumberFormat);
                        double northing = double.Parse(e.Parameters[3], CultureInfo.InvariantCulture.NumberFormat);

                        // Radius uses the current culture, matching the GetRegEx pattern the
                        // client validates against.
                        double radius = double.Parse(e.Parameters[4]);
                        string units = e.Parameters[5];

                        FMNInterface fmnConnector = GetFMNConnector();

                        // Converts to metres: km times 1000, m (miles) times 1609.344, so 2 miles
                        // becomes 3218.688; any other units value passes the radius through
                        // unchanged.
                        if ( units == "km")
                            radius*= 1000;
                        else if(units == "m")
                                radius*= 1609.344;

                        WMLData[] foundRecords = fmnConnector.FindInRadiusXY(easting, northing, overlayNo, radius);

                        // The requested units are passed on so distances show as km/m or mi/yd.
                        RenderResults(foundRecords, e.Output, units);

                    }
                    catch (Exception ex)
                    {
                        RenderMessage(ErrorText, e.Output);
                        var message = string.Format("Error finding nearest on overlay {0} at easting {1} northing {2} radius {3} units {4}", e.Parameters[1], e.Parameters[2], e.Parameters[3], e.Parameters[4], e.Parameters[5]);

                        ErrorReporter.WriteError(message, ex, Utilities.GetErrorLogFolder());
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Render results
        /// </summary>
        private void RenderResults(WMLData[] items, HtmlTextWriter writer, string units)
        {
            // Writes two outputs: a div of per-overlay HTML tables linking to each item, and a
            // script that clears the FMN marker group and adds one marker per item with a popup
            // table. With no items only the not-found label is rendered and no script is written.
            var sb = new StringBuilder();

            var searchResultsContainer = new HtmlGenericControl("div");
            searchResultsContainer.ID = "FMNResultsContainer";

            //htmltables keyed by overlay name;
            var tables = new Dictionary<string, HtmlTable>();

            if (items != null && items.Length > 0)
            {
                // Existing FMN markers are cleared only when there are new results; an empty
                // result leaves earlier markers on the map.
                sb.Append("Talbenor.Util.clearAllMarkersInGroup('FMN');");

                foreach (WMLData item in items)
                {
                    var guid = Guid.NewGuid().ToString();

                    string OriginalItemName = item.ItemName;

                    // ItemName is overwritten on the passed-in record with a JavaScript-safe name
                    // plus a new GUID, so each marker gets a unique id even when names repeat; the
                    // original name is kept for display.
                    item.ItemName = string.Format("{0}_{1}", ReplaceInvalidJavascriptChars(item.ItemName), guid);

                    HtmlTableRow tableRow = new HtmlTableRow();

                    // Marker popup built as a nested HTML table, one row per attribute.
                    var sbRowData = new StringBuilder("<table>");

                    foreach (var a in item.Attributes)
                    {
                        // Keys named distance in any case are formatted with FormatDistance; other
                        // values are escaped for the JavaScript string and passed through
                        // ConvertToLink.
                        if (m_showPropertyNamesInResults)
                            sbRowData.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", EscapeInvalidJavascriptChars(HttpUtility.HtmlEncode(a.Key)), (a.Key.ToLower() == "distance" ? FormatDistance(a.Value, units) : ConvertToLink(EscapeInvalidJavascriptChars(a.Value))));
                        else
                            sbRowData.AppendFormat("<tr><td>{0}</td></tr>", (a.Key.ToLower() == "distance" ? FormatDistance(a.Value, units) : ConvertToLink(EscapeInvalidJavascriptChars(a.Value))));
                    }

                    // The link passes the GUID-suffixed name, the same string used as the marker
                    // id below, with quotes escaped for JavaScript and then attribute-encoded; the
                    // link text shows the original name HTML-encoded.
                    tableRow.Cells.Add(new HtmlTableCell() { InnerHtml = string.Format("<a href=\"javascript:Talbenor.FMN.ShowAddressAndItem('{0}');\">{1}</a>", HttpUtility.HtmlAttributeEncode(item.ItemName.Replace("'", "\\'")), HttpUtility.HtmlEncode(OriginalItemName)) });
                    // Second cell reads the attribute keyed exactly Distance.
                    tableRow.Cells.Add(new HtmlTableCell() { InnerHtml = FormatDistance(item.Attributes["Distance"], units) });

                    // Rows are grouped into one table per overlay name; an overlay's first item
                    // creates its table.
                    if (tables.ContainsKey(item.OverlayName))
                    {
                        tables[item.OverlayName].Rows.Add(tableRow);
                    }
                    else
                    {
                        HtmlTable table = new HtmlTable();

                        if (!string.IsNullOrEmpty(ResultsTableCssClass))
                            table.Attributes.Add("class", ResultsTableCssClass);

                        table.Rows.Add(tableRow);

                        tables.Add(item.OverlayName, table);
                    }

                    sbRowData.Append("</table>");

                    // Must name a key emitted by GetJsonObjects, hence the same
                    // ReplaceInvalidChars mapping of the overlay name.
                    string iconName = string.Format("Talbenor.FMN.Icons.{0}", ReplaceInvalidChars(item.OverlayName));

                    // Invariant culture keeps X and Y with a dot decimal point so they read as
                    // JavaScript numbers; the popup HTML and marker id go into single-quoted
                    // strings, and the marker joins group FMN.
                    sb.AppendFormat(CultureInfo.InvariantCulture.NumberFormat, "Talbenor.addMarker({0},{1},{2},'{3}', '{4}', 'FMN');", item.X, item.Y, iconName, sbRowData.ToString(), item.ItemName.Replace("'", "\\'"));
                }
            }
            else
            {
                // Not-found message shown with class nothingfound.
                Label label = new Label();
                label.CssClass = "nothingfound";
                label.Text = NoItemsFoundText;
                searchResultsContainer.Controls.Add(label);
            }

            // Each overlay table gets an h3 heading, whose InnerText encodes the name, and a
            // trailing hr.
            foreach (var table in tables)
            {
                if (table.Value.Rows.Count > 0)
                {
                    //Render overlay name
                    HtmlGenericControl overlayNameH3 = new HtmlGenericControl("h3") { InnerText = table.Key };
                    searchResultsContainer.Controls.Add(overlayNameH3);
                    
                    //render results
                    searchResultsContainer.Controls.Add(table.Value);

                    //add a bottom line
                    HtmlGenericControl hr = new HtmlGenericControl("hr");
                    searchResultsContainer.Controls.Add(hr);
                }
            }

            // The container is written first, then any marker script after it.
            searchResultsContainer.RenderControl(writer);

            //Render JS to show icons
            if (sb != null && sb.Length > 0)
            {
                writer.WriteLine("<script type=\"text/javascript\" language=\"javascript\" >");
                writer.WriteLine(sb.ToString());
                writer.WriteLine("</script>");
            }
        }

        /// <summary>
        /// Input is a distance in metres, parsed with the current culture. For km, under 1000 shows
        /// metres (850 gives 850.00m), otherwise kilometres (2500 gives 2.50km). For m (miles), 800
        /// is 0.497 miles, under 0.55, so it shows 874.89yd; 1609.344 gives 1.00mi. Any other units
        /// returns null.
        /// </summary>
        private string FormatDistance(string distance, string units)
        {
            string result = null;

            double dist = double.Parse(distance);

            switch (units)
            {
                case "km":
                    if (dist < 1000)
                        result = string.Format("{0:0.00}m", dist);
                    else
                        result = string.Format("{0:0.00}km", Math.Round(dist / 1000, 2));
                    break;
                case "m":
                    dist = dist / 1609.344;
                    // 0.55 miles is 968 yards, the switchover point.
                    if (dist < 0.55)
                    {
                        dist *= 1760;
                        result = string.Format("{0:0.00}yd", Math.Round(dist, 2));
                    }
                    else
                        result = string.Format("{0:0.00}mi", Math.Round(dist, 2));
                    break;
                default:
                    break;

            }

            return result;
        }
        #endregion

    #region Public Control Interface

        /// <summary>
        /// Persisted as an inner property of the control markup; stored and returned as set.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public CallBackContent Content
        {
            get { return m_callbackContent; }
            set { m_callbackContent = value; }
        }

        public string OverlayComboCssClass
        {
            get { return m_overlayComboCssClass; }
            set { m_overlayComboCssClass = value; }
        }

        /// <summary>
        /// Class for the span label before the overlay dropdown, applied both at page build and in
        /// the overlay callback.
        /// </summary>
        public string LabelCssClas
        {
            get { return m_labelCssClas; }
            set { m_labelCssClas = value; }
        }

        public string RadioButtonCssClass
        {
            get { return m_radioButtonCssClass; }
            set { m_radioButtonCssClass = value; }
        }

        /// <summary>
        /// Class for the outer overlays div that holds the loading indicator, the dropdown and its
        /// callback.
        /// </summary>
        public string FMNOverlaysContainerCssClass
        {
            get { return m_FMNOverlaysContainerCssClass; }
            set { m_FMNOverlaysContainerCssClass = value; }
        }

        /// <summary>
        /// Applied to the results div even when null, unlike most classes here, which are set only
        /// when non-empty.
        /// </summary>
        public string ResultsContainerCssClass
        {
            get { return m_resultsContainerCssClass; }
            set { m_resultsContainerCssClass = value; }
        }

        /// <summary>
        /// Applied to both radio buttons.
        /// </summary>
        public TextAlign RadioTextAlignment
        {
            get { return m_radioTextAlignment; }
            set { m_radioTextAlignment = value; }
        }

        public string FMNNearestContainerCssClass
        {
            get { return m_fMNNearestContainerCssClass; }
            set { m_fMNNearestContainerCssClass = value; }
        }

        public string FMNWithinContainerCssClass
        {
            get { return m_fMNWithinContainerCssClass; }
            set { m_fMNWithinContainerCssClass = value; }
        }

        /// <summary>
        /// Label for the find nearest/within dropdownlist.
        /// </summary>
        public string OverlayLabelText
        {
            get { return m_overlayLabelText; }
            set { m_overlayLabelText = value; }
        }

        /// <summary>
        /// Text shown while overlays loaded
        /// </summary>
        public string OverlaysLoadingText
        {
            // Shown beside the spinner while the overlay list loads.
            get { return m_overlaysLoadingText; }
            set { m_overlaysLoadingText = value; }
        }

        /// <summary>
        /// Text displayed when a error occurs
        /// </summary>
        public string OverlaysErrorText
        {
            // Rendered by the overlay callback on failure and also given to client script as
            // Talbenor.FMN.Messages.OverlaysErrorText.
            get { return m_overlaysErrorText; }
            set { m_overlaysErrorText = value; }
        }

        public string SearchButtonContainerCssClass
        {
            get { return m_searchButtonContainerCssClass; }
            set { m_searchButtonContainerCssClass = value; }
        }

        /// <summary>
        /// Set directly as the search button's class attribute.
        /// </summary>
        public string SearchButtonCssClass
        {
            get { return m_searchButtonCssClass; }
            set { m_searchButtonCssClass = value; }
        }

        public string ClearButtonCssClass
        {
            get { return m_clearButtonCssClass; }
            set { m_clearButtonCssClass = value; }
        }

        /// <summary>
        /// Class for the radius text box.
        /// </summary>
        public string RadiusCssClass
        {
            get { return m_radiusCssClass; }
            set { m_radiusCssClass = value; }
        }

        /// <summary>
        /// Class for the units dropdown.
        /// </summary>
        public string UnitsCssClass
        {
            get { return m_unitsCssClass; }
            set { m_unitsCssClass = value; }
        }

        public bool ShowPropertyNamesInResults
        {
            get { return m_showPropertyNamesInResults; }
            set { m_showPropertyNamesInResults = value; }
        }

        public string SingleClickEnablerContainerCSSClass
        {
            get { return m_singleClickEnablerContainerCSSClass; }
            set { m_singleClickEnablerContainerCSSClass = value; }
        } 
        #endregion
    }
}
