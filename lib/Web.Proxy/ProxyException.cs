namespace Talbenor.Web.Proxy
{
    using System;

    /// <summary>
    /// An error met while passing a request on to another server, carrying the HTTP status code
    /// the handler answers with.
    /// </summary>
    [Serializable]
    public class ProxyException : Exception
    {
        private readonly int m_errorCode;

        /// <summary>
        /// Creates the exception with its message and HTTP status code.
        /// </summary>
        /// <param name="message">What went wrong.</param>
        /// <param name="errorCode">The HTTP status code to answer with.</param>
        public ProxyException(string message, int errorCode)
            : base(message)
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// The HTTP status code to answer with.
        /// </summary>
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
