/*
 * Menu entry that sets up a client object with an optional icon, a pointPlaced event handler and a
 * click tolerance. OnLoad picks the icon by matching IconId against the configured icon names.
 * OnPreRender emits OpenLayers and related scripts: separate files when debugging and a minimised
 * bundle otherwise. GetJSObject writes the icon, handler and tolerance into the constructor call.
 */
namespace Talbenor.Web.UI.Controls.Menu
{
 	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Globalization;
	using Talbenor.Configuration;
	using System.Web.Compilation;
	using Talbenor.Web.UI.Common.Util;



    [ToolboxData("<{0}:OLPlacePointMenuItem runat=server></{0}:OLPlacePointMenuItem>")]
	[ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class OLPlacePointMenuItem : MenuItem
    {
        // Public Methods
        
        public OLPlacePointMenuItem()
            : base()
        {
            // The click tolerance starts at 20 unless it is set later from markup or code.
            ClickTolerance = HOVER_TOLERANCE;
        }
        
        public string MarkerPlacedHandler
        {
            get { return m_markerPlacedHandler; }
            set { m_markerPlacedHandler = value; }
        }

        public ImageInfo ImageInfo
        {
            get { return m_imageInfo; }
        }
        
        public int ClickTolerance
        {
        	get;
        	set;
        }
        
        
        public string IconId
        {
            get { return m_IconId; }
            set { m_IconId = value; }
        }

        // Protected Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ImageInfo[] theIcons = ConfigurationManager.GetIcons();

            // m_imageInfo stays null when no icons are configured or none has an ImageName equal
            // to IconId. GetJSObject then sends icon:null.
            if (theIcons.Length > 0)
            {
                m_imageInfo = Array.Find(theIcons, delegate(ImageInfo imgInfo) { return imgInfo.ImageName == IconId; });
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Visible && IsLicenced()) {
	            if (HttpContext.Current.IsDebuggingEnabled)
	            {
					EmitJavascriptFrom("talbenorOpenLayers","Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
					EmitJavascriptFrom("OLSingleClick.js", "Talbenor.Web.UI.Script.OLSingleClick.js");
		            EmitJavascriptFrom("OLPlacePointMenuItem.js", "Talbenor.Web.UI.Controls.Menu.Resources.OLPlacePointMenuItem.js");
	            
	            }
	            else
	            {
					EmitJavascriptFrom("talbenorOpenLayers","Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
		            EmitJavascriptFrom("Talbenor.OLMini.js","Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
	            
	            }
	         }
        }

        public override string GetJSObject()
        {
            // Without a handler, the event option is the literal null. With one, it becomes an
            // object mapping pointPlaced to the handler with a null scope.
            string eventScript = "null";
            if (!string.IsNullOrEmpty(m_markerPlacedHandler))
            {
                eventScript = string.Format("{{ 'pointPlaced': {{ handler:{0}, scope:null }} }} ",
                                            GetJsonFunction(MarkerPlacedHandler));
            }


            // Numbers are formatted with the invariant culture, so the output does not depend on
            // the server's current culture.
            return string.Format(CultureInfo.InvariantCulture.NumberFormat,
                "var {0} = new Talbenor.UI.OLPlacePointMenuItem({{ id:'{1}', icon:{2}, event:{3}, clickTolerance:{4} }});",
                ID, ClientID, (ImageInfo != null ? ImageInfo.ToJSON() : "null"), eventScript, ClickTolerance
                );
        }

        // Private Fields

        private const int HOVER_TOLERANCE = 20;
        private ImageInfo m_imageInfo;
        private string m_IconId;
        private string m_markerPlacedHandler;
    }

}
