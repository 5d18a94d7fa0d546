/*
 * Provides a server control that shows property details for a point the user picks on an
 * associated map. CreateChildControls builds on the base layout by adding a client setup script, a
 * results div, a CallBack control, hidden inputs and a single-click handler on the map. A map
 * click on the client is expected to send an ABOUTPROPERTY callback with an easting and northing.
 * AMPCallback_Callback parses those numbers, queries the connector from GetFMNConnector and passes
 * the returned items to RenderResults. RenderResults writes one heading and table per overlay
 * straight into the callback output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;

using Talbenor.Web.UI.OpenLayers;
using System.Globalization;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;

[assembly: System.Security.SecurityRules(System.Security.SecurityRuleSet.Level1)]
namespace Talbenor.Web.UI.FindMyNearest
{
    /// <summary>
    /// Server control for displaying features identified from a supplied easting and northing
    /// And for allowing the user to interact with an OpenLayers map to select an easting and
    /// northing via a <see cref="CompassAboutBase.AssociatedMapID"/> property
    /// </summary>
    [ToolboxData("<{0}:AboutPropertyControl runat=server></{0}:AboutPropertyControl>")]
    [System.ComponentModel.ToolboxItem(true)]
    public class AboutPropertyControl : CompassAboutBase, INamingContainer
    {
        #region Private variables

        /// <summary>
        /// Created in CreateChildControls. Its Callback event runs AMPCallback_Callback, and
        /// whatever that handler writes to e.Output is the callback's response.
        /// </summary>
        private CallBack ampCallback;

        
        private string m_ampClass;
        private string m_aboutPropertyHeadingText;

        #endregion

        #region Public Properties


        public string AMPClass
        {
            get { return m_ampClass; }
            set { m_ampClass = value; }

        }

        public string AboutPropertyHeadingText
        {
            get { return m_aboutPropertyHeadingText; }
            set { m_aboutPropertyHeadingText = value; }

        }




        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AboutPropertyControl(): base("AMP")
        { 
        }




        #endregion
                   
        #region Protected Overrides

        /// <summary>
        /// The base OnPreRender runs first, so the shared scripts and the Talbenor.Templates global
        /// are emitted before this control's own script.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Visible && IsLicenced())
            {
                // A debugging-enabled site gets the full AMP.js. Any other site gets AMPMini.js
                // under the same "AMP" key.
                if ( HttpContext.Current.IsDebuggingEnabled )
                    EmitJavascriptFrom("AMP", "Talbenor.Web.UI.FindMyNearest.Resources.AMP.js" );
                else
                    EmitJavascriptFrom("AMP", "Talbenor.Web.UI.FindMyNearest.Resources.AMPMini.js");
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

        }

        /// <summary>
        /// Builds the inline script that sets up the client-side Talbenor.AMP settings. Text values
        /// are put into single-quoted literals as they are, so a quote in them ends the literal.
        /// </summary>
        private string GetJsonObjects()
        {
            StringBuilder sb = new StringBuilder("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n");

            sb.AppendFormat("Talbenor.AMP.Styles = {{ LoadingPanelCssClass:'{0}' }};\r\n", LoadingPanelCssClass);
            sb.AppendFormat("Talbenor.AMP.Messages = {{ NoItemsFoundText:'{0}', ErrorText:'{1}' }};\r\n", EscapeInvalidJavascriptChars(NoItemsFoundText), EscapeInvalidJavascriptChars(ErrorText));
            sb.Append("Talbenor.AMP.Binder = new Talbenor.Binder( { templates: Talbenor.Templates['amp'] } );\r\n");

            sb.AppendFormat("Talbenor.AMP.clientSideUserSelectedLocation={0};\r\n", GetJsonFunction(ClientSideUserSelectedLocation));
            sb.AppendFormat("Talbenor.AMP.userSelectedLocationMarkerText={0};\r\n", GetJsonString(UserSelectedLocationMarkerText));
            // 'AMP_singleClick' must equal the OLSingleClick ID registered on the map in
            // CreateChildControls. It must also equal the '{prefix}_singleClick' id that the base
            // change-location link passes to EnableClick, which is AMP_singleClick with prefix
            // "AMP".
            sb.AppendFormat("Talbenor.AMP.controlId='AMP_singleClick';\r\n", this.ID);
            sb.Append("\r\n//]]></script>");

            return sb.ToString();


        }

        protected override void CreateChildControls()
        {
            // This check takes an explicit feature and version, unlike the no-argument check in
            // OnPreRender. If it fails, no markup, callback or map hook is created.
            if (IsLicenced("GeognoSIS|Webmap", "9.0") && this.Visible)
            {
                // Must run first, because the base creates ControlsContainer and the steps below
                // add to it.
                base.CreateChildControls();


                // The setup script sits inside ControlsContainer, ahead of the results div.
                Literal jsonLiteral = new Literal() { Text = this.GetJsonObjects() };
                this.ControlsContainer.Controls.Add(jsonLiteral);

                
                // The ID matches the div that RenderResults writes back for each callback.
                HtmlGenericControl resultsContainer = new HtmlGenericControl("div");
                resultsContainer.ID = "AMPResultsContainer";
                this.ControlsContainer.Controls.Add(resultsContainer);
                
                this.ampCallback = new ComponentArt.Web.UI.CallBack();
                this.ampCallback.ID = "AMPCallback";
                // The CallBack's prefix is replaced only when CallbackPrefix is set. Otherwise the
                // CallBack keeps its own default.
                if (!String.IsNullOrEmpty(CallbackPrefix))
                    this.ampCallback.CallbackPrefix = CallbackPrefix;
                this.ControlsContainer.Controls.Add(this.ampCallback);

                // LoadingImageHeight and LoadingImageWidth fall back to 16 when unset, so .Value
                // here does not throw. The loading text is escaped, while the CSS class and image
                // URL are inserted as they are.
                this.ampCallback.LoadingPanelClientTemplate = new ClientTemplate()
                {                
                    Text = String.Format(
                        "<div id=\"AMPSearchingDiv\" class=\"{0}\">{1}&nbsp;<img class=\"spinner\" height=\"{2}\" alt=\"{1}\" src=\"{3}\" width=\"{4}\" \\/><\\/div>",
                    this.LoadingPanelCssClass, EscapeInvalidJavascriptChars(this.LoadingText), this.LoadingImageHeight.Value, this.LoadingImage, this.LoadingImageWidth.Value)
                };

                this.ampCallback.Callback += new CallBack.CallbackEventHandler(AMPCallback_Callback); 

                // These hidden inputs go into this.Controls, outside ControlsContainer. As raw
                // HTML their ids are exactly AMPPreifx, AMPSingleClick and AMPContainerClasses.
                // With CssClass "box" and NoCoordinatesContainerCssClass "nocoords", the last
                // value is "box:nocoords".
                this.Controls.Add(new Literal() { Text = String.Format("<input type=\"hidden\" id=\"AMPPreifx\" value=\"{0}\" />", this.GetControlPrefix()) });
                this.Controls.Add(new Literal() { Text = String.Format("<input type=\"hidden\" id=\"AMPSingleClick\" value=\"{0}_singleClick\" />", this.ID) });
                this.Controls.Add(new Literal() { Text = String.Format("<input type=\"hidden\" id=\"AMPContainerClasses\" value=\"{0}:{1}\" />", this.CssClass, this.NoCoordinatesContainerCssClass) });

                


                // The map is searched for by AssociatedMapID across the page's controls. If
                // nothing is found, or the control found is not a Map, no single-click handler is
                // registered.
                Map m = this.ReallyFindControl(this.Page.Controls, this.AssociatedMapID) as Map;

                if (m != null)
                {
                    // The click handler calls Talbenor.AMP.MapClicked with Talbenor.AMP as its
                    // context, by way of createDelegate.
                    OLSingleClick click = new OLSingleClick();
                    click.ID = "AMP_singleClick";
                    click.OnClientClick = "Talbenor.Util.createDelegate(Talbenor.AMP,Talbenor.AMP.MapClicked)";
                    click.Options = "stopSingle:true";
                    m.OLControls.Add(click);
                }
            }
        }
        #endregion



        #region Event Hooks

        /// <summary>
        /// Only the "ABOUTPROPERTY" command is handled. Any other value in Parameters[0] leaves the
        /// callback output empty.
        /// </summary>
        protected void AMPCallback_Callback(object sender, CallBackEventArgs e)
        {
            switch (e.Parameters[0])
            {
                   
                case "ABOUTPROPERTY":
                    // Invariant culture makes "512345.5" parse with a dot as the decimal separator
                    // whatever the server culture is. These parses sit before the try, so a bad
                    // number is not turned into ErrorText here.
                    double eas = double.Parse(e.Parameters[1], CultureInfo.InvariantCulture.NumberFormat);
                    double nor = double.Parse(e.Parameters[2], CultureInfo.InvariantCulture.NumberFormat);
                    try
                    {
                        // GetFMNConnector returns null when no connector is configured. The call
                        // on the next line then throws, and the catch below handles it like any
                        // other failure.
                        FMNInterface conn = this.GetFMNConnector();
                        AMPData[] items = conn.AboutPropertyXY(eas, nor);
                        this.RenderResults(items, e.Output);
                    }
                    catch (Exception ex)
                    {
                        // The user sees ErrorText, while the log entry records the easting,
                        // northing and exception.
                        RenderMessage(ErrorText, e.Output);
                        ErrorReporter.WriteError(String.Format("AMPCallback easting {0} northing {1}", eas, nor), ex, Utilities.GetErrorLogFolder());
                    }
                    break;


            }

        }

        #endregion

        /// <summary>
        /// Builds a fresh results div, separate from the one created in CreateChildControls, and
        /// renders it into the callback writer. Items are grouped into one table per OverlayName,
        /// and each item's Attributes array is read as name/value pairs.
        /// </summary>
        private void RenderResults( AMPData[] items, HtmlTextWriter writer )
        {
            Dictionary<string, HtmlTable> tables = new Dictionary<string, HtmlTable>();

            HtmlGenericControl resultsContainer = new HtmlGenericControl("div");
            resultsContainer.ID = "AMPResultsContainer";

            if (items != null && items.Length > 0)
            {
                foreach (AMPData item in items)
                {

                    HtmlTable theTable = null;

                    
                    // Items with the same OverlayName share a table, even when they are not next
                    // to each other in the array.
                    if ( tables.ContainsKey(item.OverlayName) )
                    {
                        theTable = tables[item.OverlayName];
                    }
                    else
                    {
                        theTable = new HtmlTable();

                        if (!String.IsNullOrEmpty(this.ResultsTableCssClass))
                            theTable.Attributes.Add("class", this.ResultsTableCssClass);
                        tables.Add(item.OverlayName, theTable);
                    }


                    if (item.Attributes != null && item.Attributes.Length > 0)
                    {
                        
                        // The loop steps two at a time over name/value pairs. For Attributes
                        // ["Ward","North","Note"], index 0 handles the pair ("Ward","North"), and
                        // index 2 finds "Note" with no partner and takes the trailing branch.
                        for (int attrIndex = 0; attrIndex < item.Attributes.Length; attrIndex += 2)
                        {

                            HtmlTableRow theRow = new HtmlTableRow();

                            if (attrIndex + 1 < item.Attributes.Length)
                            {
                                string convertedUrl = ConvertToLink(item.Attributes[attrIndex + 1], item.Attributes[attrIndex]);
                                // ConvertToLink receives the value and then the name. A result
                                // equal to the name counts as "no link". In that case the name
                                // gets its own row and, if the value is non-empty, the value gets
                                // a second row. Any other result is inserted as HTML in a single
                                // cell.
                                if (convertedUrl == item.Attributes[attrIndex])
                                {
                                    theRow.Cells.Add(new HtmlTableCell() { InnerText = item.Attributes[attrIndex] });
                                    if ( !string.IsNullOrEmpty(item.Attributes[attrIndex + 1]))
				                    {
					                    theTable.Rows.Add(theRow);
                                        theRow = new HtmlTableRow();
                                        theRow.Cells.Add(new HtmlTableCell() { InnerText = item.Attributes[attrIndex + 1] });
				                    }
                                }
                                else
                                {
                                    theRow.Cells.Add(new HtmlTableCell() { InnerHtml = convertedUrl });
                                }
                            }
                            else
                            {
                                // An element with no partner becomes a one-cell row. An empty one
                                // still adds a row with no cells, through the Rows.Add below.
                                if (!string.IsNullOrEmpty(item.Attributes[attrIndex]))
                                    theRow.Cells.Add(new HtmlTableCell() { InnerText = item.Attributes[attrIndex] });
                            }
                            theTable.Rows.Add(theRow);
                        }
                    }
                }
            }
            else
            {
                // This message is shown only when the array is null or empty. Items whose
                // attribute lists are all empty instead produce tables with no rows, which the
                // loop below skips, so the output is an empty div.
                Label nothingMsg = new Label();
                nothingMsg.CssClass = "nothingfound";
                nothingMsg.Text = this.NoItemsFoundText;
                resultsContainer.Controls.Add(nothingMsg);
            }

            foreach (KeyValuePair<string, HtmlTable> theTable in tables)
            {
                // Each overlay with at least one row is written as an h3 heading, then its table,
                // then an hr.
                if (theTable.Value.Rows.Count > 0)
                {
                    HtmlGenericControl overlayHeading = new HtmlGenericControl("h3") { InnerText = theTable.Key };
                    resultsContainer.Controls.Add(overlayHeading);
                    resultsContainer.Controls.Add(theTable.Value);
                    HtmlGenericControl overlyHr = new HtmlGenericControl("hr");
                    resultsContainer.Controls.Add(overlyHr);
                }
            }


            
            // Rendered directly into the callback response, not added to the page's control tree.
            resultsContainer.RenderControl(writer);
  
            
        }

      
    }
}
