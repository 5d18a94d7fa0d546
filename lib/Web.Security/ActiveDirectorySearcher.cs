using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;

namespace Talbenor.Web.Security
{
    /// <summary>
    /// Reads users and groups from a directory over LDAP, for the admin harvest.
    /// Active Directory objects are read by sAMAccountName/cn and objectGUID; other LDAP
    /// directories (inetOrgPerson, groupOfNames) by uid/cn and entryUUID.
    /// </summary>
    public class ActiveDirectorySearcher
    {
        /// <summary>
        /// Active Directory computer accounts also carry objectClass user, so they are excluded;
        /// inetOrgPerson entries from other directories are taken as well.
        /// </summary>
        private const string UserFilter =
            "(|(&(objectClass=user)(!(objectClass=computer)))(objectClass=inetOrgPerson))";

        private const string GroupFilter = "(|(objectClass=group)(objectClass=groupOfNames)(objectClass=groupOfUniqueNames))";

        private readonly string m_domain;

        /// <summary>
        /// A searcher of the directory at this domain or host (e.g. "corp.example" or
        /// "127.0.0.1:389").
        /// </summary>
        public ActiveDirectorySearcher(string domain)
        {
            m_domain = domain;
        }

        /// <summary>
        /// The users under the container path (a distinguished name, e.g.
        /// "OU=Staff,DC=corp,DC=example"), with the directory's GUID as Id.
        /// </summary>
        public IEnumerable<ApplicationUser> GetUsers(string path)
        {
            var users = new List<ApplicationUser>();
            foreach (SearchResult result in Search(path, UserFilter, "sAMAccountName", "uid", "cn", "mail", "objectGUID", "entryUUID"))
            {
                // The name falls back from sAMAccountName to uid to cn, and an entry with none of
                // them, or an empty one, is skipped.
                string name = First(result, "sAMAccountName") ?? First(result, "uid") ?? First(result, "cn");
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                string email = First(result, "mail");
                // One timestamp is shared, so a harvested user's creation, activity and
                // password-change dates are equal.
                DateTime now = DateTime.Now;
                // LoweredEmail stays null when mail is missing, and every harvested user is
                // approved.
                users.Add(new ApplicationUser
                {
                    Id = GetId(result),
                    UserName = name,
                    Email = email,
                    LoweredEmail = email == null ? null : email.ToLowerInvariant(),
                    IsApproved = true,
                    CreateDate = now,
                    LastActivityDate = now,
                    LastPasswordChangeDate = now
                });
            }
            return users;
        }

        /// <summary>
        /// The groups under the container path, with the directory's GUID as Id.
        /// </summary>
        public IEnumerable<ApplicationRole> GetRoles(string path)
        {
            var roles = new List<ApplicationRole>();
            foreach (SearchResult result in Search(path, GroupFilter, "cn", "description", "objectGUID", "entryUUID"))
            {
                string name = First(result, "cn");
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                // Groups without a description, including those from non-AD directories, get "AD
                // Role".
                roles.Add(new ApplicationRole
                {
                    Id = GetId(result),
                    Name = name,
                    LoweredRoleName = name.ToLowerInvariant(),
                    Description = First(result, "description") ?? "AD Role"
                });
            }
            return roles;
        }

        private List<SearchResult> Search(string path, string filter, params string[] properties)
        {
            string url = "LDAP://" + m_domain + (string.IsNullOrEmpty(path) ? string.Empty : "/" + path);
            var results = new List<SearchResult>();
            using (var root = new DirectoryEntry(url))
            using (var searcher = new DirectorySearcher(root, filter, properties, SearchScope.Subtree))
            {
                // With a nonzero page size the search is paged, so FindAll returns all matches in
                // pages of 500 instead of one size-limited reply.
                searcher.PageSize = 500;
                // The results are copied into a list before the collection is disposed, so callers
                // can read them afterwards.
                using (SearchResultCollection found = searcher.FindAll())
                {
                    foreach (SearchResult result in found)
                    {
                        results.Add(result);
                    }
                }
            }
            return results;
        }

        private static string GetId(SearchResult result)
        {
            ResultPropertyValueCollection guid = Values(result, "objectGUID");
            if (guid != null && guid.Count > 0)
            {
                var bytes = guid[0] as byte[];
                // A 16-byte objectGUID is turned into a GUID string by the Guid byte constructor;
                // any other value is just converted to text.
                return bytes != null && bytes.Length == 16 ? new Guid(bytes).ToString() : Convert.ToString(guid[0]);
            }
            // Without objectGUID the Id is entryUUID, or null if the entry has neither.
            return First(result, "entryUUID");
        }

        private static string First(SearchResult result, string property)
        {
            ResultPropertyValueCollection values = Values(result, property);
            return values != null && values.Count > 0 ? Convert.ToString(values[0]) : null;
        }

        private static ResultPropertyValueCollection Values(SearchResult result, string property)
        {
            // Property names come back lower-cased from some providers.
            if (result.Properties.Contains(property))
            {
                return result.Properties[property];
            }
            string lower = property.ToLowerInvariant();
            // Null when neither spelling is present, which First and GetId treat as a missing
            // property.
            return result.Properties.Contains(lower) ? result.Properties[lower] : null;
        }
    }
}
