/*
 * Emits JavaScript for a TalbenorDrawText control that places text using the point handler on the
 * map's drawing layer. OnPreRender first registers the client script for it. Render then builds
 * the constructor call with options from OLDrawingBase and the 'Text' style lookup from
 * GetHandlerOptions, followed by any activate or deactivate handlers.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using Talbenor.Configuration;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Used when defining a map control on the server in javascript.
    /// </summary>
    [ToolboxData("<{0}:OLDrawText runat=server></{0}:OLDrawText>"), ToolboxItem(true)]
    public class OLDrawText : OLDrawingBase
    {
        public override bool IsLicenced()
        {
            return this.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if ((this.Visible) && IsLicenced())
            {
                // Debug builds get the standalone TalbenorDrawText script; otherwise the minimised
                // bundle is emitted. Nothing is registered for a hidden or unlicensed control.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("DrawText", "Talbenor.Web.UI.Script.TalbenorDrawText.js");
                }
                else
                {
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }

        /// <summary>
        /// this method generates the javascript that defines the control
        /// </summary>
        /// <param name="mapID"></param>
        /// <returns></returns>
        public override string Render(string mapID)
        {
            base.Render(mapID);

            string jscript = "";

            // Visibility is checked here as well, so a hidden control emits no script even when
            // licensed.
            if (this.Visible && IsLicenced())
            {
                Map map = this.Parent as Map;
                if (map == null)
                    map = (Map)this.ReallyFindControl(this.Page.Controls, mapID);

                MapConfiguration config = map.GetMapConfiguration();

                base.Render(mapID);

                // The layer here is always Talbenor.{mapID}.drawingLayer rather than the
                // DrawingLayer property, although GetHandlerOptions still reads DrawingLayer for
                // the style.
                jscript = string.Format("var {0} = new OpenLayers.Control.TalbenorDrawText(Talbenor.{1}.drawingLayer, OpenLayers.Handler.Point, {{ {2} }} );\r\n" ,
                    this.ID, mapID, this.GetOptionsJS(config.DrawingStyles, mapID));

                string events = this.GetClientEventHandlers();

                if (!string.IsNullOrEmpty(events))
                {
                    jscript = string.Format("{0}{1}.events.on({{ {2} }});\r\n", jscript, this.ID, events);
                }
            }

            return jscript;
        }

        protected override string GetHandlerOptions(DrawingStyles styles, string mapId)
        {
            string options = "";

            if (DrawingLayer == "Talbenor.{0}.drawingLayer")
            {
                if (styles != null && styles.RenderIntent.Length != 0)
                {
                    options = string.Format("handlerOptions : {{ layerOptions : {{style :Talbenor.Util.getStyleSymbolizerFromIntentOnLayer(Talbenor.{0}.drawingLayer, 'default','Text') }} }}",
                              mapId);
                }
            }
            else
            {
                options = string.Format("handlerOptions : {{ layerOptions : {{ style :Talbenor.Util.getStyleSymbolizerFromIntentOnLayer({0},'default','Text') }} }}",
                          string.Format(DrawingLayer, mapId));
            }

            return options;
        }

        /// <summary>
        /// DrawingLayer starts at its default because the OLDrawingBase constructor runs
        /// implicitly.
        /// </summary>
        public OLDrawText()
		{
		 
		}
    }
}
