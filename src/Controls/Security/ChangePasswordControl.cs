/*
 * Builds a change-password form of three masked text boxes and a button element, each placed
 * through the base class's container helpers. The constructor registers the client class name and
 * its embedded script resource. Each label and the button text use the matching property when it
 * is set, and otherwise a resource key with an English default. GetConfig passes the client-side
 * object its server ID, its parent's client ID and the wrong-password message.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Security
{
    /// <summary>
    /// INamingContainer prefixes the child IDs with this control's ID path, so two forms on one
    /// page do not produce clashing client IDs.
    /// </summary>
    public class ChangePasswordControl : SecurityControlBase, INamingContainer
    {
        private TextBox m_oldPasswordTextBox;
        private TextBox m_newPasswordTextBox;
        private TextBox m_confirmNewPasswordTextBox;
        private HtmlGenericControl m_changePasswordButton;

        private String m_oldPasswordLabelText;
        private String m_newPasswordLabelText;
        private String m_confirmPasswordLabelText;
        private String m_changePasswordButtonText;

        private String m_wrongPasswordMessageText;

        /// <summary>
        /// The control class name and script are registered here rather than during child creation,
        /// so they are in place before any page event runs.
        /// </summary>
        public ChangePasswordControl()
        {
            this.ControlClass = "Talbenor.UI.ChangePasswordControl";
            ControlScriptCollection.Add("ChangePasswordControl.js", typeof(ChangePasswordControl).Namespace + ".Resources.ChangePasswordControl.js");

            // Success and failure texts are resolved once, at construction, while the label texts
            // are resolved later in CreateChildControls.
            SuccessText = GetTextFromResources(SuccessText, "UI_ChangePassword_UpdateSuccessful_Text", "Password Update Successful");
            FailedText = GetTextFromResources(FailedText, "UI_ChangePassword_UpdateFailed_Text", "Password Update Failed");
        }

        /// <summary>
        /// The label fields are read here, so the label and button text properties must be set
        /// before child controls are created to take effect.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            #region Current Password

            m_oldPasswordTextBox = new TextBox();
            m_oldPasswordTextBox.ID = "OldPasswordTextBox";
            // Password mode masks the input, and ASP.NET does not write the entered text back into
            // the page after a postback.
            m_oldPasswordTextBox.TextMode = TextBoxMode.Password;

            Label oldPasswordLabel = new Label();
            oldPasswordLabel.Text = GetTextFromResources(m_oldPasswordLabelText, "UI_ChangePassword_CurrentPassword_Label", "Current Password");

            AddControlWithContainer(m_oldPasswordTextBox, oldPasswordLabel);

            #endregion

            #region New Password

            m_newPasswordTextBox = new TextBox();
            m_newPasswordTextBox.ID = "NewPasswordTextBox";
            m_newPasswordTextBox.TextMode = TextBoxMode.Password;

            Label newPasswordLabel = new Label();
            newPasswordLabel.Text = GetTextFromResources(m_newPasswordLabelText, "UI_ChangePassword_NewPassword_Label", "New Password");

            AddControlWithContainer(m_newPasswordTextBox, newPasswordLabel);

            #endregion

            #region Confirm New Password

            m_confirmNewPasswordTextBox = new TextBox();
            m_confirmNewPasswordTextBox.ID = "ConfirmPasswordTextBox";
            m_confirmNewPasswordTextBox.TextMode = TextBoxMode.Password;

            Label confirmNewPasswordLabel = new Label();
            confirmNewPasswordLabel.Text = GetTextFromResources(m_confirmPasswordLabelText, "UI_ChangePassword_ConfirmPassword_Label", "Confirm Password");

            AddControlWithContainer(m_confirmNewPasswordTextBox, confirmNewPasswordLabel);

            #endregion

            #region Change Password Button

            // A plain button element gives no server-side Click event. InnerHtml also puts the
            // resolved text in as markup, without encoding it.
            m_changePasswordButton = new HtmlGenericControl("button");
            m_changePasswordButton.ID = "ChangePasswordButton";
            m_changePasswordButton.InnerHtml = GetTextFromResources(m_changePasswordButtonText, "UI_ChangePassword_SubmitButton_Text", "Change Password");

            AddSubmitButton(m_changePasswordButton);
 
            #endregion
        }

        /// <summary>
        /// The format arguments appear out of order: placeholder {1} is the server ID and {0} is
        /// ClientID. For example, ID "cp" with ClientID "ctl00_cp" yields "id:'cp', parentControl:
        /// 'ctl00_cp', wrongPasswordMessage:" followed by the JSON-quoted message.
        /// </summary>
        public override string GetConfig()
        {
            return String.Format("id:'{1}', parentControl: '{0}', wrongPasswordMessage:{2}",
                         ClientID,
                             ID,
                   GetJsonString(GetTextFromResources(m_wrongPasswordMessageText, "UI_ChangePassword_WrongPassword_Text", "Wrong password supplied.")));
        }

        #region Properties

        /// <summary>
        /// Null or empty falls back to the resource key "UI_ChangePassword_CurrentPassword_Label",
        /// then to "Current Password".
        /// </summary>
        public String OldPasswordLabelText
        {
            get { return m_oldPasswordLabelText; }
            set { m_oldPasswordLabelText = value; }
        }

        public String NewPasswordLabelText
        {
            get { return m_newPasswordLabelText; }
            set { m_newPasswordLabelText = value; }
        }

        public String ConfirmPasswordLabelText
        {
            get { return m_confirmPasswordLabelText; }
            set { m_confirmPasswordLabelText = value; }
        }

        /// <summary>
        /// The value goes into the button's InnerHtml, so markup in it is rendered as markup.
        /// </summary>
        public String ChangePasswordButtonText
        {
            get { return m_changePasswordButtonText; }
            set { m_changePasswordButtonText = value; }
        }

        #endregion

    }
}
