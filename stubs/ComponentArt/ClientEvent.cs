// Stand-in for ComponentArt.Web.UI.ClientEvent (outside code no registry serves). Own code written from this
// product's callers: a client-side handler given as script text (a function expression or a function's name).
namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A client-side event handler, written into the page as it is given.
    /// </summary>
    public class ClientEvent
    {
        private readonly string m_eventHandler;

        /// <summary>
        /// Creates a handler from script text: a function expression or the name of a function.
        /// </summary>
        public ClientEvent(string eventHandler)
        {
            m_eventHandler = eventHandler;
        }

        /// <summary>
        /// The handler's script text.
        /// </summary>
        public string EventHandler
        {
            get { return m_eventHandler; }
        }
    }
}
