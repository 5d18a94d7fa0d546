/*
 * Renders the group administration panel and hands the client script its data. CreateChildControls
 * builds two forms: one names a new group, the other adds a user by name, each as a label, text
 * box and button in a styled div. GetConfig reads all roles and users through the OWIN context's
 * Identity managers. It appends them, with the localized remove and message texts, to the base
 * configuration as JavaScript object-literal text. The constructor registers the GroupsControl.js
 * resource and the client class name, and the text properties at the end only take effect if set
 * before CreateChildControls and GetConfig read them.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Talbenor.Web.Security.ClaimsAware.Identity.Models;

    using global::Owin;

    using Microsoft.AspNet.Identity.Owin;

    /// <summary>
    /// INamingContainer prefixes child IDs such as GroupNameTextBox with this control's ID, so two
    /// instances on one page render distinct client IDs.
    /// </summary>
    public class GroupsControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// The child control fields are assigned in CreateChildControls and stay null until it has
        /// run.
        /// </summary>
        private TextBox m_groupNameTextBox;

        private HtmlGenericControl m_addGroupButton;

        private HtmlGenericControl m_groupsPanel;

        private HtmlGenericControl m_usersPanel;

        private TextBox m_addUsersToGroupTextBox;

        private HtmlGenericControl m_addUsersToGroupButton;

        /// <summary>
        /// These seven text fields back the public properties below. Apart from their getters, they
        /// are read only in CreateChildControls and GetConfig, each passed to GetTextFromResources
        /// together with a resource key and a default text.
        /// </summary>
        private string m_groupNameLabel;

        private string m_addGroupButtonLabel;

        private string m_removeButtonText;

        private string m_addUserButtonText;

        private string m_addUserLabelText;

        private string m_selectGroupErrorMessage;

        private string m_groupRemovedMessage;

        public GroupsControl()
        {
            this.ControlClass = "Talbenor.UI.Admin.Security.GroupsControl";
            this.ControlScriptCollection.Add("GroupsControl.js", "Talbenor.Web.UI.Controls.Admin.Security.Resources.GroupsControl.js");
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // InstructionText is passed in as the first argument and overwritten with the lookup
            // result.
            this.InstructionText = this.GetTextFromResources(this.InstructionText, "LayersAdmin_Groups_InstructionText", string.Empty);

            // Groups List...
            this.m_groupsPanel = new HtmlGenericControl("div") { ID = "GroupsPanel" };
            this.m_groupsPanel.Attributes.Add("class", "adminGroupsPanel");
            this.Controls.Add(this.m_groupsPanel);

            // GroupName
            this.m_groupNameTextBox = new TextBox { ID = "GroupNameTextBox" };

            // Add button
            this.m_addGroupButton =
                new HtmlGenericControl("button")
                {
                    ID = "AddGroupButton",
                    InnerText = this.GetTextFromResources(this.m_addGroupButtonLabel, "LayersAdmin_Security_AddGroup", "Add Group")
                };

            this.m_addGroupButton.Attributes.Add("class", "adminFloatRight");

            // labelGroupName
            Label labelGroupName = new Label
            {
                Text = this.GetTextFromResources(this.m_groupNameLabel, "LayersAdmin_Security_GroupName", "Group Name")
            };
            var div = new HtmlGenericControl("div");
            div.Controls.Add(labelGroupName);
            div.Controls.Add(this.m_groupNameTextBox);
            div.Controls.Add(this.m_addGroupButton);
            div.Attributes.Add("class", "adminFormField securityAddButton");
            // AssociatedControlID makes the Label render as an HTML label element whose for
            // attribute targets the text box's client ID. It only has to be set before rendering,
            // so setting it after the controls are added is enough.
            labelGroupName.AssociatedControlID = this.m_groupNameTextBox.ID;
            this.m_groupsPanel.Controls.Add(div);

            // users for groups.
            this.m_usersPanel = new HtmlGenericControl("div") { ID = "UsersPanel" };
            this.m_usersPanel.Attributes.Add("class", "adminUsersPanel");
            this.Controls.Add(this.m_usersPanel);

            // The user form mirrors the group form but lives in the separate UsersPanel div.
            this.m_addUsersToGroupTextBox = new TextBox { ID = "AddUsersToGroupTextBox" };
            this.m_addUsersToGroupButton =
                new HtmlGenericControl("button")
                {
                    ID = "AddUsersToGroupButon",
                    InnerHtml = this.GetTextFromResources(this.m_addUserButtonText, "LayersAdmin_Groups_AddUserButton_Text", "add user")
                };

            this.m_addUsersToGroupButton.Attributes.Add("class", "adminFloatRight");
            Label labelAddUsertoGroup = new Label
            {
                Text = this.GetTextFromResources(this.m_addUserLabelText, "LayersAdmin_Groups_AddUserLabel_Text", "username:")
            };
            div = new HtmlGenericControl("div");
            div.Controls.Add(labelAddUsertoGroup);
            div.Controls.Add(this.m_addUsersToGroupTextBox);
            div.Controls.Add(this.m_addUsersToGroupButton);
            div.Attributes.Add("class", "adminFormField securityAddButton");
            labelAddUsertoGroup.AssociatedControlID = this.m_addUsersToGroupTextBox.ID;
            this.m_usersPanel.Controls.Add(div);
        }

        /// <summary>
        /// Builds a fragment of key:value pairs that begins with the base configuration followed by
        /// a comma. The keys are unquoted, so the result is object-literal text, not strict JSON.
        /// </summary>
        public override string GetConfig()
        {
            ApplicationRoleManager roleManager = this.Context.GetOwinContext().GetUserManager<ApplicationRoleManager>();
            // Each role name is escaped, then JSON-encoded, and the names are joined with commas
            // inside groups: [ ]. With no roles the result is "groups: []".
            string[] groupNames = roleManager.Roles.Select(x => x.Name).ToArray();
            List<string> roles = new List<string>();
            foreach (string groupName in groupNames)
            {
                roles.Add(this.GetJsonString(this.EscapeInvalidJavascriptChars(groupName)));
            }

            ApplicationUserManager userManager = this.Context.GetOwinContext().GetUserManager<ApplicationUserManager>();
            // ToArray materializes the whole user store in memory for every GetConfig call.
            ApplicationUser[] users = userManager.Users.ToArray();
            StringBuilder returnedUsers = new StringBuilder();
            if (users.Any())
            {
                returnedUsers.Append("[");
                foreach (ApplicationUser user in users)
                {
                    // The user name fills both userName and label. Two users yield "{ userName:a,
                    // label:a, userId:1 },{ userName:b, label:b, userId:2 }," before the trailing
                    // comma is trimmed, where a, b, 1 and 2 stand for the encoded values.
                    returnedUsers.AppendFormat(
                        "{{ userName:{0}, label:{0}, userId:{1} }},",
                        this.GetJsonString(this.EscapeInvalidJavascriptChars(user.UserName)),
                        this.GetJsonString(user.Id));
                }

                // Every entry ends with a comma, so this always strips the last one before the
                // closing bracket is added.
                if (returnedUsers[returnedUsers.Length - 1] == ',')
                {
                    returnedUsers.Remove(returnedUsers.Length - 1, 1);
                }

                returnedUsers.Append("]");
            }
            else
            {
                // An empty user store still yields a valid empty array, so allUsers is never
                // missing from the output.
                returnedUsers.Append("[]");
            }

            // The three message texts are looked up on each call, so a property changed between
            // renders is picked up by the next GetConfig.
            return string.Format(
                "{0}, groups: [{1}], allUsers:{2} , removeButtonText:{3}, selectGroupErrorMessage:{4}, groupRemovedMessage:{5}",
                base.GetConfig(),
                string.Join(",", roles.ToArray()),
                returnedUsers,
                this.GetJsonString(this.GetTextFromResources(this.m_removeButtonText, "LayersAdmin_Groups_RemoveUserButton_Text", "remove")),
                this.GetJsonString(this.GetTextFromResources(this.m_selectGroupErrorMessage, "LayersAdmin_Groups_SelectAGroupMessage_Text", "please select a group")),
                this.GetJsonString(this.GetTextFromResources(this.m_groupRemovedMessage, "LayersAdmin_Groups_GroupRemoved_Text", "group removed")));
        }

        /// <summary>
        /// Setters store the caller's value without checks. A null value is allowed and is passed
        /// through to GetTextFromResources with the resource key and default.
        /// </summary>
        public string GroupRemovedMessage
        {
            get
            {
                return this.m_groupRemovedMessage;
            }

            set
            {
                this.m_groupRemovedMessage = value;
            }
        }

        public string GroupNameLabel
        {
            get
            {
                return this.m_groupNameLabel;
            }

            set
            {
                this.m_groupNameLabel = value;
            }
        }

        public string AddGroupButtonLabel
        {
            get
            {
                return this.m_addGroupButtonLabel;
            }

            set
            {
                this.m_addGroupButtonLabel = value;
            }
        }

        public string RemoveButtonText
        {
            get
            {
                return this.m_removeButtonText;
            }

            set
            {
                this.m_removeButtonText = value;
            }
        }

        public string AddUserButtonText
        {
            get
            {
                return this.m_addUserButtonText;
            }

            set
            {
                this.m_addUserButtonText = value;
            }
        }

        public string AddUserLabelText
        {
            get
            {
                return this.m_addUserLabelText;
            }

            set
            {
                this.m_addUserLabelText = value;
            }
        }

        public string SelectGroupErrorMessage
        {
            get
            {
                return this.m_selectGroupErrorMessage;
            }

            set
            {
                this.m_selectGroupErrorMessage = value;
            }
        }
    }
}
