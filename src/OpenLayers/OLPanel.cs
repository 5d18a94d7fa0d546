using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{
        /// <summary>
	/// This class is used to hold a collection of control that will be displayed by the containing Map instance; Panels are
	/// usually used to group controls together.
	/// <para>
	/// Panels have a default CSS class of olControlPanel, to change the location and display of panels you will need to 
	/// override this class with the desired locations and display requirements.
	/// </para>
	/// </summary>
        [ToolboxData("<{0}:OLPanel runat=server></{0}:OLPanel>")]
        [ToolboxItem(true)]
        [ParseChildren(ChildrenAsProperties = false)]
        [PersistChildren(false)]
        public class OLPanel : OLControlBase
        {
            private List<OLControlBase> m_controls;
            private string m_parentControlId;

		/// <summary>
		/// The constructor.
		/// </summary>
		public OLPanel()
		{
			 m_controls = new List<OLControlBase>();
		}

		public override bool IsLicenced()
		{
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
		}

		/// <summary>
		/// The collection of OLControlBase controls that have been assigned to this control.
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), PersistenceMode(PersistenceMode.InnerProperty)]
        public List<OLControlBase> OLControls
        {
            get { return m_controls; }
            set { m_controls = value; }
        }

		/// <summary>
		/// The Identifier of a HTML/ASP.NET control that will be used as the container for the controls held in this control.
		/// You will need to set the runat=server property on the HTML element for this binding to work.
		/// </summary>
        public string ParentControlId
        {
            get { return m_parentControlId; }
            set { m_parentControlId = value; }        
        }

        private string GetContainerJS()
        {
            string strContainer = "";
            if (!string.IsNullOrEmpty(m_parentControlId))
            {
                // The element is found by its client id, so ParentControlId must match the
                // rendered id of the container element.
                strContainer = string.Format("var {0}_container = document.getElementById('{1}')\r\n", ID, m_parentControlId);
            }

            return strContainer;
        }

        /// <summary>
		/// Overridden from the base class to render the Panel control client side.
		/// </summary>
        /// <param name="mapID">The ID of the map to emit HTML for</param>
        /// <returns></returns>
        public override string Render(string mapID)
        {
            // The ID becomes the script variable name and the container variable prefix, so an
            // empty ID would produce invalid script.
            if (string.IsNullOrEmpty(ID))
                throw new ArgumentException("Id cannot be null or empty", "ID");

            StringBuilder olControl = new StringBuilder();

            if (IsLicenced())
            {
                string strContainer = GetContainerJS();
                if (!string.IsNullOrEmpty(strContainer))
                {
                    olControl.Append(strContainer);
                    // The panel's div option uses the container variable declared just above, so
                    // the container script must be appended first.
                    olControl.AppendFormat("var {0} = new OpenLayers.Control.Panel({{div: {0}_container}});\r\n", ID);
                }
                else
                    olControl.AppendFormat("var {0} = new OpenLayers.Control.Panel();\r\n", ID);

                if (OLControls != null && OLControls.Count > 0)
                {
                    for (int i = 0; i < OLControls.Count; i++)
                    {
                        OLControlBase o = OLControls[i];
                        // Each child's script is appended before addControls, so the child
                        // variable is declared before the panel refers to it.
                        olControl.Append(o.Render(mapID));
                        olControl.AppendFormat("{0}.addControls({1});\r\n", this.ID, o.ID);
                    }
                }
            }
            return olControl.ToString(); 
        }

        protected override void AddParsedSubObject(object obj)
        {
            // Only OLControlBase children are kept; literal text and other markup between the
            // panel tags are dropped.
            if(obj is OLControlBase)
            {
                // The child goes into both lists: OLControls drives rendering, and Controls gives
                // it page lifecycle events.
                m_controls.Add((OLControlBase)obj);
                Controls.Add((OLControlBase)obj);
            }
        }
    }
}
