/*
 * Builds a password reset dialog whose only child is a ResetPasswordControl set up with localised
 * texts and a login address. CreateChildControls first lets DialogBase build its own children. It
 * then reads the login URL from the "identityConfig" configuration section and trims one leading
 * slash from it. Every text property of the control is filled from a resource key paired with a
 * default text. The licence check is narrowed to a fixed product and version pair.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Web.Security.ClaimsAware.Identity.Models.Configuration;
using Talbenor.Web.UI.Controls.Security;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// this dialog is used when a user resets their password
    /// </summary>
    public class ResetPasswordDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ResetPasswordDialog() 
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

            // The as cast yields null when the section is absent or is of another type, so a
            // missing section does not throw here.
            ApplicationIdentityConfiguration config = ConfigurationManager.GetSection("identityConfig") as ApplicationIdentityConfiguration;
            // The null-conditional keeps loginUrl null when there is no section; a null URL skips
            // the trimming and reaches LoginUrl as null.
            string loginUrl = config?.LoginUrl;

            //if the url start with a / remove it
            //because the ResetPasswordControl.LoginUrl should be relative
            if (loginUrl != null)
            {
                // Only one slash is removed: "/account/login" becomes "account/login", while
                // "//login" becomes "/login".
                if (loginUrl.StartsWith("/")) loginUrl = loginUrl.Substring(1);
            }

            //create the reset password control
            ResetPasswordControl ctrl = new ResetPasswordControl
            {
                ID = @"resetPasswordControl",
                CssClass = @"resetPasswordControl",
                InvalidTokenText = GetTextFromResources("", Text_InvalidToken, Text_InvalidToken_Def),
                NewPasswordLabelText = GetTextFromResources("", Text_NewPassword, Text_NewPassword_Def),
                ConfirmNewPasswordLabelText = GetTextFromResources("", Text_ConfirmNewPassword, Text_ConfirmNewPassword_Def),
                SubmitButtonText = GetTextFromResources("", Text_SubmitButton, Text_SubmitButton_Def),
                SuccessText = GetTextFromResources("", Text_Success, Text_Success_Def),
                FailedText = GetTextFromResources("", Text_Failed, Text_Failed_Def),
                PasswordsDoNotMatchText = GetTextFromResources("", Text_PasswordsDoNotMatch, Text_PasswordsDoNotMatch_Def),
                LoadingText = GetTextFromResources("", Text_ChangingPassword, Text_ChangingPassword_Def),
                LoginUrl = loginUrl
            };

            //add the reset password control to the page
            Controls.Add(ctrl);

        }

        /// <summary>
        /// Each key below is passed to GetTextFromResources together with its matching _Def text,
        /// one pair for each text property of the reset control.
        /// </summary>
        private const string Text_InvalidToken = "UI_Dialog_ResetPassword_InvalidToken_Text";

        private const string Text_InvalidToken_Def = "the reset password url is invalid";

        private const string Text_NewPassword = "UI_Dialog_ResetPassword_NewPassword_Text";

        private const string Text_NewPassword_Def = "new password";

        private const string Text_ConfirmNewPassword = "UI_Dialog_ResetPassword_ConfirmNewPassword_Text";

        private const string Text_ConfirmNewPassword_Def = "confirm password";

        private const string Text_SubmitButton = "UI_Dialog_ResetPassword_SubmitButton_Text";

        private const string Text_SubmitButton_Def = "submit";

        private const string Text_Success = "UI_Dialog_ResetPassword_Success_Text";

        private const string Text_Success_Def = "password changed";

        private const string Text_Failed = "UI_Dialog_ResetPassword_Failed_Text";

        private const string Text_Failed_Def = "failed to change password";

        private const string Text_PasswordsDoNotMatch = "UI_Dialog_ResetPassword_PasswordsDoNotMatch_Text";

        private const string Text_PasswordsDoNotMatch_Def = "passwords do not match";

        private const string Text_ChangingPassword = "UI_Dialog_ResetPassword_ChangingPassword_Text";

        private const string Text_ChangingPassword_Def = "changing password";

        /// <summary>
        /// get is licenced
        /// </summary>
        /// <returns>true/false</returns>
        public override bool IsLicenced()
        {
            // Passes a fixed product list and version string to the base overload, the same pair
            // used by several other dialogs in this folder.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
