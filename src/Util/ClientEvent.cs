namespace Talbenor.Web.UI.Util
{
    /// <summary>
    /// Specifies the name of an Ajax client side event and the event handler to bind to it
    /// </summary>
    public class ClientEvent
    {
        #region Fields

        /// <summary>
        /// The event handler
        /// </summary>
        private string m_eventhandler;

        /// <summary>
        /// The scope
        /// </summary>
        private string m_scope;

        #endregion
        #region Properties
        /// <summary>
        /// Gets / Sets the eventhandler
        /// </summary>
        public string Eventhandler
        {
            get
            {
                return m_eventhandler;
            }
            set
            {
                m_eventhandler = value;
            }
        }
        /// <summary>
        /// Gets / Sets the scope
        /// </summary>
        public string Scope
        {
            get
            {
                return m_scope;
            }
            set
            {
                m_scope = value;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initialise a new instance of <see cref="ClientEvent"/>
        /// </summary>
        /// <param name="eventhandler"></param>
        public ClientEvent(string eventhandler)
        {
            m_eventhandler = eventhandler;
        }
        /// <summary>
        /// Initialise a new instance of <see cref="ClientEvent"/>
        /// </summary>
        /// <param name="eventhandler"></param>
        /// <param name="scope"></param>
        public ClientEvent(string eventhandler, string scope)
        {
            m_eventhandler = eventhandler;
            m_scope = scope;
        }
        /// <summary>
        /// Initialise a new instance of <see cref="ClientEvent"/>
        /// </summary>
        public ClientEvent()
        {
        }
        #endregion
    }
}
