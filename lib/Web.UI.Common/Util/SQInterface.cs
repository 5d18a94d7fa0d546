namespace Talbenor.Web.UI.Common.Util
{
    /// <summary>
    /// Marks a configured connector class as a spatial query connector.
    /// </summary>
    public interface SQInterface
    {
    }
}
