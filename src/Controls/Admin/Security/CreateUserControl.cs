/*
 * Builds a membership form that either creates a user or edits the signed-in user's e-mail,
 * depending on m_formMode, and passes a client script the mode and an error text for each
 * membership creation failure. The label properties only store override text; CreateChildControls
 * passes each one into GetTextFromResources together with a resource key and an English fallback.
 * In Create mode the form has user name, password, confirm password and e-mail boxes. In Update
 * mode it has only the e-mail box, prefilled from the Membership provider. GetConfig sends the
 * mode as "create" or "update", and sends every error text with an empty override, so only the
 * resource key or its fallback applies.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
    /// <summary>
    /// UI for creating a new user / updating my details.
    /// </summary>
    [ToolboxData("<{0}:CreateUserControl runat=server></{0}:CreateUserControl>")]
    public class CreateUserControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// In Update mode the user name and both password boxes are never created, so these three
        /// stay null.
        /// </summary>
        private TextBox m_userNameTextBox;
        private TextBox m_passwordTextBox;
        private TextBox m_confirmPasswordTextBox;
        private TextBox m_emailTextBox;
        private HtmlGenericControl m_createUserButton;

        /// <summary>
        /// Selects both the fields built in CreateChildControls and the mode string sent in
        /// GetConfig.
        /// </summary>
        public enum Mode
        {
            Create,
            Update,
        }

        /// <summary>
        /// Each is passed as the first argument of GetTextFromResources for the matching label.
        /// </summary>
        string m_userNameLabel;
        string m_passwordLabel;
        string m_confirmPasswordLabel;
        string m_emailLabel;

        string m_createUserButtonLabel;
        string m_updateButtonText;

        Mode m_formMode;

        public CreateUserControl()
        {
            ControlClass = "Talbenor.UI.Admin.Security.CreateUserControl";
            ControlScriptCollection.Add("CreateUserControl.js", "Talbenor.Web.UI.Controls.Admin.Security.Resources.CreateUserControl.js");
            // Create is the default, which gives the full registration form.
            m_formMode = Mode.Create;
        }

        /// <summary>
        /// Gets a config string for the instantiation of the control on the client side.
        /// </summary>
        /// <returns><see cref="String"/> A config string.</returns>
        public override string GetConfig()
        {
            // Retrieve JSON strings
            return String.Format("{0}, mode:{1}, duplicateEmailText:{2}, duplicateProviderUserKeyText: {3}, duplicateUserNameText: {4}, " +
                                "invalidAnswerText: {5}, invalidEmailText: {6}, invalidPasswordText: {7}, invalidProviderUserKeyText: {8}, " +
                                "invalidQuestionText: {9}, invalidUserNameText: {10}, providerErrorText: {11}, userRejectedText:{12}",
            base.GetConfig(),
            m_formMode == Mode.Create ? GetJsonString("create") : GetJsonString("update"),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_DuplicateEmail_Text", "The e-mail address already exists in the database for the application.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_DuplicateProviderUserKey_Text", "The provider user key already exists in the database for the application.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_DuplicateUserName_Text", "The user name already exists in the database for the application.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_InvalidAnswer_Text", "The password answer is not formatted correctly.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_InvalidEmail_Text", "The e-mail address is not formatted correctly.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_InvalidPassword_Text", "The password is not formatted correctly.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_InvalidProviderUserKey_Text", "The provider user key is of an invalid type or format.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_InvalidQuestion_Text", "The password question is not formatted correctly.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_InvalidUserName_Text", "The user name was not found in the database.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_ProviderError_Text", "The provider returned an error that is not described by other MembershipCreateStatus enumeration values.")),
            GetJsonString(GetTextFromResources("", "LayersAdmin_CreateUser_UserRejected_Text", "The user was not created, for a reason defined by the provider."))
            );
        }

        /// <summary>
        /// Rows appear in the order of the AddControlWithContainer calls, after whatever the base
        /// class builds.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The current InstructionText is passed as the first argument, along with a resource
            // key and an empty fallback.
            InstructionText = GetTextFromResources(InstructionText, "LayersAdmin_CreateUser_InstructionText", "");

            // Create-only rows; an update form never shows user name or password fields.
            if (m_formMode == Mode.Create)
            {
                m_userNameTextBox = new TextBox() { ID = "UserNameTextBox" };
                AddControlWithContainer(m_userNameTextBox, new Label() { Text = GetTextFromResources(m_userNameLabel, "LayersAdmin_CreateUser_UserName_Text", "User Name") });

                 // TextBoxMode.Password renders type="password", and ASP.NET does not write the
                 // Text value back into a password box when the page is rendered again.
                 m_passwordTextBox = new TextBox() { ID = "PasswordTextBox", TextMode = TextBoxMode.Password };
                AddControlWithContainer(m_passwordTextBox, new Label() { Text = GetTextFromResources(m_passwordLabel, "LayersAdmin_CreateUser_Password_Text", "Password") });

                m_confirmPasswordTextBox = new TextBox() { ID = "PasswordConfirmTextBox", TextMode = TextBoxMode.Password };
                AddControlWithContainer(m_confirmPasswordTextBox, new Label() { Text = GetTextFromResources(m_confirmPasswordLabel, "LayersAdmin_CreateUser_ConfirmPassword_Text", "Confirm Password") });
            }

            // The e-mail row is built in both modes, so m_emailTextBox is always set after this
            // method runs.
            m_emailTextBox = new TextBox() { ID = "EmailTextBox" };
            AddControlWithContainer(m_emailTextBox, new Label() { Text = GetTextFromResources(m_emailLabel, "LayersAdmin_CreateUser_Email_Text", "Email") });
            // Each argument switches on the mode. In Update mode the text comes from
            // m_updateButtonText, key LayersAdmin_Buttons_UpdateButtonText and fallback "Update";
            // in Create mode it comes from m_createUserButtonLabel, key
            // LayersAdmin_CreateUser_SubmitButton_Text and fallback "Create User". The ID stays
            // CreateUserButton in both modes.
            m_createUserButton = new HtmlGenericControl("button") { ID = "CreateUserButton", InnerText = GetTextFromResources(m_formMode == Mode.Update ? this.m_updateButtonText : m_createUserButtonLabel, m_formMode == Mode.Update ? "LayersAdmin_Buttons_UpdateButtonText" : "LayersAdmin_CreateUser_SubmitButton_Text", m_formMode == Mode.Update ? "Update" : "Create User") };
            m_createUserButton.Attributes.Add("class", "adminFloatRight");
            // The button goes into the form's button area through AddFormButtons, not into a
            // labelled row.
            AddFormButtons(m_createUserButton);

            if (m_formMode == Mode.Update)
            {
                // Populate the output controls with data about the current user - click "Update" to save the results
               string currentUserName = "";
               // Each step of the HttpContext.Current.User chain is checked, so an anonymous
               // request or a missing identity leaves currentUserName empty and skips the lookup
               // below.
               if (HttpContext.Current.User != null && HttpContext.Current.User.Identity != null)
               {
                   if (!String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
                   {
                       currentUserName = HttpContext.Current.User.Identity.Name;
                   }
               }
               if (!String.IsNullOrEmpty(currentUserName))
               {
                   // Membership.GetUser returns null when the provider has no such user, and in
                   // that case the e-mail box stays empty.
                   MembershipUser currentUser = Membership.GetUser(currentUserName);
                   if (currentUser != null)
                   {
                       m_emailTextBox.Text = currentUser.Email;
                   }
               }
            }
        }

        /// <summary>
        /// Override text for the user name label; it is only read in Create mode.
        /// </summary>
        public string UserNameLabel
        {
            get
            {
                return m_userNameLabel;
            }
            set
            {
                m_userNameLabel = value;
            }
        }

        /// <summary>
        /// Override text for the password label; it is only read in Create mode.
        /// </summary>
        public string PasswordLabel
        {
            get
            {
                return m_passwordLabel;
            }
            set
            {
                m_passwordLabel = value;
            }
        }

        /// <summary>
        /// Override text for the confirm password label; it is only read in Create mode.
        /// </summary>
        public string ConfirmPasswordLabel
        {
            get
            {
                return m_confirmPasswordLabel;
            }
            set
            {
                m_confirmPasswordLabel = value;
            }
        }

        /// <summary>
        /// Override text for the e-mail label, read in both modes.
        /// </summary>
        public string EmailLabel
        {
            get
            {
                return m_emailLabel;
            }
            set
            {
                m_emailLabel = value;
            }
        }

        /// <summary>
        /// Button text used when the form is in Create mode.
        /// </summary>
        public string CreateUserButtonLabel
        {
            get
            {
                return m_createUserButtonLabel;
            }
            set
            {
                m_createUserButtonLabel = value;
            }
        }

        /// <summary>
        /// Button text used when the form is in Update mode.
        /// </summary>
        public string UpdateButtonText
        {
            get
            {
                return m_updateButtonText;
            }
            set
            {
                m_updateButtonText = value;
            }
        }
    }
}
