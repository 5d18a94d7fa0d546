/*
 * Implements the ASP.NET Identity queryable role store over the configuration database. Each
 * method builds SQL text and hands it, with name/value parameter pairs, to SecurityDatabase, whose
 * Query maps rows through a reader delegate and whose Execute runs a batch of Statement objects.
 * Reads take Roles rows through SelectRoles and ReadRole, then LoadDetails attaches member names
 * and map and add-in permissions, for one role or for all. Writes fill the lowered name, write the
 * Roles row, then replace the role's permission rows wholesale. Every method does its work
 * synchronously and returns an already completed task.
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
    /// Keeps roles, their member names and their map/add-in permissions in the configuration
    /// database (tables from App_Data/webMapLayersSecurity.sql).
    /// </summary>
    public class ApplicationRoleStore : IQueryableRoleStore<ApplicationRole>
    {
        /// <summary>
        /// Head of every role read: callers append their own WHERE or ORDER BY, and ReadRole reads
        /// exactly these columns, so the two must change together.
        /// </summary>
        private const string SelectRoles = "SELECT RoleId, RoleName, LoweredRoleName, Description FROM Roles";

        private readonly SecurityDatabase m_database;

        /// <summary>
        /// A store over the database named by the connection string.
        /// </summary>
        public ApplicationRoleStore(string connectionString)
        {
            m_database = new SecurityDatabase(connectionString);
        }

        /// <summary>
        /// Every role, with members and permissions, read now.
        /// </summary>
        public IQueryable<ApplicationRole> Roles
        {
            get
            {
                // Four queries run on every access (roles, then members, maps and add-ins for all
                // roles), so any filtering on the returned IQueryable happens in memory over the
                // whole list.
                List<ApplicationRole> roles = m_database.Query(SelectRoles + " ORDER BY LoweredRoleName", ReadRole);
                LoadDetails(roles, null);
                return roles.AsQueryable();
            }
        }

        /// <summary>
        /// Inserts the role and its permissions.
        /// </summary>
        public Task CreateAsync(ApplicationRole role)
        {
            // A null or empty Id is replaced by a new GUID in its hyphenated 36-character form and
            // written back to the role, so the caller can read the key afterwards.
            if (string.IsNullOrEmpty(role.Id))
            {
                role.Id = Guid.NewGuid().ToString();
            }
            // LoweredRoleName must be set before the parameters are built, since look-ups by name
            // match on that column.
            FillLowered(role);

            var statements = new List<Statement>
            {
                new Statement(
                    "INSERT INTO Roles (RoleId, RoleName, LoweredRoleName, Description) VALUES (@id, @name, @lowered, @description)",
                    RoleParameters(role))
            };
            // AddRange enumerates the lazy PermissionStatements here, after the Roles insert; its
            // leading deletes match nothing for a fresh key.
            statements.AddRange(PermissionStatements(role));
            m_database.Execute(statements.ToArray());
            // The database work has already finished or thrown by now, so exceptions reach the
            // caller directly rather than through the task.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Writes the role's fields and replaces its permissions with role.Maps and role.AddIns.
        /// Membership is left as it is.
        /// </summary>
        public Task UpdateAsync(ApplicationRole role)
        {
            FillLowered(role);

            var statements = new List<Statement>
            {
                new Statement(
                    "UPDATE Roles SET RoleName = @name, LoweredRoleName = @lowered, Description = @description WHERE RoleId = @id",
                    RoleParameters(role))
            };
            // Permissions are replaced, not merged: a null or empty Maps or AddIns leaves the role
            // with no rows of that kind.
            statements.AddRange(PermissionStatements(role));
            m_database.Execute(statements.ToArray());
            return Task.FromResult(0);
        }

        /// <summary>
        /// Removes the role, its memberships and its permissions.
        /// </summary>
        public Task DeleteAsync(ApplicationRole role)
        {
            // Membership and permission rows are deleted before the Roles row so none is left
            // referring to a missing role; only role.Id is used.
            m_database.Execute(
                new Statement("DELETE FROM UsersInRoles WHERE RoleId = @id", "@id", role.Id),
                new Statement("DELETE FROM RoleMapPermissions WHERE RoleId = @id", "@id", role.Id),
                new Statement("DELETE FROM RoleAddInPermissions WHERE RoleId = @id", "@id", role.Id),
                new Statement("DELETE FROM Roles WHERE RoleId = @id", "@id", role.Id));
            return Task.FromResult(0);
        }

        /// <summary>
        /// Removes every role, membership and role permission.
        /// </summary>
        public Task DeleteAllAsync()
        {
            // Same child-before-parent order over all rows; user rows and user permission tables
            // are left alone.
            m_database.Execute(
                new Statement("DELETE FROM UsersInRoles"),
                new Statement("DELETE FROM RoleMapPermissions"),
                new Statement("DELETE FROM RoleAddInPermissions"),
                new Statement("DELETE FROM Roles"));
            return Task.FromResult(0);
        }

        /// <summary>
        /// The role with this key, or null.
        /// </summary>
        public Task<ApplicationRole> FindByIdAsync(string roleId)
        {
            return Task.FromResult(FindOne(" WHERE RoleId = @key", roleId));
        }

        /// <summary>
        /// The role with this name, case-insensitive, or null.
        /// </summary>
        public Task<ApplicationRole> FindByNameAsync(string roleName)
        {
            // Lowered with the same invariant rule FillLowered applies on save, so "EDITORS" finds
            // a stored "editors".
            return Task.FromResult(FindOne(" WHERE LoweredRoleName = @key", roleName == null ? null : roleName.ToLowerInvariant()));
        }

        /// <summary>
        /// Nothing to release: each call opens and closes its own connection.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// A null key returns null without a query; otherwise only the first matching row is kept
        /// and details are loaded for its id alone, so further matches are dropped.
        /// </summary>
        private ApplicationRole FindOne(string where, string key)
        {
            if (key == null)
            {
                return null;
            }

            List<ApplicationRole> roles = m_database.Query(SelectRoles + where, ReadRole, "@key", key);
            if (roles.Count == 0)
            {
                return null;
            }
            LoadDetails(roles, roles[0].Id);
            return roles[0];
        }

        // Reads the members and permission rows of one role (roleId) or of all roles (null).
        private void LoadDetails(List<ApplicationRole> roles, string roleId)
        {
            // Shared by the map and add-in queries; the member query carries its own ur-qualified
            // filter because it joins Users.
            string where = roleId == null ? string.Empty : " WHERE RoleId = @role";
            object[] parameters = roleId == null ? new object[0] : new object[] { "@role", roleId };

            // Each row becomes a RoleId/value pair grouped by ToLookup, which keeps the SQL order,
            // so members come sorted by lowered user name and permissions by id.
            ILookup<string, string> users = m_database.Query(
                "SELECT ur.RoleId, u.UserName FROM UsersInRoles ur JOIN Users u ON u.UserId = ur.UserId" +
                (roleId == null ? string.Empty : " WHERE ur.RoleId = @role") + " ORDER BY u.LoweredUserName",
                r => new KeyValuePair<string, string>(SecurityDatabase.ToText(r, "RoleId"), SecurityDatabase.ToText(r, "UserName")),
                parameters).ToLookup(p => p.Key, p => p.Value);
            ILookup<string, ApplicationMap> maps = m_database.Query(
                "SELECT RoleId, MapId, MapName, Allowed FROM RoleMapPermissions" + where + " ORDER BY MapId",
                r => new KeyValuePair<string, ApplicationMap>(SecurityDatabase.ToText(r, "RoleId"), new ApplicationMap
                {
                    MapId = SecurityDatabase.ToInt(r, "MapId"),
                    Name = SecurityDatabase.ToText(r, "MapName"),
                    Allowed = SecurityDatabase.ToBool(r, "Allowed")
                }),
                parameters).ToLookup(p => p.Key, p => p.Value);
            ILookup<string, ApplicationAddIn> addIns = m_database.Query(
                "SELECT RoleId, AddInId, AddInName, Allowed FROM RoleAddInPermissions" + where + " ORDER BY AddInId",
                r => new KeyValuePair<string, ApplicationAddIn>(SecurityDatabase.ToText(r, "RoleId"), new ApplicationAddIn
                {
                    AddInId = SecurityDatabase.ToInt(r, "AddInId"),
                    Name = SecurityDatabase.ToText(r, "AddInName"),
                    Allowed = SecurityDatabase.ToBool(r, "Allowed")
                }),
                parameters).ToLookup(p => p.Key, p => p.Value);

            // A lookup yields an empty sequence for a missing key, so roles without rows get empty
            // arrays, never null: a role with two member rows and no map rows gets Users of length
            // 2 and Maps of length 0.
            foreach (ApplicationRole role in roles)
            {
                role.Users = users[role.Id].ToArray();
                role.Maps = maps[role.Id].ToArray();
                role.AddIns = addIns[role.Id].ToArray();
            }
        }

        private static ApplicationRole ReadRole(IDataRecord r)
        {
            return new ApplicationRole
            {
                Id = SecurityDatabase.ToText(r, "RoleId"),
                Name = SecurityDatabase.ToText(r, "RoleName"),
                LoweredRoleName = SecurityDatabase.ToText(r, "LoweredRoleName"),
                Description = SecurityDatabase.ToText(r, "Description")
            };
        }

        /// <summary>
        /// Invariant lowering matches FindByNameAsync regardless of server culture; a lowered value
        /// already set is kept, and a null Name leaves it null.
        /// </summary>
        private static void FillLowered(ApplicationRole role)
        {
            if (role.LoweredRoleName == null && role.Name != null)
            {
                role.LoweredRoleName = role.Name.ToLowerInvariant();
            }
        }

        private static object[] RoleParameters(ApplicationRole role)
        {
            return new object[]
            {
                "@id", role.Id,
                "@name", role.Name,
                "@lowered", role.LoweredRoleName,
                "@description", role.Description
            };
        }

        /// <summary>
        /// Built lazily: first clears both permission tables for the role, then yields one insert
        /// per map and add-in, with Allowed stored as 1 or 0; null arrays count as empty.
        /// </summary>
        private static IEnumerable<Statement> PermissionStatements(ApplicationRole role)
        {
            yield return new Statement("DELETE FROM RoleMapPermissions WHERE RoleId = @id", "@id", role.Id);
            yield return new Statement("DELETE FROM RoleAddInPermissions WHERE RoleId = @id", "@id", role.Id);
            foreach (ApplicationMap map in role.Maps ?? new ApplicationMap[0])
            {
                // If the table has a unique key on role and map, INSERT OR REPLACE lets a MapId
                // listed twice overwrite the earlier row instead of failing the batch, so the last
                // entry wins.
                yield return new Statement(
                    "INSERT OR REPLACE INTO RoleMapPermissions (RoleId, MapId, MapName, Allowed) VALUES (@id, @map, @name, @allowed)",
                    "@id", role.Id, "@map", map.MapId, "@name", map.Name, "@allowed", map.Allowed ? 1 : 0);
            }
            foreach (ApplicationAddIn addIn in role.AddIns ?? new ApplicationAddIn[0])
            {
                yield return new Statement(
                    "INSERT OR REPLACE INTO RoleAddInPermissions (RoleId, AddInId, AddInName, Allowed) VALUES (@id, @addIn, @name, @allowed)",
                    "@id", role.Id, "@addIn", addIn.AddInId, "@name", addIn.Name, "@allowed", addIn.Allowed ? 1 : 0);
            }
        }
    }
}
