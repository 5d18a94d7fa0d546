/*
 * Adds an OpenLayers MapSingleClick control to a map, with OnClientClick as its trigger. At
 * pre-render it registers the OpenLayers script, then either the separate single-click script when
 * debugging is enabled or the minimised bundle otherwise. Render returns the JavaScript that
 * creates the control and attaches any client event handlers. Both steps run only when the control
 * is visible and licensed for "GeognoSIS|Webmap|EXP" at "9.0", so an unlicensed or hidden control
 * registers no script and renders an empty string.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// OL SingleClick
    /// </summary>
    [ToolboxData("<{0}:OLSingleClick runat=server></{0}:OLSingleClick>"), ToolboxItem(true)]
    public class OLSingleClick : OLGenericControlBase 
    {
        private string m_onClientClick;

        public OLSingleClick() : base() { }

        /// <summary>
        /// Gets or sets JSDelegate to be called by events.
        /// </summary>
        public string OnClientClick
        {
            get { return m_onClientClick; }
            set { m_onClientClick = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Visible && IsLicenced())
            {
                EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("olSingleClick", "Talbenor.Web.UI.Script.OLSingleClick.js");
                }
                else
                {
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }
        /// <summary>
        /// Determines whether [the control is licenced].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [the control is licenced] the control is licenced; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP","9.0");
        }

        public override string Render(string mapID)
        {
            string res = "";                
            StringBuilder js = new StringBuilder();                
            if (Visible && IsLicenced())
            {
                // OnClientClick is written in unquoted, so it must be a JavaScript expression that
                // yields a function. The output of GetOptionsJS follows it after a comma inside
                // the same options object.
                js.AppendFormat("var {0} = new OpenLayers.Control.MapSingleClick({{trigger:{1},{2}}});\r\n", ID, OnClientClick, GetOptionsJS());              
                string ceh = GetClientEventHandlers();
                // The events.on call is written only when GetClientEventHandlers returns text, so
                // a control with no handlers renders a single line of script.
                if (!String.IsNullOrEmpty(ceh))
                {
                    js.AppendFormat("{0}.events.on({{ {1} }});\r\n", ID, ceh);
                }
                res = js.ToString();
            }
            return res;
        }
    }
}
