using Microsoft.AspNet.Identity;

namespace Talbenor.Web.Security.ClaimsAware.Identity.Models
{
    /// <summary>
    /// The site's role manager over the configuration database, kept in each request's OWIN
    /// context (see IdentityOwinModule).
    /// </summary>
    public class ApplicationRoleManager : RoleManager<ApplicationRole>
    {
        /// <summary>
        /// A manager over the given store.
        /// </summary>
        public ApplicationRoleManager(ApplicationRoleStore store)
            : base(store)
        {
        }

        /// <summary>
        /// The store behind this manager, for what the manager does not offer (DeleteAllAsync).
        /// </summary>
        public ApplicationRoleStore MyStore
        {
            get { return (ApplicationRoleStore)Store; }
        }

        /// <summary>
        /// A manager over the configuration database named by the connection string.
        /// </summary>
        public static ApplicationRoleManager Create(string connectionString)
        {
            return new ApplicationRoleManager(new ApplicationRoleStore(connectionString));
        }
    }
}
