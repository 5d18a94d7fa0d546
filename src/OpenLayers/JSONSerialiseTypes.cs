using System;
using Talbenor.Configuration;
using System.Web.Script.Serialization;


namespace Talbenor.Web.UI.OpenLayers {
    /// <summary>
    /// This will be used to serialize the objec to JSON for sending to the client side
    /// for use with the serverside optimizations
    /// </summary>
    public struct PointD {
        
        private double m_x;

        private double m_y;

        private String m_EpsgCode;

        /// <summary>
        /// Initialises a new instance of a <see cref="PointD"/> object and sets the EPSG code value to null
        /// </summary>
        /// <param name="x">The x coordinate value</param>
        /// <param name="y">the y coordinate value</param>
        public PointD(Double x, Double y) {
            this.m_x = x;
            this.m_y = y;
            this.m_EpsgCode = null;
        }

        /// <summary>
        /// Initialises a new instance of a <see cref="PointD"/> object
        /// </summary>
        /// <param name="x">The x coordinate value</param>
        /// <param name="y">the y coordinate value</param>
        public PointD(Double x, Double y, String EPSGCode) {
            this.m_x = x;
            this.m_y = y;
            this.m_EpsgCode = EPSGCode;
        }

        /// <summary>
        /// Gets o sets the x coordinate value
        /// </summary>        
        public Double X {
            get { return this.m_x; }
            set { this.m_x = value; }
        }

        /// <summary>
        /// Gets or sets the y coordinate value
        /// </summary>
        public Double Y {
            get { return this.m_y; }
            set { this.m_y = value; }
        }

        public String EPSGCode
        {
            get { return this.m_EpsgCode; }
            set { this.m_EpsgCode = value; }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether this PointD is empty
        /// </summary>
        public Boolean IsEmpty {
            // A point at the origin counts as empty, so a real 0,0 coordinate cannot be told apart
            // from Empty.
            get { return this.m_x == 0 && this.m_y == 0; }
        }

        /// <summary>
        /// Gets an empty <see cref="PointD">PointD</see>
        /// </summary>
        public static readonly PointD Empty;
    }

    public class OLGeognosisFilterConfig
    {
        public OLGeognosisFilterConfig() {
            this.AutoActivate = false;
            // Defaults give one search result and resolution 2, and the filter is not activated
            // automatically.
            this.ReturnItems = 1;
            this.Resolution = 2;
        }

        [Newtonsoft.Json.JsonProperty("autoActivate")]
        public Boolean AutoActivate { get; set; }

        /// <summary>
        /// Gets or sets the 'nReturnItems' number of features to return on a geognosis search
        /// </summary>        
        [Newtonsoft.Json.JsonProperty("nReturnItems")]
        public int ReturnItems { get; set; }
        /// <summary>
        /// Gets or sets the overlay to Geognosis search against
        /// </summary>
        [Newtonsoft.Json.JsonProperty("overlayName")]
        public String OverlayName { get; set; }

        /// <summary>
        /// Gets or sets the column within the overlay to use in the Geognosis Search
        /// </summary>
        [Newtonsoft.Json.JsonProperty("schemaColumn")]
        public String SchemaColumn { get; set; }

        /// <summary>
        /// Gets or sets the unique id of an overlay instance on the map
        /// </summary>
        [Newtonsoft.Json.JsonProperty("uid")]
        public String UID { get; set; }

        /// <summary>
        /// Gets or sets the resolution of the symbology to limit the search by
        /// the default value is 2 which is a default zoom limit for most overlay 
        /// styling code on the server side
        /// </summary>
        [Newtonsoft.Json.JsonProperty("resolution")]
        public Decimal Resolution { get; set; }

        /// <summary>
        /// Gets or sets the id of the owner map control. This is actually set when the client side
        /// geognosis filter control is initialised.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("mapId")]
        public String MapID { get; set; }
    }
}
