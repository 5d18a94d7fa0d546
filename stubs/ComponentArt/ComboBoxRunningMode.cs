// Stand-in for ComponentArt.Web.UI.ComboBoxRunningMode (outside code no registry serves). Own code written from
// this product's callers.
namespace ComponentArt.Web.UI
{
    /// <summary>
    /// Where a combo box gets its items.
    /// </summary>
    public enum ComboBoxRunningMode
    {
        /// <summary>
        /// The items are rendered with the page.
        /// </summary>
        Client,

        /// <summary>
        /// The client asks the server for each page of items; the server raises DataRequested.
        /// </summary>
        CallBack
    }
}
