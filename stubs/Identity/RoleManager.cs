// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which no registry here serves.
// Only the role manager members this product calls, written from the callers.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// Creates, finds, changes and deletes roles through a role store, checking names on the way.
    /// </summary>
    public class RoleManager<TRole> : IDisposable where TRole : class, IRole
    {
        /// <summary>
        /// A manager over the given store.
        /// </summary>
        public RoleManager(IRoleStore<TRole> store)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            Store = store;
        }

        /// <summary>
        /// The store behind this manager.
        /// </summary>
        protected IRoleStore<TRole> Store { get; private set; }

        /// <summary>
        /// Every role, when the store can list them.
        /// </summary>
        public virtual IQueryable<TRole> Roles
        {
            get
            {
                var queryable = Store as IQueryableRoleStore<TRole>;
                if (queryable == null)
                {
                    throw new NotSupportedException("The store cannot list roles.");
                }
                return queryable.Roles;
            }
        }

        /// <summary>
        /// Inserts a role. Fails when the name is empty or taken.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(TRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            IdentityResult valid = await ValidateRoleAsync(role).ConfigureAwait(false);
            if (!valid.Succeeded)
            {
                return valid;
            }

            await Store.CreateAsync(role).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Writes a changed role. Fails when the name is empty or taken by another role.
        /// </summary>
        public virtual async Task<IdentityResult> UpdateAsync(TRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            IdentityResult valid = await ValidateRoleAsync(role).ConfigureAwait(false);
            if (!valid.Succeeded)
            {
                return valid;
            }

            await Store.UpdateAsync(role).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Removes a role.
        /// </summary>
        public virtual async Task<IdentityResult> DeleteAsync(TRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            await Store.DeleteAsync(role).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// The role with this key, or null.
        /// </summary>
        public virtual Task<TRole> FindByIdAsync(string roleId)
        {
            return Store.FindByIdAsync(roleId);
        }

        /// <summary>
        /// The role with this name (case-insensitive), or null.
        /// </summary>
        public virtual Task<TRole> FindByNameAsync(string roleName)
        {
            if (roleName == null)
            {
                throw new ArgumentNullException("roleName");
            }
            return Store.FindByNameAsync(roleName);
        }

        /// <summary>
        /// Disposes the store.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the store when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Store.Dispose();
            }
        }

        private async Task<IdentityResult> ValidateRoleAsync(TRole role)
        {
            if (string.IsNullOrWhiteSpace(role.Name))
            {
                return IdentityResult.Failed("Name cannot be null or empty.");
            }

            TRole owner = await Store.FindByNameAsync(role.Name).ConfigureAwait(false);
            if (owner != null && !string.Equals(owner.Id, role.Id, StringComparison.Ordinal))
            {
                return IdentityResult.Failed(string.Format("Name {0} is already taken.", role.Name));
            }
            return IdentityResult.Success;
        }
    }
}
