using System.Configuration;

namespace Talbenor.Web.Security.ClaimsAware.Identity.Models.Configuration
{
    /// <summary>
    /// The web.config section "identityConfig":
    /// &lt;identityConfig loginUrl="Login.aspx" authenticationType="ClaimsAware" /&gt;.
    /// </summary>
    public class ApplicationIdentityConfiguration : ConfigurationSection
    {
        /// <summary>
        /// The sign-in page that the password-reset page links back to.
        /// </summary>
        [ConfigurationProperty("loginUrl", IsRequired = false)]
        public string LoginUrl
        {
            get { return (string)this["loginUrl"]; }
            set { this["loginUrl"] = value; }
        }

        /// <summary>
        /// How the site signs users in; ClaimsAware (local accounts) when not set.
        /// </summary>
        [ConfigurationProperty("authenticationType", IsRequired = false, DefaultValue = AuthenticationType.ClaimsAware)]
        public AuthenticationType AuthenticationType
        {
            get { return (AuthenticationType)this["authenticationType"]; }
            set { this["authenticationType"] = value; }
        }
    }
}
