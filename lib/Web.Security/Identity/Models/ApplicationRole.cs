using System.Collections.Generic;
using Microsoft.AspNet.Identity;

namespace Talbenor.Web.Security.ClaimsAware.Identity.Models
{
    /// <summary>
    /// A group of users, kept in the configuration database's Roles table, with the maps and
    /// add-ins set for its members.
    /// </summary>
    public class ApplicationRole : IRole
    {
        /// <summary>
        /// The role's key (a GUID, or the directory group's GUID for harvested roles).
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The role's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name in lower case, used for case-insensitive look-ups; filled from Name on save
        /// when not set.
        /// </summary>
        public string LoweredRoleName { get; set; }

        /// <summary>
        /// A note on where the role came from.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The names of the role's members, as read from the store (membership is changed through
        /// the user manager).
        /// </summary>
        public IEnumerable<string> Users { get; set; }

        /// <summary>
        /// The maps allowed or denied to the role's members; maps not listed are unset.
        /// </summary>
        public ApplicationMap[] Maps { get; set; }

        /// <summary>
        /// The add-ins allowed or denied to the role's members; add-ins not listed are unset.
        /// </summary>
        public ApplicationAddIn[] AddIns { get; set; }
    }
}
