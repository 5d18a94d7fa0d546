namespace Talbenor.Web.UI.Common.Util
{
    /// <summary>
    /// Marks a configured connector class as an extended spatial query connector.
    /// </summary>
    public interface SQInterfaceEx : SQInterface
    {
    }
}
