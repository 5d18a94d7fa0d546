/*
 * Serves an admin control for report settings in one of three modes. Mode chooses both the client
 * class set in CreateChildControls and the shape of the config that GetConfig returns. GetConfig
 * reads every stored report through the config connector. Edit emits one config per report in a
 * reportControlsConfig array, Add emits one config for a blank report, and ManageSingle emits one
 * for the first stored report or else a blank one. GetReportControlConfig builds each config as
 * JavaScript object-literal text from labels, problem types, connection strings, icons and the
 * report's own values. Mode must be set before CreateChildControls and GetConfig run, because both
 * read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;

namespace Talbenor.Web.UI.Controls.Admin.ReportIt
{
    /// <summary>
    /// Renders a control that can be used to manage report settings.
    /// Depending on its mode it provides functionality for adding, editing and removing reports. 
    /// Uses the javascript file ReportItControl.js. 
    /// Implements a Talbenor.Web.UI.Controls.Admin.AdminControlBase
    /// </summary>
    public class ReportItControl : AdminControlBase, INamingContainer
    {

        /// <summary>
        /// Selects the client class and the config layout. The member name itself is also sent to
        /// the client as dialogType.
        /// </summary>
        public enum ControlState
        {
            Add,
            Edit,
            ManageSingle
        }

        /// <summary>
        /// Holds Add, the first enum member, when Mode is never set.
        /// </summary>
        private ReportItControl.ControlState m_mode;
        private string m_nameTextBoxLabel;
        private string m_sendEmailTextBoxLabel;
        private string m_writeToDBCheckBoxLabel;
        private string m_siteEmailTextBoxLabel;
        private string m_emailSubjectTextBoxLabel;
        private string m_overlayNameTextBoxLabel;
        private string m_iconIdDropDownListLabel;
        private string m_connectionStringIdDropDownListLabel;
        private string m_tableNameDropDownListLabel;
        private string m_problemTypeFieldDropDownListLabel;
        private string m_problemDescriptionFieldDropDownListLabel;
        private string m_problemLocationXFieldDropDownListLabel;
        private string m_problemLocationYFieldDropDownListLabel;
        private string m_problemSenderEmailFieldTextBoxLabel;
        private string m_problemLocationGeometryFieldDropDownListLabel;

        /// <summary>
        /// Button texts. m_removeButtonText is used both for the report remove button and for each
        /// problem type row's remove button.
        /// </summary>
        private string m_addButtonText;
        private string m_editButtonText;
        private string m_removeButtonText;
        private string m_updateButtonText;
        private string m_cancelButtonText;

        /// <summary>
        /// Problem type row labels. They are sent inside problemTypesConfig rather than at the top
        /// level of the config.
        /// </summary>
        private string m_contactEmailLabelText;
        private string m_emailTextLabelText;
        private string m_emailSubjectLabelText;
        private string m_addProblemTypeLabel;

        private string m_selectConnectionText;
        private string m_selectTableText;
        private string m_selectColumnText;
        private string m_noConnectionSelectedText;
        private string m_noTableSelectedText;

        public ReportItControl()
        {
        }

        /// <summary>
        /// Sent as addProblemTypeLabel inside manageProblemTypesConfig, with a resource key and a
        /// default as fallbacks.
        /// </summary>
        public string AddProblemTypeLabel
        {
            get
            {
                return m_addProblemTypeLabel;
            }
            set
            {
                m_addProblemTypeLabel = value;
            }
        }

        public string NameTextBoxLabel
        {
            get
            {
                return m_nameTextBoxLabel;
            }
            set
            {
                m_nameTextBoxLabel = value;
            }
        }

        public string SendEmailTextBoxLabel
        {
            get
            {
                return m_sendEmailTextBoxLabel;
            }
            set
            {
                m_sendEmailTextBoxLabel = value;
            }
        }

        public string WriteToDBCheckBoxLabel
        {
            get
            {
                return m_writeToDBCheckBoxLabel;
            }
            set
            {
                m_writeToDBCheckBoxLabel = value;
            }
        }

        public string SiteEmailTextBoxLabel
        {
            get
            {
                return m_siteEmailTextBoxLabel;
            }
            set
            {
                m_siteEmailTextBoxLabel = value;
            }
        }

        public string EmailSubjectTextBoxLabel
        {
            get
            {
                return m_emailSubjectTextBoxLabel;
            }
            set
            {
                m_emailSubjectTextBoxLabel = value;
            }
        }

        public string OverlayNameTextBoxLabel
        {
            get
            {
                return m_overlayNameTextBoxLabel;
            }
            set
            {
                m_overlayNameTextBoxLabel = value;
            }
        }

        public string IconIdDropDownListLabel
        {
            get
            {
                return m_iconIdDropDownListLabel;
            }
            set
            {
                m_iconIdDropDownListLabel = value;
            }
        }

        public string ConnectionStringIdDropDownListLabel
        {
            get
            {
                return m_connectionStringIdDropDownListLabel;
            }
            set
            {
                m_connectionStringIdDropDownListLabel = value;
            }
        }

        public string TableNameDropDownListLabel
        {
            get
            {
                return m_tableNameDropDownListLabel;
            }
            set
            {
                m_tableNameDropDownListLabel = value;
            }
        }

        public string ProblemTypeFieldDropDownListLabel
        {
            get
            {
                return m_problemTypeFieldDropDownListLabel;
            }
            set
            {
                m_problemTypeFieldDropDownListLabel = value;
            }
        }

        public string ProblemDescriptionFieldDropDownListLabel
        {
            get
            {
                return m_problemDescriptionFieldDropDownListLabel;
            }
            set
            {
                m_problemDescriptionFieldDropDownListLabel = value;
            }
        }

        public string ProblemLocationXFieldDropDownListLabel
        {
            get
            {
                return m_problemLocationXFieldDropDownListLabel;
            }
            set
            {
                m_problemLocationXFieldDropDownListLabel = value;
            }
        }

        public string ProblemLocationYFieldDropDownListLabel
        {
            get
            {
                return m_problemLocationYFieldDropDownListLabel;
            }
            set
            {
                m_problemLocationYFieldDropDownListLabel = value;
            }
        }

        public string ProblemSenderEmailFieldTextBoxLabel
        {
            get
            {
                return m_problemSenderEmailFieldTextBoxLabel;
            }
            set
            {
                m_problemSenderEmailFieldTextBoxLabel = value;
            }
        }

        public string ProblemLocationGeometryFieldDropDownListLabel
        {
            get
            {
                return m_problemLocationGeometryFieldDropDownListLabel;
            }
            set
            {
                m_problemLocationGeometryFieldDropDownListLabel = value;
            }
        }

        /// <summary>
        /// Auto property sent as imagePathFieldDropDownListLabel, unlike the field-backed labels
        /// above.
        /// </summary>
        public string ProblemImagePathFieldDropDownListLabel { get; set; }

        public string AddButtonText
        {
            get
            {
                return m_addButtonText;
            }
            set
            {
                m_addButtonText = value;
            }
        }

        public string EditButtonText
        {
            get
            {
                return m_editButtonText;
            }
            set
            {
                m_editButtonText = value;
            }
        }

        public string RemoveButtonText
        {
            get
            {
                return m_removeButtonText;
            }
            set
            {
                m_removeButtonText = value;
            }
        }

        public string UpdateButtonText
        {
            get
            {
                return m_updateButtonText;
            }
            set
            {
                m_updateButtonText = value;
            }
        }

        public string CancelButtonText
        {
            get
            {
                return m_cancelButtonText;
            }
            set
            {
                m_cancelButtonText = value;
            }
        }

        public string EmailSubjectLabelText
        {
            get
            {
                return m_emailSubjectLabelText;
            }
            set
            {
                m_emailSubjectLabelText = value;
            }
        }

        /// <summary>
        /// Backed by m_emailTextLabelText and sent under the key emailTextLabelText within the
        /// problem type UI config.
        /// </summary>
        public string EmailBodyLabelText
        {
            get
            {
                return m_emailTextLabelText;
            }
            set
            {
                m_emailTextLabelText = value;
            }
        }

        public string ContactEmailLabelText
        {
            get
            {
                return m_contactEmailLabelText;
            }
            set
            {
                m_contactEmailLabelText = value;
            }
        }

        // DONT ADD ToolboxDataAttribute
        public ControlState Mode
        {
            get
            {
                return m_mode;
            }
            set
            {
                m_mode = value;
            }
        }

        protected override void CreateChildControls()
        {
            // Edit uses the ManageReports client class. Add and ManageSingle share the
            // ReportItControl class and differ only through the addState and manageState flags in
            // the config.
            switch (Mode)
            {
                case ControlState.Edit:
                    ControlClass = "Talbenor.UI.Admin.ReportIt.ManageReports";
                    break;
                case ControlState.Add:
                    ControlClass = "Talbenor.UI.Admin.ReportIt.ReportItControl";
                    break;
                case ControlState.ManageSingle:
                    ControlClass = "Talbenor.UI.Admin.ReportIt.ReportItControl";
                    break;
            }

            base.CreateChildControls();
            // The container's id becomes ControlContainer, prefixed by this naming container's id
            // when rendered.
            HtmlGenericControl reportItContainer = new HtmlGenericControl("div");
            reportItContainer.ID = "ControlContainer";
            Controls.Add(reportItContainer);
        }

        public override string GetConfig()
        {
            // Loads all report configurations through the config connector; each mode below picks
            // from them.
            Talbenor.Configuration.Connectors.IDBConfigReader gisConfigConnector = Talbenor.Configuration.Util.Utilities.GetConfigConnector();            
            Configuration.ReportItData[] allReports = gisConfigConnector.GetAllReportItConfigurations();

            string reportControlsConfig = "";

            switch (Mode)
            {
                case ControlState.Edit:
                    // Each report is wrapped as { ... } and the list is joined with commas. For
                    // two reports the result is base, reportControlsConfig: [ { cfg1 },{ cfg2 } ].
                    // Every element also begins with its own copy of base.GetConfig(), because
                    // GetReportControlConfig adds it.
                    List<string> jsonObjConfigs = new List<string>();
                    foreach (Configuration.ReportItData report in allReports)
                    {
                        jsonObjConfigs.Add(string.Format("{{ {0} }}", GetReportControlConfig(report)));
                    }                        
                    reportControlsConfig = string.Format("{0}, reportControlsConfig: [ {1} ]", base.GetConfig(), string.Join(",", jsonObjConfigs.ToArray()));
                    break;
                case ControlState.Add:
                    // No stored report is used, so the config carries reportId:-1 and a problem
                    // type list built from null.
                    reportControlsConfig = GetReportControlConfig(null);
                    break;
                case ControlState.ManageSingle:
                    // Only the first stored report is used. A null or empty array falls back to a
                    // blank report config.
                    if(allReports != null && allReports.Length > 0)
                    {
                        reportControlsConfig = GetReportControlConfig(allReports[0]);
                    }
                    else
                    {
                        reportControlsConfig = GetReportControlConfig(null);
                    }
                    break;
                // Any other value leaves the result as the empty string.
                default:
                    break;
            }

            return reportControlsConfig;
        }

        /// <summary>
        /// Builds one config as comma-separated key: value pairs, led by base.GetConfig(). Doubled
        /// braces in the format are literal braces. So {{ {16} }} nests the problem type config in
        /// its own object, and the report values end up inside new
        /// Talbenor.UI.Admin.ReportIt.Report({ ... }). Each label passes through GetText with its
        /// field, a resource key and an English default. A null report gives problem types built
        /// from null and the initial values reportId:-1.
        /// </summary>
        private string GetReportControlConfig(Configuration.ReportItData report)
        {
            // The arguments must stay in the order of placeholders 0 to 35, so inserting a key
            // means renumbering every later placeholder. addState and manageState mirror Mode: Add
            // gives true, false; ManageSingle gives false, true; Edit gives false, false.
            // dialogType carries the mode name, for example 'ManageSingle', as a JSON string.
            return string.Format("{0}, " +
                "nameTextBoxLabel: {1},"+                
                "sendEmailTextBoxLabel: {2}," +
                "writeToDBCheckBoxLabel: {3}," +
                "siteEmailTextBoxLabel: {4}," +
                "emailSubjectTextBoxLabel: {5}," +
                "overlayNameTextBoxLabel: {6}," +
                "iconIdDropDownListLabel: {7}," +
                "connectionStringIdDropDownListLabel: {8}," +
                "tableNameDropDownListLabel: {9}," +
                "problemTypeFieldDropDownListLabel: {10}," +
                "problemDescriptionFieldDropDownListLabel: {11}," +
                "problemLocationXFieldDropDownListLabel: {12}," +
                "problemLocationYFieldDropDownListLabel: {13}," +
                "problemSenderEmailFieldTextBoxLabel: {14}," +
                "problemLocationGeometryFieldDropDownListLabel: {15}, " +
                "manageProblemTypesConfig: {{ {16} }}, " +
                "connectionStrings: [{17}], " +
                "addButtonText: {18}, "+
                "editButtonText:{19}, "+
                "removeButtonText: {20}, "+
                "updateButtonText:{21}, "+
                "cancelButtonText: {22}, " +
                "addState:{23}, "+
                "manageState:{24}, " +
                "icons: [ {25} ],"+
                "selectConnectionText:{26}," + 
                "selectTableText:{27}," + 
                "selectColumnText:{28}," +
                "noConnectionSelectedText:{29}," +
                "noTableSelectedText:{30}, "+
                "report: new Talbenor.UI.Admin.ReportIt.Report({{ {31} }}), "+
                "dialogType:{32}, " + 
                "imagePathFieldDropDownListLabel: {33}, " +
                "logDateDropDownListLabel:{34}, " +
                "reportInUseText:{35}",
                base.GetConfig(),
                GetText(m_nameTextBoxLabel, "LayersAdmin_ReportIt_Name_Label", "Name"),                
                GetText(m_sendEmailTextBoxLabel, "LayersAdmin_ReportIt_SendEmail_Label", "Send Email"),
                GetText(m_writeToDBCheckBoxLabel, "LayersAdmin_ReportIt_WriteToDB_Label", "Write to Database"),
                GetText(m_siteEmailTextBoxLabel, "LayersAdmin_ReportIt_Sender_Label", "Email Sender"),
                GetText(m_emailSubjectTextBoxLabel, "LayersAdmin_ReportIt_Subject_Label", "Email Subject"),
                GetText(m_overlayNameTextBoxLabel, "LayersAdmin_ReportIt_OverlayName_Label", "Overlay Name"),
                GetText(m_iconIdDropDownListLabel, "LayersAdmin_ReportIt_Icon_Label", "Icon"),
                GetText(m_connectionStringIdDropDownListLabel, "LayersAdmin_ReportIt_Connection_Label", "Database Connection"),
                GetText(m_tableNameDropDownListLabel, "LayersAdmin_ReportIt_Table_Label", "Table Name"),
                GetText(m_problemTypeFieldDropDownListLabel, "LayersAdmin_ReportIt_TypeField_Label", "Type Field"),
                GetText(m_problemDescriptionFieldDropDownListLabel, "LayersAdmin_ReportIt_DescriptionField_Label", "Description Field"),
                GetText(m_problemLocationXFieldDropDownListLabel, "LayersAdmin_ReportIt_LocationXField_Label", "Location X Field"),
                GetText(m_problemLocationYFieldDropDownListLabel, "LayersAdmin_ReportIt_LocationYField_Label", "Location Y Field"),
                GetText(m_problemSenderEmailFieldTextBoxLabel, "LayersAdmin_ReportIt_SenderEmailField_Label", "Sender Email Field"),
                GetText(m_problemLocationGeometryFieldDropDownListLabel, "LayersAdmin_ReportIt_GeometryField_Label", "Geometry Field"),
                GetProblemTypesConfigJS(report != null ? report.problemTypes : null),
                GetConnectionStringsJS(),
                GetText(m_addButtonText, "LayersAdmin_ReportIt_AddButton_Text", "Add"),
                GetText(m_editButtonText, "LayersAdmin_ReportIt_EditButton_Text", "Edit"),
                GetText(m_removeButtonText, "LayersAdmin_ReportIt_RemoveButton_Text", "Remove"),
                GetText(m_updateButtonText, "LayersAdmin_ReportIt_UpdateButton_Text", "Update"),    
                GetText(m_cancelButtonText, "LayersAdmin_ReportIt_CancelButton_Text", "Cancel"),
                (m_mode == ControlState.Add).ToString().ToLower(),
                (m_mode == ControlState.ManageSingle).ToString().ToLower(),
                GetIconsJS(),
                GetText(m_selectConnectionText, "LayersAdmin_ReportIt_SelectConnection_Text", "Select Connection"),
                GetText(m_selectTableText, "LayersAdmin_ReportIt_SelectTable_Text", "Select Table"),
                GetText(m_selectColumnText, "LayersAdmin_ReportIt_SelectColumn_Text", "Select Column"),
                GetText(m_noConnectionSelectedText, "LayersAdmin_ReportIt_NoConnectionSelected_Text", "No Connection Selected"),
                GetText(m_noTableSelectedText, "LayersAdmin_ReportIt_NoTableSelected_Text", "No Table Selected"),
                report != null ? GetInitialValues(report) : "reportId:-1",
                GetJsonString(EscapeInvalidJavascriptChars(Mode.ToString())),
                GetText(ProblemImagePathFieldDropDownListLabel, "LayersAdmin_ReportIt_ImagePathField_Label", "Image Path Field"),
                GetText(null, "LayersAdmin_ReportIt_LogDateField_Label", "Log Date Field"),
                GetText("", "LayersAdmin_ReportIt_Reports_In_Use_Text", "cannot remove report as it is in use by")
                );
        }

        /// <summary>
        /// Returns three pairs that fill the nested manageProblemTypesConfig object: the problem
        /// type array, the add button label, and a further nested problemTypesConfig holding the
        /// row labels.
        /// </summary>
        private string GetProblemTypesConfigJS(Configuration.ProblemTypeData[] problemTypes)
        {
            return string.Format("problemTypes: {0}, " +
                "addProblemTypeLabel: {1}, " +
                "problemTypesConfig: {{ {2} }}",
                GetProblemTypesJS(problemTypes),
                GetText(m_addProblemTypeLabel, "LayersAdmin_ReportIt_AddProblemTypeButton_Text", "Add Problem Type"),
                GetProblemTypesUIConfigJS()
                );
        }
        /// <summary>
        /// Row texts for each problem type editor. The remove text reuses m_removeButtonText but
        /// has its own resource key and default.
        /// </summary>
        private string GetProblemTypesUIConfigJS()
        {
            return string.Format("emailSubjectLabelText: {0}," +
                    "emailTextLabelText: {1}, " +
                    "contactEmailLabelText: {2}, " +
                    "removeButtonText:{3}",
                    GetText(m_emailSubjectLabelText, "LayersAdmin_ReportIt_ProblemType_EmailSubject_Label", "Email Subject"),
                    GetText(m_emailTextLabelText, "LayersAdmin_ReportIt_ProblemType_EmailText_Label", "Email Text"),
                    GetText(m_contactEmailLabelText, "LayersAdmin_ReportIt_ProblemType_ContactEmail_Label", "Contact Email"),
                    GetText(m_removeButtonText, "LayersAdmin_ReportIt_ProblemType_RemoveButton_Text", "Remove")
                    );
        }

        /// <summary>
        /// Turns each problem type into an object with its id unquoted and its three texts escaped
        /// and quoted. It joins these with commas and hands the result to GetJsonArray. A null
        /// array passes null to GetJsonArray, while an empty array passes an empty string. For
        /// example, types 4 and 7 give '{ problemTypeId: 4, ... },{ problemTypeId: 7, ... }' before
        /// wrapping.
        /// </summary>
        private string GetProblemTypesJS(Configuration.ProblemTypeData[] problemTypes)
        {
            string problemTypesJSONArray = null;
            if (problemTypes != null)
            {
                List<string> jsonObjConfigs = new List<string>();
                foreach (Configuration.ProblemTypeData problemType in problemTypes)
                {
                    jsonObjConfigs.Add(string.Format("{{ problemTypeId: {0}, emailSubject: {1}, text: {2}, contactEmail: {3} }}",
                        problemType.problemTypeId,
                        GetJsonString(EscapeInvalidJavascriptChars(problemType.emailSubject)),
                        GetJsonString(EscapeInvalidJavascriptChars(problemType.text)),
                        GetJsonString(EscapeInvalidJavascriptChars(problemType.contactEmail))
                        ));
                }
                problemTypesJSONArray = string.Join(",", jsonObjConfigs.ToArray());
            }
            return GetJsonArray(problemTypesJSONArray);
        }

        /// <summary>
        /// Lists every configured connection as { name, id }, with the name escaped and quoted and
        /// the id written unquoted. No brackets are added here; the caller's format supplies them
        /// as connectionStrings: [...].
        /// </summary>
        private string GetConnectionStringsJS()
        {
            List<string> jsonObjDBConnectionConfigs = new List<string>();
            Configuration.ConnectionStrings.DBConnectionBase[] dbConnectionStrings = Configuration.ConfigurationManager.GetConnectionStrings();
            foreach (Configuration.ConnectionStrings.DBConnectionBase dbConnectionString in dbConnectionStrings)
            {
                jsonObjDBConnectionConfigs.Add(string.Format("{{ name:{0}, id:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(dbConnectionString.Name)), dbConnectionString.ID));
            }
            return string.Join(",", jsonObjDBConnectionConfigs.ToArray());
        }

        /// <summary>
        /// Follows the same pattern for icons; the caller's format wraps the result in icons: [ ...
        /// ]. With no icons the text is empty, giving an empty array.
        /// </summary>
        private string GetIconsJS()
        {
            List<string> jsonObjIconConfigs = new List<string>();
            Configuration.ImageInfo[] icons = Configuration.ConfigurationManager.GetIcons();
            foreach (Configuration.ImageInfo icon in icons)
            {
                jsonObjIconConfigs.Add(string.Format("{{ name:{0}, id:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(icon.ImageName)), icon.id));
            }
            return string.Join(",", jsonObjIconConfigs.ToArray());
        }

        /// <summary>
        /// Builds the key: value pairs that go between the braces of new Report({ ... }). Booleans
        /// become true or false by lowercasing ToString. iconId and connectionStringId are written
        /// unquoted, and every text field is escaped and quoted.
        /// </summary>
        private string GetInitialValues(Configuration.ReportItData report)
        {
            List<string> jsonObjAttributes = new List<string>();
            // A blank report never reaches here; GetReportControlConfig writes reportId:-1 for it
            // instead.
            jsonObjAttributes.Add(string.Format("reportId: {0}", report.reportId));
            jsonObjAttributes.Add(string.Format("name: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.name))));
            jsonObjAttributes.Add(string.Format("sendEmail: {0}", report.sendEmail.ToString().ToLower()));
            jsonObjAttributes.Add(string.Format("writeToDB: {0}", report.writeToDB.ToString().ToLower()));            
            jsonObjAttributes.Add(string.Format("siteEmail: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.siteEmail))));
            jsonObjAttributes.Add(string.Format("emailSubject: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.emailSubject))));
            jsonObjAttributes.Add(string.Format("overlayName: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.overlayName))));
            jsonObjAttributes.Add(string.Format("iconId: {0}", report.iconId.ToString().ToLower()));
            jsonObjAttributes.Add(string.Format("connectionStringId: {0}", report.connectionStringId.ToString().ToLower()));
            jsonObjAttributes.Add(string.Format("tableName: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.tableName))));
            jsonObjAttributes.Add(string.Format("problemTypeField: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.problemTypeField))));
            jsonObjAttributes.Add(string.Format("problemDescriptionField: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.problemDescriptionField))));
            jsonObjAttributes.Add(string.Format("problemLocationXField: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.problemLocationXField))));
            jsonObjAttributes.Add(string.Format("problemLocationYField: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.problemLocationYField))));
            jsonObjAttributes.Add(string.Format("problemSenderEmailField: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.problemSenderEmailField))));
            jsonObjAttributes.Add(string.Format("problemLocationGeometryField: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.problemLocationGeometryField))));
            jsonObjAttributes.Add(string.Format("problemImagePathField: {0}", GetJsonString(EscapeInvalidJavascriptChars(report.problemImagePathField))));
            // GetProblemTypesJS already returns array text.
            jsonObjAttributes.Add(string.Format("problemTypes: {0}", GetProblemTypesJS(report.problemTypes)));
            // The report's problem types appear here and also in manageProblemTypesConfig, since
            // both are built from report.problemTypes.
            return string.Join(",", jsonObjAttributes.ToArray());
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs the base pre-render first, then adds this control's script.
            base.OnPreRender(e);

            // With debugging enabled, the single unminified ReportItControl.js is emitted.
            // Otherwise the minimised Admin.Mini.js bundle is emitted in its place.
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("ReportItControl.js", "Talbenor.Web.UI.Controls.Admin.ReportIt.Resources.ReportItControl.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// Checks the licence through the base overload, using this pipe-separated feature string
        /// and version.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|Add|RPT", "9.0");
        }
    }
}
