/*
 * Produces JavaScript that creates an OpenLayers button control, passing an optional client-side
 * click function as its trigger option. GetOptionsJS extends the base option list, and Render
 * wraps it in the constructor call when the licence check passes.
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
    [ToolboxData("<{0}:OLButton runat=server></{0}:OLButton>"), ToolboxItem(true)]
    public class OLButton : OLGenericControlBase
    {
		private string m_onClientClick;

        public string OnClientClick
        {
            get { return m_onClientClick; }
            set { m_onClientClick = value; }
        }

		public OLButton()
		{
		 
		}

          public OLButton(string onClientClick)
          {
              m_onClientClick = onClientClick;
          }


        protected override string GetOptionsJS()
        {
            string options = base.GetOptionsJS();

            string newOption = null;

            string onClick = null;

            // When OnClientClick is set, the trigger entry follows the base options after a comma.
            // For example, base "id:'b1'" and handler "go" give "id:'b1',trigger: go"; with no
            // base options the trigger entry stands alone.
            if (!String.IsNullOrEmpty(m_onClientClick))
            {
               onClick = String.Format("trigger: {0}", m_onClientClick);
            }

            if (String.IsNullOrEmpty(options))
            {

                if (!string.IsNullOrEmpty(onClick))
                {
                    newOption = onClick;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(onClick))
                {
                    newOption = String.Format("{0},{1}", options, onClick);
                }
            }

            return newOption;
        }

        public override string Render(string mapID)
        {
            string jscript = "";

            // An unlicensed button renders an empty string, so nothing is added to the page
            // script.
            if (IsLicenced())
            {
                string options = GetOptionsJS();

                // The doubled braces produce literal braces around the option list in the output.
                jscript = string.Format("var {0} = new OpenLayers.Control.Button({{ {1} }});\r\n",this.ID, options);
            }

            return jscript;
        }
    }
}
