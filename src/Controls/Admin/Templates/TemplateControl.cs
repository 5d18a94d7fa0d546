/*
 * Edits a template's name and HTML body in an ASP.NET admin control backed by a TinyMCE editor on
 * the client. CreateChildControls builds a name text box, a hidden field holding the template id,
 * and a textarea inside a container div, adding the labelled parts to the edit view. GetConfig
 * turns the event names, theme and skin URLs, the upload folder's file list, the name, the HTML
 * and the add mode into a config string for the client script. OnPreRender emits that script along
 * with the TinyMCE core and plugins. Template values come in through public properties, which must
 * be set before child controls are built or config is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Talbenor.Configuration;

namespace Talbenor.Web.UI.Controls.Admin.Templates
{
    [ToolboxData("<{0}:TemplateControl runat=server></{0}:TemplateControl>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class TemplateControl : EditableControlBase, INamingContainer
    {
        #region Private fields
        private TextBox m_templateNameTextBox;
        private HtmlGenericControl m_textEditorContainer;
        private HtmlGenericControl m_textEditorControl;

        private string m_submitButtonText;
        private string m_contentLabel;
        private string m_templateNameLabel;
        private string m_openEventName;
        private string m_closeEventName;
        private string m_skinUrl;
        private string m_themeUrl;

        private string m_templateName;
        private string m_templateHtml;
        private int m_templateId;
        #endregion

        #region Constructor
        public TemplateControl()
        {
            ControlClass = "Talbenor.UI.Admin.Templates.TemplateControl";
        }
        #endregion

        #region Protected Overrides
        /// <summary>
        /// Override the CreateChildControls() method to build up your control rendering
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            m_templateNameTextBox = new TextBox
                                    {
                                        ID = "TemplateNameTextBox",
                                        Text = NameValue,
                                        CssClass = TextBoxCssClass
                                    };

            // The label text comes from GetTextFromResources, given the TemplateNameLabel
            // property, a resource key and a fallback of Name.
            AddControlToEditView( m_templateNameTextBox,
                                  new Label
                                  {
                                      Text = GetTextFromResources( m_templateNameLabel, "LayersAdmin_Template_TemplateName_Label", "Name" )
                                  } );

            // Added straight to Controls rather than through AddControlToEditView, so it gets no
            // label; an unset TemplateId renders as 0.
            var templateIdHiddenField = new HiddenField()
                                        {
                                            ID = "TemplateIDHiddenField",
                                            Value = TemplateId.ToString()
                                        };
            Controls.Add( templateIdHiddenField );

            Label templateTextLabel = new Label
                                      {
                                          Text = GetTextFromResources( m_contentLabel, "LayersAdmin_Template_TemplateBody_Label", "Template Text" )
                                      };

            m_textEditorContainer = new HtmlGenericControl( "div" );
            m_textEditorContainer.Attributes.Add( "class", "tinymceContainer" );
            AddControlToEditView(m_textEditorContainer, templateTextLabel);
            // The textarea content is HTML-encoded so markup shows as text. An escaped <\/script>
            // is first turned back into </script>, so <p>Hi</p> appears as &lt;p&gt;Hi&lt;/p&gt;.
            // A null or empty TemplateHtml gives an empty textarea.
            m_textEditorControl = new HtmlGenericControl( "textarea" )
                                  {
                                      ID = "TemplateTextArea",
                                      InnerHtml = !string.IsNullOrEmpty(TemplateHtml) ? HttpUtility.HtmlEncode( TemplateHtml.Replace( "<\\/script>", "</script>" ) ) : ""
                                  };
            m_textEditorContainer.Controls.Add( m_textEditorControl );
            // Set once the textarea has its ID, so the label points at this textarea.
            templateTextLabel.AssociatedControlID = m_textEditorControl.ID;
        }

        public override string GetConfig()
        {
            // Blank event names default from ClientID, so a ClientID of ctl00_Tpl gives
            // ctl00_Tpl_open and ctl00_Tpl_close. The defaults are stored in the fields, so
            // OpenEventName and CloseEventName return them afterwards.
            if ( string.IsNullOrEmpty( m_openEventName ) )
            {
                m_openEventName = ClientID + "_open";
            }
            if ( string.IsNullOrEmpty( m_closeEventName ) )
            {
                m_closeEventName = ClientID + "_close";
            }

            // The result extends base.GetConfig() after a comma. The image list is inserted
            // unquoted because GetImages already builds object literals. AddState is lowercased to
            // give a JavaScript true or false. The name and HTML go through
            // EscapeInvalidJavascriptChars before GetJsonString.
            return String.Format( "{0},openEventName: {1},closeEventName:{2},themeUrl:{3},skinUrl:{4}, images:[{5}], templateName:{6}, templateText:{7},addMode:{8}",
                                       base.GetConfig(),
                                       GetJsonString( m_openEventName ),
                                       GetJsonString( m_closeEventName ),
                                       GetJsonString( ThemeUrl ),
                                       GetJsonString( SkinUrl ),
                                       GetImages(),
                                       GetJsonString( EscapeInvalidJavascriptChars( NameValue ) ),
                                       GetJsonString( EscapeInvalidJavascriptChars( TemplateHtml ) ),
                                       AddState.ToString().ToLower() );
        }

        /// <summary>
        /// Reads the UploadHandler.StorageRoot app setting, maps it to a physical path and creates
        /// the folder if it is missing. Each file then becomes a title/value pair, where the value
        /// is the configured root plus a slash plus the file name. An empty folder returns an empty
        /// string, giving images:[].
        /// </summary>
        private string GetImages()
        {
            var imagePathRoot = ConfigurationManager.GetAppSetting( "UploadHandler.StorageRoot" );
            var imagePathAbsolute = HttpContext.Current.Server.MapPath( imagePathRoot );

            // If the folder doesn't exist, we want to create it for better UX
            if (!Directory.Exists( imagePathAbsolute ))
                Directory.CreateDirectory( imagePathAbsolute );

            var directoryInfo = new DirectoryInfo( imagePathAbsolute );

            List<string> images = new List<string>();

            // GetFiles with no arguments lists only the folder's top-level files, of any
            // extension.
            foreach (var fileInfo in directoryInfo.GetFiles())
            {
                images.Add( String.Format( "{{ title:{0}, value:{1}, }}",
                                                GetJsonString( EscapeInvalidJavascriptChars( fileInfo.Name ) ),
                                                GetJsonString( EscapeInvalidJavascriptChars( imagePathRoot + "/" + fileInfo.Name ) ) ) );
            }

            return String.Join( ",", images.ToArray() );
        }
        #endregion

        #region Protected events
        protected override void OnPreRender(EventArgs e)
        {
            // The core TinyMCE script is emitted before its plugins.
            base.OnPreRender(e);

            // Add in the tinymce script
            EmitJavascriptFrom("tinymce.min.js", "Talbenor.Web.UI.Script.tinymce.tinymce.min.js");
            EmitJavascriptFrom("tinymce-code.min.js", "Talbenor.Web.UI.Script.tinymce.plugins.code.plugin.min.js");

            EmitJavascriptFrom("tinymce-image.min.js", "Talbenor.Web.UI.Script.tinymce.plugins.image.plugin.min.js");

            // With debugging enabled, the unminified plugin and TemplateControl.js are emitted
            // separately; otherwise the minified plugin and Admin.Mini.js are emitted in their
            // place.
            if ( HttpContext.Current.IsDebuggingEnabled )
            {
                EmitJavascriptFrom( "tinymce-localknowledgerepeater.js", "Talbenor.Web.UI.Script.tinymce.plugins.localknowledgerepeater.plugin.js" );
                EmitJavascriptFrom( "TemplateControl.js", "Talbenor.Web.UI.Controls.Admin.Templates.Resources.TemplateControl.js" );
            }
            else
            {
                EmitJavascriptFrom( "tinymce-localknowledgerepeater.min.js", "Talbenor.Web.UI.Script.tinymce.plugins.localknowledgerepeater.plugin.min.js" );
                EmitJavascriptFrom( "Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js" );
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Label for content box
        /// </summary>
        public String ContentLabel
        {
            get { return m_contentLabel; }
            set { m_contentLabel = value; }
        }

        public String SubmitButtonText
        {
            get { return m_submitButtonText; }
            set { m_submitButtonText = value; }
        }

        /// <summary>
        /// Specifies the URL of the theme
        /// </summary>
        public String ThemeUrl
        {
            get { return m_themeUrl; }
            set { m_themeUrl = value; }
        }

        /// <summary>
        /// Specifies the URL of the skin
        /// </summary>
        public String SkinUrl
        {
            get { return m_skinUrl; }
            set { m_skinUrl = value; }
        }

        /// <summary>
        /// When left empty, GetConfig fills this in from ClientID.
        /// </summary>
        public string OpenEventName
        {
            get { return m_openEventName; }
            set { m_openEventName = value; }
        }

        public string CloseEventName
        {
            get { return m_closeEventName; }
            set { m_closeEventName = value; }
        }

        /// <summary>
        /// Written to the hidden field as a decimal string when child controls are built.
        /// </summary>
        public int TemplateId
        {
            get { return m_templateId; }
            set { m_templateId = value; }
        }

        /// <summary>
        /// Read both by CreateChildControls for the textarea and by GetConfig for the client
        /// config.
        /// </summary>
        public string TemplateHtml
        {
            get { return m_templateHtml; }
            set { m_templateHtml = value; }
        }

        public string TemplateNameLabel
        {
            get { return m_templateNameLabel; }
            set { m_templateNameLabel = value; }
        }
        #endregion
    }
}
