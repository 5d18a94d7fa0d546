// Stand-in for ComponentArt.Web.UI.ComboBoxItem (outside code no registry serves). Own code written from this
// product's callers.
namespace ComponentArt.Web.UI
{
    /// <summary>
    /// One item of a combo box: the text shown and the value it carries.
    /// </summary>
    public class ComboBoxItem
    {
        /// <summary>
        /// Creates an item showing <paramref name="text"/>.
        /// </summary>
        public ComboBoxItem(string text)
        {
            Text = text;
        }

        /// <summary>
        /// The text shown for the item.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The value the item carries to the client.
        /// </summary>
        public string Value { get; set; }
    }
}
