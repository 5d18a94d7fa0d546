using System;
using System.Collections.Generic;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Static facade of the configuration database: reads maps, overlays, searches, templates and settings,
    /// and keeps what it read in caches that the Reset methods clear after a change.
    /// The write methods are in ConfigurationManager.Write.cs.
    /// </summary>
    public static partial class ConfigurationManager
    {
        private static readonly object m_lock = new object();

        private static Dictionary<string, string> m_appSettings;

        /// <summary>
        /// Returns an application setting stored in the configuration database.
        /// </summary>
        /// <param name="key">Setting key.</param>
        /// <returns>The value, or null when the key is not stored.</returns>
        public static string GetAppSetting(string key)
        {
            string value;
            return GetAllAppSettings().TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Returns every application setting stored in the configuration database (cached).
        /// </summary>
        /// <returns>Key to value.</returns>
        public static Dictionary<string, string> GetAllAppSettings()
        {
            lock (m_lock)
            {
                if (m_appSettings == null)
                {
                    m_appSettings = Utilities.GetConfigConnector().GetAppSettings();
                }
                return m_appSettings;
            }
        }

        /// <summary>
        /// Drops the cached application settings so the next read comes from the database.
        /// </summary>
        public static void RefreshAppSettings()
        {
            lock (m_lock)
            {
                m_appSettings = null;
            }
        }
    }
}
