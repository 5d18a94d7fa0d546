using System.Configuration;
using Talbenor.Configuration.Connectors;

namespace Talbenor.Configuration.Util
{
    /// <summary>
    /// Entry points to the configuration database.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// Name of the connection string (in the application's connectionStrings) of the configuration database.
        /// </summary>
        internal const string ConfigConnectionStringName = "webMapLayersConfig";

        /// <summary>
        /// Returns a reader over the configuration database.
        /// </summary>
        /// <returns>The reader.</returns>
        public static IDBConfigReader GetConfigConnector()
        {
            return new SQLiteConfigReader(GetConfigConnectionString());
        }

        /// <summary>
        /// The connection string of the configuration database, from the "webMapLayersConfig" connection string
        /// (web.config in the site; the application's .config file elsewhere).
        /// </summary>
        /// <returns>The connection string.</returns>
        internal static string GetConfigConnectionString()
        {
            ConnectionStringSettings settings = System.Configuration.ConfigurationManager.ConnectionStrings[ConfigConnectionStringName];
            if (settings == null)
            {
                // Outside a web application (no web.config in force): the running application's own .config file.
                settings = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings[ConfigConnectionStringName];
            }
            if (settings == null)
            {
                throw new ConfigurationErrorsException(string.Format("The connection string '{0}' of the configuration database is missing", ConfigConnectionStringName));
            }
            return settings.ConnectionString;
        }
    }
}
