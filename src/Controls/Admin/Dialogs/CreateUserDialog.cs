/*
 * Builds an admin dialog that holds exactly one child control, chosen in CreateChildControls from
 * the authentication type found in the request's OWIN context. Active Directory gets a harvesting
 * control for users. Federated gets a control for adding and importing individual users. Any other
 * type gets a plain create-user control. The chosen control is both added to Controls and stored
 * in AdminControl, and the two non-default branches also set TitleText from resources. OnPreRender
 * picks the scripts to emit by whether debugging is enabled, and IsLicenced checks one fixed
 * feature string and version.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;

using Microsoft.AspNet.Identity.Owin;
using Talbenor.Web.UI.Controls.Admin.Security;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:CreateUserDialog runat=server></{0}:CreateUserDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class CreateUserDialog : AdminDialogBase, INamingContainer
    {
        /// <summary>
        /// Only the Federated branch reads this; it is copied unchanged onto the federated control,
        /// so setting it has no effect under other authentication types.
        /// </summary>
        public string PermissionsDialogId { get; set; }

        /// <summary>
        /// Passes the same name string to the base that GroupsDialog and ManageUsersDialog pass.
        /// </summary>
        public CreateUserDialog() : base("Talbenor.UI.Admin.Dialogs.AdminDialogBase")
        {
            
        }

        protected override void CreateChildControls()
        {
            // Base setup runs before the switch, so whatever the base adds to Controls precedes
            // the single admin control appended below.
            base.CreateChildControls();

            // The authentication type is read on every CreateChildControls call, so the branch
            // taken is decided per request rather than per instance.
            var authType = Context.GetOwinContext().Get<global::Talbenor.Web.Security.ClaimsAware.IAuthenticationType>();

            // Only ActiveDirectory and Federated have their own cases; every other value,
            // including any added to the enumeration later, takes the default branch.
            switch (authType.Type)
            {
                case global::Talbenor.Web.Security.ClaimsAware.AuthenticationType.ActiveDirectory:

                    // The child ID is built from this dialog's ID, so two dialogs on a page get
                    // distinct child IDs; for example ID "newUser" gives
                    // "newUser_HarvestAdUsersControl". Each text is looked up by key with an empty
                    // first argument and the given literal as the third argument, and the labels
                    // use the "LayersAdmin_HarvestADUser_" key prefix.
                    var harvestControl =
                        new HarvestADPrincipalsControl
                        {
                            ID = ID + "_HarvestAdUsersControl",
                            InstructionText =
                                GetTextFromResources("", "LayersAdmin_HarvestADUser_Instruction_Text",
                                    "harvest all users from active directory and populate the configuration database with them"),
                            ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                            LoadingText =
                                GetTextFromResources("", "LayersAdmin_HarvestADUser_HarvestingText",
                                    "harvesting"),
                            AddFailedText =
                                GetTextFromResources("", "LayersAdmin_HarvestADUser_HarvestFailedText",
                                    "harvest failed"),
                            AllowParentToRender = true,
                            CssClass = "harvestPrincipalsControl",
                            Methods = new HarvestADUserMethods(),
                            Labels = new HarvestADPrincipalLabels("LayersAdmin_HarvestADUser_"),
                            HarvestPrincipalsButtonText =
                                GetTextFromResources("", "LayersAdmin_HarvestADUser_HarvestPrincipalsButtonText",
                                    "harvest users"),
                            DeleteAllPrincipalsButtonText =
                                GetTextFromResources("", "LayersAdmin_HarvestADUser_DeleteAllButtonText",
                                    "delete all"),
                            DeleteSelectedPrincipalsButtonText =
                                GetTextFromResources("", "LayersAdmin_HarvestADUser_DeleteSelectedButtonText",
                                    "delete selected")
                        };

                    // The title is only replaced in the two non-default branches; the default
                    // branch keeps whatever TitleText the dialog already had.
                    TitleText = GetTextFromResources("", "LayersAdmin_HarvestADUser_DialogTitleText",
                                                     "harvest Users");

                    Controls.Add(harvestControl);
                    // AdminControl is set to the same instance that was just added, so the base
                    // sees the control that actually renders.
                    AdminControl = harvestControl;
                    break;

                case global::Talbenor.Web.Security.ClaimsAware.AuthenticationType.Federated:
                    // The dialog passes its own PermissionsDialogId and DialogControllerID through
                    // unchanged, and uses the user-specific Methods, Events and
                    // "LayersAdmin_FederatedUser_" label prefix.
                    var federatedUserControl = new AddFederatedPrincipalControl
                    {
                        ID = ID + "_AddFederatedUsersControl",
                        ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                        AllowParentToRender = true,
                        CssClass = "addFederatedPrincipalControl",
                        PrincipalNameLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedUser_PrincipalNameText", "user name"),
                        PrincipalText =
                            GetTextFromResources("", "LayersAdmin_FederatedUser_PrincipalText",
                                                 "add an individual user"),
                        CreatePrincipalButtonLabel = GetTextFromResources("", "LayersAdmin_FederatedUser_AddButtonText", "add user"),
                        DeleteAllButtonText =
                            GetTextFromResources("", "LayersAdmin_FederatedUser_DeleteAllButtonText", "delete all"),
                        ImportPrincipalText =
                            GetTextFromResources("", "LayersAdmin_FederatedUser_ImportPrincipalText",
                                                 "import users from a file"),
                        ImportPrincipalButtonLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedUser_ImportUsersButtonText",
                                                 "import"),
                        ImportPrincipalLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedUser_ImportUsersText",
                                                 "select file to import"),
                        SelectFileButtonLabel =
                            GetTextFromResources("", "LayersAdmin_FederatedUser_SelectFileButtonText", "select csv file"),
                        Labels = new FederatedPrincipalLabels("LayersAdmin_FederatedUser_"),
                        Methods = new FederatedUserMethods(),
                        Events = new FederatedUserEvents(),
                        PermissionsDialogId = PermissionsDialogId,
                        DialogControllerId = DialogControllerID
                    };

                    TitleText = GetTextFromResources("", "LayersAdmin_FederatedUser_Dialog_Title_Text", "manage users");

                    Controls.Add(federatedUserControl);
                    AdminControl = federatedUserControl;
                    break;
                default:

                    // No resource lookups and no title change are made here; the dialog's own
                    // InstructionText is handed straight to the child.
                    var createUserControl = new CreateUserControl
                    {
                        ID = ID + "_CreateUserControl",
                        ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                        InstructionText = InstructionText,
                        AllowParentToRender = true
                    };

                    Controls.Add(createUserControl);
                    AdminControl = createUserControl;
                    break;
            }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // With debugging on, the unminified base script is emitted by itself; otherwise the
            // minified admin bundle is emitted instead.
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
            // Licensing is checked against the "EXP" feature string at version "9.0".
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
