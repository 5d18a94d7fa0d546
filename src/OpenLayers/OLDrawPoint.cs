/*
 * Emits JavaScript for a draw control using the point handler, adding points to the layer named by
 * DrawingLayer. Render looks up the owning Map for its drawing styles and gets the options from
 * OLDrawingBase, which asks GetHandlerOptions here for the 'Point' symbolizer. It then attaches
 * any activate or deactivate handlers.
 */
using System.Web;
using System.Web.UI;
using Talbenor.Configuration;
using System.ComponentModel;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Used when defining a map control on the server in javascript.
    /// </summary>
	[ToolboxData("<{0}:OLDrawPoint runat=server></{0}:OLDrawPoint>"), ToolboxItem(true)]
    public class OLDrawPoint : OLDrawingBase
    {
        public OLDrawPoint() : base() { }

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
            string jscript = "";
            // The base call throws ArgumentException when ID is empty, so an unnamed control fails
            // before any script is built.
            base.Render(mapID);

            if(this.IsLicenced())
            {
                // A Map parent is used directly; otherwise the whole page is searched for a
                // control whose ID is mapID.
                Map map = this.Parent as Map;
                if (map == null)
                    map = (Map)this.ReallyFindControl(this.Page.Controls, mapID);

                MapConfiguration config = map.GetMapConfiguration();

                base.Render(mapID);

                // The layer expression is DrawingLayer with the map ID substituted, e.g.
                // "Talbenor.map1.drawingLayer" for map ID "map1".
                jscript = string.Format("var {0} = new OpenLayers.Control.DrawFeature({1}, OpenLayers.Handler.Point, {{ {2} }} );\r\n",
                    this.ID, string.Format(this.DrawingLayer, mapID), this.GetOptionsJS(config.DrawingStyles, mapID));

                string events = this.GetClientEventHandlers();

                if (!string.IsNullOrEmpty(events))
                {
                    jscript = string.Format("{0}{1}.events.on({{ {2} }});\r\n", jscript, this.ID, events);		   
                }
            }

            return jscript;
        }

        /// <summary>
        /// Returns an empty string when the default drawing layer is used and no render intents are
        /// configured.
        /// </summary>
        protected override string GetHandlerOptions(DrawingStyles styles, string mapId)
        {
            string options = "";

            if (DrawingLayer == "Talbenor.{0}.drawingLayer")
            {
                if (styles != null && styles.RenderIntent.Length != 0)
                {
                    options = string.Format("handlerOptions : {{ layerOptions : {{style : Talbenor.Util.getStyleSymbolizerFromIntentOnLayer(Talbenor.{0}.drawingLayer, 'default','Point') }} }}",
                              mapId);
                }
            }
            else
            {
                // A custom layer expression is expanded with the map ID and always gets the style
                // lookup, whatever styles are configured.
                options = string.Format("handlerOptions : {{ layerOptions : {{ style :Talbenor.Util.getStyleSymbolizerFromIntentOnLayer({0},'default','Point') }} }}",
                          string.Format(DrawingLayer, mapId));
            }

            return options;
        }
    }
}
