/*
 * Gathers four localized status texts for the permission client script: the loading and failure
 * messages for the principal list and for a principal's permissions. They serialize as a flat
 * camelCase JSON object. GroupPermissionLabels extends it with a group-selection text, and
 * PermissionBaseControl writes its Messages instance under messages.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    using Newtonsoft.Json;

    /// <summary>
    /// Permission Labels
    /// </summary>
    public class PermissionLabels : LabelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionLabels"/> class.
        /// </summary>
        public PermissionLabels(string resourcePrefix)
        {
            // The prefix is assigned before the four GetText calls, so ResourcePrefix returns it
            // while they run.
            m_resourcePrefix = resourcePrefix;

            this.FailedToGetPrincipalsText = GetText("FailedToGetPrincipals_Text");
            this.GettingPrincipalsText = GetText("GettingPrincipals_Text");
            this.FailedToGetPrincipalPermissionsText = GetText("FailedToGetPrincipalPermissions_Text");
            this.GettingPrincipalPermissionsText = GetText("GettingPrincipalPermissions_Text");
        }

        [JsonIgnore]
        private string m_resourcePrefix;

        /// <summary>
        /// JsonIgnore keeps the prefix out of the serialized object, so only the text properties,
        /// including any added by GroupPermissionLabels, reach the client.
        /// </summary>
        [JsonIgnore]
        public override string ResourcePrefix
        {
            get { return m_resourcePrefix; }
        }

        [JsonProperty("failedToGetPrincipalsText")]
        public string FailedToGetPrincipalsText { get; set; }

        [JsonProperty("gettingPrincipalsText")]
        public string GettingPrincipalsText { get; set; }

        [JsonProperty("failedToGetPrincipalPermissionsText")]
        public string FailedToGetPrincipalPermissionsText { get; set; }

        [JsonProperty("gettingPrincipalPermissionsText")]
        public string GettingPrincipalPermissionsText { get; set; }
    }
}
