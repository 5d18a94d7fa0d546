using System;

namespace Talbenor.Web.UI.Admin
{
    /// <summary>
    /// WMSLayerInfo stores a WMS layer name and title
    /// </summary>
    public class WMSLayerInfo
    {
        /// <summary>
        /// Name is the identifier used in requests; Title is the display text.
        /// </summary>
        private string m_name;
        private string m_title;

        /// <summary>
        /// Constructor
        /// </summary>
        public WMSLayerInfo()
        {
        }

        /// <summary>
        /// The name of the WMS Layer
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// the title of the WMS Layer
        /// </summary>
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }
    }

    /// <summary>
    /// WMSSettings stores the details fetched from a WMS's service server GetCapabilities XML file that are of interest to MapsWeb Admin
    /// </summary>
    public class WMSSettings
    {
        private bool m_errorState;
        private string m_errorMessage;
        /// <summary>
        /// Null until a capabilities document is read; it may stay null when ErrorState is true.
        /// </summary>
        private WMSLayerInfo[] m_layers;
        private string m_abstractText;
        private string m_version;

        /// <summary>
        /// Constructor
        /// </summary>
        public WMSSettings()
        {
        }

        /// <summary>
        /// The version of the WMS service XML
        /// </summary>
        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        /// <summary>
        /// An array of WMSLayerInfo objects
        /// </summary>        
        public WMSLayerInfo[] Layers
        {
            get { return m_layers; }
            set { m_layers = value; }
        }

        /// <summary>
        /// The abstract XML element from the WMS service XML
        /// </summary>
        public string AbstractText
        {
            get { return m_abstractText; }
            set { m_abstractText = value; }
        }

        /// <summary>
        /// If true there is a problem, see ErrorMessage property
        /// </summary>
        public bool ErrorState
        {
            get { return m_errorState; }
            set { m_errorState = value; }
        }

        /// <summary>
        /// if ErrorState is true a description of the issue
        /// </summary>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }
    }
}
