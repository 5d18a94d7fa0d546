/*
 * Shows a map's name after a prefix, with a link that opens that map in a new window, and passes
 * the target page and prefix texts to client script. CreateChildControls builds a prefix span, a
 * name span filled from MapName, and an anchor. Render wraps them in a div only when the control
 * is visible and IsLicenced returns true. The target page falls back to Map.aspx both in the link
 * and in GetConfig, so the two agree when TargetPage is unset.
 */
namespace Talbenor.Web.UI.Controls.Admin
{    
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    /// <summary>
    /// The MapNameControl
    /// </summary>
    [ToolboxData("<{0}:MapNameControl runat=server></{0}:MapName>")]
    public sealed class MapNameControl : AdminControlBase, INamingContainer
    {
        string m_prefixText;
        string m_defaultPrefixText;
        string m_goToMapLink;
        string m_targetPage;

        /// <summary>
        /// Gets or sets the prefix text.
        /// </summary>
        /// <value>The prefix text.</value>
        public string PrefixText
        {
            get
            {
                return m_prefixText;
            }
            set
            {
                m_prefixText = value;
            }
        }

        /// <summary>
        /// Gets or sets the default prefix text.
        /// </summary>
        /// <value>The default prefix text.</value>
        public string DefaultPrefixText
        {
            get
            {
                return m_defaultPrefixText;
            }
            set
            {
                m_defaultPrefixText = value;
            }
        }

        public string GoToMapLinkText
        {
            get
            {
                return m_goToMapLink;
            }
            set
            {
                m_goToMapLink = value;
            }
        }

        /// <summary>
        /// Renders the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Only display if we have permissions and have been made visible
            bool visible = Visible && IsLicenced();

            // When the control is hidden or unlicensed, nothing is written at all, not even the
            // wrapper div, so the page contains no element with this ID.
            if (visible)
            {
                // The div's id is the plain ID, while GetConfig sends ClientID as controlPrefix.
                // The two differ when the control sits inside another naming container.
                writer.WriteLine("<div id=\"{0}\" class=\"{1}\" >", ID, CssClass);

                RenderChildren(writer);

                writer.WriteLine("</div>");
            }
        }

        protected override void CreateChildControls()
        {
                                    
            HtmlGenericControl namePrefix = new HtmlGenericControl("span")
                                                {
                                                    ID="namePrefix"
                                                };

            namePrefix.Attributes.Add("class", "namePrefix");
            // The default prefix is assigned as InnerHtml, so any markup in it is rendered.
            // PrefixText is not rendered here and reaches the client only through GetConfig.
            namePrefix.InnerHtml = m_defaultPrefixText;
            Controls.Add(namePrefix);

            HtmlGenericControl nameControl = new HtmlGenericControl("span")
                                                {
                                                    ID="mapName"
                                                };

            nameControl.Attributes.Add("class", "mapName");
            // InnerText HTML-encodes the map name, unlike the prefix above.
            nameControl.InnerText = MapName;

            Controls.Add(nameControl);

            HtmlAnchor linkControl = new HtmlAnchor()
                                         {
                                             ID="mapLink"
                                         };

            linkControl.InnerHtml = GetTextFromResources(m_goToMapLink, "LayersAdmin_GoToMapLink_Text", "go to map");


            // MapName is URL-escaped and a null name becomes an empty value. For example, a map
            // named Roads & Rivers with no TargetPage gives Map.aspx?MapName=Roads%20%26%20Rivers.
            linkControl.HRef = string.Format(@"{0}?MapName={1}", (string.IsNullOrEmpty(m_targetPage) ? "Map.aspx" : m_targetPage), Uri.EscapeDataString(MapName ?? string.Empty));


            linkControl.Target = "_blank";
            linkControl.Attributes.Add("class", "mapLink");
            Controls.Add(linkControl);

            HtmlGenericControl clr = new HtmlGenericControl("div");
            clr.Attributes.Add("class", "spacer");
            Controls.Add(clr);
        }

        public MapNameControl()
        {
            ControlClass = "Talbenor.UI.Admin.MapNameControl";

            ControlScriptCollection.Add("MapNameControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.MapNameControl.js");
        }

        public override string GetConfig()
        {

            // DefaultText and prefixText go through GetJsonString, while the ID, client ID and
            // target page are placed inside single quotes as they are.
            return string.Format("id:'{0}'," +
                                 "controlPrefix: '{1}', " +
                                 "targetPage: '{2}', " +
                                 "defaultText: {3}, " +
                                 "prefixText:{4}",
                                 ID,
                                 ClientID,
                                 (string.IsNullOrEmpty(m_targetPage) ? "Map.aspx": m_targetPage),
                                 Common.Util.Utilities.GetJsonString(m_defaultPrefixText),
                                 Common.Util.Utilities.GetJsonString(m_prefixText));
        }

        public string TargetPage
        {
            get
            {
                return m_targetPage;
            }
            set
            {
                m_targetPage = value;
            }
        }
    }
}
