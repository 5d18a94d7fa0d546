/*
 * Emits JavaScript for a drag-feature control on the map's drawing layer, optionally wiring a
 * client function to run when a drag completes. It derives from OLGenericControl but writes its
 * own constructor call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Used when defining a map control on the server in javascript.
    /// </summary>
    [ToolboxData("<{0}:OLDragFeature runat=server></{0}:OLDragFeature>"), ToolboxItem(true)]
    public class OLDragFeature : OLGenericControl
    {
        public OLDragFeature()
            :base()
        {
        }

        public string onClientFeatureDragged
	    {
		    get { return m_onClientFeatureDragged;}
		    set { m_onClientFeatureDragged = value;}
	    }
	    private string m_onClientFeatureDragged;

        public override bool IsLicenced()
        {
            return this.IsLicenced("GeognoSIS|Webmap", "9.0");
        }

        /// <summary>
        /// this method generates the javascript that defines the control
        /// </summary>
        /// <param name="mapID"></param>
        /// <returns></returns>
        public override string Render(string mapID)
        {
            // The generic script from the base class is discarded. The call still runs the ID
            // check further down the chain, which throws when ID is empty.
            base.Render(mapID);

            string jscript = "";

            if (IsLicenced())
            {
                jscript = string.Format("var {0} = new OpenLayers.Control.DragFeature(Talbenor.{1}.drawingLayer, {{ {2} }});\r\n",
                    this.ID, mapID, this.GetOptionsJS());

                // The handler is assigned to onComplete after construction. For example, ID
                // "drag1" and "saveDrag" add "drag1.onComplete = saveDrag;".
                if(!String.IsNullOrEmpty(m_onClientFeatureDragged))
                {
                    jscript = String.Format("{0}{1}.onComplete = {2};\r\n", jscript, this.ID, m_onClientFeatureDragged);
                }
            }

            return jscript;
        }
    }
}
