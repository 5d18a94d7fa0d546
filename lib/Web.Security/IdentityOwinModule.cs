using System;
using System.Configuration;
using System.Web;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Talbenor.Web.Security.ClaimsAware.Identity.Models.Configuration;

namespace Talbenor.Web.Security.ClaimsAware
{
    /// <summary>
    /// Puts the user manager, the role manager and the sign-in kind into each request's OWIN
    /// context, where the pages and handlers find them with GetOwinContext().Get&lt;T&gt;().
    /// The managers work on the connection string "webMapLayersConfig"; the sign-in kind comes
    /// from the identityConfig section (ClaimsAware when there is none).
    /// </summary>
    public class IdentityOwinModule : IHttpModule
    {
        /// <summary>
        /// The name of the configuration database's connection string.
        /// </summary>
        public const string ConnectionStringName = "webMapLayersConfig";

        /// <summary>
        /// Hooks the start and end of each request.
        /// </summary>
        public void Init(HttpApplication application)
        {
            application.BeginRequest += (sender, e) => Register(((HttpApplication)sender).Context);
            application.EndRequest += (sender, e) => Release(((HttpApplication)sender).Context);
        }

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Registers the managers and sign-in kind from web.config in the request's OWIN context.
        /// </summary>
        public static void Register(HttpContext context)
        {
            ConnectionStringSettings connection = ConfigurationManager.ConnectionStrings[ConnectionStringName];
            if (connection == null)
            {
                throw new ConfigurationErrorsException(string.Format("The connection string {0} is missing.", ConnectionStringName));
            }

            var section = ConfigurationManager.GetSection("identityConfig") as ApplicationIdentityConfiguration;
            Register(context, connection.ConnectionString, section == null ? AuthenticationType.ClaimsAware : section.AuthenticationType);
        }

        /// <summary>
        /// Registers managers over the given database and the given sign-in kind in the request's
        /// OWIN context.
        /// </summary>
        public static void Register(HttpContext context, string connectionString, AuthenticationType type)
        {
            IOwinContext owinContext = context.GetOwinContext();
            owinContext.Set(ApplicationUserManager.Create(connectionString));
            owinContext.Set(ApplicationRoleManager.Create(connectionString));
            owinContext.Set<IAuthenticationType>(new ApplicationAuthenticationType(type));
        }

        private static void Release(HttpContext context)
        {
            IOwinContext owinContext = context.GetOwinContext();
            IDisposable userManager = owinContext.Get<ApplicationUserManager>();
            IDisposable roleManager = owinContext.Get<ApplicationRoleManager>();
            if (userManager != null)
            {
                userManager.Dispose();
            }
            if (roleManager != null)
            {
                roleManager.Dispose();
            }
        }
    }
}
