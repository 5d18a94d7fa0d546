/*
 * Declares two string-property contracts: IFederatedMethods has five strings named for principal
 * operations, and IFederatedEvents has one PrincipalSelected string.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    public interface IFederatedMethods
    {
        string GetAll { get; }
        string RemoveAll { get; }
        string RemovePrincipal { get; }
        string AddPrincipal { get; }
        string ImportPrincipal { get; }
    }
    public interface IFederatedEvents
    {
        string PrincipalSelected { get; }
    }
}
