using Talbenor.Web.UI.Controls.Security;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// this application dialog allows a user to change their password.
    /// </summary>
    public class ChangePasswordDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ChangePasswordDialog()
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

            //create the change password control
            m_changePasswordControl = new ChangePasswordControl
            {
                ID = "ChangePasswordControl",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder
            };

            //add it to this dialog
            Controls.Add(m_changePasswordControl);
        }


        /// <summary>
        /// OnPreRender event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            //call base
            base.OnPreRender(e);

            //check this is visible and licensed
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
        /// the change password control
        /// </summary>
        private ChangePasswordControl m_changePasswordControl;
    }
}
