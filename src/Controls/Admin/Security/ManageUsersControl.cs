/*
 * Renders the user administration panel. It has a user-selection box and a detail form with user
 * name, email, a locked checkbox, and delete and update buttons. The constructor picks which
 * scripts to register based on whether the application runs with debugging enabled. GetConfig
 * sends the localized Labels to the client under messages. Label captions come from the text
 * properties and are read during CreateChildControls, so callers must set them first.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Talbenor.Web.Security.ClaimsAware.Identity.Models;

    using global::Owin;

    using Microsoft.AspNet.Identity.Owin;

    using Newtonsoft.Json;

    public class ManageUsersControl : AdminControlBase, INamingContainer
    {
        public ManageUsersLabels Labels { get; set; }

        public string UserNameText { get; set; }

        public string EmailAddressText { get; set; }

        public string LockedText { get; set; }

        public string SelectUserText { get; set; }

        /// <summary>
        /// HttpContext.Current must be available when the control is constructed, because
        /// IsDebuggingEnabled is read here.
        /// </summary>
        public ManageUsersControl()
        {
            ControlClass = "Talbenor.UI.Admin.Security.ManageUsersControl";

            // In debug mode only the standalone ManageUsersControl.js resource is registered.
            // Otherwise the two minimised script bundles are registered instead.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                ControlScriptCollection.Add("ManageUsersControl.js", "Talbenor.Web.UI.Controls.Admin.Security.Resources.ManageUsersControl.js");
            }
            else
            {
                ControlScriptCollection.Add("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
                ControlScriptCollection.Add("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
            }
        }

        public override string GetConfig()
        {
            ApplicationUserManager userManager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();

            ApplicationUser[] users = userManager.Users.ToArray();

            // Yields "<base>, messages: {...}" with the JsonProperty names from ManageUsersLabels.
            // A null Labels gives "messages: null".
            return string.Format("{0}, messages: {1}", base.GetConfig(), JsonConvert.SerializeObject(Labels));
        }

        /// <summary>
        /// Both containers are filled completely and only attached at the end, in the order
        /// selection area then detail form.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // users list.
            HtmlGenericControl selectUserContainer = new HtmlGenericControl("div")
                                                         {
                                                             ID = "selectUserContainer"
                                                         };
            selectUserContainer.Attributes.Add("class", "selectUserContainer ui-helper-clearfix");

            TextBox selectUserTextBox =new TextBox { ID = "selectUser", CssClass = "selectUser" };
            this.AddControlWithContainer(selectUserTextBox, new Label() { Text = this.SelectUserText }, "selectUserContainerInner", selectUserContainer);
            
            // user details.
            HtmlGenericControl userDetailsContainer = new HtmlGenericControl("div")
                                                          {
                                                              ID = "userDetailsContainer"
                                                          };
            userDetailsContainer.Attributes.Add("class", "userDetailsContainer ui-helper-clearfix");

            HtmlGenericControl deleteButtonContainer = new HtmlGenericControl("div")
            {
                ID = "deleteButtonContainer"
            };
            deleteButtonContainer.Attributes.Add("class", "deleteButtonContainer ui-helper-clearfix");

            userDetailsContainer.Controls.Add(deleteButtonContainer);

            HtmlButton deleteButton = new HtmlButton { ID = "deleteButton" };
            deleteButton.Attributes.Add("class", "deleteButton adminFloatRight");
            // DeleteButtonText and UpdateButtonText are inherited members. Assigned through
            // InnerHtml, they are emitted as markup rather than encoded text.
            deleteButton.InnerHtml = this.DeleteButtonText;
            deleteButtonContainer.Controls.Add(deleteButton);

            TextBox userNameTextBox = new TextBox { CssClass = "userName", ID = "userName" };
            this.AddControlWithContainer(userNameTextBox, new Label() { Text = this.UserNameText }, "userNameContainer", userDetailsContainer);

            TextBox emailAddressTextBox = new TextBox { CssClass = "userName", ID = "emailAddress" };
            this.AddControlWithContainer(emailAddressTextBox, new Label() { Text = this.EmailAddressText }, "emailContainer", userDetailsContainer);

            // This is a plain HTML input with type checkbox, not a server checkbox control;
            // nothing here reads its state.
            HtmlGenericControl lockUserCheckBox = new HtmlGenericControl("input") { ID = "isLocked" };
            lockUserCheckBox.Attributes.Add("class", "isLocked");
            lockUserCheckBox.Attributes.Add("type", "checkbox");
            this.AddControlWithContainer(lockUserCheckBox, new Label() { Text = this.LockedText }, "lockedContainer", userDetailsContainer);

            HtmlGenericControl updateButtonContainer = new HtmlGenericControl("div")
            {
                ID = "updateButtonContainer"
            };
            updateButtonContainer.Attributes.Add("class", "updateButtonContainer ui-helper-clearfix");
            userDetailsContainer.Controls.Add(updateButtonContainer);

            HtmlButton updateButton = new HtmlButton { ID = "updateButton" };
            updateButton.Attributes.Add("class", "updateButton  adminFloatRight");
            updateButton.InnerHtml = this.UpdateButtonText;
            updateButtonContainer.Controls.Add(updateButton);

            // The two containers are added last, so any controls added by base.CreateChildControls
            // come before them.
            this.Controls.Add(selectUserContainer);
            this.Controls.Add(userDetailsContainer);
        }
    }
}
