namespace Talbenor.Web.UI.Controls.Button
{
    /// <summary>
    /// Position of a button icon relative to its text
    /// </summary>
    public enum IconPositionEnum
    {
        /// <summary>
        /// Lower-case names are kept as they are, since their text form may be used as client-side
        /// values.
        /// </summary>
        beginning = 0,
        end = 1,
        top = 2,
        bottom = 3
    }
}
