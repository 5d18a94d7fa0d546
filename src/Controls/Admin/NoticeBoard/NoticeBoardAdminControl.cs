using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin.NoticeBoard
{
    /// <summary>
    /// Attributes let the control be dropped from the toolbox and stop the page parser from
    /// treating nested markup as child controls or properties.
    /// </summary>
    [
    ToolboxData("<{0}:NoticeBoardAdminControl runat=server></{0}:NoticeBoardAdminControl>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)
    ]
    public class NoticeBoardAdminControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// Each of these backs a designer-settable text property; when left null or empty, GetText
        /// falls back to the resource entry and then to the hard-coded default.
        /// </summary>
        private string m_moveUpButtonText;
        private string m_moveDownButtonText;
        private string m_removeButtonText;
        private string m_minimiseButtonText;
        private string m_noTemplateText;
        private string m_layerNameLabel;
        private string m_nothingFoundTemplateLabel;
        private string m_templateLabel;
        private string m_noticeTitleLabel;
        private string m_nameLabelText;
        private string m_epsgLabelText;
        private string m_localKnowledgeLabelText;
        private string m_addColumnButtonText;
        private string m_addNoticeButtonText;
        private string m_addLayerButtonText;
        private string m_expandButtonText;
        private string m_selectLocalKnowledgeText;
        private string m_noOverlayText;
        private string m_loadingOverlaysText;
        private string m_columnsRepeaterTitle;
        private string m_noticesRepeaterTitle;
        private string m_layersRepeaterTitle;
        private string m_addLayerInstructionText;
        private string m_addNoticesInstructionText;
        private string m_addColumnInstructionText;
        private string m_noNoticesText;
        private string m_untitledNoticeText;
        private string m_addNoticeBoardText;

        /// <summary>
        /// Default constructor sets the Control Class ready to be used to construct
        /// the Jav Script object used in the Web Map
        /// </summary>
        public NoticeBoardAdminControl()
        {
            // The client side instantiates this class name, so it has to match the constructor
            // name in the emitted scripts.
            ControlClass = "Talbenor.UI.Admin.NoticeBoard.ManageNoticeBoards";
        }

        /// <summary>
        /// The Notice Board Admin Control is licenced for all Webmap Pro modes.
        /// </summary>
        /// <returns>Whether this Instance of a Notice Board Admin Control is licenced.</returns>
        public override bool IsLicenced()
        {
            // Both the product key and the version string are passed to the base licence check;
            // changing either changes which installations may show this control.
            return IsLicenced("GeognoSIS|Webmap|NB", "9.0");
        }

        /// <summary>
        /// Constructs the Jav Script configuration additions necessary to initialise the Notice Board UI Control Client Side.
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        public override string GetConfig()
        {
            // Notice boards are serialized with Json.NET as they are, so their property names
            // become the client-side field names.
            var noticeBoards = ConfigurationManager.GetAdminNoticeBoardData();
            // The result is a list of object members rather than a full object, so it can be
            // appended after the base configuration; the doubled braces in the format are literal
            // braces around the repeater settings.
            var initialisationString =
                string.Format(
                "{0}, noticeBoardUIConfig: {1}, noticeBoards: {2}, indexedRepeaterConfig: {{ {3} }}, addNoticeBoardText:{4}",
                base.GetConfig(),
                GetNoticeBoardUIConfig(),
                JsonConvert.SerializeObject(noticeBoards),
                GetIndexedRepeaterConfig(),
                GetText(m_addNoticeBoardText, "LayersAdmin_NoticeBoard_AddNoticeBoard_Text", "Add Notice Board"));
            return initialisationString;
        }

        /// <summary>
        /// Constructs the Jav Script configuration necessary to initialise the Notice Board UI Control Client Side.
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        private string GetNoticeBoardUIConfig()
        {
            // Local knowledge data is serialized whole and handed to the board UI for its
            // drop-down.
            var localKnowledgeData = ConfigurationManager.GetAdminLocalKnowledgeData();
            // Each board's configuration nests column, notice and layer settings inside one
            // another, and the shared repeater texts are repeated at every level. Placeholders 9
            // and 14 add bare members with no key, so those inner strings must stay as member
            // lists and never be wrapped in braces.
            return string.Format(
                "{{ columnConfig:{0}, nameLabel: {1}, epsgLabel: {2}, localKnowledgeLabel:{3}, addColumnButtonText:{4}, localKnowledge:{5}, selectLocalKnowledgeText:{6}, repeaterTitle:{7}, addChildText:{8}, {9}, layerValuesNotSetLabelText:{10}, projections: [ {11} ], updateButtonText: {12}, cancelUpdateButtonText:{13}, {14} }}",
                GetColumnControlConfig(),
                GetText(m_nameLabelText, "LayersAdmin_NoticeBoard_NoticeBoardName_Label", "Name"),
                GetText(m_epsgLabelText, "LayersAdmin_NoticeBoard_NoticeBoardEPSG_Label", "EPSG code"),
                GetText(m_localKnowledgeLabelText, "LayersAdmin_NoticeBoard_NoticeBoardLocalKnowledge_Label", "Local Knowledge"),
                GetText(m_addColumnButtonText, "LayersAdmin_NoticeBoard_AddColumn_Text", "Add Column"),
                JsonConvert.SerializeObject(localKnowledgeData),
                GetText(m_selectLocalKnowledgeText, "LayersAdmin_NoticeBoard_LocalKnowledgeDropDown_DefaultText", "Select Local Knowledge"),
                GetText(m_columnsRepeaterTitle, "LayersAdmin_NoticeBoard_ColumnsRepeater_Header", "Columns"),
                GetText(m_addColumnInstructionText, "LayersAdmin_NoticeBoard_ColumnsRepeater_InstructionText", "Add a column to this notice board."),
                GetIndexedRepeaterConfig(),
                GetText("", "LayersAdmin_NoticeBoard_LayerNamesNotSet_Text", "Layer names have not been set."),
                GetProjections(),
                GetText("", "LayersAdmin_NoticeBoard_UpdateButton_Text", "Update"),
                GetText("", "LayersAdmin_NoticeBoard_CancelUpdateButton_Text", "Cancel"),
                base.GetConfig());
        }

        /// <summary>
        /// Constructs the Jav Script configuration necessary to initialise the Repeater UI List of Projections required for layer SRS drop down selection.
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        private string GetProjections()
        {
            // Only the projection names are sent. The integer values in the dictionary are
            // dropped, and dictionary order decides the order of the list.
            List<string> projectionsList = new List<string>();
            Dictionary<string, int> tempProjections = ConfigurationManager.GetProjections();
            foreach (KeyValuePair<string, int> tempProjection in tempProjections)
            {
                projectionsList.Add(Utilities.GetJsonString(tempProjection.Key));
            }
            // Gives a comma-separated list with no brackets, which the caller wraps in [ ]. An
            // empty dictionary yields an empty array.
            return
                String.Join(",", projectionsList.ToArray());
        }

        /// <summary>
        /// Constructs the Jav Script configuration necessary to Initialise the Repeater UI common properties.
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        private string GetIndexedRepeaterConfig()
        {
            // Returns bare "key: value" pairs with no braces, so callers can splice them into a
            // larger object literal. The cancel and edit texts take the minimise and expand
            // values.
            return
                string.Format(
                   "moveUpButtonText: {0}, moveDownButtonText: {1},removeButtonText: {2}, cancelButtonText: {3}, editButtonText: {4}, deleteDialogTitle: {5},deleteDialogText: {6}, deleteDialogConfirmationText: {7}, deleteDialogCancelText:{8}",
                    GetText(m_moveUpButtonText, "LayersAdmin_NoticeBoard_MoveUpButton_Text", "Move Up"),
                    GetText(m_moveDownButtonText, "LayersAdmin_NoticeBoard_MoveDownButton_Text", "Move Down"),
                    GetText(m_removeButtonText, "LayersAdmin_NoticeBoard_RemoveButton_Text", "Remove"),
                    GetText(m_minimiseButtonText, "LayersAdmin_NoticeBoard_MinimizeButton_Text", "-"),
                    GetText(m_expandButtonText, "LayersAdmin_NoticeBoard_MaximizeButton_Text", "+"),
                    GetText("", "LayersAdmin_UI_ConfirmDeleteDialogTitle_Text", "Delete"),
                    GetText("", "LayersAdmin_UI_ConfirmDeleteDialog_Text", "Are you sure you want to delete this?"),
                    GetText("", "LayersAdmin_UI_ConfirmDeleteDialog_Yes", "Yes"),
                    GetText("", "LayersAdmin_UI_ConfirmDeleteDialog_No", "No"));
        }

        /// <summary>
        /// Constructs the Jav Script configuration necessary to initialise the Repeater Layer Control UI.
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        private string GetLayerControlConfig()
        {
            // Template names are placed inside [ ] here, because GetTemplateJS returns only the
            // elements.
            return
                string.Format(
                    "{{ noTemplateText: {0},templates: [{1}],layerNameLabel: {2},nothingFoundTemplateLabel: {3},templateLabel:{4}, loadingText:{5}, noOverlayText:{6}, {7} }}",
                    GetText(m_noTemplateText, "LayersAdmin_NoticeBoard_TemplateDropDown_DefaultText", "No Template Selected"),
                    GetTemplateJS(),
                    GetText(m_layerNameLabel, "LayersAdmin_NoticeBoard_LayerName_Label", "Layer Name"),
                    GetText(m_nothingFoundTemplateLabel, "LayersAdmin_NoticeBoard_LayerNothingFoundTemplate_Label", "Nothing Found Template"),
                    GetText(m_templateLabel, "LayersAdmin_NoticeBoard_LayerTemplate_Label", "Template"),
                    GetText(m_loadingOverlaysText, "LayersAdmin_NoticeBoard_LayerDropDown_LoadingText", "Loading..."),
                    GetText(m_noOverlayText, "LayersAdmin_NoticeBoard_LayerDropDown_DefaultText", "No Overlay Selected"),
                    GetIndexedRepeaterConfig());
        }

        /// <summary>
        /// Constructs the Jav Script configuration necessary to initialise the available Jav Script templates associated with a Notice. and potentially rendered in the WebMap
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        private string GetTemplateJS()
        {
            // Each template becomes an object literal. The name is escaped and quoted; the id is
            // written raw, so it has to format as a valid JavaScript number.
            List<string> templates = new List<string>();
            var templateData =ConfigurationManager.GetAdminTemplateData();
            foreach (var templateDataRow in templateData)
            {
                templates.Add(string.Format("{{ TemplateName: {0}, TemplateId:{1} }}",
                    GetJsonString(EscapeInvalidJavascriptChars(templateDataRow.TemplateName)),
                    templateDataRow.TemplateId));
            }
            return
                String.Join(",", templates.ToArray());
        }

        /// <summary>
        /// Constructs the Jav Script configuration necessary to initialise the Repeater Notice Control UI.
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        private string GetNoticeControlConfig()
        {
            // Holds the layer configuration, which makes this the middle level between columns and
            // layers.
            return
                string.Format(
                    "{{ titleLabel: {0},layerConfig: {1}, addLayerButtonText: {2}, repeaterTitle:{3}, addChildText:{4}, {5} }}",
                    GetText(m_noticeTitleLabel, "LayersAdmin_NoticeBoard_NoticeTitle_Label", "Title"),
                    GetLayerControlConfig(),
                    GetText(m_addLayerButtonText, "LayersAdmin_NoticeBoard_AddLayerButton_Text", "Add Layer"),
                    GetText(m_layersRepeaterTitle, "LayersAdmin_NoticeBoard_LayersRepeater_Header", "Layers"),
                    GetText(m_addLayerInstructionText, "LayersAdmin_NoticeBoard_LayersRepeater_InstructionText", "Add a layer to this notice:"),
                    GetIndexedRepeaterConfig());
        }

        /// <summary>
        /// Constructs the Jav Script configuration necessary to initialise the Repeater Column Control UI.
        /// </summary>
        /// <returns>Constructed Java Script Object configuration.</returns>
        private string GetColumnControlConfig()
        {
            // Top of the nested chain: column holds notice, and notice holds layer.
            return
                string.Format(
                    "{{ noticeConfig: {0}, addNoticeButtonText:{1}, repeaterTitle:{2}, addChildText:{3}, noNoticesText:{4}, untitledNoticeText:{5}, {6} }}",
                    GetNoticeControlConfig(),
                    GetText(m_addNoticeButtonText, "LayersAdmin_NoticeBoard_AddNoticeButton_Text", "Add Notice"),
                    GetText(m_noticesRepeaterTitle, "LayersAdmin_NoticeBoard_NoticesRepeater_Header", "Notices"),
                    GetText(m_addNoticesInstructionText, "LayersAdmin_NoticeBoard_NoticesRepeater_InstructionText", "Add a notice to this column:"),
                    GetText(m_noNoticesText, "LayersAdmin_NoticeBoard_NoNotices_Text", "No notices available."),
                    GetText(m_untitledNoticeText, "LayersAdmin_NoticeBoard_UntitledNotice_Text", "Untitled Notice"),
                    GetIndexedRepeaterConfig());
        }

        /// <summary>
        /// Creates the container that holds the Notice Board UI controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The client script renders the UI into this container. It is named "ControlContainer"
            // inside this naming container, so its client id is derived from the control's own id.
            base.CreateChildControls();
            var controlContainer = new HtmlGenericControl("div") { ID = "ControlContainer" };

            Controls.Add(controlContainer);
        }

        /// <summary>
        /// A designer-set value wins over the resource entry, and the resource entry over the
        /// default. The result is escaped and then JSON-quoted, so it is dropped into the format
        /// strings without quotes.
        /// </summary>
        private string GetText(string originalValue, string resourceId, string defaultValue)
        {
            return GetJsonString(EscapeInvalidJavascriptChars(
                GetTextFromResources(originalValue, resourceId,
                    defaultValue)));
        }

        /// <summary>
        /// Called before rendering occurs.
        /// Registers the Java Script needed by the Notice Board UI Control Client Side.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // Debug builds emit each script on its own, and other builds emit one minified bundle.
            // A script added to the debug list must also be in the bundle.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                // The scripts are emitted in dependency order: data types and the repeater base
                // come before the UIs that use them.
                EmitJavascriptFrom("LocalKnowledgeControl.js", "Talbenor.Web.UI.Controls.Admin.LocalKnowledge.Resources.LocalKnowledgeControl.js");
                EmitJavascriptFrom("DataTypes.js", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.DataTypes.js");
                EmitJavascriptFrom("IndexedRepeater.js", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.IndexedRepeater.js");
                EmitJavascriptFrom("IndexedRepeaterUI.js", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.IndexedRepeaterUI.js");
                EmitJavascriptFrom("NoticeBoardAdminControl.js", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.NoticeBoardAdminControl.js");
                EmitJavascriptFrom("ColumnUI.js", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.ColumnUI.js");
                EmitJavascriptFrom("LayerUI.js", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.LayerUI.js");
                EmitJavascriptFrom("NoticeBoardUI.js", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.NoticeBoardUI.js");
                // This key has no .js suffix, unlike the others, so it does not collide with the
                // NoticeBoardUI.js key above.
                EmitJavascriptFrom("NoticeBoardUI", "Talbenor.Web.UI.Controls.Admin.NoticeBoard.Resources.NoticeUI.js");
            }
            else    //Emit minified Javascript
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }



        #region Designtime Properties

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string MoveUpButtonText
        {
            get { return m_moveUpButtonText; }
            set { m_moveUpButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string MoveDownButtonText
        {
            get { return m_moveDownButtonText; }
            set { m_moveDownButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string RemoveButtonText
        {
            get { return m_removeButtonText; }
            set { m_removeButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string MinimiseButtonText
        {
            get { return m_minimiseButtonText; }
            set { m_minimiseButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string NoTemplateText
        {
            get { return m_noTemplateText; }
            set { m_noTemplateText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string LayerNameLabel
        {
            get { return m_layerNameLabel; }
            set { m_layerNameLabel = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string NothingFoundTemplateLabel
        {
            get { return m_nothingFoundTemplateLabel; }
            set { m_nothingFoundTemplateLabel = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string TemplateLabel
        {
            get { return m_templateLabel; }
            set { m_templateLabel = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string NoticeTitleLabel
        {
            get { return m_noticeTitleLabel; }
            set { m_noticeTitleLabel = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string NameLabelText
        {
            get { return m_nameLabelText; }
            set { m_nameLabelText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string EpsgLabelText
        {
            get { return m_epsgLabelText; }
            set { m_epsgLabelText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string LocalKnowledgeLabelText
        {
            get { return m_localKnowledgeLabelText; }
            set { m_localKnowledgeLabelText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string AddColumnButtonText
        {
            get { return m_addColumnButtonText; }
            set { m_addColumnButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string AddNoticeButtonText
        {
            get { return m_addNoticeButtonText; }
            set { m_addNoticeButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string AddLayerButtonText
        {
            get { return m_addLayerButtonText; }
            set { m_addLayerButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string ExpandButtonText
        {
            get { return m_expandButtonText; }
            set { m_expandButtonText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string SelectLocalKnowledgeText
        {
            get { return m_selectLocalKnowledgeText; }
            set { m_selectLocalKnowledgeText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string NoOverlayText
        {
            get { return m_noOverlayText; }
            set { m_noOverlayText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string LoadingOverlaysText
        {
            get { return m_loadingOverlaysText; }
            set { m_loadingOverlaysText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string ColumnsRepeaterTitle
        {
            get { return m_columnsRepeaterTitle; }
            set { m_columnsRepeaterTitle = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string NoticesRepeaterTitle
        {
            get { return m_noticesRepeaterTitle; }
            set { m_noticesRepeaterTitle = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string LayersRepeaterTitle
        {
            get { return m_layersRepeaterTitle; }
            set { m_layersRepeaterTitle = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string AddLayerInstructionText
        {
            get { return m_addLayerInstructionText; }
            set { m_addLayerInstructionText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string AddNoticesInstructionText
        {
            get { return m_addNoticesInstructionText; }
            set { m_addNoticesInstructionText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string AddColumnInstructionText
        {
            get { return m_addColumnInstructionText; }
            set { m_addColumnInstructionText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string NoNoticesText
        {
            get { return m_noNoticesText; }
            set { m_noNoticesText = value; }
        }

        /// <value>
        /// User Control Accessible properties to set text that appears on the button.
        /// </value>
        public string UntitledNoticeText
        {
            get { return m_untitledNoticeText; }
            set { m_untitledNoticeText = value; }
        }

        /// <summary>
        /// Used for the top-level "Add Notice Board" text in GetConfig.
        /// </summary>
        public string AddNoticeBoardText
        {
            get { return m_addNoticeBoardText; }
            set { m_addNoticeBoardText = value; }
        }
        #endregion
    }
}
