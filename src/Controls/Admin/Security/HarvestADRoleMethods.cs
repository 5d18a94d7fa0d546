/*
 * Supplies fixed role-side names under the getAll, removeAll, removePrincipal, harvestPrincipals
 * and removePrincipals JSON keys. HarvestADUserMethods fills the same five keys with user-side
 * names, so the two serialize to the same shape.
 */
using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
    public sealed class HarvestADRoleMethods : IHarvestADPrincipalMethods
    {
        [JsonProperty("getAll")]
        public string GetAll
        {
            get { return "GetAllRoles"; }
        }

        [JsonProperty("removeAll")]
        public string RemoveAll
        {
            get { return "DeleteAllRoles"; }
        }

        [JsonProperty("removePrincipal")]
        public string RemovePrincipal
        {
            get { return "RemoveGroup"; }
        }

        [JsonProperty("harvestPrincipals")]
        public string HarvestPrincipals
        {
            get { return "HarvestADRoles"; }
        }

        [JsonProperty("removePrincipals")]
        public string RemovePrincipals
        {
            get { return "RemoveRoles"; }
        }
    }
}
