// Stand-in for the licence server (a host that cannot be had here). It ALWAYS REFUSES: whatever
// feature, version or server address it is asked about, the answer is "not licensed".
// It replaces the remote licence server that Talbenor.Web.UI.Common.Util.Licence.IsLicenced asks.
namespace Stubs.Licence
{
    /// <summary>
    /// Stand-in for the licence server. Every question gets a refusal.
    /// </summary>
    public class LicenceServer
    {
        private readonly string m_address;

        /// <summary>
        /// Creates a client of the licence server at the given address (settings point it at 127.0.0.1).
        /// </summary>
        /// <param name="address">The licence server's address.</param>
        public LicenceServer(string address)
        {
            m_address = address;
        }

        /// <summary>
        /// The address this client was given.
        /// </summary>
        public string Address
        {
            get { return m_address; }
        }

        /// <summary>
        /// Asks whether a feature is licensed for a version. This stand-in always refuses.
        /// </summary>
        /// <param name="feature">The licensed feature's name.</param>
        /// <param name="version">The feature's version.</param>
        /// <returns>Always false.</returns>
        public bool IsLicenced(string feature, string version)
        {
            return false;
        }
    }
}
