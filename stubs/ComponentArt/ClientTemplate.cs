// Stand-in for ComponentArt.Web.UI.ClientTemplate (outside code no registry serves). Own code written from this
// product's callers: a named piece of markup the client shows, e.g. while a callback is loading.
namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A piece of client markup, addressed by its ID.
    /// </summary>
    public class ClientTemplate
    {
        /// <summary>
        /// The name a control uses to pick this template.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The markup, as it goes into a single-quoted JavaScript literal (slashes may be escaped).
        /// </summary>
        public string Text { get; set; }
    }
}
