// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which no registry here serves.
// The synchronous forms of the manager methods that this product calls.
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// Synchronous forms of the user manager's methods.
    /// </summary>
    public static class UserManagerExtensions
    {
        /// <summary>The user with this key, or null.</summary>
        public static TUser FindById<TUser>(this UserManager<TUser> manager, string userId) where TUser : class, IUser
        {
            return Run(manager.FindByIdAsync(userId));
        }

        /// <summary>The user with this name, or null.</summary>
        public static TUser FindByName<TUser>(this UserManager<TUser> manager, string userName) where TUser : class, IUser
        {
            return Run(manager.FindByNameAsync(userName));
        }

        /// <summary>The user with this name whose password matches, or null.</summary>
        public static TUser Find<TUser>(this UserManager<TUser> manager, string userName, string password) where TUser : class, IUser
        {
            return Run(manager.FindAsync(userName, password));
        }

        /// <summary>Inserts a user as given.</summary>
        public static IdentityResult Create<TUser>(this UserManager<TUser> manager, TUser user) where TUser : class, IUser
        {
            return Run(manager.CreateAsync(user));
        }

        /// <summary>Inserts a user with the hash of the password.</summary>
        public static IdentityResult Create<TUser>(this UserManager<TUser> manager, TUser user, string password) where TUser : class, IUser
        {
            return Run(manager.CreateAsync(user, password));
        }

        /// <summary>Writes a changed user.</summary>
        public static IdentityResult Update<TUser>(this UserManager<TUser> manager, TUser user) where TUser : class, IUser
        {
            return Run(manager.UpdateAsync(user));
        }

        /// <summary>Removes a user.</summary>
        public static IdentityResult Delete<TUser>(this UserManager<TUser> manager, TUser user) where TUser : class, IUser
        {
            return Run(manager.DeleteAsync(user));
        }

        /// <summary>Adds the user to the named role.</summary>
        public static IdentityResult AddToRole<TUser>(this UserManager<TUser> manager, string userId, string role) where TUser : class, IUser
        {
            return Run(manager.AddToRoleAsync(userId, role));
        }

        /// <summary>Removes the user from the named role.</summary>
        public static IdentityResult RemoveFromRole<TUser>(this UserManager<TUser> manager, string userId, string role) where TUser : class, IUser
        {
            return Run(manager.RemoveFromRoleAsync(userId, role));
        }

        /// <summary>A password-reset token for the user.</summary>
        public static string GeneratePasswordResetToken<TUser>(this UserManager<TUser> manager, string userId) where TUser : class, IUser
        {
            return Run(manager.GeneratePasswordResetTokenAsync(userId));
        }

        /// <summary>Sets a new password when the reset token holds.</summary>
        public static IdentityResult ResetPassword<TUser>(this UserManager<TUser> manager, string userId, string token, string newPassword) where TUser : class, IUser
        {
            return Run(manager.ResetPasswordAsync(userId, token, newPassword));
        }

        // Every await inside the managers and stores is ConfigureAwait(false), so blocking here
        // cannot deadlock on the request's synchronisation context.
        internal static T Run<T>(Task<T> task)
        {
            return task.GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Synchronous forms of the role manager's methods.
    /// </summary>
    public static class RoleManagerExtensions
    {
        /// <summary>The role with this key, or null.</summary>
        public static TRole FindById<TRole>(this RoleManager<TRole> manager, string roleId) where TRole : class, IRole
        {
            return UserManagerExtensions.Run(manager.FindByIdAsync(roleId));
        }

        /// <summary>The role with this name, or null.</summary>
        public static TRole FindByName<TRole>(this RoleManager<TRole> manager, string roleName) where TRole : class, IRole
        {
            return UserManagerExtensions.Run(manager.FindByNameAsync(roleName));
        }

        /// <summary>Inserts a role.</summary>
        public static IdentityResult Create<TRole>(this RoleManager<TRole> manager, TRole role) where TRole : class, IRole
        {
            return UserManagerExtensions.Run(manager.CreateAsync(role));
        }

        /// <summary>Writes a changed role.</summary>
        public static IdentityResult Update<TRole>(this RoleManager<TRole> manager, TRole role) where TRole : class, IRole
        {
            return UserManagerExtensions.Run(manager.UpdateAsync(role));
        }

        /// <summary>Removes a role.</summary>
        public static IdentityResult Delete<TRole>(this RoleManager<TRole> manager, TRole role) where TRole : class, IRole
        {
            return UserManagerExtensions.Run(manager.DeleteAsync(role));
        }
    }
}
