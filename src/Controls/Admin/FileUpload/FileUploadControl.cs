/*
 * Renders the server-side markup for a multi-file image upload panel and hands its settings to
 * client script. The constructor registers the upload scripts and a default accepted-file pattern,
 * and GetConfig appends that pattern and the invalid-type message to the base configuration.
 * CreateChildControls lays out a button bar with add, start and cancel controls and a progress
 * area, then a table whose body receives file rows, then the text of an embedded template resource
 * written out as it stands. The button text properties must be set before child controls are
 * created, because their values are copied into the markup at that point.
 */
namespace Talbenor.Web.UI.Controls.Admin.FileUpload
{
    using System.IO;
    using System.Reflection;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    [System.Web.UI.ToolboxData("<{0}:FileUploadControl runat=server></{0}:FileUploadControl>")]
    public class FileUploadControl : AdminControlBase, System.Web.UI.INamingContainer
    {
        private string m_addButtonText;

        private string m_startUploadButtonText;

        private string m_cancelUploadButtonText;

        /// <summary>
        /// Holds JavaScript regular expression literal text, not a .NET pattern. It is written into
        /// the client configuration unquoted.
        /// </summary>
        private string m_acceptFileRegEx;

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


        public FileUploadControl()
        {
            // Each registration pairs a short script name with the full manifest resource name of
            // an embedded file.
            ControlClass = "Talbenor.UI.Admin.FileUploadControl";
            ControlScriptCollection.Add("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");
            ControlScriptCollection.Add("tmpl.min.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.tmpl.min.js");

            ControlScriptCollection.Add("load-image.min.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.load-image.min.js");

            ControlScriptCollection.Add("iframe-transport.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.iframe-transport.js");

            ControlScriptCollection.Add("fileupload.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload.js");

            ControlScriptCollection.Add("fileupload-process.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-process.js");

            ControlScriptCollection.Add("fileupload-image.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-image.js");

            ControlScriptCollection.Add("jquery.ui.widget.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.ui.widget.js");


            ControlScriptCollection.Add("FileUpload-Validation.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.FileUpload-Validation.js");

            ControlScriptCollection.Add("FileUploadControl.js",
                                     "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.FileUploadControl.js");

            NonDebugScriptCollection.Add("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
			
			// The default accepts names ending in .gif, .jpg, .jpeg or .png in any letter case,
			// after a dot or slash. For example, photo.JPEG matches and photo.bmp does not.
			m_acceptFileRegEx = @"/(\.|\/)(gif|jpe?g|png)$/i";
        }

        public override string GetConfig()
        {                
            // The output reads base,acceptFileTypes:/(\.|\/)(gif|jpe?g|png)$/i, messages:
            // {acceptFileTypes: ...}. A null pattern is written as the bare word null, so the
            // object literal stays well formed.
            return string.Format("{0},acceptFileTypes:{1}, {2}", 
                                 base.GetConfig(), 
                                 (m_acceptFileRegEx != null ? m_acceptFileRegEx : "null"),
                                 GetMessages()
                                );
        }

        protected string GetMessages()
        {
            // Doubled braces are string.Format escapes that emit single literal braces around the
            // nested messages object. The message text is escaped for script first and then passed
            // through GetJsonString.
            return string.Format("messages: {{acceptFileTypes: {0} }}",
                                  GetJsonString(EscapeInvalidJavascriptChars(m_invalidFileTypeText)));
        }


        public virtual bool IsLicenced()
        {
        
            // Ties this control to a fixed feature string and the version 9.0 through the base
            // class licence check.
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        protected override void CreateChildControls()
        {
           
            // The current InstructionText value is passed as the first argument to the lookup,
            // with an empty default.
            InstructionText = GetTextFromResources(InstructionText, "LayersAdmin_FileUpload_InstructionText", "");
            // The outer bar holds both the button container and, further down, the progress
            // container, so both render inside one element with the fileupload-buttonbar class.
            HtmlGenericControl buttonBar = new HtmlGenericControl("div")
                                               {
                                                   ID = "buttonBar"
                                               };

            buttonBar.Attributes.Add("class", "fileupload-buttonbar");
            Controls.Add(buttonBar);


            // button container
            HtmlGenericControl buttonDiv = new HtmlGenericControl("div")
                                               {
                                                   ID = "buttonContainer"
                                               };

            buttonDiv.Attributes.Add("class", "fileupload-buttons");
            buttonBar.Controls.Add(buttonDiv);

            HtmlGenericControl select = new HtmlGenericControl("span")
                                            {
                                                ID = "add"
                                            };

            // Class names in this method have no server-side use. Any styling or client code that
            // selects on them depends on them staying exactly as written.
            select.Attributes.Add("class", "fileinput-button");
            // add "text" span
            HtmlGenericControl addText = new HtmlGenericControl("span")
                                             {
                                                 ID = "addText",
                                                 InnerText = m_addButtonText
                                             };

            // add upload button to a span tag, with class fileinput-button
            HtmlInputButton upload = new HtmlInputButton("file")
                                         {
                                             ID = "upload"
                                         };
            // The multiple attribute lets the browser pick several files in one dialog, and
            // files[] is the form field name they are posted under.
            upload.Attributes.Add("multiple", "multiple");
            upload.Attributes.Add("name", "files[]");
            select.Controls.Add(addText);
            select.Controls.Add(upload);

            // start img upload       
            HtmlButton start = new HtmlButton()
                                   {
                                       ID = "start"
                                   };
            // Start renders as a submit button and cancel as a reset button, so unless client code
            // intercepts them they submit or reset the enclosing form.
            start.Attributes.Add("type", "submit");
            start.Attributes.Add("class", "start");
            start.InnerText = m_startUploadButtonText;


            // cancel img upload
            HtmlButton cancel = new HtmlButton()
                                    {
                                        ID = "cancel"
                                    };
            
            cancel.Attributes.Add("type", "reset");
            cancel.Attributes.Add("class", "cancel");
            cancel.InnerText = m_cancelUploadButtonText;

            HtmlGenericControl div = new HtmlGenericControl("span")
                                         {
                                             ID = "uploadProgess"
                                         };

            div.Attributes.Add("class", "fileupload-process");

            buttonDiv.Controls.Add(select);
            buttonDiv.Controls.Add(start);
            buttonDiv.Controls.Add(cancel);
            buttonDiv.Controls.Add(div);

            //progress bar      
            HtmlGenericControl progressDiv = new HtmlGenericControl("div")
                                                 {
                                                     ID = "uploadProgressContainer"
                                                 };

            // The container starts with the hidden class, so the progress area is not shown until
            // something removes that class.
            progressDiv.Attributes.Add("class", "fileupload-progress fade hidden");

            HtmlGenericControl progress = new HtmlGenericControl("div")
                                              {
                                                  ID = "progress"
                                              };

            progress.Attributes.Add("class", "progress");
            progress.Attributes.Add("role", "progressbar");
            // These aria attributes declare a 0 to 100 range for assistive technologies. No
            // current value is set here.
            progress.Attributes.Add("aria-valuemin", "0");
            progress.Attributes.Add("aria-valuemax", "100");

            HtmlGenericControl progressSpan = new HtmlGenericControl("div")
                                                  {
                                                      ID = "progressstate"
                                                  };

            progressSpan.Attributes.Add("class", "progress-extended");
            // A non-breaking space gives the status div content before any status text is set.
            progressSpan.InnerHtml = "&nbsp;";

            progressDiv.Controls.Add(progress);
            progressDiv.Controls.Add(progressSpan);
            buttonBar.Controls.Add(progressDiv);


            // files container
            HtmlGenericControl filesDiv = new HtmlGenericControl("table")
                                              {
                                                  ID = "newFilesTable"
                                              };

            filesDiv.Attributes.Add("role", "presentation");

            HtmlGenericControl tableHeader = new HtmlGenericControl("thead");

            filesDiv.Controls.Add(tableHeader);

            // The header is fixed English markup with ten cells: one blank, seven labelled and two
            // blank. Rows placed in the tbody line up with it only if they supply the same number
            // of cells.
            Literal headerText = new Literal()
                                     {
                                         Text =
                                             "<tr><th></th><th>File Name</th><th>Icon Name</th><th>Width</th><th>Height</th><th>Offset X</th><th>Offset Y</th><th>Icon?</th><th></th><th></th></tr>"
                                     };

            tableHeader.Controls.Add(headerText);


            // The tbody carries the files class and starts empty, and the server never adds rows
            // to it.
            HtmlGenericControl tBody = new HtmlGenericControl("tbody");
            tBody.Attributes.Add("class", "files");

            filesDiv.Controls.Add(tBody);


            // -- --- space for new files
          
            // load from resources
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resxContent = "";

            // This is the name of the embedded upload template resource.
            string filename = "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.uploadTemplate.txt";

            // If the name matches no embedded resource, GetManifestResourceStream returns null and
            // the StreamReader constructor throws ArgumentNullException. Renaming the template
            // file therefore makes control creation fail.
            using (Stream stream = assembly.GetManifestResourceStream(filename))
            using (StreamReader file = new StreamReader(stream))
            {
                resxContent = file.ReadToEnd();
            }

            // The template text goes out unencoded through a Literal, so its markup and any script
            // blocks reach the page exactly as stored.
            Literal guiRows = new Literal()
                                  {
                                      Text = resxContent
                                  };

            // The table is added after the button bar, so the page order is buttons and progress,
            // then the table, then the template.
            Controls.Add(filesDiv);
            Controls.Add(guiRows);
        }
    }
}
