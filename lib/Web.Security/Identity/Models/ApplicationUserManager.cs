using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNet.Identity;

namespace Talbenor.Web.Security.ClaimsAware.Identity.Models
{
    /// <summary>
    /// The site's user manager over the configuration database, kept in each request's OWIN
    /// context (see IdentityOwinModule).
    /// </summary>
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        /// <summary>
        /// A manager over the given store.
        /// </summary>
        public ApplicationUserManager(ApplicationUserStore store)
            : base(store)
        {
        }

        /// <summary>
        /// The store behind this manager, for what the manager does not offer (DeleteAllAsync).
        /// </summary>
        public ApplicationUserStore MyStore
        {
            get { return (ApplicationUserStore)Store; }
        }

        /// <summary>
        /// A manager over the configuration database named by the connection string.
        /// </summary>
        public static ApplicationUserManager Create(string connectionString)
        {
            return new ApplicationUserManager(new ApplicationUserStore(connectionString));
        }

        /// <summary>
        /// The identity a signed-in user carries: name, key, e-mail, roles, and one claim for each
        /// map (ApplicationClaimTypes.Map, the map name) and add-in (ApplicationClaimTypes.AddIn, the
        /// AddInID) the user may use. The user's own allow or deny wins; a map or add-in the user
        /// leaves unset is allowed when one of the user's roles allows it and none denies it.
        /// </summary>
        public ClaimsIdentity CreateIdentity(ApplicationUser user, string authenticationType)
        {
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName));
            if (!string.IsNullOrEmpty(user.Email))
            {
                identity.AddClaim(new Claim(ClaimTypes.Email, user.Email));
            }

            var roleStore = new ApplicationRoleStore(MyStore.ConnectionString);
            var roles = new List<ApplicationRole>();
            foreach (string roleName in MyStore.GetRolesAsync(user).Result)
            {
                identity.AddClaim(new Claim(ClaimTypes.Role, roleName));
                ApplicationRole role = roleStore.FindByNameAsync(roleName).Result;
                if (role != null)
                {
                    roles.Add(role);
                }
            }

            IEnumerable<string> maps = Allowed(
                user.Maps ?? new ApplicationMap[0],
                roles.SelectMany(r => r.Maps ?? new ApplicationMap[0]),
                m => m.MapId, m => m.Allowed, m => m.Name);
            foreach (string map in maps)
            {
                identity.AddClaim(new Claim(ApplicationClaimTypes.Map, map));
            }

            IEnumerable<string> addIns = Allowed(
                user.AddIns ?? new ApplicationAddIn[0],
                roles.SelectMany(r => r.AddIns ?? new ApplicationAddIn[0]),
                a => a.AddInId, a => a.Allowed, a => a.AddInId.ToString(CultureInfo.InvariantCulture));
            foreach (string addIn in addIns)
            {
                identity.AddClaim(new Claim(ApplicationClaimTypes.AddIn, addIn));
            }

            return identity;
        }

        private static IEnumerable<string> Allowed<T>(IEnumerable<T> own, IEnumerable<T> fromRoles, System.Func<T, int> key, System.Func<T, bool> allowed, System.Func<T, string> value)
        {
            var ownByKey = own.GroupBy(key).ToDictionary(g => g.Key, g => g.First());
            var result = ownByKey.Values.Where(allowed).Select(value).ToList();
            foreach (IGrouping<int, T> group in fromRoles.Where(x => !ownByKey.ContainsKey(key(x))).GroupBy(key))
            {
                if (group.All(allowed))
                {
                    result.Add(value(group.First()));
                }
            }
            return result;
        }
    }
}
