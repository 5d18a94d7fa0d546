/*
 * Defines an OpenLayers geolocation button that renders its own placeholder markup and passes
 * geolocation settings to the client class named in its constructor. GetConfig extends the base
 * button configuration with flags, messages and the resolution from the configuration of the map
 * named by MapId. When ShowLocation is on, it also adds the JSON of a configured icon. OnPreRender
 * only emits the debug script, and Render writes two div elements when the control is visible and
 * licensed.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;

using Talbenor.Web.UI.Common.Util;
using Talbenor.Configuration;

namespace Talbenor.Web.UI.Controls.OpenLayers
{
	/// <summary>
	/// Defines the a OpenLayers GeoLocateButton control
	/// </summary>
	/// 
	[ToolboxData("<{0}:GeoLocateButton runat=server></{0}:GeoLocateButton>")]
	public class GeoLocateButton : Talbenor.Web.UI.Controls.Button.Button
    {
        #region Private Fields
        private string m_locationUncapableMessage;
        private string m_locationFailedMessage;
        private string m_geolocationOptions;
        private string m_errorDialogTitle;
        private bool m_autoActivate;
        private bool m_bind;
        private bool m_watch;
        #endregion

        #region Public Properties
        public bool Watch
        {
            get { return m_watch; }
            set { m_watch = value; }
        }

        public bool Bind
        {
            get { return m_bind; }
            set { m_bind = value; }
        }

        public bool AutoActivate
        {
            get { return m_autoActivate; }
            set { m_autoActivate = value; }
        }

        public string GeolocationOptions
        {
            get { return m_geolocationOptions; }
            set { m_geolocationOptions = value; }
        }

        public string LocationFailedMessage
        {
            get { return m_locationFailedMessage; }
            set { m_locationFailedMessage = value; }
        }

        public string ErrorDialogTitle
        {
            get { return m_errorDialogTitle; }
            set { m_errorDialogTitle = value; }
        }

        public string LocationUncapableMessage
        {
            get { return m_locationUncapableMessage; }
            set { m_locationUncapableMessage = value; }
        }
        #endregion

        public int IconId { get; set; }
        public bool ShowLocation { get; set; }
        public string MapId { get; set; }

        /// <summary>
        /// Passes the client class name to the base button and turns ShowLocation off by default,
        /// which also leaves the icon configuration out.
        /// </summary>
        public GeoLocateButton() : base("Talbenor.UI.OpenLayers.GeoLocateButton") {
            ShowLocation = false;
        }


        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            // Only the standalone script file is emitted here, and only when debugging is enabled.
            if (this.Visible && IsLicenced())
            {
                //Javascript for this control has been merged into the OpenLayers.Talbenor.MergedUICOntrols.js file
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("GeoLocateButton.js", "Talbenor.Web.UI.Controls.OpenLayers.Resources.GeoLocateButton.js");
                }
            }
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (this.Visible && IsLicenced())
            {
                // Writes the button div with the control ID and ToolTip as its title. It is
                // followed by an activity container with the _activity suffix, which starts
                // hidden.
                writer.WriteLine("<div id=\"{0}\" class=\"{1}\" title=\"{2}\" ></div>" +
                    "<div id=\"{0}_activity\" class=\"{1} geolocateActivityContainer hidden\">" +
                        "<div class=\"geolocateActivity\"></div>" +
                    "</div>",
                    this.ID, CssClass, ToolTip);
            }
        }

        /// <summary>
        /// The three booleans are lowercased into JavaScript literals, and the icon entry goes last
        /// because it carries its own leading comma.
        /// </summary>
        protected override string GetConfig()
        {
            var icons = ConfigurationManager.GetIcons();
            var iconConfig = "";
            // The icon is looked up by IconId only when icons exist and ShowLocation is true. With
            // no match, iconConfig stays empty and nothing follows showLocation.
            if (icons != null && icons.Length != 0 && ShowLocation)
            {
                var icon = icons.FirstOrDefault(x => x.id == IconId);
                if (icon != null)
                {

                    iconConfig = String.Format(",icon:{0}", icon.ToJSON());
                }
            }

            // MapId must name a Map control on the page. The search starts from Page.Controls, and
            // a missing or differently typed control leaves map null, so the next call throws a
            // NullReferenceException.
            var map = ReallyFindControl(this.Page.Controls, MapId) as Talbenor.Web.UI.OpenLayers.Map;
            var mapConfig = map.GetMapConfiguration();
            var resolution = mapConfig.GeolocationResolution;

            // The string is spliced into an object literal after the base config, so it starts
            // with a comma and needs no braces. LocationFailedMessage is encoded as a JSON string
            // like the other messages. The key locationErrorTile carries the ErrorDialogTitle
            // value and must match the client script's spelling.
            return String.Format("{0},autoActivate:{1},bind:{2},watch:{3},geolocationOptions:{4},locationUncapableMessage:{5},locationFailedMessage:{6}, geolocationResolution: {7}, locationErrorTile:{8},showLocation:{9}{10}",
                base.GetConfig(),
                AutoActivate.ToString().ToLower(),
                Bind.ToString().ToLower(),
                Watch.ToString().ToLower(),
                GetJsonObject(GeolocationOptions),
                GetJsonString(LocationUncapableMessage),
                GetJsonString(LocationFailedMessage),
                resolution,
                GetJsonString(ErrorDialogTitle),
                ShowLocation.ToString().ToLower(),
                iconConfig);
        }

    }
}
