/*
 * Supplies the admin control for managing coordinate reference systems, along with the localised
 * labels its client script needs. The constructor sets the script class name, picks script
 * resources by debug mode and sets the saving text. GetConfig appends two JSON pieces to the base
 * config: a ManageCRSLabel object and the CRS values array, both serialised with Newtonsoft.Json.
 * A new ManageCRSLabel is built on each GetConfig call, so every render repeats one resource
 * lookup per label. The JsonProperty names on the label properties become the keys the script
 * reads.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Talbenor.Configuration;
using Talbenor.Configuration.Util;
using Talbenor.Web.UI.Common;
using Talbenor.Web.UI.Common.Util;

using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Adds no child controls of its own; everything beyond the base markup reaches the page
    /// through the configuration string returned by GetConfig.
    /// </summary>
    public class ManageCRSControl : AdminControlBase, INamingContainer
    {
        #region intialisation

        /// <summary>
        /// Initialises a new instance of the ManageCRSControl class
        /// </summary>
        public ManageCRSControl()
        {
            ControlClass = "Talbenor.UI.Admin.ManageCRSControl";

            // In debug mode the unminified numeric-input plugin and the control script are
            // registered one by one in ControlScriptCollection. Otherwise only the two minimised
            // bundles are registered, and they go into NonDebugScriptCollection instead.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                // Add all debug scripts
                ControlScriptCollection.Add("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");
                ControlScriptCollection.Add("ManageCRSControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.ManageCRSControl.js");
            }
            else
            {
                // Add only the minimised admin scripts
                NonDebugScriptCollection.Add("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
                NonDebugScriptCollection.Add("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }

            // Uses the same saving resource key and fallback text as the other admin controls.
            LoadingText = GetTextFromResources(string.Empty, "LayersAdmin_Saving_Text", "Saving");
        }

        #endregion intialisation

        #region methods

        /// <summary>
        /// Returns a fragment to append to other properties, not a complete object. With a base
        /// config of X, the result is X followed by ", labels:{"epsgCode":…}, values:[…]". Any
        /// comma or brace handling is left to whatever wraps it.
        /// </summary>
        public override string GetConfig()
        {
            // Read fresh on every call, so the page carries the CRS entries stored at render time.
            CRSValues[] crsValues = Talbenor.Configuration.ConfigurationManager.GetCRSValues();
            // SerializeObject renders an array as a JSON array and a null reference as the literal
            // null, so values becomes either [...] or null.
            return string.Format(
                "{0}, labels:{1}, values:{2}",
                base.GetConfig(),
                JsonConvert.SerializeObject(new ManageCRSLabel()),
                JsonConvert.SerializeObject(crsValues));
        }

        #endregion methods

    }

    /// <summary>
    /// Plain holder for the label strings. The constructor fills every property, and the public
    /// setters let a caller replace any label before serialising.
    /// </summary>
    public class ManageCRSLabel
    {
        /// <summary>
        /// Base resource name passed to every lookup in the constructor.
        /// </summary>
        private const string RESOURCE_BASE = "Talbenor.Web.Resources";

        /// <summary>
        /// The attribute string, not the C# property name, sets the JSON key. Renaming the property
        /// leaves the output unchanged, but editing the attribute changes what the script receives.
        /// </summary>
        [JsonProperty("epsgCode")]
        public string EPSGCode { get; set; }

        [JsonProperty("units")]
        public string Units { get; set; }

        [JsonProperty("minX")]
        public string MinX { get; set; }

        [JsonProperty("minY")]
        public string MinY { get; set; }

        [JsonProperty("maxX")]
        public string MaxX { get; set; }

        [JsonProperty("maxY")]
        public string MaxY { get; set; }

        [JsonProperty("reverseAxis")]
        public string ReverseAxis { get; set; }

        [JsonProperty("update")]
        public string Update { get; set; }

        [JsonProperty("add")]
        public string Add { get; set; }

        [JsonProperty("remove")]
        public string Remove { get; set; }

        [JsonProperty("cancel")]
        public string Cancel { get; set; }

        [JsonProperty("edit")]
        public string Edit { get; set; }

        [JsonProperty("editTitle")]
        public string EditTitle { get; set; }

        [JsonProperty("addTitle")]
        public string AddTitle { get; set; }

        [JsonProperty("loading")]
        public string Loading { get; set; }

        [JsonProperty("updating")]
        public string Updating { get; set; }

        [JsonProperty("adding")]
        public string Adding { get; set; }

        [JsonProperty("deleting")]
        public string Deleting { get; set; }

        [JsonProperty("updateSuccess")]
        public string UpdateSuccess { get; set; }

        [JsonProperty("updateFailed")]
        public string UpdateFailed { get; set; }

        [JsonProperty("deleteSuccess")]
        public string DeleteSuccess { get; set; }

        [JsonProperty("deleteFailed")]
        public string DeleteFailed { get; set; }

        [JsonProperty("addSuccess")]
        public string AddSuccess { get; set; }

        [JsonProperty("addFailed")]
        public string AddFailed { get; set; }

        [JsonProperty("deleteDialogTitle")]
        public string DeleteDialogTitle { get; set; }

        [JsonProperty("deleteDialogText")]
        public string DeleteDialogText { get; set; }

        /// <summary>
        /// The key is deleteDialogOk even though the property is spelt DeleteDialogOK, because the
        /// attribute decides the key.
        /// </summary>
        [JsonProperty("deleteDialogOk")]
        public string DeleteDialogOK { get; set; }

        [JsonProperty("deleteDialogCancel")]
        public string DeleteDialogCancel { get; set; }

        /// <summary>
        /// Serialised as getTheProj4JSText, the text of the last entry in the label object.
        /// </summary>
        [JsonProperty("getTheProj4JSText")]
        public string GetTheProj4JSText { get; set; }

        /// <summary>
        /// Each assignment performs a separate resource lookup against RESOURCE_BASE. Whatever
        /// GetResourceString returns for a key is stored unchanged and serialised as it is.
        /// </summary>
        public ManageCRSLabel()
        {
            EPSGCode = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_EPSG");
            Units = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_Units");
            MinX = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_MinX");
            MinY = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_MinY");
            MaxX = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_MaxX");
            MaxY = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_MaxY");
            ReverseAxis = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_ReverseAxis");
            // The button labels come from the generic button keys, not projection-specific ones,
            // so they match the text used elsewhere.
            Update = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_GenericButtons_UpdateButton_Text");
            Add = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_GenericButtons_AddButton_Text");
            Remove = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_GenericButtons_RemoveButton_Text");
            Cancel = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_GenericButtons_CancelButton_Text");
            Edit = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_GenericButtons_EditButton_Text");
            AddTitle = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_AddTitle_Text");
            EditTitle = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_EditTitle_Text");
            Loading = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Loading_Text");
            Updating = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Updating_Text");
            Adding = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Adding_Text");
            // The deleting, delete-success and delete-failed labels read the Removing and Remove
            // resource keys.
            Deleting = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Removing_Text");
            UpdateSuccess = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Update_Success_Text");
            UpdateFailed = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Update_Failed_Text");
            DeleteSuccess = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Remove_Success_Text");
            DeleteFailed = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Remove_Failed_Text");
            AddSuccess = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Add_Success_Text");
            AddFailed = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Add_Failed_Text");
            DeleteDialogTitle = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_DeleteDialog_Title");
            DeleteDialogText = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_DeleteDialog_Text");
            DeleteDialogOK = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_DeleteDialog_OKButtonText");
            DeleteDialogCancel = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_DeleteDialog_CancelButtonText");
            GetTheProj4JSText = Common.Util.Utilities.GetResourceString(RESOURCE_BASE, "LayersAdmin_Projection_GetTheProj4JSText");
        }
    }
}
