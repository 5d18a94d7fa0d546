/*
 * Builds an admin dialog for roles that holds one child control, chosen in CreateChildControls
 * from the authentication type in the request's OWIN context. Active Directory gets a harvesting
 * control for roles. Federated gets a control for adding and importing roles. Any other type gets
 * a groups control. The chosen control is added to Controls and also stored in AdminControl. The
 * layout mirrors CreateUserDialog, but with role keys, methods and events, and the default child
 * gets no AllowParentToRender setting.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;

using Microsoft.AspNet.Identity.Owin;
using Talbenor.Web.UI.Controls.Admin.Security;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:GroupsDialog runat=server></{0}:GroupsDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class GroupsDialog : AdminDialogBase, INamingContainer
    {
        private GroupsControl m_groupsControl;

        /// <summary>
        /// Read only by the Federated branch, where it is copied onto the role control; it has no
        /// effect under other authentication types.
        /// </summary>
        public string PermissionsDialogId { get; set; }

        public GroupsDialog()
            : base("Talbenor.UI.Admin.Dialogs.AdminDialogBase")
        {
        }

        protected override void CreateChildControls()
        {
            // The base runs first, so any base children come before the one admin control that the
            // switch appends.
            base.CreateChildControls();

            // The authentication type comes from the per-request OWIN context, so which control is
            // built can differ between requests.
            var authType = Context.GetOwinContext().Get<global::Talbenor.Web.Security.ClaimsAware.IAuthenticationType>();

            // Values other than ActiveDirectory and Federated all fall through to the groups
            // control.
            switch (authType.Type)
            {
                case global::Talbenor.Web.Security.ClaimsAware.AuthenticationType.ActiveDirectory:

                    // The ID suffix "_HarvestAdRolesControl" keeps this child distinct from the
                    // user dialog's harvest control; for example dialog ID "roles" gives
                    // "roles_HarvestAdRolesControl". Texts come from "LayersAdmin_HarvestADRole_"
                    // keys, with the literal as the third argument.
                    var harvestControl =
                        new HarvestADPrincipalsControl
                        {
                            ID = ID + "_HarvestAdRolesControl",
                            InstructionText =
                                GetTextFromResources("", "LayersAdmin_HarvestADRole_Instruction_Text",
                                    "harvest all roles from active directory and populate the configuration database with them"),
                            ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                            LoadingText =
                                GetTextFromResources("", "LayersAdmin_HarvestADRole_HarvestingText",
                                    "harvesting"),
                            AddFailedText =
                                GetTextFromResources("", "LayersAdmin_HarvestADRole_HarvestFailedText",
                                    "harvest failed"),
                            AllowParentToRender = true,
                            CssClass = "harvestPrincipalsControl",
                            Methods = new HarvestADRoleMethods(),
                            Labels = new HarvestADPrincipalLabels("LayersAdmin_HarvestADRole_"),
                            HarvestPrincipalsButtonText =
                                GetTextFromResources("", "LayersAdmin_HarvestADRole_HarvestPrincipalsButtonText",
                                    "harvest roles"),
                            DeleteAllPrincipalsButtonText =
                                GetTextFromResources("", "LayersAdmin_HarvestADRole_DeleteAllButtonText",
                                    "delete all"),
                            DeleteSelectedPrincipalsButtonText =
                                GetTextFromResources("", "LayersAdmin_HarvestADRole_DeleteSelectedButtonText",
                                    "delete selected")
                        };

                    // Setting the title after building the control gives the dialog a
                    // role-specific heading only in this branch.
                    TitleText = GetTextFromResources("", "LayersAdmin_HarvestADRole_DialogTitleText",
                                                     "harvest roles");

                    Controls.Add(harvestControl);
                    // The same instance is both rendered as a child and exposed through
                    // AdminControl.
                    AdminControl = harvestControl;
                    break;

                case global::Talbenor.Web.Security.ClaimsAware.AuthenticationType.Federated:
                    // Uses the role Methods and Events and the "LayersAdmin_FederatedRole_" label
                    // prefix, and passes PermissionsDialogId and DialogControllerID through
                    // unchanged from this dialog.
                    var federatedRoleControl = new AddFederatedPrincipalControl
                    {
                        ID = ID + "_AddFederatedRolesControl",
                        ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                        AllowParentToRender = true,
                        CssClass = "addFederatedPrincipalControl",
                        PrincipalNameLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedRole_PrincipalNameText", "role name"),
                        PrincipalText =
                            GetTextFromResources("", "LayersAdmin_FederatedRole_PrincipalText",
                                                 "add an individual role"),
                        CreatePrincipalButtonLabel = GetTextFromResources("", "LayersAdmin_FederatedRole_AddButtonText", "add role"),
                        DeleteAllButtonText =
                            GetTextFromResources("", "LayersAdmin_FederatedRole_DeleteAllButtonText", "delete all"),
                        ImportPrincipalText =
                            GetTextFromResources("", "LayersAdmin_FederatedRole_ImportPrincipalText",
                                                 "import roles from a file"),
                        ImportPrincipalButtonLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedRole_ImportUsersButtonText",
                                                 "import"),
                        ImportPrincipalLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedRole_ImportUsersText",
                                                 "select file to import"),
                        SelectFileButtonLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedRole_SelectFileButtonText", "select csv file"),
                        Labels = new FederatedPrincipalLabels("LayersAdmin_FederatedRole_"),
                        Methods = new FederatedRoleMethods(),
                        Events = new FederatedRoleEvents(),
                        PermissionsDialogId = PermissionsDialogId,
                        DialogControllerId = DialogControllerID
                    };

                    // The title is replaced only for the federated case; the default branch keeps
                    // the existing TitleText.
                    TitleText = GetTextFromResources("", "LayersAdmin_FederatedRole_Dialog_Title_Text", "manage roles");

                    Controls.Add(federatedRoleControl);
                    AdminControl = federatedRoleControl;
                    break;
                default:

                    // Unlike the other branches, no CssClass, AllowParentToRender or title is set
                    // here; only the ID, the script placeholder and the dialog's own
                    // InstructionText are passed.
                    var groupsControl = new GroupsControl
                    {
                        ID = ID + "_GroupsControl",
                        ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                        InstructionText = InstructionText
                    };

                    Controls.Add(groupsControl);
                    AdminControl = groupsControl;
                    break;
            }
        }
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // With debugging on, only the unminified base script is emitted; otherwise only the
            // minified admin bundle is.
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
            // Licensing is checked against the same "EXP" feature string and "9.0" version as the
            // user dialog.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
