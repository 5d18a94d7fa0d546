namespace Talbenor.Web.UI
{
    /// <summary>
    /// Display style of a combo box
    /// </summary>
    public enum ComboBoxStyle
    {
        /// <summary>
        /// Values are explicit, so existing stored numbers keep their meaning if members are
        /// reordered.
        /// </summary>
        DropDownList = 0,
        Simple = 1
    }
}
