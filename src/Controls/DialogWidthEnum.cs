using System.ComponentModel;

namespace Talbenor.Web.UI.Controls
{
    /// <summary>
    /// Width options of a dialog
    /// </summary>
    public enum DialogWidthEnum
    {
        /// <summary>
        /// Description strings are the names used outside the code; the member spelling Fullwidth
        /// differs from its description.
        /// </summary>
        [Description("Normal")]
        Normal = 0,
        [Description("FullWidth")]
        Fullwidth = 1,
        [Description("HalfWidth")]
        HalfWidth = 2
    }
}
