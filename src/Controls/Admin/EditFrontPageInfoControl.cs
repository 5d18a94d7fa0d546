using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.IO;
using Talbenor.Configuration;


namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Provides a user interface for editing and/or creating front page information i.e. content displayed on a map page
    /// </summary>
    [
        ToolboxData("<{0}:EditFrontInfoPageControl runat=server></{0}:EditFrontInfoPageControl>"),
        ToolboxItem(true),
        PersistChildren(false),
        ParseChildren(ChildrenAsProperties = false)
    ]
    public class EditFrontPageInfoControl : AdminControlBase, INamingContainer
    {
        #region Properties and Fields

        private string m_themeUrl;
        private string m_skinUrl;
        private string m_heightLabel;
        private string m_widthLabel;
        private string m_submitButtonText;
        private string m_contentLabel;
        
        /// <summary>
        /// Gets or sets the URL to the theme directory
        /// </summary>
        /// <remarks>The Javascript will construct a full URL from this</remarks>
        public string ThemeUrl
        {
            get { return m_themeUrl; }
            set { m_themeUrl = value; }
        }

        /// <summary>
        /// Gets or sets the URL to the skin directory
        /// </summary>
        /// <remarks>The Javascript will construct a full URL from this</remarks>
        public string SkinUrl
        {
            get { return m_skinUrl; }
            set { m_skinUrl = value; }
        }

        /// <summary>
        /// Gets or sets the Height label text displayed above the input
        /// </summary>
        public string HeightLabel
        {
            get { return m_heightLabel; }
            set { m_heightLabel = value; }
        }


        /// <summary>
        /// Gets or sets the Width  label text displayed above the input
        /// </summary>
        public string WidthLabel
        {
            get { return m_widthLabel; }
            set { m_widthLabel = value; }
        }


        /// <summary>
        /// Gets or sets the text displayed in the editfrontpageinfo submit button
        /// </summary>
        public string SubmitButtonText
        {
            get { return m_submitButtonText; }
            set { m_submitButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the label text displayed above the content editor
        /// </summary>
        public string ContentLabel
        {
            get { return m_contentLabel; }
            set { m_contentLabel = value; }
        }

        #endregion Properties and Fields

        #region Overriden methods

        /// <summary>
        /// Initialises a new instance of the EditFrontPageInfoControl class
        /// </summary>
        public EditFrontPageInfoControl()
        {
            // This name must match the class in EditFrontInfoPageControl.js for the client control
            // to be built.
            ControlClass = "Talbenor.UI.Admin.EditFrontInfoPageControl";
        }

        /// <summary>
        /// Gets the JSON config file for the editfrontpageinfo Javascript control
        /// </summary>
        public override string GetConfig()
        {
            // ThemeUrl and SkinUrl go into single quotes without escaping, so a quote in either
            // value breaks the config script.
            return string.Format(@"{0}, themeUrl: '{1}', skinUrl: '{2}', images:[{3}]",
                                    base.GetConfig(), ThemeUrl, SkinUrl, GetImages());
        }

        private string GetImages()
        {
            // The storage root is a virtual path that MapPath resolves on the server. A missing
            // directory makes GetFiles throw.
            var uploadPath = ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot");

            var uploadDirectory = HttpContext.Current.Server.MapPath(uploadPath);
            var images = new DirectoryInfo(uploadDirectory);

            var imageList = new List<string>();
            // Every file in the folder is listed, not just images, and an empty folder gives an
            // empty array.
            foreach(var image in images.GetFiles())
            {
                // Each entry is shaped as a title and value pair for the TinyMCE image list. The
                // value is the virtual path, for example "~/uploads/a.png" when the root is
                // "~/uploads".
                imageList.Add(string.Format(@"{{ title:{0}, value:{1}, }}",
                                GetJsonString(EscapeInvalidJavascriptChars(image.Name)),
                                GetJsonString(EscapeInvalidJavascriptChars(uploadPath+"/" + image.Name))
                                ));
            }

            return string.Join(",", imageList.ToArray());
        }

        #endregion Overriden methods

        #region Event Handlers

        /// <summary>
        /// Creates the child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Get the FrontPage info
            Configuration.FrontPage frontPage = ConfigurationManager.GetMapFrontPage(MapName);

            HtmlGenericControl textAreaContainer = new HtmlGenericControl("div");
            textAreaContainer.Attributes.Add("class", "tinymceContainer");
            
            Label contentLabel = new Label();
            {
                contentLabel.Text = GetTextFromResources(m_contentLabel, "LayersAdmin_FrontInfoPage_Content", "Content");
            }
            AddControlWithContainer(textAreaContainer, contentLabel);


            // Create the container for the editpage info form
            HtmlGenericControl frontInfoPageTextArea = new HtmlGenericControl("textarea");
            frontInfoPageTextArea.ID = "EditFrontPageTextArea";
            // When no template is stored, an empty div gives the editor a starting element to work
            // from.
            frontInfoPageTextArea.InnerText = frontPage.Template != null ? frontPage.Template.TemplateString : "<div></div>";

            textAreaContainer.Controls.Add(frontInfoPageTextArea);

            // This is set after the textarea has its ID, so the label's "for" attribute points at
            // the editor.
            contentLabel.AssociatedControlID = frontInfoPageTextArea.ID;
            
            // Form fields
            
            TextBox frontPageHeight = new TextBox();
            frontPageHeight.ID = "HeightTextBox";
            // This uses the server culture, so a fractional height may show a comma as its decimal
            // separator.
            frontPageHeight.Text = frontPage.Height.ToString();

            AddControlWithContainer(frontPageHeight, new Label()
            {
                Text = GetTextFromResources(m_heightLabel, "LayersAdmin_FrontInfoPage_Height", "Height")
            });

            TextBox frontPageWidth = new TextBox();
            frontPageWidth.ID = "WidthTextBox";
            frontPageWidth.Text = frontPage.Width.ToString();

            AddControlWithContainer(frontPageWidth, new Label()
            {
                Text = GetTextFromResources(m_widthLabel, "LayersAdmin_FrontInfoPage_Width", "Width")
            });

            HtmlGenericControl editFrontPageSubmit = new HtmlGenericControl("button");
            editFrontPageSubmit.ID = "EditFrontPageSubmitButton";
            editFrontPageSubmit.InnerText = GetTextFromResources(m_submitButtonText, "LayersAdmin_FrontInfoPage_Submit", "Submit");
            editFrontPageSubmit.Attributes.Add("class", "adminFloatRight");

            AddFormButtons(editFrontPageSubmit);
        }

        /// <summary>
        /// Prerender outputs required scripts
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // We need tiny mce in admin mode as well as online mode
            EmitJavascriptFrom("tinymce.min.js", "Talbenor.Web.UI.Script.tinymce.tinymce.min.js");
            EmitJavascriptFrom("tinymce-image.min.js", "Talbenor.Web.UI.Script.tinymce.plugins.image.plugin.min.js");
            EmitJavascriptFrom("tinymce-code.min.js", "Talbenor.Web.UI.Script.tinymce.plugins.code.plugin.min.js");


            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("EditFrontInfoPageControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.EditFrontInfoPageControl.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        #endregion Event Handlers
    }
}
