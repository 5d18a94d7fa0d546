/*
 * Supplies the objects that AddFederatedPrincipalControl serializes into its client config: an
 * event set, a method set and a label set. The user and role variants have the same JSON keys and
 * differ only in their string values, so one control serves users or roles depending on which pair
 * it is given. The JsonProperty attributes fix the emitted keys, so renaming a C# property leaves
 * the output unchanged, while changing an attribute changes it.
 */
using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
    /// <summary>
    /// Serializes to {"principalSelected":"userSelected"}.
    /// </summary>
    public class FederatedUserEvents : IFederatedEvents
    {
        [JsonProperty("principalSelected")]
        public string PrincipalSelected { get { return "userSelected"; } }
    }

    /// <summary>
    /// Same key as the user variant, with the value roleSelected.
    /// </summary>
    public class FederatedRoleEvents : IFederatedEvents
    {
        [JsonProperty("principalSelected")]
        public string PrincipalSelected { get { return "roleSelected"; } }
    }

    /// <summary>
    /// Each getter returns a fixed name; Newtonsoft serializes these read-only public properties
    /// even though they have no setters.
    /// </summary>
    public class FederatedUserMethods : IFederatedMethods
    {
        [JsonProperty("getAll")]
        public string GetAll { get { return "GetAllUsers"; } }

        [JsonProperty("removeAll")]
        public string RemoveAll { get { return "DeleteAllUsers"; } }

        /// <summary>
        /// The user variant names its single-removal entry RemoveUserData, while the role variant
        /// uses RemoveGroup.
        /// </summary>
        [JsonProperty("removePrincipal")]
        public string RemovePrincipal { get { return "RemoveUserData"; } }

        [JsonProperty("addPrincipal")]
        public string AddPrincipal { get { return "AddFederatedUser"; } }

        [JsonProperty("importPrincipal")]
        public string ImportPrincipal { get { return "ImportFederatedUsers"; } }
    }

    /// <summary>
    /// Matches FederatedUserMethods key for key, so anything that reads one set of keys works with
    /// the other.
    /// </summary>
    public class FederatedRoleMethods : IFederatedMethods
    {
        [JsonProperty("getAll")]
        public string GetAll { get { return "GetAllRoles"; } }

        [JsonProperty("removeAll")]
        public string RemoveAll { get { return "DeleteAllRoles"; } }

        [JsonProperty("removePrincipal")]
        public string RemovePrincipal { get { return "RemoveGroup"; } }

        [JsonProperty("addPrincipal")]
        public string AddPrincipal { get { return "AddFederatedRole"; } }

        [JsonProperty("importPrincipal")]
        public string ImportPrincipal { get { return "ImportFederatedRoles"; } }
    }

    /// <summary>
    /// Builds every message string once, in the constructor, from a resource prefix; each property
    /// keeps its set accessor, so a caller can replace a text afterwards.
    /// </summary>
    public class FederatedPrincipalLabels : LabelBase
    {
        /// <summary>
        /// Backing value for ResourcePrefix, fixed at construction.
        /// </summary>
        string m_resourcePrefix;

        public FederatedPrincipalLabels(string resourcePrefix)
        {
            // Stored before any GetText call, so ResourcePrefix already returns the given prefix
            // while the texts below are loaded.
            this.m_resourcePrefix = resourcePrefix;
            ConfirmOkButtonText = GetText("ConfirmOkButtonText");
            ConfirmCancelButtonText = GetText("ConfirmCancelButtonText");
            ConfirmDeleteAllText = GetText("ConfirmDeleteAllText");
            ConfirmDeletePrincipalText = GetText("ConfirmDeletePrincipalText");
            DeletingAllText = GetText("DeletingAllText");
            DeletingPrincipalText = GetText("DeletingPrincipalText");
            FailedDeletingPrincipalText = GetText("FailedDeletingPrincipalText");
            FailedDeletingAllText = GetText("FailedDeletingAllText");
            GettingAllText = GetText("GettingAllText");
            FailedGettingAllText = GetText("FailedGettingAllText");
            SuccessDeleteAllText = GetText("SuccessDeleteAllText");
            SuccessDeletePrincipalText = GetText("SuccessDeletePrincipalText");
            AddingPrincipalText = GetText("AddingPrincipalText");
            FailedAddingPrincipalText = GetText("FailedAddingPrincipalText");
            GridNameColumnText = GetText("GridNameColumnText");
            RemovePrincipalButtonText = GetText("RemovePrincipalButtonText");
            ConfirmTitleText = GetText("ConfirmTitleText");
            ImportingPrincipalsText = GetText("ImportingPrincipalsText");
            ImportPrincipalsFailedText = GetText("ImportPrincipalsFailedText");
            ImportPrincipalsSuccessText = GetText("ImportPrincipalsSuccessText");
            PrincipalPermissionsButtonText = GetText("PrincipalPermissionsButtonText");
        }

        /// <summary>
        /// JsonIgnore keeps the prefix out of the serialized messages object, so only the text
        /// properties are emitted.
        /// </summary>
        [JsonIgnore()]
        public override string ResourcePrefix
        {
            get { return m_resourcePrefix; }
        }

        /// <summary>
        /// Each text is emitted under its camel-case JsonProperty key; for example,
        /// ConfirmOkButtonText becomes confirmOkButtonText.
        /// </summary>
        [JsonProperty("confirmOkButtonText")]
        public string ConfirmOkButtonText { get; set; }
        [JsonProperty("confirmCancelButtonText")]
        public string ConfirmCancelButtonText { get; set; }
        [JsonProperty("confirmTitleText")]
        public string ConfirmTitleText { get; set; }
        [JsonProperty("confirmDeleteAllText")]
        public string ConfirmDeleteAllText { get; set; }
        [JsonProperty("confirmDeletePrincipalText")]
        public string ConfirmDeletePrincipalText { get; set; }
        [JsonProperty("deletingAllText")]
        public string DeletingAllText { get; set; }
        [JsonProperty("deletingPrincipalText")]
        public string DeletingPrincipalText { get; set; }
        [JsonProperty("failedDeletingPrincipalText")]
        public string FailedDeletingPrincipalText { get; set; }
        [JsonProperty("failedDeletingAllText")]
        public string FailedDeletingAllText { get; set; }
        [JsonProperty("gettingAllText")]
        public string GettingAllText { get; set; }
        [JsonProperty("failedGettingAllText")]
        public string FailedGettingAllText { get; set; }
        [JsonProperty("successDeleteAllText")]
        public string SuccessDeleteAllText { get; set; }
        [JsonProperty("successDeletePrincipalText")]
        public string SuccessDeletePrincipalText { get; set; }
        [JsonProperty("addingPrincipalText")]
        public string AddingPrincipalText { get; set; }
        [JsonProperty("failedAddingPrincipalText")]
        public string FailedAddingPrincipalText { get; set; }
        [JsonProperty("gridNameColumnText")]
        public string GridNameColumnText { get; set; }
        [JsonProperty("removePrincipalButtonText")]
        public string RemovePrincipalButtonText { get; set; }
        [JsonProperty("importingPrincipalsText")]
        public string ImportingPrincipalsText { get; set; }
        [JsonProperty("importPrincipalsFailedText")]
        public string ImportPrincipalsFailedText { get; set; }
        [JsonProperty("importPrincipalsSuccessText")]
        public string ImportPrincipalsSuccessText { get; set; }
        /// <summary>
        /// Loaded last in the constructor; a new text needs both a property here and a GetText call
        /// above, or it serializes as null.
        /// </summary>
        [JsonProperty("principalPermissionsButtonText")]
        public string PrincipalPermissionsButtonText { get; set; }
     }
}
