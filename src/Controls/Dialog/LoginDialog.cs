using Talbenor.Web.UI.Controls.Security;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// this application dialog allows the user to login.
    /// </summary>
    public class LoginDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// constructor
        /// </summary>
        public LoginDialog()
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

            //create the login control
            m_loginControl = new LoginControl
            {
                ID = "LoginControl",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
            };

            //add it to the page
            Controls.Add(m_loginControl);

            //create a hyperlink for forgotten password
            HyperLink forgottenPasswordLink = new HyperLink
            {
                Text = GetTextFromResources("", Text_ForgottenPassword_LinkText, Text_ForgottenPassword_LinkText_Def),
                NavigateUrl = @"~/ForgottenPassword.aspx",
                CssClass = "forgottenPasswordLink"
            };

            //add a break
            Controls.Add(new HtmlGenericControl("br"));

            //add the hyperlink
            Controls.Add(forgottenPasswordLink);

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
        /// the login control
        /// </summary>
        private LoginControl m_loginControl;

        /// <summary>
        /// forgotten password link text
        /// </summary>
        private const string Text_ForgottenPassword_LinkText = "UI_ForgottenPassword_Link_Text";

        /// <summary>
        /// forgotten password link text
        /// </summary>
        private const string Text_ForgottenPassword_LinkText_Def = "Forgotten Password?";

        public override bool IsLicenced()
        {
            // This product key and version are shared by the login, forgotten password, reset
            // password, select map and settings dialogs; changing one alone makes their licensing
            // differ.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
