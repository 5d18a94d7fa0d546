using Talbenor.Web.UI.Controls.Security;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// the account dialog this allows the user to update their account details
    /// </summary>
    public class UserAccountDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// constructor
        /// </summary>
        public UserAccountDialog() 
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

            //create the user account control
            m_updateUserForm = new UserAccountControl
            {
                ID = @"UpdateUserForm",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                InstructionText = GetTextFromResources("", Text_Dialog_UserAccount_InstructionText, Text_Dialog_UserAccount_InstructionText_Def),
                EmailLabel = GetTextFromResources("", Text_Dialog_UserAccount_EmailLabel, Text_Dialog_UserAccount_EmailLabel_Def),
                SubmitButtonText = GetTextFromResources("", Text_Dialog_UserAccount_SubmitText, Text_Dialog_UserAccount_SubmitText_Def),
                LoadingText = GetTextFromResources("", Text_Dialog_UserAccount_Loading, Text_Dialog_UserAccount_Loading_Def),
                SuccessText = GetTextFromResources("", Text_Dialog_UserAccount_UpdateSuccessText, Text_Dialog_UserAccount_UpdateSuccessText_Def),
                FailedText = GetTextFromResources("", Text_Dialog_UserAccount_UpdateFailedText, Text_Dialog_UserAccount_UpdateFailedText_Def)
            };

            //add the user account control to the page
            Controls.Add(m_updateUserForm);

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
        /// the user account control
        /// </summary>
        private UserAccountControl m_updateUserForm;

        /// <summary>
        /// the label for the instruction text
        /// </summary>
        private const string Text_Dialog_UserAccount_InstructionText = @"UI_Dialog_UserAccount_InstructionText";

        /// <summary>
        /// the label for the instruction text
        /// </summary>
        private const string Text_Dialog_UserAccount_InstructionText_Def = @"this form allows you to update your details.";

        /// <summary>
        /// the label for the email label 
        /// </summary>
        private const string Text_Dialog_UserAccount_EmailLabel = @"UI_Dialog_UserAccount_EmailLabel";

        /// <summary>
        /// the label for the email label 
        /// </summary>
        private const string Text_Dialog_UserAccount_EmailLabel_Def = @"email address";

        /// <summary>
        /// the label for the submit text
        /// </summary>
        private const string Text_Dialog_UserAccount_SubmitText = @"UI_Dialog_UserAccount_SubmitText";

        /// <summary>
        /// the label for the submit text
        /// </summary>
        private const string Text_Dialog_UserAccount_SubmitText_Def = @"submit";

        /// <summary>
        /// the label for the loading text
        /// </summary>
        private const string Text_Dialog_UserAccount_Loading = @"UI_Dialog_UserAccount_LoadingText";

        /// <summary>
        /// the label for the loading text
        /// </summary>
        private const string Text_Dialog_UserAccount_Loading_Def = @"updating...";

        /// <summary>
        /// the label for successfully updated text
        /// </summary>
        private const string Text_Dialog_UserAccount_UpdateSuccessText = @"UI_Dialog_UserAccount_UpdateSuccessText";

        /// <summary>
        /// the label for successfully updated text
        /// </summary>
        private const string Text_Dialog_UserAccount_UpdateSuccessText_Def = @"account details updated";

        /// <summary>
        /// the label for failed to update text
        /// </summary>
        private const string Text_Dialog_UserAccount_UpdateFailedText = @"UI_Dialog_UserAccount_UpdateFailedText";

        /// <summary>
        /// the label for failed to update text
        /// </summary>
        private const string Text_Dialog_UserAccount_UpdateFailedText_Def = @"failed to update account details";

    }
}
