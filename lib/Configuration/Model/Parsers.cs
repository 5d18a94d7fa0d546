using System;
using System.Collections.Generic;
using System.Xml;

namespace Talbenor.Configuration.Parser
{
    /// <summary>
    /// Reads the feature types a WFS offers from its capabilities. One subclass per WFS version,
    /// named <c>WFSVersion</c> plus the version with underscores (e.g. <c>WFSVersion1_1_0</c>).
    /// </summary>
    public abstract partial class WFSParserBase
    {
        /// <summary>The WFS namespace of the version.</summary>
        protected abstract string WfsNamespace { get; }

        /// <summary>
        /// The feature types: one entry a type, holding its name and its title (the name when it
        /// has none).
        /// </summary>
        public virtual string[][] GetWFSLayers(XmlDocument capabilities)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(capabilities.NameTable);
            nsmgr.AddNamespace("wfs", WfsNamespace);
            List<string[]> layers = new List<string[]>();
            foreach (XmlNode featureType in capabilities.SelectNodes("//wfs:FeatureTypeList/wfs:FeatureType", nsmgr))
            {
                XmlNode name = featureType.SelectSingleNode("wfs:Name", nsmgr);
                if (name == null || string.IsNullOrEmpty(name.InnerText))
                {
                    continue;
                }
                XmlNode title = featureType.SelectSingleNode("wfs:Title", nsmgr);
                string nameText = name.InnerText.Trim();
                string titleText = title == null || string.IsNullOrEmpty(title.InnerText) ? nameText : title.InnerText.Trim();
                layers.Add(new[] { nameText, titleText });
            }
            return layers.ToArray();
        }
    }

    /// <summary>WFS 1.0.0 capabilities.</summary>
    public partial class WFSVersion1_0_0 : WFSParserBase
    {
        /// <inheritdoc />
        protected override string WfsNamespace
        {
            get { return "http://www.opengis.net/wfs"; }
        }
    }

    /// <summary>WFS 1.1.0 capabilities.</summary>
    public partial class WFSVersion1_1_0 : WFSParserBase
    {
        /// <inheritdoc />
        protected override string WfsNamespace
        {
            get { return "http://www.opengis.net/wfs"; }
        }
    }

    /// <summary>WFS 2.0.0 capabilities.</summary>
    public partial class WFSVersion2_0_0 : WFSParserBase
    {
        /// <inheritdoc />
        protected override string WfsNamespace
        {
            get { return "http://www.opengis.net/wfs/2.0"; }
        }
    }
}

namespace Talbenor.Configuration
{
    /// <summary>
    /// What a WMTS capabilities document offers, for configuring a WMTS layer: its layers and
    /// tile matrix sets; or the error that stopped reading it.
    /// </summary>
    [Serializable]
    public partial class WMTSSettings
    {
        /// <summary>Creates empty settings.</summary>
        public WMTSSettings()
        {
            Layers = new List<WMTSLayerInfo>();
            MatrixSets = new List<WMTSMatrixSetInfo>();
        }

