using System;

namespace Talbenor.Configuration.Configuration.Exceptions
{
    /// <summary>
    /// Thrown when the configuration database holds no map (or no stored rows of the kind asked for
    /// the map, such as its styles or font sizes).
    /// </summary>
    [Serializable]
    public class NoMapsException : Exception
    {
        /// <summary>
        /// Creates the exception with a message.
        /// </summary>
        /// <param name="message">What was missing.</param>
        public NoMapsException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when a map cannot be added because of the default map (the map to copy does not exist,
    /// or a map of that name exists already).
    /// </summary>
    [Serializable]
    public class DefaultMapException : Exception
    {
        /// <summary>
        /// Creates the exception with a message.
        /// </summary>
        /// <param name="message">Why the map could not be added.</param>
        public DefaultMapException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when a report-it configuration cannot be removed because maps still use it.
    /// </summary>
    [Serializable]
    public class ReportInUseException : Exception
    {
        private readonly string[] m_usedByMaps;

        /// <summary>
        /// Creates the exception for the maps that use the report.
        /// </summary>
        /// <param name="usedByMaps">Names of the maps using the report.</param>
        public ReportInUseException(string[] usedByMaps)
            : base("The report is used by the maps: " + string.Join(", ", usedByMaps))
        {
            m_usedByMaps = usedByMaps;
        }

        /// <summary>
        /// Names of the maps using the report.
        /// </summary>
        public string[] UsedByMaps
        {
            get { return m_usedByMaps; }
        }
    }
}
