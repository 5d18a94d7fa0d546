using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// the select map dialog
    /// this allows the user to switch between maps in the site
    /// </summary>
    public class SelectMapDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// constructor
        /// </summary>
        public SelectMapDialog() 
            : base("Talbenor.UI.DialogBase")
        {

        }

        /// <summary>
        /// create child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            //call base
            base.CreateChildControls();

            //create the select map control
            m_selectMap = new SelectMapControl
            {
                ID = "SelectMapControl",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder
            };

            //add it to the page
            Controls.Add(m_selectMap);

        }

        /// <summary>
        /// OnPreRender event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(System.EventArgs e)
        {
            //call base
            base.OnPreRender(e);

            //check this is visible and licensed.
            if (Visible && IsLicenced())
            {
                //if in debug mode
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    //register javascript for this dialog
                    EmitJavascriptFrom("DialogBase.js", "Talbenor.Web.UI.Controls.Dialog.Resources.DialogBase.js");
                }
            }
        }

        /// <summary>
        /// the select map control
        /// </summary>
        private SelectMapControl m_selectMap;

        /// <summary>
        /// Same product key and minimum version as the other account dialogs.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
