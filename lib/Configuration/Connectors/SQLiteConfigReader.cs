using System;
using System.Collections.Generic;
using System.Data;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// Reads the SQLite configuration database (webMapLayersConfig.db).
    /// </summary>
    public class SQLiteConfigReader : SQLiteConfigConnection, IDBConfigReader
    {
        /// <summary>
        /// Creates a reader over a configuration database.
        /// </summary>
        /// <param name="connectionString">SQLite connection string.</param>
        public SQLiteConfigReader(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// All application settings, by key.
        /// </summary>
        /// <returns>Key to value.</returns>
        public Dictionary<string, string> GetAppSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (DataRow row in Query("SELECT Key, Value FROM AppSettings").Rows)
            {
                settings[(string)row["Key"]] = row["Value"] as string;
            }
            return settings;
        }
    }
}
