namespace Talbenor.Web.UI.Common.Util
{
    using System.Configuration;
    using Stubs.Licence;

    /// <summary>
    /// The licence check the controls and licensed pages run before they render.
    /// </summary>
    public static class Licence
    {
        /// <summary>
        /// The appSetting naming the licence server's address.
        /// </summary>
        public const string SERVER_ADDRESS_SETTING = "Talbenor.Licence.ServerAddress";

        /// <summary>
        /// The address used when the appSetting is not there.
        /// </summary>
        public const string DEFAULT_SERVER_ADDRESS = "127.0.0.1";

        /// <summary>
        /// Asks the licence server whether a feature is licensed for a version.
        /// </summary>
        /// <param name="feature">The licensed feature's name.</param>
        /// <param name="version">The feature's version.</param>
        /// <returns>True when the server grants the licence.</returns>
        public static bool IsLicenced(string feature, string version)
        {
            string address = ConfigurationManager.AppSettings[SERVER_ADDRESS_SETTING];
            if (string.IsNullOrEmpty(address))
            {
                address = DEFAULT_SERVER_ADDRESS;
            }

            LicenceServer server = new LicenceServer(address);
            return server.IsLicenced(feature, version);
        }
    }
}
