using System;

namespace Talbenor.Configuration.Exceptions
{
    /// <summary>
    /// Thrown when a map is asked for by a name that the configuration database does not hold.
    /// </summary>
    [Serializable]
    public class MapNotFoundException : Exception
    {
        private readonly string m_mapName;

        /// <summary>
        /// Creates the exception for the map name that was not found.
        /// </summary>
        /// <param name="mapName">The requested map name.</param>
        public MapNotFoundException(string mapName)
            : base(string.Format("Map '{0}' was not found in the configuration database", mapName))
        {
            m_mapName = mapName;
        }

        /// <summary>
        /// The requested map name.
        /// </summary>
        public string MapName
        {
            get { return m_mapName; }
        }
    }
}
