/*
 * Shows either the user or the group permissions editor inside an admin dialog, chosen by
 * TypeOfPermission when child controls are created. Both editors receive localised texts looked up
 * from resources with English fallbacks, a label set built from a key prefix, and an events
 * object. They differ in ID suffix, combo box label, label prefix and events type. The chosen
 * editor is stored in AdminControl and added to Controls, and the client side uses the base
 * AdminDialogBase class and script.
 */
namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web;
    
    using Talbenor.Web.UI.Controls.Admin.Security;
    
    /// <summary>
    /// Dialog control that wraps the permissions administration controls.
    /// </summary>
    [ToolboxData("<{0}:SecurityDialog runat=server></{0}:SecurityDialog>")]
    [ToolboxItem(true), PersistChildren(false), ParseChildren(ChildrenAsProperties = false)]
    public sealed class SecurityDialog : AdminDialogBase, INamingContainer
    {
        #region Public

        /// <summary>
        /// The type of permissions to control. If set to Users, then the {@link Talbenor.Web.UI.Controls.Admin.Security.UserPermissionsControl UserPermissionsControl}
        /// is used, whilst Groups will set use the 
        /// {@link Talbenor.Web.UI.Controls.Admin.Security.GroupPermissionsControl GroupPermissionsControl}.
        /// </summary>
        public PermissionType TypeOfPermission
        {
            // Returns Users, the first enum member, when the property was never set.
            get
            {
                return m_typeOfPermission;
            }
            set
            {
                // Has to be set before CreateChildControls runs; a later change does not replace
                // the editor already built.
                m_typeOfPermission = value;
            }
        }

        /// <summary>
        /// Constructor for the {@link Talbenor.Web.UI.Controls.Admin.Dialogs.SecurityDialog SecurityDialog} control.
        /// </summary>
        public SecurityDialog() : base("Talbenor.UI.Admin.Dialogs.AdminDialogBase") { }

        /// <inheritdoc />
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Decided once at creation; each of the two declared PermissionType members has its
            // own case.
            switch (m_typeOfPermission)
            {
                case PermissionType.Users:
                    // The ID joins the dialog's own ID and a suffix, so a dialog with ID 'sec'
                    // gives 'secUser_PermissionsControl', and a null ID gives
                    // 'User_PermissionsControl'. Labels come from PermissionLabels with the
                    // 'LayersAdmin_Permissions_User_' prefix, and events from FederatedUserEvents.
                    this.AdminControl = 
                        new UserPermissionsControl
                        {
                            ID = this.ID + "User_PermissionsControl",
                            InstructionText = this.InstructionText,
                            ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                            AllowParentToRender = true,

                            AllowedText = GetTextFromResources("", "LayersAdmin_Permissions_Allowed_Text", "allowed"),
                            DeniedText = GetTextFromResources("", "LayersAdmin_Permissions_Denied_Text", "denied"),
                            AddInPermissionsText = GetTextFromResources("", "LayersAdmin_Permissions_AddInPermissions_Text", "add-in permissions"),
                            SelectionComboBoxLabel = GetTextFromResources("", "LayersAdmin_Permissions_UserName", "user name"),
                            MapPermissionsText = GetTextFromResources("", "LayersAdmin_Permissions_MapPermissions_Text", "map permissions"),
                            UnsetText = GetTextFromResources("", "LayersAdmin_Permissions_NotSet_Text", "not set"),
                            UnsetButtonText = GetTextFromResources("", "LayersAdmin_Permissions_UnsetButton_Text", "not set"),
                            Messages = new PermissionLabels("LayersAdmin_Permissions_User_"),
                            UpdateButtonText = GetTextFromResources("", "LayersAdmin_GenericButtons_UpdateButton_Text", "update"),
                            Events = new FederatedUserEvents()
                        };
                    break;

                case PermissionType.Groups:
                    // Same texts as the user branch except the combo box label, which asks for a
                    // group; labels use GroupPermissionLabels with the
                    // 'LayersAdmin_Permissions_Group_' prefix, and events come from
                    // FederatedRoleEvents.
                    this.AdminControl =
                        new GroupPermissionsControl
                        {
                            ID = this.ID + "Group_PermissionsControl",
                            InstructionText = this.InstructionText,
                            ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                            AllowParentToRender = true,

                            AllowedText = GetTextFromResources("", "LayersAdmin_Permissions_Allowed_Text", "allowed"),
                            DeniedText = GetTextFromResources("", "LayersAdmin_Permissions_Denied_Text", "denied"),
                            SelectionComboBoxLabel = GetTextFromResources("", "LayersAdmin_Permissions_Select_Group_Text", "Select Group"),
                            MapPermissionsText = GetTextFromResources("", "LayersAdmin_Permissions_MapPermissions_Text", "map permissions"),
                            UnsetText = GetTextFromResources("", "LayersAdmin_Permissions_NotSet_Text", "not set"),
                            UnsetButtonText = GetTextFromResources("", "LayersAdmin_Permissions_UnsetButton_Text", "not set"),
                            Messages = new GroupPermissionLabels("LayersAdmin_Permissions_Group_"),
                            UpdateButtonText = GetTextFromResources("", "LayersAdmin_GenericButtons_UpdateButton_Text", "update"),
                            AddInPermissionsText = GetTextFromResources("", "LayersAdmin_Permissions_AddInPermissions_Text", "add-in permissions"),
                            Events = new FederatedRoleEvents()
                        };
                    break;
            }

            // Adds whichever editor the switch assigned to AdminControl.
            this.Controls.Add(this.AdminControl);
        }

        /// <inheritdoc />
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // In debug mode only AdminDialogBase.js is emitted, matching the base client class
            // name passed to the constructor; there is no dialog-specific script.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                this.EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
            }
            else
            {
                this.EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        public override bool IsLicenced()
        {
            // Same product list and version string as the other admin dialogs.
            return IsLicenced(
                "GeognoSIS|Webmap|EXP",
                "9.0"
            );
        }

        #endregion

        #region Properties

        /// <summary>
        /// Selects the editor in CreateChildControls; adding a member also needs a matching case
        /// there.
        /// </summary>
        public enum PermissionType
        {
            Users,
            Groups
        }

        #endregion

        #region Fields

        // Backing fields:
        PermissionType m_typeOfPermission;

        #endregion
    }
}
