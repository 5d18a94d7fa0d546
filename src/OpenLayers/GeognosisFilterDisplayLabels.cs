using Talbenor.Web.UI.Controls;
using System.Resources;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;
using Newtonsoft.Json;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Contains the labels to be displayed by the GeognosisFilterDisplayControl. These can be customised to suit the users native language
    /// </summary>
    public class GeognosisFilterDisplayLabels : LabelBase 
    {
        /// <summary>
        /// Gets or sets the loading filter label. Shown when the user has selected a filter and is waiting for filter results.  Defaults to Searching...
        /// </summary>
        /// <value>The loading filter label.</value>
        [JsonProperty("loadingFilter")]
        public string LoadingFilter {get;set;}
        /// <summary>
        /// Gets or sets the "no items found" label. Shown when the data has been loaded but does not return any results after filtering.  Defaults to No items found.
        /// </summary>
        /// <value>The no items found.</value>
        [JsonProperty("noItemsFound")]
        public string NoItemsFound { get; set; }
        /// <summary>
        /// Gets or sets the label of the error that appears when the filter system encounters an error performing the filter.  Defaults to Internal error. Please notify an administrator: XXX, where XXX is the error message.
        /// </summary>
        /// <value>The search error.</value>
        [JsonProperty("searchError")]
        public string SearchError { get; set; }
        /// <summary>
        /// Gets or sets the label of the error that appears when the filter has been selected and performed, but no data was available to search on, 
        /// possibly configuration errors within config, or a database communication failure.
        /// </summary>
        /// <value>The label of the error for no data.</value>
        [JsonProperty("noDataError")]
        public string NoDataError { get; set; }
        /// <summary>
        /// Gets or sets the label of the error when the layer associated to pass to the OverlayDefinition is mispelt and cannot be found.  Defaults to Configuration error. No GeognoSIS SWD layers found.
        /// </summary>
        /// <value>The label of the no geognosis layer error.</value>
        [JsonProperty("noGeognosisLayersError")]
        public string NoGeognosisLayersError { get; set; }
        /// <summary>
        /// Gets or sets the label of the error when the layer can be found but does not match the geographic extent of the current map.  Defaults to "Configuration error. Overlay XXX not found.", where XXX is the overlay.
        /// </summary>
        /// <value>The no overlay error.</value>
        [JsonProperty("noLayerMatchError")]
        public string NoLayerMatchError { get; set; }
        /// <summary>
        /// Gets or sets the generic error, when something unexpected has happened and cannot be immediately detected or classified: Defaults to "An unrecognised error occurred."
        /// </summary>
        /// <value>The generic error.</value>
        [JsonProperty("genericError")]
        public string GenericError { get; set; }
        /// <summary>
        /// Gets or sets the title text for the filter display window.  Defaults to "Talbenor Query Link".
        /// </summary>
        /// <value>The title text.</value>
        [JsonProperty("titleText")]
        public string TitleText { get; set; }
        /// <summary>
        /// while not used this is only really required for OL className management purposes
        /// </summary>
        [JsonIgnore]
        public override string ResourcePrefix
        {
            // JsonIgnore keeps this prefix out of the label JSON sent to the client.
            get { return "UI_OpenLayers_GeognosisFilter_Display_"; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeognosisFilterDisplayLabels"/> class.
        /// </summary>
        public GeognosisFilterDisplayLabels()
        {
            // Each label is read with GetText, using a key and a fallback. The first argument is
            // the key, with the fallback text after it. SearchError and NoLayerMatchError keep a
            // {0} placeholder for the client to fill.
            LoadingFilter = GetText("Loading","Searching...");
            NoItemsFound = GetText("NoItemsFound","No items found.");
            SearchError = GetText("SearchError","Internal error. Please notify an administrator: {0}");
            NoGeognosisLayersError = GetText("NoGeognosisLayers","Configuration error. No GeognoSIS SWD layers found.");
            NoLayerMatchError = GetText("NoLayerMatch","Configuration error. Overlay {0} not found.");
            GenericError =  GetText("GenericError","An unrecognised error occurred.");
            TitleText =  GetText("TitleText","Talbenor Query Link");
        }
    }
}
