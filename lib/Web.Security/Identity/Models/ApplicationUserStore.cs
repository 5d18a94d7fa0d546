/*
 * Implements the ASP.NET Identity user store with queryable users, password hash, security stamp
 * and role membership over the configuration database, through SecurityDatabase Query and Execute
 * with name/value parameter pairs. User reads go through SelectUsers and ReadUser, after which
 * LoadPermissions attaches the user's own map and add-in permissions. CreateAsync and UpdateAsync
 * write every column and then replace the permission rows, while the password and stamp setters
 * only change the object, so those values take effect when the user is next saved. Role membership
 * differs: AddToRoleAsync and RemoveFromRoleAsync write UsersInRoles at once, finding the role by
 * its lowered name. All methods finish synchronously and return completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace Talbenor.Web.Security.ClaimsAware.Identity.Models
{
    /// <summary>
    /// Keeps users, their passwords, security stamps, role membership and map/add-in permissions
    /// in the configuration database (tables from App_Data/webMapLayersSecurity.sql).
    /// </summary>
    public class ApplicationUserStore :
        IQueryableUserStore<ApplicationUser>,
        IUserPasswordStore<ApplicationUser>,
        IUserSecurityStampStore<ApplicationUser>,
        IUserRoleStore<ApplicationUser>
    {
        /// <summary>
        /// Column list shared by Users and FindOne; ReadUser reads each of these columns by name,
        /// so the two must change together.
        /// </summary>
        private const string SelectUsers =
            "SELECT UserId, UserName, LoweredUserName, Email, LoweredEmail, PasswordHash, SecurityStamp, IsApproved, " +
            "IsLockedOut, CreateDate, LastActivityDate, LastPasswordChangeDate, Comment FROM Users";

        private readonly SecurityDatabase m_database;
        /// <summary>
        /// Kept beside the database so ApplicationUserManager.CreateIdentity can open a role store
        /// over the same database.
        /// </summary>
        private readonly string m_connectionString;

        /// <summary>
        /// A store over the database named by the connection string.
        /// </summary>
        public ApplicationUserStore(string connectionString)
        {
            m_database = new SecurityDatabase(connectionString);
            m_connectionString = connectionString;
        }

        /// <summary>
        /// The connection string of the database behind this store.
        /// </summary>
        public string ConnectionString
        {
            get { return m_connectionString; }
        }

        /// <summary>
        /// Every user, with their permissions, read now.
        /// </summary>
        public IQueryable<ApplicationUser> Users
        {
            get
            {
                // Three queries run on every access (all users, then all map and all add-in
                // permissions), so LINQ over the returned IQueryable runs in memory over the full
                // list.
                List<ApplicationUser> users = m_database.Query(SelectUsers + " ORDER BY LoweredUserName", ReadUser);
                LoadPermissions(users, null);
                return users.AsQueryable();
            }
        }

        /// <summary>
        /// Inserts the user and their permissions.
        /// </summary>
        public Task CreateAsync(ApplicationUser user)
        {
            // A null or empty Id gets a new hyphenated GUID written back to the user; a preset Id,
            // such as a directory object's GUID, is kept.
            if (string.IsNullOrEmpty(user.Id))
            {
                user.Id = Guid.NewGuid().ToString();
            }
            // The lowered name and e-mail must exist before UserParameters reads them;
            // FindByNameAsync matches on LoweredUserName.
            FillLowered(user);

            var statements = new List<Statement>
            {
                new Statement(
                    "INSERT INTO Users (UserId, UserName, LoweredUserName, Email, LoweredEmail, PasswordHash, SecurityStamp, IsApproved, " +
                    "IsLockedOut, CreateDate, LastActivityDate, LastPasswordChangeDate, Comment) VALUES (@id, @name, @lowered, @email, " +
                    "@loweredEmail, @hash, @stamp, @approved, @locked, @created, @active, @passwordChanged, @comment)",
                    UserParameters(user))
            };
            // The lazy permission statements are enumerated here, after the Users insert; their
            // leading deletes match nothing for a new key.
            statements.AddRange(PermissionStatements(user));
            m_database.Execute(statements.ToArray());
            // The work has finished or thrown before this completed task returns, so database
            // errors surface directly from the call.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Writes the user's fields and replaces their permissions with user.Maps and user.AddIns.
        /// </summary>
        public Task UpdateAsync(ApplicationUser user)
        {
            // Every column is written, including PasswordHash, SecurityStamp and CreateDate, so
            // the user should come from FindOne or Users; a user built from scratch would
            // overwrite CreateDate with DateTime's default value.
            FillLowered(user);

            var statements = new List<Statement>
            {
                new Statement(
                    "UPDATE Users SET UserName = @name, LoweredUserName = @lowered, Email = @email, LoweredEmail = @loweredEmail, " +
                    "PasswordHash = @hash, SecurityStamp = @stamp, IsApproved = @approved, IsLockedOut = @locked, CreateDate = @created, " +
                    "LastActivityDate = @active, LastPasswordChangeDate = @passwordChanged, Comment = @comment WHERE UserId = @id",
                    UserParameters(user))
            };
            // Permissions are replaced, not merged, and a null Maps or AddIns clears that kind;
            // UsersInRoles rows are not touched.
            statements.AddRange(PermissionStatements(user));
            m_database.Execute(statements.ToArray());
            return Task.FromResult(0);
        }

        /// <summary>
        /// Removes the user, their memberships and their permissions.
        /// </summary>
        public Task DeleteAsync(ApplicationUser user)
        {
            // Membership and permission rows go before the Users row so none is left referring to
            // a missing user; only user.Id is used.
            m_database.Execute(
                new Statement("DELETE FROM UsersInRoles WHERE UserId = @id", "@id", user.Id),
                new Statement("DELETE FROM UserMapPermissions WHERE UserId = @id", "@id", user.Id),
                new Statement("DELETE FROM UserAddInPermissions WHERE UserId = @id", "@id", user.Id),
                new Statement("DELETE FROM Users WHERE UserId = @id", "@id", user.Id));
            return Task.FromResult(0);
        }

        /// <summary>
        /// Removes every user, membership and user permission.
        /// </summary>
        public Task DeleteAllAsync()
        {
            // Same order over all rows; roles and role permissions stay.
            m_database.Execute(
                new Statement("DELETE FROM UsersInRoles"),
                new Statement("DELETE FROM UserMapPermissions"),
                new Statement("DELETE FROM UserAddInPermissions"),
                new Statement("DELETE FROM Users"));
            return Task.FromResult(0);
        }

        /// <summary>
        /// The user with this key, or null.
        /// </summary>
        public Task<ApplicationUser> FindByIdAsync(string userId)
        {
            return Task.FromResult(FindOne(" WHERE UserId = @key", userId));
        }

        /// <summary>
        /// The user with this name, case-insensitive, or null.
        /// </summary>
        public Task<ApplicationUser> FindByNameAsync(string userName)
        {
            // Lowered with the invariant rule FillLowered applies on save, so "ADMIN" finds a
            // stored "admin"; a null name returns null without a query.
            return Task.FromResult(FindOne(" WHERE LoweredUserName = @key", userName == null ? null : userName.ToLowerInvariant()));
        }

        /// <summary>
        /// Sets the hash on the user object.
        /// </summary>
        public Task SetPasswordHashAsync(ApplicationUser user, string passwordHash)
        {
            // Only the object changes; the hash reaches the database when CreateAsync or
            // UpdateAsync next writes this user.
            user.PasswordHash = passwordHash;
            return Task.FromResult(0);
        }

        /// <summary>
        /// The user's password hash.
        /// </summary>
        public Task<string> GetPasswordHashAsync(ApplicationUser user)
        {
            return Task.FromResult(user.PasswordHash);
        }

        /// <summary>
        /// Sets the stamp on the user object.
        /// </summary>
        public Task SetSecurityStampAsync(ApplicationUser user, string stamp)
        {
            user.SecurityStamp = stamp;
            return Task.FromResult(0);
        }

        /// <summary>
        /// The user's security stamp.
        /// </summary>
        public Task<string> GetSecurityStampAsync(ApplicationUser user)
        {
            return Task.FromResult(user.SecurityStamp);
        }

        /// <summary>
        /// Adds the user to the named role; throws when there is no such role.
        /// </summary>
        public Task AddToRoleAsync(ApplicationUser user, string roleName)
        {
            // The role is found by lowered name, so case does not matter; an unknown role throws
            // before anything is written.
            string roleId = FindRoleId(roleName);
            if (roleId == null)
            {
                throw new InvalidOperationException(string.Format("Role {0} does not exist.", roleName));
            }
            // Written at once, unlike the password and stamp. If UsersInRoles has a unique key on
            // the pair, INSERT OR IGNORE turns a repeated membership into a no-op instead of an
            // error.
            m_database.Execute(new Statement("INSERT OR IGNORE INTO UsersInRoles (UserId, RoleId) VALUES (@user, @role)", "@user", user.Id, "@role", roleId));
            return Task.FromResult(0);
        }

        /// <summary>
        /// Removes the user from the named role.
        /// </summary>
        public Task RemoveFromRoleAsync(ApplicationUser user, string roleName)
        {
            // An unknown role is ignored without error, as is a membership that does not exist.
            string roleId = FindRoleId(roleName);
            if (roleId != null)
            {
                m_database.Execute(new Statement("DELETE FROM UsersInRoles WHERE UserId = @user AND RoleId = @role", "@user", user.Id, "@role", roleId));
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// The names of the user's roles.
        /// </summary>
        public Task<IList<string>> GetRolesAsync(ApplicationUser user)
        {
            // Names come in lowered-name order; a user with no memberships gets an empty list, not
            // null.
            IList<string> names = m_database.Query(
                "SELECT r.RoleName FROM Roles r JOIN UsersInRoles ur ON ur.RoleId = r.RoleId WHERE ur.UserId = @user ORDER BY r.LoweredRoleName",
                r => SecurityDatabase.ToText(r, "RoleName"), "@user", user.Id);
            return Task.FromResult(names);
        }

        /// <summary>
        /// True when the user is in the named role.
        /// </summary>
        public Task<bool> IsInRoleAsync(ApplicationUser user, string roleName)
        {
            string roleId = FindRoleId(roleName);
            // The && short-circuits, so an unknown role costs one query and gives false; otherwise
            // the reader yields one true per matching row and Any tells whether there was one.
            bool member = roleId != null && m_database.Query(
                "SELECT 1 FROM UsersInRoles WHERE UserId = @user AND RoleId = @role",
                r => true, "@user", user.Id, "@role", roleId).Any();
            return Task.FromResult(member);
        }

        /// <summary>
        /// Nothing to release: each call opens and closes its own connection.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// A null key returns null without a query; otherwise only the first matching row is kept
        /// and permissions are loaded for its id alone.
        /// </summary>
        private ApplicationUser FindOne(string where, string key)
        {
            if (key == null)
            {
                return null;
            }

            List<ApplicationUser> users = m_database.Query(SelectUsers + where, ReadUser, "@key", key);
            if (users.Count == 0)
            {
                return null;
            }
            LoadPermissions(users, users[0].Id);
            return users[0];
        }

        private string FindRoleId(string roleName)
        {
            // A null name becomes an empty string so ToLowerInvariant cannot throw; FirstOrDefault
            // gives null when no role matches, which the callers treat as no such role.
            return m_database.Query(
                "SELECT RoleId FROM Roles WHERE LoweredRoleName = @name",
                r => SecurityDatabase.ToText(r, "RoleId"), "@name", (roleName ?? string.Empty).ToLowerInvariant()).FirstOrDefault();
        }

        // Reads the permission rows of one user (userId) or of all users (null) in two queries.
        private void LoadPermissions(List<ApplicationUser> users, string userId)
        {
            // For one user the same filter and @user parameter serve both queries; for all users
            // the parameter array is empty, so nothing is bound.
            string where = userId == null ? string.Empty : " WHERE UserId = @user";
            object[] parameters = userId == null ? new object[0] : new object[] { "@user", userId };
            // ToLookup groups the UserId/value pairs and keeps the SQL order, so each user's
            // permissions come sorted by map or add-in id.
            ILookup<string, ApplicationMap> maps = m_database.Query(
                "SELECT UserId, MapId, MapName, Allowed FROM UserMapPermissions" + where + " ORDER BY MapId",
                r => new KeyValuePair<string, ApplicationMap>(SecurityDatabase.ToText(r, "UserId"), new ApplicationMap
                {
                    MapId = SecurityDatabase.ToInt(r, "MapId"),
                    Name = SecurityDatabase.ToText(r, "MapName"),
                    Allowed = SecurityDatabase.ToBool(r, "Allowed")
                }),
                parameters).ToLookup(p => p.Key, p => p.Value);
            ILookup<string, ApplicationAddIn> addIns = m_database.Query(
                "SELECT UserId, AddInId, AddInName, Allowed FROM UserAddInPermissions" + where + " ORDER BY AddInId",
                r => new KeyValuePair<string, ApplicationAddIn>(SecurityDatabase.ToText(r, "UserId"), new ApplicationAddIn
                {
                    AddInId = SecurityDatabase.ToInt(r, "AddInId"),
                    Name = SecurityDatabase.ToText(r, "AddInName"),
                    Allowed = SecurityDatabase.ToBool(r, "Allowed")
                }),
                parameters).ToLookup(p => p.Key, p => p.Value);

            // A lookup gives an empty sequence for a missing key, so a user with no permission
            // rows gets empty arrays, never null; three map rows for a user yield Maps of length
            // 3.
            foreach (ApplicationUser user in users)
            {
                user.Maps = maps[user.Id].ToArray();
                user.AddIns = addIns[user.Id].ToArray();
            }
        }

        private static ApplicationUser ReadUser(IDataRecord r)
        {
            return new ApplicationUser
            {
                Id = SecurityDatabase.ToText(r, "UserId"),
                UserName = SecurityDatabase.ToText(r, "UserName"),
                LoweredUserName = SecurityDatabase.ToText(r, "LoweredUserName"),
                Email = SecurityDatabase.ToText(r, "Email"),
                LoweredEmail = SecurityDatabase.ToText(r, "LoweredEmail"),
                PasswordHash = SecurityDatabase.ToText(r, "PasswordHash"),
                SecurityStamp = SecurityDatabase.ToText(r, "SecurityStamp"),
                IsApproved = SecurityDatabase.ToBool(r, "IsApproved"),
                IsLockedOut = SecurityDatabase.ToBool(r, "IsLockedOut"),
                CreateDate = SecurityDatabase.ToDate(r, "CreateDate"),
                LastActivityDate = SecurityDatabase.ToDate(r, "LastActivityDate"),
                LastPasswordChangeDate = SecurityDatabase.ToDate(r, "LastPasswordChangeDate"),
                Comment = SecurityDatabase.ToText(r, "Comment")
            };
        }

        /// <summary>
        /// Each lowered value is derived only when null, with invariant lowering to match the
        /// look-ups; a value already set is kept, and a null source leaves it null.
        /// </summary>
        private static void FillLowered(ApplicationUser user)
        {
            if (user.LoweredUserName == null && user.UserName != null)
            {
                user.LoweredUserName = user.UserName.ToLowerInvariant();
            }
            if (user.LoweredEmail == null && user.Email != null)
            {
                user.LoweredEmail = user.Email.ToLowerInvariant();
            }
        }

        private static object[] UserParameters(ApplicationUser user)
        {
            // Alternating name/value pairs in the form Statement takes; flags go in as 1 or 0 and
            // dates through SecurityDatabase.FromDate, and ReadUser reads them back with ToBool
            // and ToDate.
            return new object[]
            {
                "@id", user.Id,
                "@name", user.UserName,
                "@lowered", user.LoweredUserName,
                "@email", user.Email,
                "@loweredEmail", user.LoweredEmail,
                "@hash", user.PasswordHash,
                "@stamp", user.SecurityStamp,
                "@approved", user.IsApproved ? 1 : 0,
                "@locked", user.IsLockedOut ? 1 : 0,
                "@created", SecurityDatabase.FromDate(user.CreateDate),
                "@active", SecurityDatabase.FromDate(user.LastActivityDate),
                "@passwordChanged", SecurityDatabase.FromDate(user.LastPasswordChangeDate),
                "@comment", user.Comment
            };
        }

        /// <summary>
        /// Built lazily: first clears both user permission tables for this id, then yields one
        /// insert per map and add-in with Allowed as 1 or 0; null arrays count as empty.
        /// </summary>
        private static IEnumerable<Statement> PermissionStatements(ApplicationUser user)
        {
            yield return new Statement("DELETE FROM UserMapPermissions WHERE UserId = @id", "@id", user.Id);
            yield return new Statement("DELETE FROM UserAddInPermissions WHERE UserId = @id", "@id", user.Id);
            foreach (ApplicationMap map in user.Maps ?? new ApplicationMap[0])
            {
                // If the table has a unique key on user and map, INSERT OR REPLACE lets a MapId
                // listed twice overwrite the earlier row instead of failing the batch, so the last
                // one wins.
                yield return new Statement(
                    "INSERT OR REPLACE INTO UserMapPermissions (UserId, MapId, MapName, Allowed) VALUES (@id, @map, @name, @allowed)",
                    "@id", user.Id, "@map", map.MapId, "@name", map.Name, "@allowed", map.Allowed ? 1 : 0);
            }
            foreach (ApplicationAddIn addIn in user.AddIns ?? new ApplicationAddIn[0])
            {
                yield return new Statement(
                    "INSERT OR REPLACE INTO UserAddInPermissions (UserId, AddInId, AddInName, Allowed) VALUES (@id, @addIn, @name, @allowed)",
                    "@id", user.Id, "@addIn", addIn.AddInId, "@name", addIn.Name, "@allowed", addIn.Allowed ? 1 : 0);
            }
        }
    }
}
