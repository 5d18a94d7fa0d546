// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which no registry here serves.
// Only the user and role interfaces and store contracts that this product's managers and stores need.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// A user as the managers see it.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// The user's unique key.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The user's sign-in name.
        /// </summary>
        string UserName { get; set; }
    }

    /// <summary>
    /// A role as the managers see it.
    /// </summary>
    public interface IRole
    {
        /// <summary>
        /// The role's unique key.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The role's name.
        /// </summary>
        string Name { get; set; }
    }

    /// <summary>
    /// Persists users.
    /// </summary>
    public interface IUserStore<TUser> : IDisposable where TUser : class, IUser
    {
        /// <summary>Inserts a user.</summary>
        Task CreateAsync(TUser user);

        /// <summary>Writes a changed user.</summary>
        Task UpdateAsync(TUser user);

        /// <summary>Removes a user.</summary>
        Task DeleteAsync(TUser user);

        /// <summary>The user with this key, or null.</summary>
        Task<TUser> FindByIdAsync(string userId);

        /// <summary>The user with this name (case-insensitive), or null.</summary>
        Task<TUser> FindByNameAsync(string userName);
    }

    /// <summary>
    /// A user store that can list its users.
    /// </summary>
    public interface IQueryableUserStore<TUser> : IUserStore<TUser> where TUser : class, IUser
    {
        /// <summary>Every user.</summary>
        IQueryable<TUser> Users { get; }
    }

    /// <summary>
    /// A user store that keeps password hashes.
    /// </summary>
    public interface IUserPasswordStore<TUser> : IUserStore<TUser> where TUser : class, IUser
    {
        /// <summary>Sets the hash on the user object (written on the next update).</summary>
        Task SetPasswordHashAsync(TUser user, string passwordHash);

        /// <summary>The user's password hash.</summary>
        Task<string> GetPasswordHashAsync(TUser user);
    }

    /// <summary>
    /// A user store that keeps security stamps, which change whenever credentials change.
    /// </summary>
    public interface IUserSecurityStampStore<TUser> : IUserStore<TUser> where TUser : class, IUser
    {
        /// <summary>Sets the stamp on the user object (written on the next update).</summary>
        Task SetSecurityStampAsync(TUser user, string stamp);

        /// <summary>The user's security stamp.</summary>
        Task<string> GetSecurityStampAsync(TUser user);
    }

    /// <summary>
    /// A user store that keeps role membership.
    /// </summary>
    public interface IUserRoleStore<TUser> : IUserStore<TUser> where TUser : class, IUser
    {
        /// <summary>Adds the user to the named role.</summary>
        Task AddToRoleAsync(TUser user, string roleName);

        /// <summary>Removes the user from the named role.</summary>
        Task RemoveFromRoleAsync(TUser user, string roleName);

        /// <summary>The names of the user's roles.</summary>
        Task<IList<string>> GetRolesAsync(TUser user);

        /// <summary>True when the user is in the named role.</summary>
        Task<bool> IsInRoleAsync(TUser user, string roleName);
    }

    /// <summary>
    /// Persists roles.
    /// </summary>
    public interface IRoleStore<TRole> : IDisposable where TRole : class, IRole
    {
        /// <summary>Inserts a role.</summary>
        Task CreateAsync(TRole role);

        /// <summary>Writes a changed role.</summary>
        Task UpdateAsync(TRole role);

        /// <summary>Removes a role.</summary>
        Task DeleteAsync(TRole role);

        /// <summary>The role with this key, or null.</summary>
        Task<TRole> FindByIdAsync(string roleId);

        /// <summary>The role with this name (case-insensitive), or null.</summary>
        Task<TRole> FindByNameAsync(string roleName);
    }

    /// <summary>
    /// A role store that can list its roles.
    /// </summary>
    public interface IQueryableRoleStore<TRole> : IRoleStore<TRole> where TRole : class, IRole
    {
        /// <summary>Every role.</summary>
        IQueryable<TRole> Roles { get; }
    }
}
