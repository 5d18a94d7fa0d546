/*
 * Renders an account form with instruction text, an email box prefilled from the signed-in user's
 * email claim, and a submit button, all built with the base form helpers. The constructor names
 * the client class and adds its debug-only script.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Security.Claims;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Security
{
    public class UserAccountControl : SecurityControlBase
    {
        public string InstructionText { get; set; }
        public string EmailLabel { get; set; }
        public string SubmitButtonText { get; set; }
        public UserAccountControl()
        {
            ControlClass = "Talbenor.UI.UserAccountControl";
            ControlScriptCollection.Add("UserAccountControl.js", "Talbenor.Web.UI.Controls.Security.Resources.UserAccountControl.js");
        }

        protected override void CreateChildControls()
        {
            // The base CreateChildControls runs first, and everything added afterwards goes into
            // the base inner div.
            base.CreateChildControls();

            HtmlGenericControl instruction = new HtmlGenericControl("div");
            instruction.Attributes.Add("class", "userAccountControl_InstructionText");
            instruction.InnerHtml = InstructionText;
            this.Controls.Add(instruction);
            string userEmail = null;
            // If the current user is not a ClaimsPrincipal or has no email claim, userEmail stays
            // null and the box starts empty. If there are several email claims, the first one
            // wins.
            ClaimsPrincipal cp = HttpContext.Current.User as ClaimsPrincipal;
            if(cp != null)
            {
                var emailClaim = cp.Claims.FirstOrDefault(x => x.Type == ClaimTypes.Email);
                userEmail = emailClaim?.Value;
            }
            TextBox emailTextBox = new TextBox { ID = "emailTextBox", CssClass = "userAccountControl_EmailInput", Text=userEmail };
            Label emailLabel = new Label { AssociatedControlID = "emailTextBox", CssClass = "userAccountControl_EmailLabel", Text=EmailLabel };
            AddControlWithContainer(emailTextBox, emailLabel);

            // The single-button AddSubmitButton overload places this button in the right-hand
            // container of the button row.
            HtmlGenericControl submitButton = new HtmlGenericControl("button") { ID = "submit", InnerHtml = SubmitButtonText };
            AddSubmitButton(submitButton);
        }
    }
}
