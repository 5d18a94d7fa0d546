/*
 * Server control that renders the markup skeleton of a multi-file image upload widget and
 * registers the scripts it needs. The constructor registers the upload script resources and sets a
 * default file-type pattern. The caption properties must be set before CreateChildControls runs,
 * because that method copies them into the buttons. GetConfig appends the pattern and a message to
 * the inherited configuration string. CreateChildControls builds the button bar, progress area and
 * file table, then appends a row template read from an embedded resource.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

namespace Talbenor.Web.UI.Controls.Admin.Watermarks
{
    [ToolboxData("<{0}:WatermarkUploadControl runat=server></{0}:WatermarkUploadControl>")]
    public class WatermarkUploadControl : AdminControlBase, INamingContainer
    {
        private string m_addButtonText;
        private string m_startUploadButtonText;
        private string m_cancelUploadButtonText;
        /// <summary>
        /// Inserted unquoted into the configuration string, so it must hold a JavaScript expression
        /// such as a regular-expression literal, not a bare pattern.
        /// </summary>
        private string m_acceptFileRegEx;
        /// <summary>
        /// GetMessages places this under messages.acceptFileTypes in the configuration.
        /// </summary>
        private string m_invalidFileTypeText;


        public string InvalidFileTypeText
        {
            get { return m_invalidFileTypeText; }
            set { m_invalidFileTypeText = value; }
        }



        public string AddButtonText
        {
            get { return m_addButtonText; }
            set { m_addButtonText = value; }
        }

        public string StartUploadButtonText
        {
            get { return m_startUploadButtonText; }
            set { m_startUploadButtonText = value; }
        }

        public string CancelUploadButtonText
        {
            get { return m_cancelUploadButtonText; }
            set { m_cancelUploadButtonText = value; }
        }

        public string AcceptFileRegEx
        {
            get { return m_acceptFileRegEx; }
            set { m_acceptFileRegEx = value; }
        }

        public WatermarkUploadControl()
        {
            this.ControlClass = "Talbenor.UI.Admin.WatermarkUploadControl";

            // Each Add pairs a short script name with the full manifest resource name of the
            // embedded file.
            this.ControlScriptCollection.Add("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");

            this.ControlScriptCollection.Add("tmpl.min.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.tmpl.min.js");
            this.ControlScriptCollection.Add("load-image.min.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.load-image.min.js");
            this.ControlScriptCollection.Add("iframe-transport.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.iframe-transport.js");
            this.ControlScriptCollection.Add("fileupload.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload.js");
            this.ControlScriptCollection.Add("fileupload-process.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-process.js");
            this.ControlScriptCollection.Add("fileupload-image.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-image.js");
            this.ControlScriptCollection.Add("jquery.ui.widget.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.ui.widget.js");
            this.ControlScriptCollection.Add("FileUpload-Validation.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.FileUpload-Validation.js");
            
            this.ControlScriptCollection.Add("WatermarkUploadControl.js", "Talbenor.Web.UI.Controls.Admin.Watermarks.Resources.WatermarkUploadControl.js");
            
            this.NonDebugScriptCollection.Add("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");

            // As JavaScript this is /(\.|\/)(gif|jpe?g|png)$/i, which matches text ending in gif,
            // jpg, jpeg or png in any letter case; for example, photo.JPEG passes and photo.bmp
            // does not.
            m_acceptFileRegEx = "/(\\.|\\/)(gif|jpe?g|png)$/i";




        }

        /// <summary>
        /// For the default pattern, the text after the base config reads
        /// ,acceptFileTypes:/(\.|\/)(gif|jpe?g|png)$/i, messages: {acceptFileTypes: …}; a null
        /// pattern is written as the literal null.
        /// </summary>
        public override string GetConfig()
        {
            return String.Format("{0},acceptFileTypes:{1}, {2}", base.GetConfig(), (m_acceptFileRegEx != null) ? m_acceptFileRegEx : "null",  GetMessages());
        }

        protected string GetMessages()
        {
            // The doubled braces in the format string produce literal braces, giving a nested
            // messages object; the text goes through EscapeInvalidJavascriptChars and then
            // GetJsonString before it is inserted.
            return String.Format("messages: {{acceptFileTypes: {0} }}", GetJsonString(EscapeInvalidJavascriptChars(m_invalidFileTypeText)));
        }


        public virtual bool IsLicenced()
        {
            // Checks the inherited IsLicenced overload with a fixed feature string and version;
            // because the method is virtual, a subclass can require a different licence.
            return this.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }







        protected override void CreateChildControls()
        {
            this.InstructionText = this.GetTextFromResources("", "LayersAdmin_WatermarkUpload_InstructionText", "");
            // Instructions and buttons

            HtmlGenericControl buttonBar = new HtmlGenericControl("div");
            // Child IDs are short and generic; since the control implements INamingContainer,
            // ASP.NET prefixes them with this control's ID, so two instances on one page do not
            // clash.
            buttonBar.ID = "buttonBar";
            buttonBar.Attributes.Add("class", "fileupload-buttonbar");
            // Added first, so the button bar renders above the file table and template that are
            // appended at the end.
            this.Controls.Add(buttonBar);

            HtmlGenericControl newFilesButtons = new HtmlGenericControl("div");
            newFilesButtons.ID = "buttonContainer";
            newFilesButtons.Attributes.Add("class", "fileupload-buttons");
            buttonBar.Controls.Add(newFilesButtons);

            // The fileinput-button span is used to style the file input field as button

            HtmlGenericControl addButtonContainer = new HtmlGenericControl("span");
            addButtonContainer.ID = "add";
            addButtonContainer.Attributes.Add("class", "fileinput-button");

            HtmlGenericControl addButtonText = new HtmlGenericControl("span");
            addButtonText.ID = "addText";
            addButtonText.InnerText = m_addButtonText;

            // HtmlInputButton with type file renders a file input; multiple lets the user pick
            // several files in one dialog, and files[] is the field name under which the browser
            // submits them.
            HtmlInputButton uploadFfiles = new HtmlInputButton("file");
            uploadFfiles.ID = "upload";
            uploadFfiles.Attributes.Add("multiple", "multiple");
            uploadFfiles.Attributes.Add("name", "files[]");

            addButtonContainer.Controls.Add(addButtonText);
            addButtonContainer.Controls.Add(uploadFfiles);


            HtmlButton startUploadButton = new HtmlButton();
            startUploadButton.ID = "start";
            startUploadButton.Attributes.Add("type", "submit");
            startUploadButton.Attributes.Add("class", "start");
            startUploadButton.InnerText = m_startUploadButtonText;

            HtmlButton cancelUploadButton = new HtmlButton();
            cancelUploadButton.ID = "cancel";
            // A reset button clears the form's inputs, including the file selection, when clicked.
            cancelUploadButton.Attributes.Add("type", "reset");
            cancelUploadButton.Attributes.Add("class", "cancel");
            cancelUploadButton.InnerText = m_cancelUploadButtonText;


            // The global file processing state
            HtmlGenericControl uploadProgessContainer = new HtmlGenericControl("span");
            uploadProgessContainer.ID = "uploadProgess";
            uploadProgessContainer.Attributes.Add("class", "fileupload-process");

            newFilesButtons.Controls.Add(addButtonContainer);
            newFilesButtons.Controls.Add(startUploadButton);
            newFilesButtons.Controls.Add(cancelUploadButton);
            newFilesButtons.Controls.Add(uploadProgessContainer);


            // The global progress bar
            HtmlGenericControl progressBarContainer = new HtmlGenericControl("div");
            progressBarContainer.ID = "uploadProgressContainer";
            // Starts with the hidden class, so the overall progress area stays invisible until
            // that class is removed.
            progressBarContainer.Attributes.Add("class", "fileupload-progress fade hidden");

            HtmlGenericControl totalNewFilesProgressBar = new HtmlGenericControl("div");
            totalNewFilesProgressBar.ID = "progress";
            totalNewFilesProgressBar.Attributes.Add("class", "progress");
            totalNewFilesProgressBar.Attributes.Add("role", "progressbar");
            totalNewFilesProgressBar.Attributes.Add("aria-valuemin", "0");
            totalNewFilesProgressBar.Attributes.Add("aria-valuemax", "100");

            HtmlGenericControl progressBarExtended = new HtmlGenericControl("div");
            progressBarExtended.ID = "progressstate";
            progressBarExtended.Attributes.Add("class", "progress-extended");
            // The non-breaking space gives the empty status line text height before any progress
            // text is written into it.
            progressBarExtended.InnerHtml = "&nbsp;";

            progressBarContainer.Controls.Add(totalNewFilesProgressBar);
            progressBarContainer.Controls.Add(progressBarExtended);
            buttonBar.Controls.Add(progressBarContainer);

            // The table listing the new files and their individual progress
            HtmlGenericControl newFilesTable = new HtmlGenericControl("table");
            newFilesTable.ID = "newFilesTable";
            newFilesTable.Attributes.Add("role", "presentation");
            HtmlGenericControl newFilesTableContainer = new HtmlGenericControl("thead");
            newFilesTable.Controls.Add(newFilesTableContainer);
            // Seven fixed English column headings, written as raw HTML, with the first column and
            // the last two left blank.
            newFilesTableContainer.Controls.Add(new Literal { Text = "<tr><th></th><th>File Name</th><th>Watermark Name</th><th>Width</th><th>Height</th><th></th><th></th></tr>" });

            HtmlGenericControl newFilesRows = new HtmlGenericControl("tbody");
            // The tbody gets no ID, only the files class, so it can be found by class alone.
            newFilesRows.Attributes.Add("class", "files");
            newFilesTable.Controls.Add(newFilesRows);

            // JQuery template - used as reference for a new file row
            System.Reflection.Assembly execAssem = System.Reflection.Assembly.GetExecutingAssembly();
            string uploadTemplateFile = "";
            string templateResourceName = "Talbenor.Web.UI.Controls.Admin.Watermarks.Resources.watermarkUploadTemplate.txt";
            // The template is included as an embedded resource.
            using (Stream stream = execAssem.GetManifestResourceStream(templateResourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                uploadTemplateFile = reader.ReadToEnd();
            }
            // The template is emitted verbatim without HTML encoding, so the resource itself must
            // be valid markup.
            Literal uploadTemplate = new Literal { Text = uploadTemplateFile };


            
            this.Controls.Add(newFilesTable);
            // The table goes in before the template and after the button bar, which gives the
            // final render order: bar, table, template.
            this.Controls.Add(uploadTemplate);

        }
    }
}
