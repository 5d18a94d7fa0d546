using System.Web;
using System.Web.UI;
using System.ComponentModel;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Used when defining a map control on the server in javascript.
    /// </summary>
    [ToolboxData("<{0}:OLGenericControl runat=server></{0}:OLGenericControl>"),ToolboxItem(true)]
    public class OLGenericControl : OLGenericControlBase
    {
        public OLGenericControl()
            : base()
        {
        }

        /// <summary>
        /// Needs the same licence as the drawing tools.
        /// </summary>
        public override bool IsLicenced()
        {
            return this.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        /// <summary>
        /// The name of the control.
        /// </summary>
        public string ControlType
        {
            get { return m_controlType; }
            set { m_controlType = value; }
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

            if (IsLicenced())
            {
                // ControlType is written verbatim after "OpenLayers.Control.", so it must name an
                // existing client control class.
                jscript = string.Format("var {0} = new OpenLayers.Control.{1}( {{ {2} }});\r\n",
                this.ID, ControlType, GetOptionsJS());

                string events = GetClientEventHandlers();  
    
                if (!string.IsNullOrEmpty(events))
                {
                    jscript = string.Format("{0}{1}.events.on({{ {2} }});\r\n", jscript, this.ID, events);		   
                }   
            }
        
            return jscript;
        }

        string m_controlType;
    }
}
