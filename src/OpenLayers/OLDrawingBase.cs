/*
 * Shared base for the drawing controls. It holds the target layer expression and an optional
 * client featureAdded function, and assembles their option list. Subclasses call GetOptionsJS,
 * which combines the generic options, featureAdded and the style options supplied by their
 * GetHandlerOptions override.
 */
using Talbenor.Configuration;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Used when defining a map control on the server in javascript.
    /// </summary>
    public class OLDrawingBase : OLGenericControlBase
    {
        private string m_drawingLayer;
        private string m_clientSideFeatureAdded;

        public OLDrawingBase() : base()
        {
            // The {0} placeholder is replaced with the map ID when the script is built.
            m_drawingLayer = "Talbenor.{0}.drawingLayer";
        }

        public string DrawingLayer
        {
            get { return m_drawingLayer; }
            set { m_drawingLayer = value; }
        }

        protected virtual string GetOptionsJS(DrawingStyles styles, string mapID)
        {
            string options = base.GetOptionsJS();

            Map map = this.Parent as Map;
            if (map == null)
                map = (Map)this.ReallyFindControl(this.Page.Controls, mapID);

            MapConfiguration config = map.GetMapConfiguration();

            string handlerOptions = this.GetHandlerOptions(styles, mapID);

            // Example: base options "id:'d1'", featureAdded "onAdd" and handler options
            // "handlerOptions : {...}" give "id:'d1',featureAdded:onAdd,handlerOptions : {...}".
            if (!string.IsNullOrEmpty(m_clientSideFeatureAdded))
                 handlerOptions = string.Format("featureAdded:{0},{1}", m_clientSideFeatureAdded, handlerOptions);

            if (string.IsNullOrEmpty(options))
            {
                options = handlerOptions;
            }
            else
            {

                options = string.Format("{0},{1}", options, handlerOptions);
            }

            return options;
        }

        protected virtual string GetHandlerOptions(DrawingStyles styles, string mapId)
        {
            string options = "";

            if (styles != null && styles.RenderIntent.Length != 0)
            {
                // The default style is the global window variable named by the configuration's
                // MapName.
                options = string.Format("handlerOptions : {{ layerOptions : {{style : window.{0}}} }}",
                           styles.MapName);
            }

            return options;
        }

        public string ClientSideFeatureAdded
        {
            get { return m_clientSideFeatureAdded; }
            set { m_clientSideFeatureAdded = value; }
        }

    }
}
