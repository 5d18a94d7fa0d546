/*
 * Holds the display texts of a search-by-area results dialog as an object serialized with
 * Newtonsoft.Json. The constructor assigns every property through GetText, passing a key and an
 * English text. The JsonProperty attributes set the camel-case names the client reads.
 * ResourcePrefix returns a fixed string and is left out of the JSON.
 */
using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Dialog.SearchByArea.Labels
{
    public class ResultsDialog : LabelBase
    {
        [JsonProperty("footerClose")]
        public string FooterClose { get; set; }

        [JsonProperty("footerShow")]
        public string FooterShow { get; set; }

        [JsonProperty("zoomToSelected")]
        public string ZoomToSelected { get; set; }

        /// <summary>
        /// Serialized as print, but its English text is Print Map. Save below likewise carries
        /// Download.
        /// </summary>
        [JsonProperty("print")]
        public string Print { get; set; }

        [JsonProperty("save")]
        public string Save { get; set; }

        [JsonProperty("showAllResults")]
        public string ShowAllResults { get; set; }

        /// <summary>
        /// The count labels hold #TOKEN# placeholders such as #TOTAL#. This class only stores them,
        /// so whatever reads the JSON has to replace the tokens.
        /// </summary>
        [JsonProperty("startLabel")]
        public string StartLabel { get; set; }

        [JsonProperty("endLabel")]
        public string EndLabel { get; set; }

        [JsonProperty("midLabel")]
        public string MidLabel { get; set; }

        [JsonProperty("allLabel")]
        public string AllLabel { get; set; }

        [JsonProperty("titleCountLabel")]
        public string TitleCountLabel { get; set; }

        [JsonProperty("titleCountOverlayLabel")]
        public string TitleCountOverlayLabel { get; set; }

        [JsonProperty("hideColumn")]
        public string HideColumn { get; set; }

        [JsonProperty("selectLayerText")]
        public string SelectLayerText { get; set; }

        [JsonProperty("lessThan")]
        public string LessThan { get; set; }

        [JsonProperty("lessThanOrEqual")]
        public string LessThanOrEqual { get; set; }

        [JsonProperty("greaterThan")]
        public string GreaterThan { get; set; }

        [JsonProperty("greaterThanOrEqual")]
        public string GreaterThanOrEqual { get; set; }

        [JsonProperty("equal")]
        public string Equal { get; set; }

        [JsonProperty("enterNumber")]
        public string EnterNumber { get; set; }

        [JsonProperty("enterValue")]
        public string EnterValue { get; set; }

        [JsonProperty("clear")]
        public string Clear { get; set; }

        [JsonProperty("search")]
        public string Search { get; set; }

        [JsonProperty("allColumns")]
        public string AllColumns { get; set; }

        [JsonProperty("noItemsSelected")]
        public string NoItemsSelected { get; set; }

        [JsonProperty("loading")]
        public string Loading { get; set; }

        [JsonProperty("retrieving")]
        public string Retrieving { get; set; }

        public ResultsDialog()
        {
            // A key need not match its property name: StartLabel reads StartCount, EndLabel reads
            // EndCount, MidLabel reads MidCount and AllLabel reads AllRowsCount.
            FooterClose = GetText("FooterClose", "Close");
            FooterShow = GetText("FooterShow", "Show");
            ZoomToSelected = GetText("ZoomToSelected", "Zoom To Selected");
            Print = GetText("Print", "Print Map");
            Save = GetText("Save", "Download");
            ShowAllResults = GetText("ShowAllResults", "Show All Results");
            // The tokens differ by label: the first-rows text uses #PAGECOUNT#, the last-rows text
            // #ENDDIFFERENCE#, and the middle text #START# and #END#. All of them use #TOTAL#.
            StartLabel = GetText("StartCount", "Showing first #PAGECOUNT# of #TOTAL# rows");
            EndLabel = GetText("EndCount", "Showing last #ENDDIFFERENCE# of #TOTAL# rows");
            MidLabel = GetText("MidCount", "Showing #START# to #END# of #TOTAL# rows");
            AllLabel = GetText("AllRowsCount", "Showing #TOTAL# rows.");
            TitleCountLabel = GetText("TitleCount", "Search results - #TOTAL# feature(s) found");
            // The overlay variant adds #OVERLAY# to the plain title count. SelectLayerText reuses
            // the same two tokens without the title wording.
            TitleCountOverlayLabel = GetText("TitleCountOverlay", "Search results - #OVERLAY# - #TOTAL# feature(s) found");
            HideColumn = GetText("HideColumn", "Hide");
            SelectLayerText = GetText("SelectLayerText", "#OVERLAY# - #TOTAL# feature(s) found");
            // The five comparison texts have keys equal to their property names.
            LessThan = GetText("LessThan", "Less than");
            LessThanOrEqual = GetText("LessThanOrEqual", "Less than or Equal");
            GreaterThan = GetText("GreaterThan", "Greater than");
            GreaterThanOrEqual = GetText("GreaterThanOrEqual", "Greater than or equal");
            Equal = GetText("Equal", "Equal");
            EnterNumber = GetText("EnterNumber", "enter number");
            EnterValue = GetText("EnterValue", "enter value");
            Clear = GetText("Clear", "Clear");
            Search = GetText("Search", "Search");
            AllColumns = GetText("AllColumns", "All Columns");
            NoItemsSelected = GetText("NoItemsSelected", "No items selected");
            Loading = GetText("Loading", "Loading");
            Retrieving = GetText("Retrieving", "Retrieving query results");
        }

        /// <summary>
        /// JsonIgnore keeps this prefix out of the serialized labels while it still overrides the
        /// LabelBase member.
        /// </summary>
        [JsonIgnore]
        public override string ResourcePrefix
        {
            get { return "UI_Dialog_SearchByArea_Results_"; }
        }
    }
}
