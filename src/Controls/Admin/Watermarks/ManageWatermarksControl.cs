using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Configuration.Util;
using Newtonsoft.Json.Linq;

namespace Talbenor.Web.UI.Controls.Admin.Watermarks
{
    /// <summary>
    /// This class is used to manage watermark images on the map - they act as a footer or header
    /// image and can contain logos or other information.  The control enables addition, update (i.e. resizing or positioning)
    /// deletion or editing of the watermark image.
    /// </summary>
    [ToolboxData("<{0}:ManageWatermarksControl runat=server></{0}:ManageWatermarksControl>")]
    public class ManageWatermarksControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// watermark preview header text - the text in the header above the watermark image.
        /// Should have the context of the watermark preview.
        /// @param previewHeaderText text to display above watermark images in the control
        /// </summary>
        public string PreviewHeaderText
        {
            get { return m_previewHeaderText;}
            set { m_previewHeaderText = value;}
        }
        /// <summary>
        /// watermark name header text - text to display above name column in control tables,
        /// should have the context of the name of the watermark image, provided by the user,
        /// this is used to indentify the watermark so should be unique - the name of the database stored filename.
        /// @param nameHeaderText name header text for use across the control.
        /// </summary>
        public string NameHeaderText
        {
            get { return m_nameHeaderText;}
            set { m_nameHeaderText = value;}
        }
        /// <summary>
        /// watermark width header text - the text which is displayed above the width column for
        /// the watermark control - should have the context of the image width in pixels.
        /// </summary>
        public string WidthHeaderText
        {
            get { return m_widthHeaderText; }
            set { m_widthHeaderText = value; }
        }
        /// <summary>
        /// watermark height header text - the text displayed above the header column for the watermark
        /// control, should have the context of the height of the image - in pixels.  
        /// </summary>
        public string HeightHeaderText
        {
            get { return m_heightHeaderText; }
            set { m_heightHeaderText = value; }
        }
        /// <summary>
        /// delete button text - text to display on the delete button, 
        /// @param deleteButtonText text for the delete button in the control
        /// </summary>
        public string DeleteButtonText
        {
            get { return m_deleteButtonText; }
            set { m_deleteButtonText = value; }
        }
        /// <summary>
        /// update/save button text - text to display on the update / save button in the control
        /// @param updateButtonText text for the save/update button in the control
        /// </summary>
        public string UpdateButtonText
        {
            get { return m_updateButtonText; }
            set { m_updateButtonText = value; }
        }
        /// <summary>
        /// confirm title text - text to display on the title field of the delete confirmation dialog
        /// @param confirmTitleText text to display above the confirmation message
        /// </summary>
        public string ConfirmTitleText
        {
            get { return m_confirmTitleText; }
            set { m_confirmTitleText = value; }
        }
        /// <summary>
        /// confirm ok button text - text to display on the yes button within the deletion confirmation
        /// @param confirmOkButtonText text to display on the yes button in the deletion confirm dialog
        /// </summary>
        public string ConfirmOkButtonText
        {
            get { return m_confirmOkButtonText; }
            set { m_confirmOkButtonText = value; }
        }
        /// <summary>
        /// confirm cancel button text - text to display on the cancel button within the deletion confirmation
        /// @param confirmCancelButtonText text to display on the cancel button in the deletion confirm dialog
        /// </summary>
        public string ConfirmCancelButtonText
        {
            get { return m_confirmCancelButtonText; }
            set { m_confirmCancelButtonText = value; }
        }
        /// <summary>
        /// confirm dialog message - text to display on the confirmation message with instructions of what will happen
        /// @param confirmMessage text to display on the deletion confirm dialog box content area.
        /// </summary>
        public string ConfirmMessage
        {
            get { return m_confirmMessage; }
            set { m_confirmMessage = value; }
        }
        /// <summary>
        /// confirm title text - text to display on the title field of the delete confirmation dialog
        /// </summary>
        private string m_confirmTitleText;
        /// <summary>
        /// confirm ok button text - text to display on the yes button within the deletion confirmation
        /// </summary>
        private string m_confirmOkButtonText;
        /// <summary>
        /// confirm cancel button text - text to display on the cancel button within the deletion confirmation
        /// </summary>
        private string m_confirmCancelButtonText;
        /// <summary>
        /// confirm dialog message - text to display on the confirmation message with instructions of what will happen
        /// </summary>
        private string m_confirmMessage;
        /// <summary>
        /// deleting a watermark - text for the delete button
        /// </summary>
        private string m_deleteButtonText;
        /// <summary>
        /// update button text - set's the label on the update button
        /// </summary>
        private string m_updateButtonText;
        /// <summary>
        /// what the preview image is called
        /// </summary>
        private string m_previewHeaderText;
        /// <summary>
        /// stores the name header text.
        /// </summary>
        private string m_nameHeaderText;
        /// <summary>
        /// stores the width header text.
        /// </summary>
        private string m_widthHeaderText;
        /// <summary>
        /// stores the height header text.
        /// </summary>
        private string m_heightHeaderText;

