using Talbenor.Configuration;
using System;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.OpenLayers
{
    /// <summary>
    /// The Place Point Button is a subclass of <see cref="Talbenor.Web.UI.Controls.Button.Button"/>
    /// and is a type of <see cref="Talbenor.Web.UI.Controls.OpenLayers.NavigationTool"/>.
    /// </summary>
    [ToolboxData("<{0}:PlacePoint runat=server></{0}:PlacePoint>")]
    public class PlacePointButton : Talbenor.Web.UI.Controls.Button.Button
    {
        private ImageInfo m_imageInfo;
        private string m_IconId;
        private string m_markerPlacedHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlacePointButton"/> class.
        /// </summary>
        public PlacePointButton()
            : base("Talbenor.UI.OpenLayers.PlacePointButton")
        {
        }


        /// <summary>
        /// Gets or sets the name of a JavaScript function to be called when a point is placed on the map by the
        /// place point button.
        /// </summary>
        /// <value>Name of a JavaScript function.</value>
        /// <remarks>This must be the name of a function that takes no parameters and returns null e.g.
        /// "openSearch" will produce var button.onmarkerPlaced = function() {openSearch(); }.</remarks>
        public string MarkerPlacedHandler
        {
            get { return m_markerPlacedHandler; }
            set { m_markerPlacedHandler = value; }
        }

        /// <summary>
        /// Gets the icon details.
        /// </summary>
        public ImageInfo ImageInfo
        {
            get
            {
                return m_imageInfo;
            }
        }

        /// <summary>
        /// Gets or sets the icon id.
        /// </summary>
        /// <value>The icon id.</value>
        public string IconId
        {
            get { return m_IconId; }
            set { m_IconId = value;  }
        }

        /// <summary>
        /// The icon lookup runs once here, so IconId must already be set, for example from markup,
        /// by OnLoad; later changes do not update ImageInfo.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var iconInfos = ConfigurationManager.GetIcons();

            // With no configured icons the field is left null.
            if (iconInfos.Length > 0)
            {
                // Array.Find returns null when no icon's ImageName equals IconId, so ImageInfo
                // stays null and GetConfig writes icon:null.
                m_imageInfo = Array.Find(iconInfos, imgInfo => imgInfo.ImageName == IconId);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Visible && this.IsLicenced())
            {
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    // Debug mode emits the two source scripts in this order; otherwise the single
                    // minimised script below is emitted instead.
                    EmitJavascriptFrom("OLSingleClick.js", "Talbenor.Web.UI.Script.OLSingleClick.js");
                    EmitJavascriptFrom("PlacePointButton.js", "Talbenor.Web.UI.Controls.OpenLayers.Resources.PlacePointButton.js");
                }
                else
                {
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            

            if (Visible && this.IsLicenced())
            {
                // {0} is the server ID, not ClientID, so the container, label and checkbox ids are
                // the ID exactly as written.
                writer.Write("<div id=\"{0}_container\" class=\"{1}\">" +
                             "<label for=\"{0}\" ></label>" +
                             "<input name=\"{0}\" id=\"{0}\" type=\"checkbox\" />" +
                             "</div>", ID, CssClass);
                
            }

        }
        
        protected override string GetConfig()
        {
            var onMarkerPlaced = "null";
            // Without a handler, event stays the literal null; doubled braces below are literal
            // braces around GetJsonFunction's output.
            if (!String.IsNullOrEmpty(m_markerPlacedHandler))
            {
                onMarkerPlaced = String.Format("{{ 'pointPlaced': {{ handler:{0}, scope:null }} }} ",
                    GetJsonFunction(m_markerPlacedHandler));
            }

            // Result reads "<base config>, icon:<json or null>,event:<object or null>".
            return String.Format("{0}, icon:{1},event:{2}", base.GetConfig(), (ImageInfo == null ? "null" : ImageInfo.ToJSON()), onMarkerPlaced);
        }
    }
}
