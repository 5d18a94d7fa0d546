/*
 * Declares a delete-feature map control whose script works on the map's drawing layer. OnPreRender
 * registers the client script it needs. Render emits the constructor plus any activate and
 * deactivate handlers, both only when the control passes its licence check.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Used when defining a map control on the server in javascript.
    /// </summary>
    public class OLDeleteFeature : OLGenericControlBase
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if ((this.Visible) && IsLicenced())
            {
                // In debug mode the standalone script is emitted; otherwise the minimised bundle
                // is emitted.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("oldeletefeature", "Talbenor.Web.UI.Script.deletefeature.js");
                }
                else
                {
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }


        public override bool IsLicenced()
        {
            return this.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        /// <summary>
        /// this method generates the javascript that defines the control
        /// </summary>
        /// <param name="mapID"></param>
        /// <returns></returns>
		public override string Render(string mapID)
		{
			// The base call throws ArgumentException when ID is empty; its empty return value is
			// not used.
			base.Render(mapID);

			string jscript = "";

            if (IsLicenced())
            {
                jscript = string.Format("var {0} = new OpenLayers.Control.DeleteFeature(Talbenor.{1}.drawingLayer, {{ {2} }} );\r\n",
                    this.ID, mapID, this.GetOptionsJS());

                string events = this.GetClientEventHandlers();

                // Handlers are attached with events.on only when ClientControlActivated or
                // ClientControlDeactivated is set.
                if (!string.IsNullOrEmpty(events))
                {
                    jscript = string.Format("{0}{1}.events.on({{ {2} }});\r\n", jscript, this.ID, events);		   
                }
            }

			return jscript;
		}

        public OLDeleteFeature() 
            : base() 
        {  
        }
    }
}
