using System;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing.Design;

using Talbenor.Web.UI.Controls;
using Talbenor.Configuration;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Provides a drawing tool that constrains shapes to evenly sided
    /// shapes
    /// </summary>
    [System.Web.UI.ToolboxData("<{0}:OLRegularPolygon runat=server></{0}:OLRegularPolygon>")]
    [System.ComponentModel.ToolboxItem(true)]
    public class OLRegularPolygon : OLDrawingBase
    {
        private RegularPolygonShape m_shape;
        private bool m_irregular;

        /// <summary>
        /// Initialises a new instance of the <see cref="OLRegularPolygon"/> control
        /// </summary>
        /// <remarks>The default <see cref="Shape"/> value is a rectangle</remarks>
        public OLRegularPolygon()
        {
            m_shape = RegularPolygonShape.rectangle;
            m_irregular = false;
        }
        #region Overridden methods
        /// <summary>
        /// Gets a boolean value that states whether the OLRegularPolygon control 
        /// has a valid product licence
        /// </summary>
        /// <returns>Returns boolean true if the control is licensed to run</returns>
        public override Boolean IsLicenced() {
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        /// <summary>
        /// Gets or sets the shape of the regular polygon
        /// </summary>
        public RegularPolygonShape Shape {
            get { return this.m_shape; }
            set { this.m_shape = value; }
        }

        /// <summary>
        /// Gets or sets the regular polygon to ignore regular sides
        /// </summary>
        public bool Irregular {
            get { return this.m_irregular; }
            set { this.m_irregular = value; }
        }

        /// <summary>
        /// Gets a string representation of this drawing handler control
        /// </summary>
        /// <param name="mapID">The id of the map object this
        /// control is to be applied to</param>
        /// <returns>A string representation of this drawing handler control</returns>
        public override String Render(String mapID) {
            // Prefers the parent Map and otherwise searches the page by mapID. If neither holds a
            // Map, the cast or the next call throws.
            Map oMap = null;
            if (this.Parent is Map) {
                oMap = (Map)this.Parent;
            } else {
                oMap = (Map)this.ReallyFindControl(this.Page.Controls, mapID);
            }
            // Configuration is read before the licence check, so a missing map fails even when the
            // control is unlicensed.
            MapConfiguration mapConfiguration = oMap.GetMapConfiguration();
            base.Render(mapID);

            String sResult = "";
            if (this.IsLicenced()) {
                // Handler type is placeholder 3, so argument order differs from placeholder order.
                sResult = String.Format("var {0} = new OpenLayers.Control.DrawFeature({1}, OpenLayers.Handler.{3}, {{ {2} }} );\r\n",
                    this.ID,
                    String.Format(this.DrawingLayer, mapID),
                    this.GetOptionsJS(mapConfiguration.DrawingStyles, mapID),
                    "RegularPolygon"
                );
                String sClientSideEventHandlers = this.GetClientEventHandlers();
                if (!String.IsNullOrEmpty(sClientSideEventHandlers)) {
                    sResult = String.Format("{0}{1}.events.on({{ {2} }});\r\n", sResult, this.ID, sClientSideEventHandlers);
                }
            }
            return sResult;
        }
        protected override String GetHandlerOptions(DrawingStyles styles, String mapId) {
            String sResult = "";
            // The styled handler options are produced only for the default layer pattern when the
            // configuration has render intents; otherwise the result is empty.
            if (this.DrawingLayer == "Talbenor.{0}.drawingLayer") {
                if (styles != null && styles.RenderIntent.Length > 0) {
                    // The shape enum's integer value is sent as the number of sides.
                    sResult = String.Format("handlerOptions : {{documentDrag:true, sides:{0}, irregular:{1}, layerOptions : {{ style : Talbenor.Util.getStyleSymbolizerFromIntentOnLayer(Talbenor.{2}.drawingLayer, 'default', 'Polygon') }} }}", (int)this.m_shape,this.m_irregular.ToString().ToLower(),mapId);
                }
            } else
                sResult = String.Format("handlerOptions : {{documentDrag:true,sides:{0}, irregular:{1}, layerOptions : {{ style :Talbenor.Util.getStyleSymbolizerFromIntentOnLayer({2},'default','Polygon') }} }}", (int)this.m_shape, this.m_irregular.ToString().ToLower(), String.Format(this.DrawingLayer, mapId));

            return sResult;
        }
        #endregion Overridden methods
    }
}
