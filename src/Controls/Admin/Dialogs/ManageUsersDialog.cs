/*
 * Builds a user management dialog whose child control is created straight into AdminControl and
 * then added to Controls. All of its texts come from resource keys. Scripts are emitted according
 * to debugging, and licensing is checked against a fixed feature and version.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;

using Talbenor.Web.UI.Controls.Admin.Security;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:ManageUsersDialog runat=server></{0}:ManageUsersDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class ManageUsersDialog : AdminDialogBase, INamingContainer
    {
        public ManageUsersDialog() : base("Talbenor.UI.Admin.Dialogs.AdminDialogBase")
        {
            
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // AdminControl is assigned before being added, so the base sees the same instance that
            // renders. The instruction text is looked up with an empty literal where the other
            // texts give non-empty ones. Labels use the "LayersAdmin_ManageUsers_" prefix, and the
            // button texts share generic "LayersAdmin_GenericButtons_" keys.
            AdminControl = new ManageUsersControl
            {
                ID = "ManageUsersControl",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                AllowParentToRender = true,
                Labels = new ManageUsersLabels("LayersAdmin_ManageUsers_"),
                InstructionText = GetTextFromResources("", "LayersAdmin_ManageUsers_InstructionText", ""),
                DeleteButtonText = GetTextFromResources("", "LayersAdmin_GenericButtons_RemoveButton_Text", "remove"),
                UpdateButtonText = GetTextFromResources("", "LayersAdmin_GenericButtons_UpdateButton_Text", "update"),
                UserNameText = GetTextFromResources("", "LayersAdmin_ManageUsers_UserName_Text", "user name"),
                EmailAddressText = GetTextFromResources("", "LayersAdmin_ManageUsers_EmailAddress_Text", "email address"),
                LockedText = GetTextFromResources("", "LayersAdmin_ManageUsers_IsLocked_Text", "account locked"),
                SelectUserText = GetTextFromResources("", "LayersAdmin_ManageUsers_SelectUser_Text", "select user")
            };

            Controls.Add(AdminControl);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // Only one script is emitted: either the unminified base script when debugging, or the
            // minified bundle.
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
