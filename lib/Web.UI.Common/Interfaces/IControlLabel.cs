namespace Talbenor.Web.UI.Common.Interfaces
{
    /// <summary>
    /// A set of labels for a control, read from a resource by label id.
    /// </summary>
    public interface IControlLabel
    {
        /// <summary>
        /// The label's text, escaped for a JavaScript string literal.
        /// </summary>
        /// <param name="labelId">The label's id.</param>
        string GetText(string labelId);

        /// <summary>
        /// The label's text, or the default when the resource has none, escaped for a JavaScript
        /// string literal.
        /// </summary>
        /// <param name="labelId">The label's id.</param>
        /// <param name="defaultValue">The text used when the resource has none.</param>
        string GetText(string labelId, string defaultValue);
    }
}
