/*
 * Declares one interface of five read-only strings, named for listing, removing and harvesting
 * principals.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    public interface IHarvestADPrincipalMethods
    {
        string GetAll { get; }
        string RemoveAll { get; }
        string RemovePrincipal { get; }
        string HarvestPrincipals { get; }
        string RemovePrincipals { get; }
    }
}
