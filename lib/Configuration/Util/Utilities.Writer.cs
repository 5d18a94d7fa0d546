using Talbenor.Configuration.Connectors;

namespace Talbenor.Configuration.Util
{
    public static partial class Utilities
    {
        /// <summary>
        /// Returns a writer over the configuration database (the "webMapLayersConfig" connection string).
        /// </summary>
        /// <returns>The writer.</returns>
        public static IDBConfigWriter GetWriterConfigConnector()
        {
            return new SQLiteConfigWriter(GetConfigConnectionString());
        }
    }
}
