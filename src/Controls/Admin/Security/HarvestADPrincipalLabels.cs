/*
 * Collects the display strings for the principal harvesting controls and exposes them as camelCase
 * JSON properties. The constructor stores the resource prefix, then fills every text property by
 * calling the inherited GetText with a fixed key, so all values are set at construction. The
 * public setters allow overriding them afterwards. When serialized with Json.NET, each string
 * appears under its JsonProperty name and the prefix is left out.
 */
using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
    public class HarvestADPrincipalLabels : LabelBase
    {
        /// <summary>
        /// Prefix handed in at construction and returned by ResourcePrefix; it has no setter, so it
        /// cannot change once the object is built.
        /// </summary>
        private string m_resourcePrefix;

        public HarvestADPrincipalLabels(string resourcePrefix)
        {
            // Stored before any GetText call, so anything that reads ResourcePrefix while those
            // calls run sees this prefix rather than null.
            m_resourcePrefix = resourcePrefix;

            // Adding a label needs a property, its JsonProperty name and a matching GetText line
            // here; a property without a line here stays null unless it is set later.
            HarvestSuccessText = GetText("HarvestSuccessText");
            PrincipalNameLabelText = GetText("PrincipalNameLabelText");
            ConfirmOKButtonText = GetText("ConfirmOkButtonText");
            ConfirmCancelButtonText = GetText("ConfirmCancelButtonText");
            ConfirmTitleText = GetText("ConfirmTitleText");
            ConfirmDeleteAllText = GetText("ConfirmDeleteAllText");
            ConfirmDeletePrincipalText = GetText("ConfirmDeletePrincipalText");
            DeletingPrincipalText = GetText("DeletingPrincipalText");
            DeletingAllPrincipalsText = GetText("DeletingAllPrincipalsText");
            FailedDeletingAllPrincipalsText = GetText("FailedDeletingAllPrincipalsText");
            RemovePrincipalButtonText = GetText("RemovePrincipalButtonText");
            GettingAllPrincipalsText = GetText("GettingAllPrincipalsText");
            FailedGettingAllPrincipalsText = GetText("FailedGettingAllPrincipalsText");
            FailedDeletingPrincipalText = GetText("FailedDeletingPrincipalText");
            DeletedPrincipalSuccessText = GetText("DeletedPrincipalSuccessText");
            ConfirmDeleteSelectedText = GetText("ConfirmDeleteSelectedText");
            DeleteSelectedPrincipalsSuccessText = GetText("DeleteSelectedPrincipalsSuccessText");
            DeleteSelectedPrincipalsFailedText = GetText("DeleteSelectedPrincipalsFailedText");
            DeletingSelectedPrincipalsText = GetText("DeletingSelectedPrincipalsText");

        }

        /// <summary>
        /// Excluded from serialization, so the JSON carries only the label strings and not the
        /// prefix.
        /// </summary>
        [JsonIgnoreAttribute]
        public override string ResourcePrefix {
            get { return m_resourcePrefix; }
        }

        /// <summary>
        /// These names are the camelCase keys of the serialized object; renaming one changes the
        /// key that every reader of the JSON must use.
        /// </summary>
        [JsonProperty("harvestSuccessText")]
        public string HarvestSuccessText { get; set; }

        [JsonProperty("principalNameLabelText")]
        public string PrincipalNameLabelText { get; set; }

        [JsonProperty("confirmOKButtonText")]
        public string ConfirmOKButtonText { get; set; }

        [JsonProperty("confirmCancelButtonText")]
        public string ConfirmCancelButtonText { get; set; }

        [JsonProperty("confirmTitleText")]
        public string ConfirmTitleText { get; set; }

        [JsonProperty("confirmDeleteAllText")]
        public string ConfirmDeleteAllText { get; set; }

        [JsonProperty("confirmDeleteSelectedText")]
        public string ConfirmDeleteSelectedText { get; set; }

        [JsonProperty("confirmDeletePrincipalText")]
        public string ConfirmDeletePrincipalText { get; set; }

        [JsonProperty("deletingAllPrincipalsText")]
        public string DeletingAllPrincipalsText { get; set; }

        [JsonProperty("deletingPrincipalText")]
        public string DeletingPrincipalText { get; set; }

        [JsonProperty("failedDeletingAllPrincipalsText")]
        public string FailedDeletingAllPrincipalsText { get; set; }

        [JsonProperty("removePrincipalButtonText")]
        public string RemovePrincipalButtonText { get; set; }

        [JsonProperty("gettingAllPrincipalsText")]
        public string GettingAllPrincipalsText { get; set; }

        [JsonProperty("failedGettingAllPrincipalsText")]
        public string FailedGettingAllPrincipalsText { get; set; }

        [JsonProperty("failedDeletingPrincipalText")]
        public string FailedDeletingPrincipalText { get; set; }

        [JsonProperty("deletedPrincipalSuccessText")]
        public string DeletedPrincipalSuccessText { get; set; }

        [JsonProperty("deleteSelectedPrincipalsFailedText")]
        public string DeleteSelectedPrincipalsFailedText { get; set; }

        [JsonProperty("deleteSelectedPrincipalsSuccessText")]
        public string DeleteSelectedPrincipalsSuccessText { get; set; }

        [JsonProperty("deletingSelectedPrincipalsText")]
        public string DeletingSelectedPrincipalsText { get; set; }
    }
}