        /// <summary>
        /// Reads the wmts:Contents element (with the wmts and ows prefixes bound in the namespace
        /// manager).
        /// </summary>
        public WMTSSettings(XmlNode contentsNode, XmlNamespaceManager nsmgr) : this()
        {
            foreach (XmlNode layerNode in contentsNode.SelectNodes("wmts:Layer", nsmgr))
            {
                WMTSLayerInfo layer = new WMTSLayerInfo
                {
                    Identifier = Text(layerNode, "ows:Identifier", nsmgr),
                    Title = Text(layerNode, "ows:Title", nsmgr)
                };
                foreach (XmlNode n in layerNode.SelectNodes("wmts:Style/ows:Identifier", nsmgr))
                {
                    layer.Styles.Add(n.InnerText.Trim());
                }
                foreach (XmlNode n in layerNode.SelectNodes("wmts:Format", nsmgr))
                {
                    layer.Formats.Add(n.InnerText.Trim());
                }
                foreach (XmlNode n in layerNode.SelectNodes("wmts:TileMatrixSetLink/wmts:TileMatrixSet", nsmgr))
                {
                    layer.MatrixSets.Add(n.InnerText.Trim());
                }
                foreach (XmlNode n in layerNode.SelectNodes("wmts:ResourceURL", nsmgr))
                {
                    if (n.Attributes["resourceType"] != null && n.Attributes["resourceType"].Value == "tile" && n.Attributes["template"] != null)
                    {
                        layer.ResourceUrls.Add(n.Attributes["template"].Value);
                    }
                }
                Layers.Add(layer);
            }
            foreach (XmlNode setNode in contentsNode.SelectNodes("wmts:TileMatrixSet", nsmgr))
            {
                WMTSMatrixSetInfo set = new WMTSMatrixSetInfo
                {
                    Identifier = Text(setNode, "ows:Identifier", nsmgr),
                    SupportedCRS = Text(setNode, "ows:SupportedCRS", nsmgr)
                };
                foreach (XmlNode m in setNode.SelectNodes("wmts:TileMatrix", nsmgr))
                {
                    Matrix matrix = new Matrix
                    {
                        Identifier = Text(m, "ows:Identifier", nsmgr),
                        ScaleDenominator = Number(Text(m, "wmts:ScaleDenominator", nsmgr)),
                        TileWidth = (int)Number(Text(m, "wmts:TileWidth", nsmgr)),
                        TileHeight = (int)Number(Text(m, "wmts:TileHeight", nsmgr)),
                        MatrixWidth = (int)Number(Text(m, "wmts:MatrixWidth", nsmgr)),
                        MatrixHeight = (int)Number(Text(m, "wmts:MatrixHeight", nsmgr))
                    };
                    string[] corner = (Text(m, "wmts:TopLeftCorner", nsmgr) ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (corner.Length == 2)
                    {
                        matrix.TopLeftCornerX = Number(corner[0]);
                        matrix.TopLeftCornerY = Number(corner[1]);
                    }
                    set.Matrices.Add(matrix);
                }
                MatrixSets.Add(set);
            }
        }

        /// <summary>Whether reading the capabilities failed.</summary>
        public bool ErrorState { get; set; }

        /// <summary>Why reading failed.</summary>
        public string ErrorMessage { get; set; }

        /// <summary>The layers offered.</summary>
        public List<WMTSLayerInfo> Layers { get; set; }

        /// <summary>The tile matrix sets offered.</summary>
        public List<WMTSMatrixSetInfo> MatrixSets { get; set; }

        private static string Text(XmlNode node, string xpath, XmlNamespaceManager nsmgr)
        {
            XmlNode n = node.SelectSingleNode(xpath, nsmgr);
            return n == null ? null : n.InnerText.Trim();
        }

        private static double Number(string text)
        {
            double value;
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }

    /// <summary>A layer of a WMTS capabilities document.</summary>
    [Serializable]
    public partial class WMTSLayerInfo
    {
        /// <summary>Creates an empty layer.</summary>
        public WMTSLayerInfo()
        {
            Styles = new List<string>();
            Formats = new List<string>();
            MatrixSets = new List<string>();
            ResourceUrls = new List<string>();
        }

        /// <summary>The layer identifier.</summary>
        public string Identifier { get; set; }

        /// <summary>The layer title.</summary>
        public string Title { get; set; }

        /// <summary>Style identifiers.</summary>
        public List<string> Styles { get; set; }

        /// <summary>Image formats.</summary>
        public List<string> Formats { get; set; }

        /// <summary>Linked tile matrix set identifiers.</summary>
        public List<string> MatrixSets { get; set; }

        /// <summary>REST tile url templates.</summary>
        public List<string> ResourceUrls { get; set; }
    }

    /// <summary>A tile matrix set of a WMTS capabilities document.</summary>
    [Serializable]
    public partial class WMTSMatrixSetInfo
    {
        /// <summary>Creates an empty set.</summary>
        public WMTSMatrixSetInfo()
        {
            Matrices = new List<Matrix>();
        }

        /// <summary>The set identifier.</summary>
        public string Identifier { get; set; }

        /// <summary>The set's CRS, e.g. "urn:ogc:def:crs:EPSG::27700".</summary>
        public string SupportedCRS { get; set; }

        /// <summary>The matrices, largest scale denominator first.</summary>
        public List<Matrix> Matrices { get; set; }
    }
}
