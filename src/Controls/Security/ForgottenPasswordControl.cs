/*
 * Builds a forgotten-password form: an instruction block, an email text box with its label, and a
 * submit button element. Client-side behaviour comes from the script registered in the
 * constructor. Unlike the other security forms, its texts come straight from the properties, with
 * no resource fallback, so unset properties render empty.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Talbenor.Web.UI.Controls.Security
{
    public class ForgottenPasswordControl : SecurityControlBase, INamingContainer
    {
        public string InstructionText { get; set; }

        public string EmailLabel { get; set; }

        public string SubmitButtonText { get; set; }

        public string SendingText { get; set; }


        public ForgottenPasswordControl()
        {
            this.ControlClass = "Talbenor.UI.ForgottenPasswordControl";
            ControlScriptCollection.Add("ForgottenPasswordControl.js", typeof(ForgottenPasswordControl).Namespace + ".Resources.ForgottenPasswordControl.js");
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();


            HtmlGenericControl SendingEmailText = new HtmlGenericControl("div");
            SendingEmailText.Attributes.Add("class", "forgotPassword_InstructionText");
            // InstructionText is set as InnerHtml, so any markup in it is rendered.
            SendingEmailText.InnerHtml = InstructionText;
            Controls.Add(SendingEmailText);


            var emailInput = new TextBox
            {
                ID = "email",
                CssClass = "forgotPassword_emailInput"
            };

            // AssociatedControlID makes the Label render as a label element whose for attribute
            // points at the email box's client ID.
            var emailLabel = new Label
            {
                AssociatedControlID = "email",
                CssClass = "forgotPassword_emailLabel",
                Text = EmailLabel
            };

            AddControlWithContainer(emailInput, emailLabel);

            var submitButton = new HtmlGenericControl("button");
            submitButton.ID = "submit";
            submitButton.InnerHtml = SubmitButtonText;
            AddSubmitButton(submitButton);
        }

        /// <summary>
        /// Appends to whatever the base config returns. SendingText is escaped for JavaScript and
        /// then wrapped by GetJsonString before it follows ",sendingEmailText:".
        /// </summary>
        public override string GetConfig()
        {
            return String.Format("{0},sendingEmailText:{1}",
                base.GetConfig(), GetJsonString(EscapeInvalidJavascriptChars(SendingText)));
        }
    }//Class
}//Namespace
