/*
 * Builds a login form with a user name box, a masked password box and a submit button element,
 * each placed through the base class's container helpers. It registers the client class
 * LoginControl and its script. Labels and button text use the properties when set, and otherwise
 * resource keys with English defaults. GetConfig gives the client object the server ID, the parent
 * client ID and the wrong-password message. A licence check gates the control using the same
 * feature string as the header container and slider.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Security
{
    public class LoginControl : SecurityControlBase, INamingContainer 
    {
        private TextBox m_userNameTextBox;
        private TextBox m_passwordTextBox;
        private HtmlGenericControl m_submitButton;

        private String m_userNameLabel;
        private String m_passwordLabel;
        private String m_submitButtonText;

        private String m_wrongPasswordMessageText;
        private String m_failedText;
        
        public LoginControl() 
        {
            this.ControlClass = "Talbenor.UI.LoginControl";
            ControlScriptCollection.Add("LoginControl.js", typeof(LoginControl).Namespace + ".Resources.LoginControl.js");

            // m_failedText is still null at this point, because no initializer or property assigns
            // it before the constructor body runs.
            FailedText = GetTextFromResources(m_failedText, "UI_LoginControl_Failed_Text", "Failed");
        }

        /// <summary>
        /// As in ChangePasswordControl, {1} is the server ID and {0} is ClientID. Only the message
        /// passes through GetJsonString.
        /// </summary>
        public override string GetConfig()
        {
            return String.Format("id:'{1}', parentControl: '{0}', wrongPasswordMessage:{2}",
                        ClientID,
                           ID,
                  GetJsonString(GetTextFromResources(m_wrongPasswordMessageText, "UI_LoginControl_WrongPassword_Text", "Wrong password supplied.")));
        }      

        /// <summary>
        /// The label fields are read here, so they must be set before child creation to replace the
        /// resource text.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            #region User Name

            // The user name box stays in normal text mode, so its value is shown and survives a
            // postback.
            this.m_userNameTextBox = new TextBox();
            this.m_userNameTextBox.ID = "UserNameTextBox";

            Label userNameLabel = new Label();
            userNameLabel.Text = GetTextFromResources(m_userNameLabel, "UI_LoginControl_UserName_Text", "Username");

            AddControlWithContainer(m_userNameTextBox, userNameLabel);

            #endregion

            #region Password

            m_passwordTextBox = new TextBox();
            m_passwordTextBox.ID = "PasswordTextBox";
            m_passwordTextBox.TextMode = TextBoxMode.Password;

            Label passwordLabel = new Label();
            passwordLabel.Text = GetTextFromResources(m_passwordLabel, "UI_LoginControl_Password_Text", "Password");

            AddControlWithContainer(m_passwordTextBox, passwordLabel);


            #endregion

            #region Submit Button

            m_submitButton = new HtmlGenericControl("button");
            m_submitButton.ID = "SubmitButton";
            // Here InnerText HTML-encodes the button text, whereas ChangePasswordControl uses
            // InnerHtml.
            m_submitButton.InnerText = GetTextFromResources(m_submitButtonText, "UI_LoginControl_Submit_Text", "Submit");

            AddSubmitButton(m_submitButton);
 
            #endregion
        }

        #region Properties

        public String UserNameLabel
        {
            get { return m_userNameLabel; }
            set { m_userNameLabel = value; }
        }

        public String PasswordLabel
        {
            get { return m_passwordLabel; }
            set { m_passwordLabel = value; }
        }

        public String SubmitButtonText
        {
            get { return m_submitButtonText; }
            set { m_submitButtonText = value; }
        }


        /// <summary>
        /// GetConfig reads this each time it runs, so setting it at any point before the config is
        /// generated changes the client message.
        /// </summary>
        public String WrongPasswordMessageText
        {
            get { return m_wrongPasswordMessageText; }
            set { m_wrongPasswordMessageText = value; }
        }

        #endregion

        /// <summary>
        /// The feature and version strings are passed to the base IsLicenced overload.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
