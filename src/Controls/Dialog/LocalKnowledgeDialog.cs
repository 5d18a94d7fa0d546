using System;
using System.Web;
using System.Web.UI;
using System.Diagnostics;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// This control provides a dialog displaying the local knowledge configured for the map.
    /// </summary>
    [ToolboxData("<{0}:LocalKnowledgeDialog runat=server></{0}:LocalKnowledgeDialog>")]
    public class LocalKnowledgeDialog : DialogBase
    {
        /// <summary>
        /// Holds the URL of web service which search for the locations.
        /// </summary>
        private string m_serviceUrl;

        /// <summary>
        /// Holds the text to show when searching for locations.
        /// </summary>
        private string m_searchingText;

        /// <summary>
        /// Holds the HTML to be displayed when an error occurs.
        /// </summary>
        private string m_errorText;

        /// <summary>
        /// Holds the text offering to search again.
        /// </summary>
        private string m_searchAgainText;

        private string m_homeLocationButtonText;

        private string m_homeLocationName;


        /// <summary>
        /// Gets or sets the home location name.
        /// </summary>
        /// <value>The home location name.</value>
        public string HomeLocationName
        {
            get { return m_homeLocationName; }
            set { m_homeLocationName = value; }
        }

        /// <summary>
        /// Gets or sets the home location button text.
        /// </summary>
        /// <value>The home location button text.</value>
        public string HomeLocationButtonText
        {
            get { return m_homeLocationButtonText; }
            set { m_homeLocationButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the search again text.
        /// </summary>
        /// <value>The search again text.</value>
        public string SearchAgainText
        {
            get { return m_searchAgainText; }
            set { m_searchAgainText = value; }
        }

        /// <summary>
        /// Gets or sets the HTML to be displayed when an error occurs.
        /// </summary>
        /// <value>The text to use when an error occurs.</value>
        public string ErrorText
        {
            get { return m_errorText; }
            set { m_errorText = value; }
        }

        /// <summary> The text to use when there is no associated Local Knowledge. </summary>
        public string NoLocalKnowledgeText { get; set; }

        /// <summary>
        /// Gets or sets the URL of web service which returns local knowledge.
        /// </summary>
        /// <value>The web service URL.</value>
        public string ServiceUrl
        {
            get { return m_serviceUrl; }
            set { m_serviceUrl = value; }
        }

        /// <summary>
        /// Gets or sets the text to show when searching for locations.
        /// </summary>
        /// <value>The searching text.</value>
        public string SearchingText
        {
            get { return m_searchingText; }
            set { m_searchingText = value; }
        }

        /// <summary> The text to show while layers are being loaded. </summary>
        public string GettingLayersText { get; set; }

        /// <summary>
        /// Initialises a new instance of the LocalKnowledgeDialog class.
        /// </summary>
        public LocalKnowledgeDialog()
            : base("Talbenor.UI.LocalKnowledgeDialog")
        {
            // This is the default service URL; a ServiceUrl set from markup replaces it.
            this.m_serviceUrl = "localknowledge.asmx";
        }

        /// <summary>
        /// Handle the PreRender event of the control.
        /// Register required JavaScript and CSS.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Visible && IsLicenced())
            {
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
                    EmitJavascriptFrom("Templates.Binder.js", "Talbenor.Web.UI.Controls.Templates.Resources.Templates.Binder.js");

                    EmitJavascriptFrom("Bookmark.js", "Talbenor.Web.UI.Controls.Resources.Bookmark.js");
                    EmitJavascriptFrom("BookmarkManager.js", "Talbenor.Web.UI.Controls.Resources.BookmarkManager.js");
                    EmitJavascriptFrom("LocalKnowledgeDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.LocalKnowledgeDialog.js");
                }
            }
        }

        /// <summary>
        /// Returns a string containing the JSON/JavaScript needed to create the Javascript object representing this Control.
        /// </summary>
        /// <returns>JSON serialised representation of the Control.</returns>
        public override string GetJSObject()
        {
            return base.GetJSObject();
        }

        /// <summary>
        /// Get the configuration of the Control that can be used when the Control is being dynamically instantiated.
        /// </summary>
        /// <returns>String with one or more property:value pairs to initialise the Control.</returns>
        public override string GetConfig()
        {
            // Get the base config.
            string config = base.GetConfig();

            // Get the map configuration.
            MapConfiguration mapConfiguration = GetMapConfiguration();

            // These are JavaScript null literals, sent as they are when the map has no local
            // knowledge configured.
            string icons = "null";
            string templates = "null";
            string dbSearches = "null";

            // Check if we have Local Knowledge configured
            if (mapConfiguration.LocalKnowledgeID.HasValue)
            {
                Stopwatch timer = null;
                // The timer is created only when tracing is on; the later Stop call has the same
                // check, so the timer is never null when it is stopped.
                if (Context.Trace.IsEnabled)
                    timer = Stopwatch.StartNew();

                // Get the local knowledge configuration
                LocalKnowledge localKnowledge = Talbenor.Configuration.ConfigurationManager.GetLocalKnowledgeConfiguration(mapConfiguration.LocalKnowledgeID.Value);

                if (Context.Trace.IsEnabled)
                {
                    timer.Stop();
                    Context.Trace.Write(ID, string.Format("Local Knowledge GetConfig - get config from db took {0} ms", timer.ElapsedMilliseconds));
                }

                // Check if we have icons
                if (localKnowledge.hasIcons())
                {
                    // The image JSON is wrapped in braces to make an object literal. It is passed
                    // through GetJsonFunction so it is not quoted as a string.
                    icons = string.Format("{{ {0} }}", localKnowledge.GetImageJSON());
                }

                // Get the Local Knowledge templates
                templates = localKnowledge.GetTemplateJSON();

                // Get the db searches
                dbSearches = localKnowledge.GetDBSearchJSON();
            }

            // The templates value is placed straight into the Talbenor.Binder constructor as a
            // literal, so it must be valid JavaScript or null.
            return string.Format("{0},serviceUrl:{1}, searchingText:{2}, icons:{3}, {4},binder: new Talbenor.Binder( {{ templates: {5} }} ), searchAgainText:{6}, homeLocationText:{7}, homeLocationName:{8}, localKnowledgeID:{9}, dbSearches:{10}, gettingLayersText:{11}",
                   config,
                   GetJsonString(m_serviceUrl),
                   GetJsonString(m_searchingText),
                   GetJsonFunction(icons), // note - don't use GetJsonString here as its a literal object.
                   GetMessages(),
                   templates,
                   GetJsonString(EscapeInvalidJavascriptChars(m_searchAgainText)),
                   GetJsonString(EscapeInvalidJavascriptChars(m_homeLocationButtonText)),
                   GetJsonString(EscapeInvalidJavascriptChars(m_homeLocationName)),
                   !mapConfiguration.LocalKnowledgeID.HasValue ? "null" : mapConfiguration.LocalKnowledgeID.ToString(),
                   dbSearches,
                   GetJsonString(EscapeInvalidJavascriptChars(GettingLayersText)));
       }

        /// <summary>
        /// Builds a JSON object containing the messages/string to using in the dialog.
        /// </summary>
        /// <returns>A JSON object containing the Local Knowledge HTML messages.</returns>
        protected string GetMessages()
        {
            return string.Format("messages:{{ error:{0}, noLocalKnowledge:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(m_errorText)), GetJsonString(EscapeInvalidJavascriptChars(NoLocalKnowledgeText)));
        }
    }
}
