/*
 * Gathers the localized texts the user-management client script uses: the delete dialog's text,
 * title and buttons, and loading and failure messages for the user list and a single user.
 * Json.NET serializes them as one flat object with camelCase keys. ManageUsersControl holds an
 * instance in Labels and writes it under messages.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    using Newtonsoft.Json;

    public class ManageUsersLabels : LabelBase
    {
        /// <summary>
        /// The prefix is stored before the eight GetText calls, so ResourcePrefix already returns
        /// it while they run. Each call passes only a fixed key suffix such as "DeleteUserText".
        /// </summary>
        public ManageUsersLabels(string resourcePrefix)
        {
            m_resourcePrefix = resourcePrefix;

            // delete user dialog content
            DeleteDialogText = GetText("DeleteUserText");
            DeleteDialogTitle = GetText("DeleteUserTitle");
            DeleteDialogConfirmButtonText = GetText("DeleteUserConfirm");
            DeleteDialogCancelButtonText = GetText("DeleteUserCancel");

            // getting/failing to get users message.
            GettingPrincipalsText = GetText("GettingPrincipalsText");
            FailedGettingPrincipalsText = GetText("FailedGettingPrincipalsText");

            // getting/failing to get user details.
            GettingPrincipalText = GetText("GettingPrincipalText");
            FailedGettingPrincipalText = GetText("FailedGettingPrincipalText");
        }

        /// <summary>
        /// JsonIgnore on the prefix field and property keeps the resource prefix out of the
        /// serialized messages object, leaving only the eight text keys.
        /// </summary>
        [JsonIgnore]
        private string m_resourcePrefix;

        [JsonIgnore]
        public override string ResourcePrefix
        {
            get { return m_resourcePrefix; }
        }

        /// <summary>
        /// JsonProperty fixes the client-side key. For example, DeleteDialogText is written as
        /// "deleteDialogText" whatever the C# property is called.
        /// </summary>
        [JsonProperty("deleteDialogText")]
        public string DeleteDialogText { get; set; }

        [JsonProperty("deleteDialogTitle")]
        public string DeleteDialogTitle { get; set; }

        [JsonProperty("deleteDialogConfirmButtonText")]
        public string DeleteDialogConfirmButtonText { get; set; }

        [JsonProperty("deleteDialogCancelButtonText")]
        public string DeleteDialogCancelButtonText { get; set; }

        [JsonProperty("gettingPrincipalsText")]
        public string GettingPrincipalsText { get; set; }

        [JsonProperty("failedGettingPrincipalsText")]
        public string FailedGettingPrincipalsText { get; set; }

        [JsonProperty("gettingPrincipalText")]
        public string GettingPrincipalText { get; set; }

        [JsonProperty("failedGettingPrincipalText")]
        public string FailedGettingPrincipalText { get; set; }
    }
}
