using System;

namespace Talbenor.Web.UI.Admin
{
    /// <summary>
    /// WFSSettings stores the details fetched from a WFS's server GetCapabilities XML file that are of interest to Maps Web Admin
    /// </summary>
    public class WFSSettings
    {
        private bool m_errorState;
        private string m_errorMessage;
        private string m_url;
        private string m_layerName;
        private string m_featureNameSpace;
        private string m_featurePrefix;
        private string m_version;
        /// <summary>
        /// Each inner array is one layer, holding a name and a title.
        /// </summary>
        private string[][] m_layers;
        /// <summary>
        /// Filled from the layer's schema, not from the capabilities document itself.
        /// </summary>
        private string m_geometryColumn;

        /// <summary>
        /// Constructor
        /// </summary>
        public WFSSettings()
        {
        }

        /// <summary>
        /// The URL of the WFS service
        /// </summary>
        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }
        /// <summary>
        /// The name of the layer to use as data source
        /// </summary>
        public string LayerName
        {
            get { return m_layerName; }
            set { m_layerName = value; }
        }
        /// <summary>
        /// The feature name space of the layer name e.g. www.ordsvy.gov.uk/features/OS_MasterMap_Topography_Layer
        /// </summary>
        public string FeatureNameSpace
        {
            get { return m_featureNameSpace; }
            set { m_featureNameSpace = value; }
        }
        /// <summary>
        /// The feature name space prefix e.g. toid
        /// </summary>
        public string FeaturePrefix
        {
            get { return m_featurePrefix; }
            set { m_featurePrefix = value; }
        }
        /// <summary>
        /// The version of the current WFS service
        /// </summary>
        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }
        /// <summary>
        /// a multi dimensional array of name,title pairs for available layers
        /// </summary>
        public string[][] Layers
        {
            get { return m_layers; }
            set { m_layers = value; }
        }
        /// <summary>
        /// The name of the geometry column
        /// </summary>
        public string GeometryColumn
        {
            get { return m_geometryColumn; }
            set { m_geometryColumn = value; }
        }
        /// <summary>
        /// If true the is a problem, see ErrorMessage property
        /// </summary>
        public bool ErrorState
        {
            // When true, the other properties may be unset; read ErrorMessage instead.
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
