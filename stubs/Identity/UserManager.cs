// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which no registry here serves.
// Only the user manager members this product calls (and the password-reset pair that issues and
// spends the tokens its reset page checks), written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// Creates, finds, changes and deletes users through a user store, hashing passwords and
    /// checking names on the way.
    /// </summary>
    public class UserManager<TUser> : IDisposable where TUser : class, IUser
    {
        /// <summary>
        /// A manager over the given store, with the PBKDF2 hasher and the security-stamp token
        /// provider.
        /// </summary>
        public UserManager(IUserStore<TUser> store)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            Store = store;
            PasswordHasher = new PasswordHasher();
            UserTokenProvider = new SecurityStampTokenProvider<TUser>();
        }

        /// <summary>
        /// The store behind this manager.
        /// </summary>
        protected internal IUserStore<TUser> Store { get; private set; }

        /// <summary>
        /// Hashes and checks passwords.
        /// </summary>
        public IPasswordHasher PasswordHasher { get; set; }

        /// <summary>
        /// Makes and checks tokens such as password-reset tokens.
        /// </summary>
        public IUserTokenProvider<TUser> UserTokenProvider { get; set; }

        /// <summary>
        /// Every user, when the store can list them.
        /// </summary>
        public virtual IQueryable<TUser> Users
        {
            get
            {
                var queryable = Store as IQueryableUserStore<TUser>;
                if (queryable == null)
                {
                    throw new NotSupportedException("The store cannot list users.");
                }
                return queryable.Users;
            }
        }

        /// <summary>
        /// Inserts a user as given (its PasswordHash is kept). Gives the user a security stamp if
        /// it has none. Fails when the name is empty or taken.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(TUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            IdentityResult valid = await ValidateUserAsync(user).ConfigureAwait(false);
            if (!valid.Succeeded)
            {
                return valid;
            }

            var stampStore = Store as IUserSecurityStampStore<TUser>;
            if (stampStore != null && string.IsNullOrEmpty(await stampStore.GetSecurityStampAsync(user).ConfigureAwait(false)))
            {
                await stampStore.SetSecurityStampAsync(user, NewSecurityStamp()).ConfigureAwait(false);
            }

            await Store.CreateAsync(user).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Inserts a user with the hash of the given password.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (string.IsNullOrEmpty(password))
            {
                return IdentityResult.Failed("Password cannot be empty.");
            }

            await GetPasswordStore().SetPasswordHashAsync(user, PasswordHasher.HashPassword(password)).ConfigureAwait(false);
            return await CreateAsync(user).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes a changed user. Fails when the name is empty or taken by another user.
        /// </summary>
        public virtual async Task<IdentityResult> UpdateAsync(TUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            IdentityResult valid = await ValidateUserAsync(user).ConfigureAwait(false);
            if (!valid.Succeeded)
            {
                return valid;
            }

            await Store.UpdateAsync(user).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Removes a user.
        /// </summary>
        public virtual async Task<IdentityResult> DeleteAsync(TUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            await Store.DeleteAsync(user).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// The user with this key, or null.
        /// </summary>
        public virtual Task<TUser> FindByIdAsync(string userId)
        {
            return Store.FindByIdAsync(userId);
        }

        /// <summary>
        /// The user with this name (case-insensitive), or null.
        /// </summary>
        public virtual Task<TUser> FindByNameAsync(string userName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            return Store.FindByNameAsync(userName);
        }

        /// <summary>
        /// The user with this name whose password matches, or null.
        /// </summary>
        public virtual async Task<TUser> FindAsync(string userName, string password)
        {
            TUser user = await FindByNameAsync(userName).ConfigureAwait(false);
            if (user == null)
            {
                return null;
            }

            string hash = await GetPasswordStore().GetPasswordHashAsync(user).ConfigureAwait(false);
            return PasswordHasher.VerifyHashedPassword(hash, password) == PasswordVerificationResult.Success ? user : null;
        }

        /// <summary>
        /// Adds the user to the named role. Fails for an unknown user or one already in the role.
        /// </summary>
        public virtual async Task<IdentityResult> AddToRoleAsync(string userId, string role)
        {
            IUserRoleStore<TUser> roleStore = GetRoleStore();
            TUser user = await FindByIdAsync(userId).ConfigureAwait(false);
            if (user == null)
            {
                return IdentityResult.Failed(string.Format("User {0} not found.", userId));
            }
            if (await roleStore.IsInRoleAsync(user, role).ConfigureAwait(false))
            {
                return IdentityResult.Failed("User already in role.");
            }

            await roleStore.AddToRoleAsync(user, role).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Removes the user from the named role. Fails for an unknown user or one not in the role.
        /// </summary>
        public virtual async Task<IdentityResult> RemoveFromRoleAsync(string userId, string role)
        {
            IUserRoleStore<TUser> roleStore = GetRoleStore();
            TUser user = await FindByIdAsync(userId).ConfigureAwait(false);
            if (user == null)
            {
                return IdentityResult.Failed(string.Format("User {0} not found.", userId));
            }
            if (!await roleStore.IsInRoleAsync(user, role).ConfigureAwait(false))
            {
                return IdentityResult.Failed("User is not in role.");
            }

            await roleStore.RemoveFromRoleAsync(user, role).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// The user's current security stamp, read from the store.
        /// </summary>
        public virtual async Task<string> GetSecurityStampAsync(string userId)
        {
            var stampStore = Store as IUserSecurityStampStore<TUser>;
            if (stampStore == null)
            {
                throw new NotSupportedException("The store keeps no security stamps.");
            }

            TUser user = await FindByIdAsync(userId).ConfigureAwait(false);
            if (user == null)
            {
                throw new InvalidOperationException(string.Format("User {0} not found.", userId));
            }
            return await stampStore.GetSecurityStampAsync(user).ConfigureAwait(false);
        }

        /// <summary>
        /// A password-reset token for the user, for the "ResetPassword" purpose.
        /// </summary>
        public virtual async Task<string> GeneratePasswordResetTokenAsync(string userId)
        {
            TUser user = await FindByIdAsync(userId).ConfigureAwait(false);
            if (user == null)
            {
                throw new InvalidOperationException(string.Format("User {0} not found.", userId));
            }
            return await UserTokenProvider.GenerateAsync("ResetPassword", this, user).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets a new password when the reset token holds, and changes the security stamp so that
        /// the token cannot be used again.
        /// </summary>
        public virtual async Task<IdentityResult> ResetPasswordAsync(string userId, string token, string newPassword)
        {
            TUser user = await FindByIdAsync(userId).ConfigureAwait(false);
            if (user == null)
            {
                return IdentityResult.Failed(string.Format("User {0} not found.", userId));
            }
            if (!await UserTokenProvider.ValidateAsync("ResetPassword", token, this, user).ConfigureAwait(false))
            {
                return IdentityResult.Failed("Invalid token.");
            }
            if (string.IsNullOrEmpty(newPassword))
            {
                return IdentityResult.Failed("Password cannot be empty.");
            }

            await GetPasswordStore().SetPasswordHashAsync(user, PasswordHasher.HashPassword(newPassword)).ConfigureAwait(false);
            var stampStore = Store as IUserSecurityStampStore<TUser>;
            if (stampStore != null)
            {
                await stampStore.SetSecurityStampAsync(user, NewSecurityStamp()).ConfigureAwait(false);
            }
            return await UpdateAsync(user).ConfigureAwait(false);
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

        private async Task<IdentityResult> ValidateUserAsync(TUser user)
        {
            if (string.IsNullOrWhiteSpace(user.UserName))
            {
                return IdentityResult.Failed("Name cannot be null or empty.");
            }

            TUser owner = await Store.FindByNameAsync(user.UserName).ConfigureAwait(false);
            if (owner != null && !string.Equals(owner.Id, user.Id, StringComparison.Ordinal))
            {
                return IdentityResult.Failed(string.Format("Name {0} is already taken.", user.UserName));
            }
            return IdentityResult.Success;
        }

        private IUserPasswordStore<TUser> GetPasswordStore()
        {
            var store = Store as IUserPasswordStore<TUser>;
            if (store == null)
            {
                throw new NotSupportedException("The store keeps no passwords.");
            }
            return store;
        }

        private IUserRoleStore<TUser> GetRoleStore()
        {
            var store = Store as IUserRoleStore<TUser>;
            if (store == null)
            {
                throw new NotSupportedException("The store keeps no roles.");
            }
            return store;
        }

        private static string NewSecurityStamp()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
