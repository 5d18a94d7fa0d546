namespace Talbenor.Web.UI.Controls.Print.Labels
{
    /// <summary>
    /// Serializable LabelBase containing print-specific labels
    /// </summary>
    public class PrintUI: LabelBase
    {
        /// <summary>
        /// Message to show when an error occured when trying to set extents on SWD
        /// 
        /// Default English = Failed to update extents of SWD
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("setExtentsErrorMessage")]
        public string SetExtentsErrorMessage { get; set; }

        /// <summary>
        /// Message to show when an error occured when trying to create legend
        /// 
        /// Default English = Failed to create legend
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("setLegendErrorMessage")]
        public string SetLegendErrorMessage { get; set; }

        /// <summary>
        /// Message to show when an error occured when trying to get item property
        /// 
        /// Default English = Failed get print item property
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("getItemErrorMessage")]
        public string GetItemErrorMessage { get; set; }

        /// <summary>
        /// Message to show when an error occured when trying to get item properties
        /// 
        /// Default English = Failed get print item properties
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("getItemPropertiesErrorMessage")]
        public string GetItemPropertiesErrorMessage { get; set; }
        /// <summary>
        /// Message to show when an error occured when trying to get Title property of print template
        /// 
        /// Default English = Failed to set Title property in print template
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("getTitleErrorMessage")]
        public string GetTitleErrorMessage { get; set; }
        /// <summary>
        /// Message to show when an error occured when trying to get Creator property in print template
        /// 
        /// Default English = Failed to set Creator property in print template
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("getCreatorErrorMessage")]
        public string GetCreatorErrorMessage { get; set; }
        /// <summary>
        /// Message to show when an error occured when trying to get Scale property in print template
        /// 
        /// Default English = Failed to set Scale property in print template
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("getScaleErrorMessage")]
        public string GetScaleErrorMessage { get; set; }
        /// <summary>
        /// Message to show when an error occured when trying to get Notes property in print template
        /// 
        /// Default English = Failed to set Notes property in print template
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("getNotesErrorMessage")]
        public string GetNotesErrorMessage { get; set; }

        /// <summary>
        /// Message to show when an error occured when trying to update property in print template
        /// 
        /// Default English = Failed to update property
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("updatePropertyErrorMessage")]
        public string UpdatePropertyErrorMessage { get; set; }

        /// <summary>
        /// Message to show when an error occured when trying to delete features in anntoation layer 
        /// 
        /// Default English = Failed to delete features in annotation layer
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("deleteFeaturesErrorMessage")]
        public string DeleteFeaturesErrorMessage { get; set; }

        /// <summary>
        /// Message to show when an error occured when trying to update anntoation scale
        /// 
        /// Default English = Failed to update annotation layer scale
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("setAnnotationScaleErrorMessage")]
        public string SetAnnotationScaleErrorMessage { get; set; }

        /// <summary>
        /// Message to show when an error occured when trying to load a layer
        /// 
        /// Default English = Failed to load layer: 
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("layerLoadErrorMessage")]
        public string LayerLoadErrorMessage { get; set; }

        /// <summary>
        ///Default title for any error dialogs
        /// 
        /// Default English = Print Error
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("errorDialogTitle")]
        public string ErrorDialogTitle { get; set; }

        /// <summary>
        ///Default message for any error dialogs
        /// 
        /// Default English = An error occurred while trying to print.
        /// </summary>
        [Newtonsoft.Json.JsonProperty ("genericErrorText")]
        public string GenericErrorText { get; set; }

        /// <summary>
        /// Every message is filled at construction from GetText with a resource key and an English
        /// default; each default matches the "Default English" text in the property's summary, so
        /// change both together.
        /// </summary>
        public PrintUI()
        {
            SetExtentsErrorMessage = GetText("Errors_SetExtents", "Failed to update extents of SWD");
            SetLegendErrorMessage = GetText("Errors_SetLegend", "Failed to create legend");
            GetItemErrorMessage = GetText("Errors_GetItem", "Failed get print item property");
            GetItemPropertiesErrorMessage = GetText("Errors_GetItemProperties", "Failed get print item properties");
            // Keys follow the property names (Errors_GetTitle and so on) even where the default
            // text says "set".
            GetTitleErrorMessage = GetText("Errors_GetTitle", "Failed to set Title property in print template");
            GetCreatorErrorMessage = GetText("Errors_GetCreator", "Failed to set Creator property in print template");
            GetScaleErrorMessage = GetText("Errors_GetScale", "Failed to set Scale property in print template");
            GetNotesErrorMessage = GetText("Errors_GetNotes", "Failed to set Notes property in print template");
            UpdatePropertyErrorMessage = GetText("Errors_UpdateProperty", "Failed to update property");
            DeleteFeaturesErrorMessage = GetText("Errors_DeleteFeatures", "Failed to delete features in annotation layer");
            SetAnnotationScaleErrorMessage = GetText("Errors_SetAnnotationScale", "Failed to update annotation layer scale");
            // The default keeps its trailing ": " separator, which trimming would lose for any
            // text placed after it.
            LayerLoadErrorMessage = GetText("Errors_LayerLoad", "Failed to load layer: ");
            // These two are the general fallbacks for error dialogs that have no more specific
            // message.
            ErrorDialogTitle = GetText("Errors_DialogTitle", "Print Error");
            GenericErrorText = GetText("Errors_GenericErrorText", "An error occurred while trying to print.");
        }


        /// <summary>
        /// The JsonProperty attributes, not the C# names, fix the camelCase keys in the serialised
        /// object, so the properties can be renamed without changing the JSON the client reads.
        /// </summary>
        public override string ResourcePrefix => "UI_Print_";
    }
}
