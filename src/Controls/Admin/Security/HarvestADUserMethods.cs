/*
 * Supplies fixed user-side names under the same five JSON keys as HarvestADRoleMethods. Each
 * property is get-only and returns a constant string, so every instance serializes to identical
 * JSON.
 */
using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
    public sealed class HarvestADUserMethods : IHarvestADPrincipalMethods
    {
        [JsonProperty("getAll")]
        public string GetAll {
            get { return "GetAllUsers"; }
        }

        [JsonProperty("removeAll")]
        public string RemoveAll {
            get { return "DeleteAllUsers"; }
        }
        [JsonProperty("removePrincipal")]
        public string RemovePrincipal
        {
            get { return "RemoveUserData"; }
        }

        [JsonProperty("harvestPrincipals")]
        public string HarvestPrincipals {
            get { return "HarvestADUsers"; }
        }

        [JsonProperty("removePrincipals")]
        public string RemovePrincipals {
            get { return "RemoveUsers"; }
        }
    }
}
