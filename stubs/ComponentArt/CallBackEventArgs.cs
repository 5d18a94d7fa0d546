// Stand-in for ComponentArt.Web.UI.CallBackEventArgs (outside code no registry serves). Own code written from this
// product's callers: the parameters a callback request carried and the writer its answer goes to.
using System;
using System.Web.UI;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// The data of one callback request: the parameters the client sent, in order, and the writer whose text is
    /// the answer to the request.
    /// </summary>
    public class CallBackEventArgs : EventArgs
    {
        private readonly string[] m_parameters;
        private readonly HtmlTextWriter m_output;

        /// <summary>
        /// Creates the event data for a callback carrying <paramref name="parameters"/>, answered through
        /// <paramref name="output"/>.
        /// </summary>
        public CallBackEventArgs(string[] parameters, HtmlTextWriter output)
        {
            m_parameters = parameters ?? new string[0];
            m_output = output;
        }

        /// <summary>
        /// The parameters the client sent with the callback, in the order it sent them.
        /// </summary>
        public string[] Parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// What the handler writes here is sent back as the answer to the callback request.
        /// </summary>
        public HtmlTextWriter Output
        {
            get { return m_output; }
        }
    }
}