        /// <summary>
        /// initialise the class - 
        /// sets the controlClass property for the JS layer
        /// sets up the script collection needed to load when the control is rendered. 
        /// </summary>
        public ManageWatermarksControl()
        {
            // Must match the client class defined in ManageWatermarksControl.js, which is
            // registered last below.
            ControlClass = "Talbenor.UI.Admin.ManageWatermarksControl";

            #region Required scripts

            // Registered in an order where the fileupload plugins come after tmpl and load-image,
            // and the control script comes last so its dependencies are available. Adding scripts
            // does not change that relative order.
            ControlScriptCollection.Add("jquery.numeric.js",     // resources - jquery numeric
            "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");

            ControlScriptCollection.Add("tmpl.min.js",     // resources - JavaScript Templates
            "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.tmpl.min.js");

            ControlScriptCollection.Add("load-image.min.js",     // resources - JavaScript Load Image Editor
            "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.load-image.min.js");

            ControlScriptCollection.Add("iframe-transport.js", // resource - jQuery iframe-transport plugin
            "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.iframe-transport.js");

            ControlScriptCollection.Add("fileupload.js", // the main JQuery fileupload plugin
            "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload.js");

            ControlScriptCollection.Add("fileupload-process.js",   // resource : FileUpload Processing
            "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-process.js");

            ControlScriptCollection.Add("fileupload-image.js", // resources : FileUpload Image Preview & Resize
            "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-image.js");

            ControlScriptCollection.Add("jquery.ui.widget.js", // base widget factory - dependency of some JQuery Web UI widgets
            "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.ui.widget.js");

            ControlScriptCollection.Add("ManageWatermarksControl.js", // the JS library which governs the client-side behaviour of this control
            "Talbenor.Web.UI.Controls.Admin.Watermarks.Resources.ManageWatermarksControl.js");

            #endregion
        }
        /// <summary>
        /// gets the configuration JSON object for this control which enables the JS layer to execute
        /// all of it's functions - this is a core part of the server-client talking; it enables any
        /// server values which are required for processing (such as button text labels) to be passed
        /// down to the JavaScript layer.
        /// </summary>
        /// <returns>a string containing the configuration in JSON format</returns>
        public override string GetConfig()
        {
            // Emits the body of an unquoted-key object literal after the base config. A null text
            // field is passed through GetJsonString, so whatever that returns for null reaches the
            // client; there is no resource fallback as in LocalKnowledgeControl.
            return string.Format("{0}, updateButtonText:{1}, deleteButtonText:{2}" + 
                ",confirmTitleText:{3}" + 
                ",confirmOkButtonText:{4}" +
                ",confirmCancelButtonText:{5}" +
                ",confirmMessage:{6}",
            base.GetConfig(), GetJsonString(EscapeInvalidJavascriptChars((m_updateButtonText))),
            GetJsonString(EscapeInvalidJavascriptChars(m_deleteButtonText)), 
            GetJsonString(EscapeInvalidJavascriptChars(m_confirmTitleText)),
            GetJsonString(EscapeInvalidJavascriptChars(m_confirmOkButtonText)),
            GetJsonString(EscapeInvalidJavascriptChars(m_confirmCancelButtonText)), 
            GetJsonString(EscapeInvalidJavascriptChars(m_confirmMessage))
                );
        }
        /// <summary>
        /// determine whether a Mapint service is licensed - the licence required to use
        /// watermarks in the control.
        /// </summary>
        /// <returns>whether the license is there or not for the service.</returns>
        public virtual Boolean IsLicenced()
        {
            // The licence check requires the "GeognoSIS|Webmap|EXP" service at version "9.0". It
            // is virtual so derived controls can require a different licence.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        /// <summary>
        /// populate the child controls property - add the watermark table
        /// and headings to the page
        /// </summary>
        protected override void CreateChildControls()
        {
            // An empty default means no instruction text appears when the resource key is missing.
            this.InstructionText = GetTextFromResources("", "LayersAdmin_ManageWatermarks_InstructionText", "");

            // The table is built on the server with only its header row. Data rows are expected to
            // be added on the client, which finds the table through the naming-container-prefixed
            // "watermarksTable" ID.
            Table watermarksTable = new Table();
            watermarksTable.ID = "watermarksTable";
            this.Controls.Add(watermarksTable);
            //create the header row for the table

            TableHeaderRow head = new TableHeaderRow();
            head.ID = "head";
            head.TableSection = TableRowSection.TableHeader;
            watermarksTable.Rows.Add(head);

            // The cells are numbered out of order. Columns appear in the order they are added:
            // preview, name, width, height, then cell3, which has no text and heads a final
            // column.
            TableHeaderCell cell1 = new TableHeaderCell();
            cell1.Text = m_previewHeaderText;
            TableHeaderCell cell2 = new TableHeaderCell();
            cell2.Text = m_nameHeaderText;
            TableHeaderCell cell4 = new TableHeaderCell();
            cell4.Text = m_widthHeaderText;
            TableHeaderCell cell5 = new TableHeaderCell();
            cell5.Text = m_heightHeaderText;
            TableHeaderCell cell3 = new TableHeaderCell();
            head.Cells.Add(cell1);
            head.Cells.Add(cell2);
            head.Cells.Add(cell4);
            head.Cells.Add(cell5);
            head.Cells.Add(cell3);

        }
    }
}
