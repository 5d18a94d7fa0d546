// Stand-in for the OWIN start-up namespace (package Owin), which no registry here serves. This product
// imports the namespace (`using global::Owin;`) but uses none of its types, so it only has to exist.
namespace Owin
{
    /// <summary>
    /// Holds the namespace; the product registers its managers per request with
    /// Talbenor.Web.Security.ClaimsAware.IdentityOwinModule instead of an OWIN start-up class.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
