/*
 * Shows a password reset form when the request carries a reset token and user ID that the identity
 * user manager accepts, and otherwise shows a configurable invalid-token message. OnInit reads the
 * token from query parameter a and the user ID from b, looks the user up and validates the token
 * for the ResetPassword purpose. It stores the outcome in m_tokenIsValid and m_user.
 * CreateChildControls and GetJSObject branch on that flag, so OnInit must run before them.
 * GetConfig passes the same token and ID, plus the mismatch text and login URL, to the client
 * object.
 */
using Talbenor.Util;
using Talbenor.Web.Security.ClaimsAware;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Talbenor.Web.UI.Common.Util;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static System.Web.HttpContext;

namespace Talbenor.Web.UI.Controls.Security
{
    public class ResetPasswordControl : SecurityControlBase, INamingContainer
    {
        /// <summary>
        /// Set only in OnInit, and false when claims-aware authentication is not in use, when
        /// either query parameter is missing, or when token validation fails.
        /// </summary>
        private bool m_tokenIsValid;

        /// <summary>
        /// Found in OnInit and looked up again in CreateChildControls if still null. It stays null
        /// when no user matches the ID.
        /// </summary>
        private ApplicationUser m_user;

        public string InvalidTokenText { get; set; }
        public string NewPasswordLabelText { get; set; }
        public string ConfirmNewPasswordLabelText { get; set; }
        public string SubmitButtonText { get; set; }
        public string PasswordsDoNotMatchText { get; set; }
        public string LoginUrl { get; set; }

        public ResetPasswordControl()
        {
            // ControlClass becomes the JavaScript constructor name in the base GetJSObject. The
            // script entry is emitted by the base OnPreRender only when debugging is enabled.
            ControlClass = "Talbenor.UI.ResetPasswordControl";
            ControlScriptCollection.Add("ResetPasswordControl.js", "Talbenor.Web.UI.Controls.Security.Resources.ResetPasswordControl.js");
        }

        protected override void CreateChildControls()
        {
            if (m_tokenIsValid)
            {
                // A failed lookup is logged and leaves m_user null, so the user name span below
                // renders empty instead of the method throwing.
                if (m_user == null)
                {
                    string userId = Current.Request["b"];
                    try
                    {
                        ApplicationUserManager userManager = Current.GetOwinContext().Get<ApplicationUserManager>();
                        m_user = userManager.FindById(userId);
                    }
                    catch (Exception e)
                    {
                        ErrorReporter.WriteError("ResetPassowrdControl CreateChildControls",
                            string.Format("Failed to ger user {0}\r\n{1}", userId, e.ToString()),
                            Utilities.GetErrorLogFolder());
                    }
                }

                HtmlGenericControl userNameContainer = new HtmlGenericControl("div");
                userNameContainer.Attributes.Add("class", "resetPassword_userNameContainer");

                HtmlGenericControl userNameLabel = new HtmlGenericControl("span");
                userNameLabel.InnerHtml = HttpUtility.HtmlEncode(m_user?.UserName);
                userNameLabel.Attributes.Add("class", "resetPassword_userName");

                userNameContainer.Controls.Add(userNameLabel);

                this.Controls.Add(userNameContainer);

                // AddControlWithContainer wraps each label and box pair in an adminFormField div
                // and sets the label's AssociatedControlID again from the box ID.
                Label passwordLabel = new Label { AssociatedControlID = "newPassword", CssClass = "resetPassword_newPasswordLabel", Text = this.NewPasswordLabelText };
                TextBox passwordTextBox = new TextBox { ID = "newPassword", CssClass = "resetPassword_newPassword", TextMode = TextBoxMode.Password };
                AddControlWithContainer(passwordTextBox, passwordLabel);

                Label confirmPasswordLabel = new Label { AssociatedControlID = "confirmNewPassword", CssClass = "resetPassword_newPasswordLabel", Text = this.ConfirmNewPasswordLabelText };
                TextBox confirmPasswordTexBox = new TextBox { ID = "confirmNewPassword", CssClass = "resetPassword_newPassword", TextMode = TextBoxMode.Password };
                AddControlWithContainer(confirmPasswordTexBox, confirmPasswordLabel);

                HtmlGenericControl submitButton = new HtmlGenericControl("button") { ID = "submit" };
                submitButton.Attributes.Add("class", "resetPassword_submitButton");
                submitButton.InnerHtml = this.SubmitButtonText;
                AddSubmitButton(submitButton);
            }
            else
            {
                // The parameterless HtmlGenericControl renders as a span.
                HtmlGenericControl invalidTokenMessage = new HtmlGenericControl
                {
                    InnerHtml = this.InvalidTokenText
                };

                invalidTokenMessage.Attributes.Add("class", "passwordReset_InvalidToken");
                this.Controls.Add(invalidTokenMessage);
            }
        }

        public override string GetJSObject()
        {
            // Returning null when the token is invalid means no client object is constructed. The
            // base OnPreRender still registers a script block, which then holds no code.
            string output = null;
            if (m_tokenIsValid)
            {
                output = base.GetJSObject();
            }
            return output; 
        }

        public override string GetConfig()
        {
            // The result is the base config followed by
            // ,a:<token>,b:<id>,passwordsDoNotMatchText:<text>, loginUrl:<url>, with each value
            // passed through GetJsonString. The base GetJSObject splices this string into its
            // object literal.
            string resetToken = Current.Request["a"];
            string userId = Current.Request["b"];

            return string.Format(@"{0},a:{1},b:{2},passwordsDoNotMatchText:{3}, loginUrl:{4}", base.GetConfig(), 
                GetJsonString(resetToken),GetJsonString(userId), GetJsonString(EscapeInvalidJavascriptChars(this.PasswordsDoNotMatchText)), GetJsonString(LoginUrl)
                );
        }

        protected override void OnInit(EventArgs e)
        {
            IAuthenticationType authType = Current.GetOwinContext().Get<IAuthenticationType>();
            // Token validation needs the identity user manager, so any other authentication type
            // forces the invalid-token view and writes an error log entry.
            if (authType.Type == Talbenor.Web.Security.ClaimsAware.AuthenticationType.ClaimsAware)
            {
                ApplicationUserManager userManager = Current.GetOwinContext().Get<ApplicationUserManager>();

                string resetToken = Current.Request["a"];
                string userId = Current.Request["b"];

                if (!string.IsNullOrEmpty(resetToken) && !string.IsNullOrEmpty(userId))
                {
                    m_user = userManager.FindById(userId);
                    // The validation task is waited on synchronously so the flag is known before
                    // child controls are built.
                    var result = userManager.UserTokenProvider.ValidateAsync("ResetPassword", resetToken, userManager, m_user);
                    result.Wait();
                    m_tokenIsValid = result.Result;
                }
                else
                {
                    m_tokenIsValid = false;
                }
            }
            else
            {
                m_tokenIsValid = false;
                ErrorReporter.WriteError("ResetPassowrdControl",
                        string.Format("cannot reset passwords when authentication is {0}", Enum.GetName(typeof(Talbenor.Web.Security.ClaimsAware.AuthenticationType), authType.Type)),
                        Utilities.GetErrorLogFolder());
            }

            // The base OnInit runs only after m_tokenIsValid and m_user have been set.
            base.OnInit(e);
        }
    }
}
