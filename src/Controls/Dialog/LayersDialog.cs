using System;
using System.Web;
using System.Web.UI;
using System.Text;

using Talbenor.Configuration;


namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// This control provides additional full layer control, providing the user with a UI for layers management.
    /// </summary>
    [ToolboxData("<{0}:LayersDialog runat=server></{0}:LayersDialog>")]
    public class LayersDialog : DialogBase
    {
        /// <summary>
        /// Holds the text to be displayed as a info bubble in the UI.
        /// </summary>
        private string m_moreDataText;

        /// <summary>
        /// Holds the title of the dialog for editing the text of added layers.
        /// </summary>
        private string m_moreLayersDialogTitleText;

        /// <summary>
        /// Holds the translated string contained in the "Ok" button on the dialog when editing the text of a layer/group.
        /// </summary>
        private string m_moreLayersDialogOkText;

        /// <summary>
        /// Holds the translated string of the more more layers dialog help button.
        /// </summary>
        private string m_moreLayersDialogHelpText;

        /// <summary>
        /// Holds a flag indicating whether to show the base layers in the layers tab or not.
        /// </summary>
        private bool m_showBaseLayers;

        /// <summary>
        /// Holds the alt text of the remove layers button.
        /// </summary>
        private string m_removeLayersAltText;

        /// <summary>
        /// Holds a flag indicating whether to show more mapping in the layers dialog.
        /// </summary>
        private bool m_showMoreMapping = true;

        /// <summary>
        /// Initialises a new instance of the LayersDialog class.
        /// </summary>
        public LayersDialog()
            : base("Talbenor.UI.LayersDialog")
        {
        }

        /// <summary>
        /// Gets or sets the remove all layers alt text.
        /// </summary>
        /// <value>The remove layers alt text.</value>
        public string RemoveLayersAltText
        {
            get { return m_removeLayersAltText; }
            set { m_removeLayersAltText = value; }
        }

        /// <summary>
        /// Whether the control is licenced to use.
        /// </summary>
        /// <returns>true/false</returns>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        /// <summary>
        /// Returns the flag which indicates whether to show the base layers in the layers dialog or not.
        /// </summary>
        public bool ShowBaseLayers
        {
            get { return m_showBaseLayers; }
            set { m_showBaseLayers = value; }
        }

        /// <summary>
        /// Returns a flag indicating whether to show additional mappings in the layers dialog or not.
        /// </summary>
        public bool ShowMoreMapping
        {
            get { return m_showMoreMapping; }
            set { m_showMoreMapping = value; }            
        }

        /// <summary>
        /// Gets or sets the more layers dialog help text.
        /// </summary>
        /// <value>The more layers dialog help text.</value>
        public string MoreLayersDialogHelpText
        {
            get { return m_moreLayersDialogHelpText; }
            set { m_moreLayersDialogHelpText = value; }
        }

        /// <summary>
        /// Gets or sets the more layers dialog title text.
        /// </summary>
        /// <value>The more layers dialog title text.</value>
        public string MoreLayersDialogTitleText
        {
            get { return m_moreLayersDialogTitleText; }
            set { m_moreLayersDialogTitleText = value; }
        }

        /// <summary>
        /// Gets or sets the more layers dialog ok text.
        /// </summary>
        /// <value>The more layers dialog ok text.</value>
        public string MoreLayersDialogOkText
        {
            get { return m_moreLayersDialogOkText; }
            set { m_moreLayersDialogOkText = value; }
        }

        /// <summary>
        /// Gets or sets the more data text.
        /// </summary>
        /// <value>The more data text.</value>
        public string MoreDataText
        {
            get { return m_moreDataText; }
            set { m_moreDataText = value; }
        }

        /// <summary>
        /// Gets or sets the meta data dialog title.
        /// </summary>
        /// <value>The meta data dialog title.</value>
        public string MetaDataDialogTitle { get; set; }

        /// <summary>
        /// Gets or sets the select all layers text.
        /// </summary>
        /// <value>The select all layers text.</value>
        public string SelectAllLayersText { get; set; }

        /// <summary>
        /// Gets or sets the select annotation layer text.
        /// </summary>
        /// <value>The select annotation layer text.</value>
        public string SelectAnnotationLayerText { get; set; }

        /// <summary>
        /// Handle the PreRender event of the control.
        /// Register required JavaScript and CSS.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Scripts are emitted only for a visible, licensed control, so a hidden or unlicensed
            // dialog adds nothing to the page.
            if (Visible && IsLicenced())
            {
                // Emit any javascript resources that we need.
                EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");

                // In debug mode each script is emitted separately; otherwise OpenLayers, Proj4js
                // and the minimised bundle stand in for them.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Talbenor.Theme", "Talbenor.Web.UI.Script.GeognoSIS.Theme.js");
                    EmitJavascriptFrom("Talbenor.ThemeComponent", "Talbenor.Web.UI.Script.GeognoSIS.ThemeComponent.js");
                    EmitJavascriptFrom("ThemeLegendUI.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ThemeLegendUI.js");
                    EmitJavascriptFrom("InfoBox.js", "Talbenor.Web.UI.Controls.Resources.InfoBox.js");
                    EmitJavascriptFrom("LayerUI.js", "Talbenor.Web.UI.Controls.Dialog.Resources.LayerUI.js");
                    EmitJavascriptFrom("GroupUI.js", "Talbenor.Web.UI.Controls.Dialog.Resources.GroupUI.js");
                    EmitJavascriptFrom("AdditionalLayersManager.js", "Talbenor.Web.UI.Controls.Resources.AdditionalLayersManager.js");
                    EmitJavascriptFrom("LayersDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.LayersDialog.js");
                }
                else
                {
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                    EmitJavascriptFrom("talbenorOpenLayersPRJ", "Talbenor.Web.UI.Script.proj4js.proj4js-compressed.js");
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
                // The seed is a new GUID on every render, so the browser cannot reuse a cached
                // copy of the additional URLs script, which is built per session.
                string urlsFile = string.Format("JavascriptHandler.axd?seed={0}&param=addtionalurls", Guid.NewGuid().ToString());
                // When RenderJavascriptInclude returns false the include is registered with the
                // page instead, keyed on ControlBase and "urls" so several dialogs on one page add
                // it only once.
                if (!RenderJavascriptInclude("addtionalurls", urlsFile))
                    if (!Page.ClientScript.IsClientScriptIncludeRegistered(typeof(ControlBase), "urls")) Page.ClientScript.RegisterClientScriptInclude(typeof(ControlBase), "urls", urlsFile);
            }
        }

        /// <summary>
        /// Returns a string containing the JSON/JavaScript needed to create the Javascript object representing this Control.
        /// </summary>
        /// <returns>JSON serialised representation of the Control.</returns>
        public override string GetJSObject()
        {
            MapConfiguration mapConfiguration = GetMapConfiguration();
            // we need to add any addition urls that are in the mapConfiguration
            string urlFileContents = "";
            // GetJSObject reads and parses autoLegend but never uses it; only GetConfig passes it
            // to the client.
            bool autoLegend = true;
            string autoLegendAppSetting = Talbenor.Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Layers.Dialog.AutoLegend");
            if (!string.IsNullOrEmpty(autoLegendAppSetting))
            {
                // An AutoLegend value that does not parse as a boolean falls back to true, the
                // same as when the setting is missing.
                if (!bool.TryParse(autoLegendAppSetting, out autoLegend))
                {
                    autoLegend = true;
                }
            }
            // Additional overlays are written out only when ShowMoreMapping is on and at least one
            // is configured; otherwise the script holds only the base object.
            if (this.m_showMoreMapping && mapConfiguration.AdditionalOverlays != null && mapConfiguration.AdditionalOverlays.Length > 0)
            {
                Talbenor.Web.UI.OpenLayers.UrlCollection urlCollection = new Talbenor.Web.UI.OpenLayers.UrlCollection();
                System.Text.StringBuilder overlayFileContentsBuilder = new System.Text.StringBuilder();
                string locationsName = string.Format("{0}_Locations", this.ID);
                for (int i = 0; i < mapConfiguration.AdditionalOverlays.Length; i++)
                {
                    Talbenor.Configuration.Overlay overlay = mapConfiguration.AdditionalOverlays[i];
                    Talbenor.Configuration.Url[] urls = overlay.GetUrls();
                    if (urls != null && urls.Length > 0)
                    {
                        urlCollection.AddRange(urls);
                        // The index passed in is where this overlay's URLs start in the shared
                        // collection. For example, if two URLs are already there and this overlay
                        // adds three, Count is 5 and the start index is 2.
                        overlayFileContentsBuilder.AppendFormat("{0}\r\n", overlay.RenderAdditionalOverlayJS(urlCollection.Count - urls.Length, locationsName));
                    }
                    else
                        overlayFileContentsBuilder.AppendFormat("{0}\r\n", overlay.RenderAdditionalOverlayJS(urlCollection.Count - 1, locationsName));
                }
                urlFileContents = overlayFileContentsBuilder.ToString();
                // The session value is what the JavascriptHandler.axd include registered in
                // OnPreRender serves, so it has to be set before that request is made.
                Context.Session["addtionalurls"] = urlCollection.ToJSON(locationsName);
            }
            return string.Format("{0}\r\n{1}", urlFileContents, base.GetJSObject());
        }

        /// <summary>
        /// Get the configuration of the Control that can be used when the Control is being dynamically instantiated.
        /// </summary>
        /// <returns>String with one or more property:value pairs to initialise the Control.</returns>
        public override string GetConfig()
        {
            string config = base.GetConfig();

            // Get the map configuration.
            MapConfiguration mapConfiguration = GetMapConfiguration();

            // Get the list of groups within the map.
            string groupsConfig = "";
            if (mapConfiguration.Overlays != null && mapConfiguration.Overlays.Length > 0)
            {
                StringBuilder groupsConfigStringBuilder = new StringBuilder();
                for (int i = 0; i < mapConfiguration.Overlays.Length; i++)
                {
                    // Pass groups to client side.
                    Talbenor.Configuration.Overlay overlay = mapConfiguration.Overlays[i];
                    // Only groups and WMS-from-capabilities overlays are sent to the client as
                    // groups; other overlay types are skipped.
                    if (overlay is Talbenor.Configuration.Group || overlay is Talbenor.Configuration.WMSFromCapabilities)
                    {
                        // When one group fails to build its config, the error is logged and that
                        // group is left out, so the rest of the dialog still renders.
                        try
                        {
                            groupsConfigStringBuilder.AppendFormat("{0},", overlay.GetSimpleLayerConfig(MapId));
                        }
                        catch (Exception e)
                        {
                            Talbenor.Util.ErrorReporter.WriteError("Layers dialog GetJSObject", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                        }
                    }
                }
                // The trailing comma is removed so the client gets a valid array.
                if (groupsConfigStringBuilder.Length > 0)
                {
                    // Remove trailing ','
                    if (groupsConfigStringBuilder[groupsConfigStringBuilder.Length - 1] == ',')
                        groupsConfigStringBuilder.Remove(groupsConfigStringBuilder.Length - 1, 1);
                }
                // The groups key is left out when no group produced config, not sent as an empty
                // array.
                if (groupsConfigStringBuilder.Length > 0)
                    groupsConfig = string.Format(",groups:[{0}]", groupsConfigStringBuilder.ToString());
            }

            // need to get the additional layers, and pass to the client side.
            string additionalLayersUrls = "";
            bool autoLegend = true;
            string autoLegendAppSetting = Talbenor.Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Layers.Dialog.AutoLegend");
            if (!string.IsNullOrEmpty(autoLegendAppSetting))
            {
                if (!bool.TryParse(autoLegendAppSetting, out autoLegend))
                {
                    autoLegend = true;
                }
            }
            // These are the same conditions as in GetJSObject, so the variable names listed here
            // match the overlay scripts emitted there.
            if (this.m_showMoreMapping && mapConfiguration.AdditionalOverlays != null && mapConfiguration.AdditionalOverlays.Length > 0)
            {
                Talbenor.Web.UI.OpenLayers.UrlCollection urlCollection = new Talbenor.Web.UI.OpenLayers.UrlCollection();
                System.Text.StringBuilder additionalLayersStringBuilder = new System.Text.StringBuilder();
                string locationsName = string.Format("{0}_Locations", this.ID);
                for (int i = 0; i < mapConfiguration.AdditionalOverlays.Length; i++)
                {
                    Talbenor.Configuration.Overlay overlay = mapConfiguration.AdditionalOverlays[i];
                    // Only the script variable names go into the config; the overlay objects
                    // themselves are defined by the script from GetJSObject.
                    additionalLayersStringBuilder.AppendFormat("{0},", overlay.GetJavaScriptVariableName());
                }
                // The array is known to be non-empty here, so the last-character check cannot
                // index out of range.
                if (additionalLayersStringBuilder[additionalLayersStringBuilder.Length - 1] == ',')
                {
                    additionalLayersStringBuilder.Remove(additionalLayersStringBuilder.Length - 1, 1);
                }
                additionalLayersUrls = additionalLayersStringBuilder.ToString();                
            }
            // Unlike the other labels, SelectAnnotationLayerText and AnnotationLayerEnabled are
            // placed inside hand-written quotes without GetJsonString; the label text is encoded for JavaScript.
            return string.Format("{0},moreDataText:{1}, additionalLayers:{2}{3}, additionalLayersDialogTitleText:{4}, additionalLayersDialogOkText:{5}, additionalLayersHelpText:{6}, autoLegend:{7}, showBaseLayers:{8}, removeLayerAltText:{9}, metaDataDialogTitle:{10}, selectAllLayersText:{11}, selectAnnotationLayerText:'{12}', annotationLayerEnabled:'{13}'",
                   config,
                   GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(m_moreDataText)),
                   GetJsonArray(additionalLayersUrls),
                   groupsConfig,
                   GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(m_moreLayersDialogTitleText)),
                   GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(m_moreLayersDialogOkText)),
                   GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(m_moreLayersDialogHelpText)),
                   autoLegend.ToString().ToLower(),
                   m_showBaseLayers.ToString().ToLower(),
                   GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(m_removeLayersAltText)),
                   GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(MetaDataDialogTitle)),
                   GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(SelectAllLayersText)),
                   HttpUtility.JavaScriptStringEncode(SelectAnnotationLayerText),
                   mapConfiguration.AnnotationLayerEnabled);
        }
    }
}
