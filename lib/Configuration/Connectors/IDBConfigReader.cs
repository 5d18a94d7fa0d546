using System.Collections.Generic;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// Reads the configuration database.
    /// </summary>
    public interface IDBConfigReader
    {
        /// <summary>
        /// All application settings, by key.
        /// </summary>
        /// <returns>Key to value.</returns>
        Dictionary<string, string> GetAppSettings();
    }
}
