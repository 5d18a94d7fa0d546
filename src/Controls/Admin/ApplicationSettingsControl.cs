using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Talbenor.Configuration;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Provides a user interface for viewing and editing the application settings
    /// </summary>
    public class ApplicationSettingsControl : AdminControlBase, INamingContainer
    {
        #region Properties and fields

        /// <summary>
        /// HTML div that the editing grid for displaying and editing the application settings is created in
        /// </summary>
        private HtmlGenericControl m_settingsGrid;

        #endregion Properties and fields

        #region Overriden methods

        /// <summary>
        /// Initialises a new instance of the ApplicationSettingsControl class
        /// </summary>
        public ApplicationSettingsControl()
        {
            // The client script looks up this name to build the matching Javascript control, so it
            // has to agree with the class defined in the control's script.
            ControlClass = "Talbenor.UI.Admin.ApplicationSettingsControl";

            // Debug builds load each script separately so they can be stepped through, while other
            // builds load only the combined minimised bundles.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                // Add all debug scripts
                ControlScriptCollection.Add("jquery.dataTables.min.js", "Talbenor.Web.UI.Script.DataTables.jquery.dataTables.min.js");
                ControlScriptCollection.Add("TableTools.min.js", "Talbenor.Web.UI.Script.DataTables.TableTools.min.js");
                ControlScriptCollection.Add("dataTables.editor.min.js", "Talbenor.Web.UI.Script.DataTables.dataTables.editor.min.js");
                ControlScriptCollection.Add("ApplicationSettingsControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.ApplicationSettingsControl.js");

            }
            else
            {
                // Add only the minimised admin scripts
                NonDebugScriptCollection.Add("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
                NonDebugScriptCollection.Add("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }

            // This reuses the shared "Saving" resource, so changing that text also changes it on
            // the other admin screens that read the same key.
            LoadingText = GetTextFromResources(string.Empty, "LayersAdmin_Saving_Text", "Saving");
        }

        #endregion Overriden methods

        #region Event Handlers

        /// <summary>
        /// Creates the child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            InstructionText = GetTextFromResources(string.Empty, "LayersAdmin_AppSettings_InstructionText", "");

            // Create the settings grid as a child of the container element
            m_settingsGrid = new HtmlGenericControl("div");
            m_settingsGrid.ID = "SettingsGrid";
            Controls.Add(m_settingsGrid);
        }

        #endregion Event Handlers

        #region Public Methods

        /// <summary>
        /// Gets the JSON config file for the ApplicationSettings Javascript control
        /// </summary>
        public override string GetConfig()
        {
            // The base config is a bare list of properties without braces, so every extra property
            // here is appended after a comma.
            string config = base.GetConfig();

            // For each configurable setting in the application/web.config create a JSON object string
            // to the data for the datatable

            return string.Format(
                @"{0}, appSettings: [{1}], columns: [{2}], editorFields: [{3}], totalText:{4}, noRecordsText:{5}",
                config, GetAppSettings(), GetColumns(), GetEditingFields(),
                Common.Util.Utilities.GetJsonString(GetTextFromResources(string.Empty, "LayersAdmin_AppSettings_Text_NumResults", "Showing _TOTAL_ entries")),
                Common.Util.Utilities.GetJsonString(GetTextFromResources(string.Empty, "LayersAdmin_AppSettings_Text_NoResults", "No results found"))
            );
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Gets the application settings JSON objects as a JSON array string
        /// </summary>
        private string GetAppSettings()
        {
            // Each setting becomes one row in the data table, and an empty dictionary gives an
            // empty array.
            Dictionary<string, string> appSettings = Talbenor.Configuration.ConfigurationManager.GetAllAppSettings();
            List<string> formattedSettings = new List<string>();
            foreach (KeyValuePair<string, string> kvp in appSettings)
            {
                // A null value is sent as an empty string. The value is escaped before the JSON
                // quoting, so a path such as C:\maps or a quote reaches the client as it is stored.
                formattedSettings.Add(string.Format(
                                    @"{{ key:{0}, value:{1} }}", Common.Util.Utilities.GetJsonString(kvp.Key), Common.Util.Utilities.GetJsonString(Common.Util.Utilities.EscapeInvalidJavascriptChars(kvp.Value) ?? string.Empty)));
            }
            return string.Join(",", formattedSettings.ToArray());
        }

        /// <summary>
        /// Gets the fields that can be editted as a JSON array string
        /// </summary>
        private string GetEditingFields()
        {
            List<string> formattedFields = new List<string>();

            // Field order follows insertion order, which sets the order of the editor fields. Each
            // value is a raw suffix appended to the field object.
            Dictionary<string, string> fields = new Dictionary<string, string>();

            // Make the setting key read only, a key-value setting has already been added - it doesn't make sense for this to be editted
            fields.Add("key", ", type:'readonly'");
            // The value is editable
            fields.Add("value", string.Empty);

            foreach (KeyValuePair<string, string> field in fields)
            {
                // The label and name are both the column key, so each editor field binds to the
                // matching "data" property used in GetColumns.
                formattedFields.Add(string.Format("{{ label: {0}, name: {0} {1} }}", GetJsonString(field.Key), field.Value));
            }
            return string.Join(",", formattedFields.ToArray());

        }

        /// <summary>
        /// Gets the columns that are displayed in the data table as a JSON array
        /// </summary>
        private string GetColumns()
        {
            List<string> columnData = new List<string>();

            // Add the key and value for the data table
            string[] columnNames = new string[] { "key", "value" };
            // The titles are matched to the names by index, so both arrays must keep the same
            // length and order.
            string[] columnTitles = new string[] { "Application Setting", "Value" };

            for (int i = 0; i < columnNames.Length; i++)
            {
                columnData.Add(string.Format("{{ title: {0}, data: {1} }}", GetJsonString(columnTitles[i]), GetJsonString(columnNames[i])));
            }

            return string.Join(",", columnData.ToArray());
        }

        #endregion Private Methods

    }
}
