using Talbenor.Web.UI.Controls.Security;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// this application dialog allows a user to reclaim their password.
    /// </summary>
    public class ForgottenPasswordDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ForgottenPasswordDialog()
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

            //create the forgotten password control
            m_forgottenPasswordControl = new ForgottenPasswordControl
            {
                ID = "ForgottenPasswordControl",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                EmailLabel = GetTextFromResources("", Text_ForgottenPassword_Email_Label, Text_ForgottenPassword_Email_Label_Def),
                InstructionText = GetTextFromResources("", Text_ForgottenPassword_Instruction_Text, Text_ForgottenPassword_Instruction_Text_Def),
                SubmitButtonText = GetTextFromResources("", Text_ForgottenPassword_Submit_Button_Text, Text_ForgottenPassword_Submit_Button_Text_Def),
                SuccessText = GetTextFromResources("", Text_ForgottenPassword_Email_Success_Text, Text_ForgottenPassword_Email_Success_Text_Def),
                FailedText = GetTextFromResources("", Text_ForgottenPassword_Email_Failed_Text, Text_ForgottenPassword_Email_Failed_Text_Def),
                SendingText = GetTextFromResources("", Text_ForgottenPassword_Email_Sending_Text, Text_ForgottenPassword_Email_Sending_Text_Def),

            };

            //add it to this dialog
            Controls.Add(m_forgottenPasswordControl);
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
        /// the forgotten password control
        /// </summary>
        private ForgottenPasswordControl m_forgottenPasswordControl;

        /// <summary>
        /// the forgotten password email label text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Label = "UI_ForgottenPassword_Email_Label";

        /// <summary>
        /// the forgotten password email label text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Label_Def = "email";

        /// <summary>
        /// the forgotten password instruction text
        /// </summary>
        private const string Text_ForgottenPassword_Instruction_Text = "UI_ForgottenPassword_Instruction_Text";

        /// <summary>
        /// the forgotten password instruction text
        /// </summary>
        private const string Text_ForgottenPassword_Instruction_Text_Def = "to reset your password enter your email address below and click submit.<br />" +
            "an email will be sent to your regsitered email address. please follow the instructions in the email.";

        /// <summary>
        /// the forgotten password submit text
        /// </summary>
        private const string Text_ForgottenPassword_Submit_Button_Text = "UI_ForgottenPassword_SubmitButton_Text";

        /// <summary>
        /// the forgotten password submit text
        /// </summary>
        private const string Text_ForgottenPassword_Submit_Button_Text_Def = "submit";

        /// <summary>
        /// the forgotten password success text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Success_Text = "UI_ForgottenPassword_Email_Success_Text";

        /// <summary>
        /// the forgotten password success text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Success_Text_Def = "an email has been sent to your registered email account";

        /// <summary>
        /// the forgotten password failed text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Failed_Text = "UI_ForgottenPassword_Email_Failed_Text";

        /// <summary>
        /// the forgotten password failed text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Failed_Text_Def = "we have not been able to send an email";

        /// <summary>
        /// the forgotten password email sending text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Sending_Text = "UI_ForgottenPassword_Email_Sending_Text";

        /// <summary>
        /// the forgotten password email sending text
        /// </summary>
        private const string Text_ForgottenPassword_Email_Sending_Text_Def = "sending you an email";

        /// <summary>
        /// This uses the same product key and minimum version as the other account dialogs, so the
        /// forgotten password dialog is licensed or unlicensed together with them.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
