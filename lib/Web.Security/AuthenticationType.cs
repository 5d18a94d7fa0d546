namespace Talbenor.Web.Security.ClaimsAware
{
    /// <summary>
    /// How the site signs its users in. The admin menus name the kinds by their protocol
    /// (Kerberos, Adfs, Internal) and the admin dialogs by their user source (ActiveDirectory,
    /// Federated, ClaimsAware); each pair names the same kind, so both read the same setting.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// Local accounts with passwords in the configuration database, signed in with claims.
        /// </summary>
        ClaimsAware = 0,

        /// <summary>
        /// The menus' name for ClaimsAware.
        /// </summary>
        Internal = ClaimsAware,

        /// <summary>
        /// Windows sign-in; users and groups are harvested from Active Directory.
        /// </summary>
        ActiveDirectory = 1,

        /// <summary>
        /// The menus' name for ActiveDirectory.
        /// </summary>
        Kerberos = ActiveDirectory,

        /// <summary>
        /// Sign-in by a federation service; users and roles are registered by name or from CSV.
        /// </summary>
        Federated = 2,

        /// <summary>
        /// The menus' name for Federated.
        /// </summary>
        Adfs = Federated
    }

    /// <summary>
    /// The site's sign-in kind, kept in each request's OWIN context.
    /// </summary>
    public interface IAuthenticationType
    {
        /// <summary>
        /// How the site signs its users in.
        /// </summary>
        AuthenticationType Type { get; }
    }

    /// <summary>
    /// The sign-in kind read from the identityConfig section.
    /// </summary>
    public class ApplicationAuthenticationType : IAuthenticationType
    {
        /// <summary>
        /// A fixed sign-in kind.
        /// </summary>
        public ApplicationAuthenticationType(AuthenticationType type)
        {
            Type = type;
        }

        /// <summary>
        /// How the site signs its users in.
        /// </summary>
        public AuthenticationType Type { get; private set; }
    }

    /// <summary>
    /// The claim types that carry a signed-in user's permissions. The map list and the add-in
    /// loader match claims of these types.
    /// </summary>
    public static class ApplicationClaimTypes
    {
        /// <summary>
        /// A map the user may open; the value is the map's name.
        /// </summary>
        public const string Map = "Talbenor.Web.Security.User.Map";

        /// <summary>
        /// An add-in the user may use; the value is the add-in's AddInID as text.
        /// </summary>
        public const string AddIn = "Talbenor.Web.Security.User.AddIn";
    }
}
