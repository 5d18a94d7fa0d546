/*
 * Defines a tree of label objects for a search-by-area interface, serialized with Newtonsoft.Json.
 * SearchUI holds the top-level texts and three nested objects for free-hand, select-feature and
 * circle-with-radius searches. Each class fills its strings in its own constructor through GetText
 * with a single key. Each class also returns its own fixed ResourcePrefix string, which JsonIgnore
 * keeps out of the output.
 */
using System;
using Talbenor.Web.UI.Controls.Dialog.SearchByArea.Labels;
using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Dialog.SearchByArea.Labels
{
    public class SearchUI : LabelBase
    {
        public SearchUI()
        {
            // Each call here passes only a key, with no English text. Keys can differ from
            // property names: SelectSearch fills SelectSearchCategory and SelectFeature fills
            // SelectFeatureText.
            SelectSearchCategory = GetText("SelectSearch");
            DefineSearchArea = GetText("DefineSearchArea");
            LoadingOverlays = GetText("LoadingOverlays");
            NoOverlaysFound = GetText("NoOverlaysFound");
            LoadOverlayFailure = GetText("LoadOverlayFailure");
            NoOverlaysSelected = GetText("NoOverlaysSelected");
            FreeHand = GetText("FreeHand");
            SelectFeatureText = GetText("SelectFeature");
            Circle = GetText("Circle");
            Buffer = GetText("Buffer");
            NextButtonText = GetText("NextButtonText");
            FindingSearchFeatures = GetText("FindingSearchFeatures");
            NoSearchFeatures = GetText("NoSearchFeatures");
            BackButtonText = GetText("BackButtonText");
            NoFeatures = GetText("NoFeatures");
        }

        [JsonProperty("selectSearchCategory")]
        public string SelectSearchCategory { get; set; }

        [JsonProperty("nextButtonText")]
        public string NextButtonText { get; set; }

        [JsonProperty("defineSearchArea")]
        public string DefineSearchArea { get; set; }

        [JsonProperty("freeHand")]
        public string FreeHand { get; set; }

        [JsonProperty("selectFeatureText")]
        public string SelectFeatureText { get; set; }

        [JsonProperty("circle")]
        public string Circle { get; set; }

        [JsonProperty("buffer")]
        public string Buffer { get; set; }

        [JsonProperty("loadingOverlays")]
        public string LoadingOverlays { get; set; }

        [JsonProperty("noOverlaysFound")]
        public string NoOverlaysFound { get; set; }

        [JsonProperty("loadOverlayFailure")]
        public string LoadOverlayFailure { get; set; }

        [JsonProperty("findingSearchFeatures")]
        public string FindingSearchFeatures { get; set; }

        /// <summary>
        /// This name is serialized as written, with an upper-case N, unlike the camel-case names
        /// around it, so client code must read it under that exact name.
        /// </summary>
        [JsonProperty("NoSearchFeatures")]
        public string NoSearchFeatures { get; set; }

        [JsonProperty("noOverlaysSelected")]
        public string NoOverlaysSelected { get; set; }

        /// <summary>
        /// The three nested objects serialize as JSON sub-objects under these names, and each one
        /// fills its own texts in its own constructor.
        /// </summary>
        [JsonProperty("freeHandSearchArea")]
        public FreeHandSearchArea FreeHandSearchArea { get; set; }

        [JsonProperty("selectFeature")]
        public SelectFeature SelectFeature { get; set; }

        [JsonProperty("circleWithRadius")]
        public CircleWithRadius CircleWithRadius { get; set; }

        [JsonProperty("backButtonText")]
        public string BackButtonText { get; set; }

        [JsonProperty("noFeatures")]
        public string NoFeatures { get; set; }

        /// <summary>
        /// JsonIgnore keeps the prefix out of the output. Each of the four classes here returns a
        /// different prefix string.
        /// </summary>
        [JsonIgnore]
        public override string ResourcePrefix
        {
            get { return "UI_Dialog_SearchByArea_SearchUI_"; }
        }
    }

    #region circles and radius

    public class FreeHandSearchArea : LabelBase
    {
        public FreeHandSearchArea()
        {
            // The key DrawSearchArea fills DrawAreaText, which is serialized as drawAreaText.
            DrawAreaText = GetText("DrawSearchArea");
            // SelectFeature also uses the key BufferText, but the two classes return different
            // ResourcePrefix strings.
            BufferText = GetText("BufferText");
        }

        [JsonIgnore]
        public override string ResourcePrefix
        {
            get { return "UI_Dialog_SearchByArea_FreeHandSearchArea_"; }
        }

        [JsonProperty("drawAreaText")]
        public string DrawAreaText { get; set; }

        [JsonProperty("bufferText")]
        public string BufferText { get; set; }
    }

    public class SelectFeature : LabelBase
    {
        public SelectFeature()
        {
            // This SelectFeatureText and the one in SearchUI are separate properties on separate
            // classes. Each is serialized as selectFeatureText inside its own object.
            SelectFeatureText = GetText("SelectFeatureText");
            BufferText = GetText("BufferText");
            SearchButtonText = GetText("SearchButtonText");
        }

        [JsonIgnore]
        public override string ResourcePrefix
        {
            get { return "UI_Dialog_SearchByArea_SelectFeature_"; }
        }

        [JsonProperty("selectFeatureText")]
        public string SelectFeatureText { get; set; }

        [JsonProperty("bufferText")]
        public string BufferText { get; set; }

        [JsonProperty("searchButtonText")]
        public string SearchButtonText { get; set; }
    }

    public class CircleWithRadius : LabelBase
    {
        public CircleWithRadius()
        {
            DrawCircleText = GetText("DrawCircleText");
            StartSearchText = GetText("StartSearchText");
            // SelectFeature also has a SearchButtonText property with the same key and JSON name;
            // each class returns its own ResourcePrefix.
            SearchButtonText = GetText("SearchButtonText");
        }

        [JsonIgnore]
        public override string ResourcePrefix
        {
            get { return "UI_Dialog_SearchByArea_CircleWithRadius_"; }
        }

        [JsonProperty("drawCircleText")]
        public string DrawCircleText { get; set; }

        [JsonProperty("startSearchText")]
        public string StartSearchText { get; set; }

        [JsonProperty("searchButtonText")]
        public string SearchButtonText { get; set; }
    }

    #endregion //circles and radius
}
