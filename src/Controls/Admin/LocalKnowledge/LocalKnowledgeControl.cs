/*
 * Turns one stored Local Knowledge entry into a script configuration string instead of building
 * its form on the server. On the server it only adds an empty container div and chooses which
 * script resource to emit. GetConfig gathers the entry's values and label texts. It nests the
 * output of GetManageLayerTemplatesConfig, which reads the template list, the icon list and this
 * entry's layer templates through the configuration connector. The result is a comma-separated run
 * of key:value pairs with no outer braces, so the caller must wrap it. Because the layer templates
 * are emitted as constructor calls, the string only works when evaluated as script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Xml.XPath;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;

namespace Talbenor.Web.UI.Controls.Admin.LocalKnowledge
{
    /// <summary>
    /// Internal server control. Renders controls to add, remove, update and manage a 
    /// single Local Knowledge entry and its associated Layer Templates.
    /// </summary>
    [ToolboxData("<{0}:LocalKnowledgeControl runat=server></{0}:LocalKnowledgeControl>")]
    [ToolboxItem(true), PersistChildren(false), ParseChildren(ChildrenAsProperties = false)]
    public class LocalKnowledgeControl : AdminControlBase, INamingContainer
    {
        #region Private Fields
        private string m_name;
        /// <summary>
        /// Id of the stored entry. GetLayerTemplatesJS treats -1 as "no stored layer templates". An
        /// int left unset stays 0, which is not -1, so the query still runs for id 0.
        /// </summary>
        private int m_localKnowledgeId;
        private string m_swdPath;
        /// <summary>
        /// The three default template ids are written into the config as bare numbers, with no
        /// escaping or quoting.
        /// </summary>
        private int defaultNothingFoundTemplateId;
        private int defaultFullTemplateId;
        private int defaultSummaryTemplateId;
        /// <summary>
        /// Replaced with a new list on every GetLayerTemplatesJS call, so a value assigned from
        /// outside does not survive config generation.
        /// </summary>
        private List<LayerTemplateData> m_layerTemplates;
        /// <summary>
        /// Written as "true" or "false" through ToString().ToLower(), which gives a script boolean
        /// literal rather than the C# "True"/"False".
        /// </summary>
        private bool m_addState;
        /// <summary>
        /// Each label field is passed as the first argument to GetTextFromResources, together with
        /// a resource key and a fallback text.
        /// </summary>
        private string m_nameLabel, m_swdLabel, m_defaultNothingFoundTemplateLabel, m_defaultFullTemplateLabel;
        private string m_defaultSummaryTemplateLabel, m_geognoSIS8UrlLabel;
        private string m_editButtonText, m_deleteButtonText, m_updateButtonText, m_addButtonText, m_cancelButtonText, m_overlayNameLabel;
        private string m_nothingFoundTemplateLabel, m_fullTemplateLabel, m_summaryTemplateLabel, m_iconLabel;
        /// <summary>
        /// Used for noTemplateText in both this control's config and the nested layer-template
        /// config.
        /// </summary>
        private string m_noTemplateSelectedText;
        private string m_addLayerTemplateButtonText;
        #endregion

        /// <summary>
        /// The constructor.
        /// </summary>
        public LocalKnowledgeControl()
        {
            // The dotted name shares its namespace with the LayerTemplate constructor calls
            // emitted by GetLayerTemplatesJS.
            this.ControlClass = "Talbenor.UI.Admin.LocalKnowledge.LocalKnowledgeControl";
        }

        #region Protected Methods
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The only child added here. Within this INamingContainer its rendered id is prefixed
            // with this control's id, so several instances on one page get distinct container ids.
            HtmlGenericControl controlHolder = new HtmlGenericControl("div");
            controlHolder.ID = "ControlContainer";

            this.Controls.Add(controlHolder);
        }

        /// <summary>
        /// Builds the config from 29 format arguments. Text values go through
        /// EscapeInvalidJavascriptChars and then GetJsonString. Ids, the add state and the nested
        /// lists are inserted raw.
        /// </summary>
        public override string GetConfig()
        {
            // The placeholders are out of order: {11} is base.GetConfig() and comes first. The
            // doubled braces around {13} produce literal braces, so the layer-template config
            // becomes a nested object. The "[ ]" around {6} turn the joined template list into an
            // array. Keys {19} and {21} both carry a "No Template Selected" text from different
            // resource keys; only {21} honours NoTemplateSelectedText. {20} is read from an
            // application setting, not from resources.
            return String.Format("{11}, nameLabel:{0},swdLabel:{1}, noTemplateSelectedText:{19}, defaultNothingFoundLabel:{2}, defaultFullLabel:{3},defaultSummaryLabel:{4},geognoSIS8Label:{5}, templates:[{6}], addState: {7}, editButtonText: {8},removeButtonText:{9},updateButtonText: {10},cancelButtonText:{12}, manageLayerTemplatesConfig: {{ {13} }}, nameValue: {14},swdPathValue: {15},nothingFoundTemplateId: {16},fullTemplateId: {17},summaryTemplateId: {18},geognosis8Url:{20}, noTemplateText:{21}, localKnowledgeId:{22}, addButtonText: {23}, inUseText: {24}, deleteDialogTitle: {25},deleteDialogText: {26}, deleteDialogConfirmationText: {27}, deleteDialogCancelText:{28}",
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_nameLabel, "LayersAdmin_LocalKnowledge_Name_Label", "Name"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_swdLabel, "LayersAdmin_LocalKnowledge_Swd_Label", "SWD Path"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_defaultNothingFoundTemplateLabel, "LayersAdmin_LocalKnowledge_DefaultNothingFoundTemplate_Label", "Default Nothing Found Template"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_defaultFullTemplateLabel, "LayersAdmin_LocalKnowledge_DefaultFullTemplate_Label", "Default Full Template"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_defaultSummaryTemplateLabel, "LayersAdmin_LocalKnowledge_DefaultSummaryTemplate_Label", "Default Summary Template"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_geognoSIS8UrlLabel, "LayersAdmin_LocalKnowledge_GeognoSIS8Url_Label", "GeognoSIS 8 Http Interface URL"))),
                    this.GetTemplateJS(),
                    this.m_addState.ToString().ToLower(),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_editButtonText, "LayersAdmin_Buttons_EditButtonText", "Edit"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_deleteButtonText, "LayersAdmin_Buttons_DeleteButtonText", "Delete"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_updateButtonText, "LayersAdmin_Buttons_UpdateButtonText", "Update"))),
                     base.GetConfig(),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_cancelButtonText, "LayersAdmin_Buttons_CancelButtonText", "Cancel"))),
                    this.GetManageLayerTemplatesConfig(),
                    GetJsonString(EscapeInvalidJavascriptChars(this.Name)),
                    GetJsonString(EscapeInvalidJavascriptChars(this.SwdPath)),
                    this.DefaultNothingFoundTemplateId,
                    this.DefaultFullTemplateId,
                    this.DefaultSummaryTemplateId,
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_LocalKnowledge_NoTemplateSelected_Text", "No Template Selected"))),
                    GetJsonString(EscapeInvalidJavascriptChars(Talbenor.Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.LocalKnowledge.GeognoSISAPIURL"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_noTemplateSelectedText, "LayersAdmin_LayerTemplate_NoTemplateSelected_Text", "No Template Selected"))),
                    this.LocalKnowledgeId,
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_addButtonText, "LayersAdmin_Buttons_AddButtonText", "Add"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_LocalKnowledge_InUseMessage", "This Local Knowledge entry is in use."))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialogTitle_Text", "Delete"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialog_Text", "Are you sure you want to delete this?"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialog_Yes", "Yes"))),
                    GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialog_No", "No"))));
        }


        /// <summary>
        /// Builds the body of the nested manageLayerTemplatesConfig object. It calls GetTemplateJS
        /// again, so the full template list is read from the connector a second time for each
        /// GetConfig call.
        /// </summary>
        private string GetManageLayerTemplatesConfig()
        {
            // {14}, the base config, is placed first. The overlays array is always empty because
            // an empty string fills {1}.
            return String.Format("{14}, templates: [{0}], overlays: [{1}], icons: [{2}], overlayNameLabelText: {3}, nothingFoundTemplateLabelText: {4}, fullTemplateLabelText: {5}, summaryTemplateLabelText: {6}, iconLabelText: {7},removeButtonLabelText: {8}, noTemplateText:{9}, layerTemplates:[{10}], localKnowledgeId:{11}, addLayerTemplateLabel:{12}, noOverlaysText: {13}",
                this.GetTemplateJS(),
                "",
                this.GetIconJS(),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_overlayNameLabel, "LayersAdmin_LayerTemplate_OverlayName_Label", "Overlay Name"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_nothingFoundTemplateLabel,"LayersAdmin_LayerTemplate_NothingFoundTemplate_Label", "Nothing Found Template"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_fullTemplateLabel, "LayersAdmin_LayerTemplate_FullTemplate_Label", "Full Template"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_summaryTemplateLabel, "LayersAdmin_LayerTemplate_SummaryTemplate_Label", "SummaryTemplate"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_iconLabel, "LayersAdmin_LayerTemplate_Icon_Label", "Icon"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_LayerTemplate_RemoveLayerTemplate_Text", "Remove"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_noTemplateSelectedText, "LayersAdmin_LayerTemplate_NoTemplateSelected_Text", "No Template Selected"))),
                this.GetLayerTemplatesJS(),
                this.LocalKnowledgeId,
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(this.m_addLayerTemplateButtonText, "LayersAdmin_LayerTemplate_AddLayerTemplate_Text", "Add Layer Template"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_LayerTemplate_NoOverlays_Text", "No Overlays Available"))),
                base.GetConfig());
        }

        /// <summary>
        /// Fills LayerTemplates from the connector and returns one constructor-call expression per
        /// entry, joined by commas, for the layerTemplates array.
        /// </summary>
        private string GetLayerTemplatesJS()
        {
            IDBConfigReader connector = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
            // Starting from a new empty list means an entry with id -1 yields no templates. In
            // that case the method returns "", and the config gets "layerTemplates:[]".
            this.LayerTemplates = new List<LayerTemplateData>();
            if (this.LocalKnowledgeId != -1)
            {
                this.LayerTemplates.AddRange(connector.GetLocalKnowledgeLayerTemplates(this.LocalKnowledgeId));
            }
            // Holds one formatted expression per template so they can be joined without a trailing
            // comma.
            List<string> data = new List<string>();
            if (this.LayerTemplates != null)
            {
                foreach (LayerTemplateData template in this.LayerTemplates)
                { 
                    // Each item is emitted as a constructor call, "new
                    // Talbenor.UI.Admin.LocalKnowledge.LayerTemplate({...})". Because of that the
                    // output is only valid as evaluated script, not as JSON, and the client type
                    // has to exist before the config is evaluated.
                    data.Add(String.Format("new Talbenor.UI.Admin.LocalKnowledge.LayerTemplate({{ layerTemplateId: {0},overlayName: {1},nothingFoundTemplateId: {2},fullTemplateId: {3},summaryTemplateId: {4},localKnowledgeId: {5}, iconId: {6} }})",
                    template.layerTemplateId,
                    GetJsonString(EscapeInvalidJavascriptChars(template.overlayName)),
                    template.nothingFoundTemplateId,
                    template.fullTemplateId,
                    template.summaryTemplateId,
                    template.localKnowledgeId,
                    template.iconId));
                }
            }
            // For two templates the result is "new ...({...}),new ...({...})". The enclosing
            // brackets come from the calling format string.
            return String.Join(",", data.ToArray());
        }

        /// <summary>
        /// Lists every template known to the connector as "{ TemplateName: ..., TemplateId:n }"
        /// object literals. It is used both for the entry's default-template choices and for the
        /// per-layer choices.
        /// </summary>
        private string GetTemplateJS()
        {
            List<string> data = new List<string>();
            Talbenor.Configuration.Connectors.IDBConfigReader connector = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
            TemplateData[] templates = connector.GetAllTemplates();

            foreach (TemplateData template in templates)
            {
                // Only the name is escaped. For example, templates with ids 3 and 7 give two
                // object literals separated by a single comma.
                data.Add(string.Format("{{ TemplateName: {0}, TemplateId:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(template.TemplateName)), template.TemplateId));
            }
            return String.Join(",", data.ToArray());
        }

        /// <summary>
        /// Same pattern as GetTemplateJS, but the icons come from ConfigurationManager.GetIcons()
        /// and the keys are "name" and "id".
        /// </summary>
        private string GetIconJS()
        {
            List<string> data = new List<string>();
            ImageInfo[] icons = Talbenor.Configuration.ConfigurationManager.GetIcons();

            foreach (ImageInfo icon in icons)
            {
                data.Add(string.Format("{{ name: {0}, id:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(icon.ImageName)), icon.id));
            }
            return String.Join(",", data.ToArray());
        }

        /// <summary>
        /// Add scripts in function of debug mode.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // IsDebuggingEnabled follows the compilation debug setting. When it is on, the
            // standalone LocalKnowledgeControl.js resource is emitted; otherwise the Admin.Mini.js
            // resource is emitted instead.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                //Load debug scripts
                this.EmitJavascriptFrom("LocalKnowledgeControl.js", "Talbenor.Web.UI.Controls.Admin.LocalKnowledge.Resources.LocalKnowledgeControl.js");       
            }
            else
            {
                //Load minified script for deployment
                this.EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }
        #endregion

        #region Public Properties
        public string NoTemplateSelectedText
        {
            get { return m_noTemplateSelectedText; }
            set { m_noTemplateSelectedText = value; }
        }

        public string OverlayNameLabel
        {
            get { return m_overlayNameLabel; }
            set { m_overlayNameLabel = value; }
        }
        public string NothingFoundTemplateLabel
        {
            get { return m_nothingFoundTemplateLabel; }
            set { m_nothingFoundTemplateLabel = value; }
        }
        public string FullTemplateLabel
        {
            get { return m_fullTemplateLabel; }
            set { m_fullTemplateLabel = value; }
        }
        public string SummaryTemplateLabel
        {
            get { return m_summaryTemplateLabel; }
            set { m_summaryTemplateLabel = value; }
        }
        public string IconLabel
        {
            get { return m_iconLabel; }
            set { m_iconLabel = value; }
        }

        /// <summary>
        /// Serialized as the localKnowledgeId key in both this config and the nested one.
        /// </summary>
        public int LocalKnowledgeId
        {
            get { return m_localKnowledgeId; }
            set { m_localKnowledgeId = value; }
        }

        /// <summary>
        /// Escaped and serialized as swdPathValue.
        /// </summary>
        public string SwdPath
        {
            get { return m_swdPath; }
            set { m_swdPath = value; }
        }

        public int DefaultNothingFoundTemplateId
        {
            get { return defaultNothingFoundTemplateId; }
            set { defaultNothingFoundTemplateId = value; }
        }

        public int DefaultFullTemplateId
        {
            get { return defaultFullTemplateId; }
            set { defaultFullTemplateId = value; }
        }
        public int DefaultSummaryTemplateId
        {
            get { return defaultSummaryTemplateId; }
            set { defaultSummaryTemplateId = value;}
        }
        /// <summary>
        /// Overwritten during GetConfig; read it after config generation to see the layer templates
        /// that were loaded.
        /// </summary>
        public List<LayerTemplateData> LayerTemplates
        {
            get { return m_layerTemplates; }
            set { m_layerTemplates = value; }
        }

        /// <summary>
        /// Left null unless the container passes a value down. In that case GetTextFromResources
        /// receives null as its first argument.
        /// </summary>
        public string NameLabel
        {
            get { return m_nameLabel; }
            set { m_nameLabel = value; }
        }

        public string SwdLabel
        {
            get { return m_swdLabel; }
            set { m_swdLabel = value; }
        }

        public string DefaultNothingFoundTemplateLabel
        {
            get { return m_defaultNothingFoundTemplateLabel; }
            set { m_defaultNothingFoundTemplateLabel = value; }
        }

        public string DefaultFullTemplateLabel
        {
            get { return m_defaultFullTemplateLabel; }
            set { m_defaultFullTemplateLabel = value; }
        }

        public string DefaultSummaryTemplateLabel
        {
            get { return m_defaultSummaryTemplateLabel; }
            set { m_defaultSummaryTemplateLabel = value; }
        }

        public string GeognoSIS8UrlLabel
        {
            get { return m_geognoSIS8UrlLabel; }
            set { m_geognoSIS8UrlLabel = value; }
        }
        /// <summary>
        /// False for entries loaded from storage, as set by ManageLocalKnowledgeControl.
        /// </summary>
        public bool AddState
        {
            get { return m_addState; }
            set { m_addState = value; }
        }

        /// <summary>
        /// Escaped and serialized as nameValue.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string EditButtonText
        {
            get { return m_editButtonText; }
            set { m_editButtonText = value; }
        }

        public string DeleteButtonText
        {
            get { return m_deleteButtonText; }
            set { m_deleteButtonText = value; }
        }

        public string UpdateButtonText
        {
            get { return m_updateButtonText; }
            set { m_updateButtonText = value; }
        }

        public string AddButtonText
        {
            get { return m_addButtonText; }
            set { m_addButtonText = value; }
        }

        public string CancelButtonText
        {
            get { return m_cancelButtonText; }
            set { m_cancelButtonText = value; }
        }

        public string AddLayerTemplateButtonText
        {
            get { return m_addLayerTemplateButtonText; }
            set { m_addLayerTemplateButtonText = value; }
        }
        #endregion
    }
}
