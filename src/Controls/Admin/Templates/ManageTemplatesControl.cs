/*
 * An admin server control that passes all stored templates to its client script as one
 * configuration string, together with captions, URLs and uploaded image paths. GetConfig reads the
 * templates through the configuration connector and escapes server-tag delimiters in their HTML.
 * It also nests a second config object built from the same base configuration, and GetImages scans
 * the upload folder for the image list. GetTemplateControls is a separate path that renders one
 * TemplateControl per template, each followed by an inline script block. CreateChildControls only
 * adds an empty container div.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Talbenor.Web.Security;


namespace Talbenor.Web.UI.Controls.Admin.Templates
{
    [
    ToolboxData("<{0}:ManageTemplatesControl runat=server></{0}:ManageTemplatesControl>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)
    ]
    public class ManageTemplatesControl : AdminControlBase, INamingContainer
    {
        #region Constructor
        /// <summary>
        /// IdPrefix and ControlClass give the client object its namespace. The script key maps to
        /// the manifest name of an embedded resource, which must match the file's location in the
        /// project.
        /// </summary>
        public ManageTemplatesControl()
        {
            ControlClass = "Talbenor.UI.Admin.Templates.ManageTemplatesControl";
            IdPrefix = "Talbenor.UI.Admin.Templates.";
            ControlScriptCollection.Add("ManageTemplatesControl.js", "Talbenor.Web.UI.Controls.Admin.Templates.Resources.ManageTemplatesControl.js");

         

        }

        #endregion

        #region Properties

        /// <summary>
        /// The button caption fields from m_updateButtonText onward have no public property in this
        /// class. GetConfig passes their current values to GetTextFromResources along with a
        /// resource key and an English default.
        /// </summary>
        private string m_comboBoxCssClass;
        private string m_textBoxCssClass;
        private string m_submitButtonText;
        private string m_contentLabel;
        private string m_templateNameLabel;
        private string m_openEventName;
        private string m_closeEventName;
        private string m_skinUrl;
        private string m_themeUrl;
        private string m_updateButtonText;
        private string m_editButtonText;
        private string m_deleteButtonText;
        private string m_cancelButtonText;
        private string m_addButtonText;
        private Repeater m_templatesRepeater;

        public string ContentLabel
        {
            get
            {
                return m_contentLabel;
            }
            set
            {
                m_contentLabel = value;
            }
        }
        public string SubmitButtonText
        {
            get
            {
                return m_submitButtonText;
            }
            set
            {
                m_submitButtonText = value;
            }
        }

        public string ThemeUrl
        {
            get
            {
                return m_themeUrl;
            }
            set
            {
                m_themeUrl = value;
            }
        }
        public string SkinUrl
        {
            get
            {
                return m_skinUrl;
            }
            set
            {
                m_skinUrl = value;
            }
        }
        public string OpenEventName
        {
            get
            {
                return m_openEventName;
            }
            set
            {
                m_openEventName = value;
            }
        }
        public string CloseEventName
        {
            get
            {
                return m_closeEventName;
            }
            set
            {
                m_closeEventName = value;
            }
        }
        public string TextBoxCssClass
        {
            get
            {
                return m_textBoxCssClass;
            }
            set
            {
                m_textBoxCssClass = value;
            }
        }
        public string ComboBoxCssClass
        {
            get
            {
                return m_comboBoxCssClass;
            }
            set
            {
                m_comboBoxCssClass = value;
            }
        }
        public string TemplateNameLabel
        {
            get
            {
                return m_templateNameLabel;
            }
            set
            {
                m_templateNameLabel = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The loop changes the template objects in place before serialization, so every template
        /// needs a non-null TemplateHtml, or Replace throws. For example, "&lt;%= x %&gt;" becomes
        /// "&amp;lt;%= x %&amp;gt;".
        /// </summary>
        public override string GetConfig()
        {
            Configuration.Connectors.IDBConfigReader connector = Configuration.Util.Utilities.GetConfigConnector();
            Configuration.TemplateData[] templates = connector.GetAllTemplates();

            foreach (var item in templates)
            {
                
                item.TemplateHtml = item.TemplateHtml.Replace("<%", "&lt;%");
                item.TemplateHtml = item.TemplateHtml.Replace("%>", "%&gt;");
            }

            // Doubled braces emit literal braces, so templateConfig becomes a nested object that
            // starts with the same base configuration {0} again. placeholderName is wrapped in
            // single quotes without escaping. The other texts go through
            // EscapeInvalidJavascriptChars and GetJsonString, and labels and buttons fall back to
            // resource keys with English defaults such as "Name" or "Delete". Templates are
            // emitted as JSON by Json.NET, and images gets the comma-joined list from GetImages
            // inside brackets.
            return string.Format("{0}, placeholderName:'{1}', templates: {2} , instructionText: {3}, templateConfig: {{ {0}, templateNameLabel: {4}," +
                "bodyLabel: {5}, updateButtonText:{6}, editButtonText:{7}, removeButtonText:{8},cancelButtonText:{9}, addButtonText:{10}, skinUrl:{11}, themeUrl:{12}, images:[{13}], deleteDialogTitle: {14}," +
                "deleteDialogText: {15}, deleteDialogConfirmationText: {16}, deleteDialogCancelText:{17} }}",
                base.GetConfig(),
                ScriptContentPlaceHolder,
                Newtonsoft.Json.JsonConvert.SerializeObject(templates),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_ManageTemplates_InstructionText", ""))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_templateNameLabel, "LayersAdmin_Template_TemplateName_Label", "Name"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_contentLabel, "LayersAdmin_Template_TemplateBody_Label", "Template Text"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_updateButtonText, "LayersAdmin_Buttons_UpdateButtonText", "Update"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_editButtonText, "LayersAdmin_Buttons_EditButtonText", "Edit"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_deleteButtonText, "LayersAdmin_Buttons_DeleteButtonText", "Delete"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_cancelButtonText, "LayersAdmin_Buttons_CancelButtonText", "Cancel"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_addButtonText, "LayersAdmin_Buttons_AddButtonText", "Add"))),
                GetJsonString(EscapeInvalidJavascriptChars(SkinUrl)),
                GetJsonString(EscapeInvalidJavascriptChars(ThemeUrl)),
                GetImages(),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialogTitle_Text", "Delete"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialog_Text", "Are you sure you want to delete this?"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialog_Yes", "Yes"))),
                GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_UI_ConfirmDeleteDialog_No", "No"))))
                ;
        }
        /// <summary>
        /// Returns the connector's templates as they are, without the delimiter escaping that
        /// GetConfig applies.
        /// </summary>
        public Configuration.TemplateData[] GetAllTemplates()
        {
            Configuration.Connectors.IDBConfigReader connector = Configuration.Util.Utilities.GetConfigConnector();
            return connector.GetAllTemplates();
        }

        /// <summary>
        /// list all the images that are currently uploaded
        /// </summary>
        private string GetImages()
        {
            // StorageRoot is a virtual path read from app settings. It is mapped to disk for
            // reading files, while each listed value keeps the virtual form.
            string iconFolder = Talbenor.Configuration.ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot");
            string iconPath = HttpContext.Current.Server.MapPath(iconFolder);

            // The folder is created when missing, so GetFiles always has a directory to read. An
            // empty folder yields an empty string, which gives images:[] in GetConfig.
            if (!System.IO.Directory.Exists(iconPath))
            {
                System.IO.Directory.CreateDirectory(iconPath);
            }

            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(iconPath);
            System.Collections.Generic.List<string> strIcons = new System.Collections.Generic.List<string>();

            // Only files directly in the folder are listed, not subfolders. For example, logo.png
            // under a root of ~/uploads gives the title logo.png and the value ~/uploads/logo.png,
            // each passed through EscapeInvalidJavascriptChars and GetJsonString. Each object
            // literal ends with a comma before its closing brace.
            foreach (System.IO.FileInfo file in dir.GetFiles())
            {
                strIcons.Add(string.Format("{{ title:{0}, value:{1}, }}", GetJsonString(EscapeInvalidJavascriptChars(file.Name)), GetJsonString(EscapeInvalidJavascriptChars(iconFolder + "/" + file.Name))));
            }

            return string.Join(",", strIcons.ToArray());
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Base children are created first, then an empty div with ID ControlContainer is appended.
        /// Because this control is a naming container, that ID gets its prefix on the client.
        /// </summary>
        protected override void CreateChildControls()
        {

            base.CreateChildControls();
            HtmlGenericControl scriptContainer = new HtmlGenericControl("div");
            scriptContainer.ID = "ControlContainer";

            this.Controls.Add(scriptContainer);
        }
        #endregion

        #region Private Methods


        /// <summary>
        /// Renders every template as a TemplateControl into one string, with IDs of the form
        /// ManageTemplates plus the template id, such as ManageTemplates7. Captions, CSS classes,
        /// skin and theme URLs and the script placeholder are copied from this control. Templates
        /// are read fresh from the connector, and their HTML is not delimiter-escaped as it is in
        /// GetConfig.
        /// </summary>
        public string GetTemplateControls(string controlId)
        {

            Configuration.Connectors.IDBConfigReader connector = Configuration.Util.Utilities.GetConfigConnector();
            Configuration.TemplateData[] templates = connector.GetAllTemplates();

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(stringBuilder);
            System.Web.UI.HtmlTextWriter htmlWriter = new System.Web.UI.HtmlTextWriter(stringWriter);
            int count = 0;

            foreach (Configuration.TemplateData item in templates)
            {
                TemplateControl control = new TemplateControl()
                {
                    ID = "ManageTemplates" + item.TemplateId,
                    NameValue = item.TemplateName,
                    TextBoxCssClass = TextBoxCssClass,
                    ComboBoxCssClass = ComboBoxCssClass,
                    TemplateId = item.TemplateId,
                    TemplateHtml = item.TemplateHtml,
                    SubmitButtonText = SubmitButtonText,
                    ContentLabel = ContentLabel,
                    TemplateNameLabel = TemplateNameLabel,
                    ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                    SkinUrl = SkinUrl,
                    ThemeUrl = ThemeUrl

                    

                };

                if (control != null)
                {
                    // The control is rendered straight into the string writer without being added
                    // to this control's tree. Each rendering is followed by an inline script block
                    // that wraps its GetJSObject output in CDATA comment markers.
                    control.EnsureControls();
                    control.RenderControl(htmlWriter);
                    htmlWriter.Write(string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n {0} \r\n//]]\r\n</script>", control.GetJSObject()));
                  
                }

                count++;
            }

            // The text is read from the StringBuilder behind the writers before they are closed
            // and disposed.
            string innerHTML = stringBuilder.ToString();

            htmlWriter.Close();
            htmlWriter.Dispose();
            return innerHTML;
        }
      
     
        #endregion
    }
}
