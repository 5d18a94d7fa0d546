/*
 * An admin server control for uploaded files. The constructor registers its client scripts, and
 * the public properties carry caption texts. GetConfig turns the button and confirmation captions
 * into key:value pairs appended to the base configuration. CreateChildControls emits a table that
 * holds only a header row naming the columns. Only the two button captions fall back to resource
 * keys; the confirmation texts and column headers are used exactly as set.
 */
using Talbenor.Configuration;
using Talbenor.Web.Security;
using Talbenor.Web.UI;
using System;
using System.Security.Permissions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;






namespace Talbenor.Web.UI.Controls.Admin.FileUpload
{
    [
    ToolboxData(@"<{0}:ManageUploadsControl runat=server></{0}:ManageUploadsControl>")
    ]
    public class ManageUploadsControl : AdminControlBase, INamingContainer
    {
        #region Constructor
        /// <summary>
        /// ControlClass names the client-side object. Each Add pairs a short script key with the
        /// manifest resource name of a script file embedded in the assembly. Renaming or moving a
        /// resource file changes its manifest name, so the second argument must change with it.
        /// </summary>
        public ManageUploadsControl()
        {
            ControlClass = "Talbenor.UI.Admin.ManageUploadsControl";

            ControlScriptCollection.Add("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");


            ControlScriptCollection.Add("tmpl.min.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.tmpl.min.js");
            ControlScriptCollection.Add("load-image.min.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.load-image.min.js");

            ControlScriptCollection.Add("iframe-transport.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.iframe-transport.js");
            ControlScriptCollection.Add("fileupload.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload.js");
            ControlScriptCollection.Add("fileupload-process.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-process.js");
            ControlScriptCollection.Add("fileupload-image.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.fileupload-image.js");
            ControlScriptCollection.Add("jquery.ui.widget.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.jquery.ui.widget.js");
           
        

            ControlScriptCollection.Add("ManageUploadsControl.js", "Talbenor.Web.UI.Controls.Admin.FileUpload.Resources.ManageUploadsControl.js");
        }
        #endregion

        #region Properties
        /// <summary>
        /// These caption fields have no default, so an unset caption stays null. A header cell
        /// given a null caption renders with no text.
        /// </summary>
        private string m_previewHeaderText;
        private string m_offsetYHeaderText;
        private string m_nameHeaderText;
        private string m_widthHeaderText;
        private string m_heightHeaderText;
        private string m_offsetXHeaderText;
        private string m_deleteButtonText;
        private string m_updateButtonText;
        private string m_confirmTitleText;
        private string m_confirmMessage;
        private string m_confirmOkButtonText;
        private string m_confirmCancelButtonText;

        public string ConfirmTitleText
        {
            get
            {
                return m_confirmTitleText;
            }
            set
            {
                m_confirmTitleText = value;
            }
        }
        public string ConfirmOkButtonText
        {
            get
            {
                return m_confirmOkButtonText;
            }
            set
            {
                m_confirmOkButtonText = value;
            }
        }
        public string ConfirmCancelButtonText
        {
            get
            {
                return m_confirmCancelButtonText;
            }
            set
            {
                m_confirmCancelButtonText = value;
            }
        }
        public string ConfirmMessage
        {
            get
            {
                return m_confirmMessage;
            }
            set
            {
                m_confirmMessage = value;
            }
        }

        public string DeleteButtonText
        {
            get
            {
                return m_deleteButtonText;
            }
            set
            {
                m_deleteButtonText = value;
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
        public string PreviewHeaderText
        {
            get
            {
                return m_previewHeaderText;
            }
            set
            {
                m_previewHeaderText = value;
            }
        }
        public string NameHeaderText
        {
            get
            {
                return m_nameHeaderText;
            }
            set
            {
                m_nameHeaderText = value;
            }
        }
        public string WidthHeaderText
        {
            get
            {
                return m_widthHeaderText;
            }
            set
            {
                m_widthHeaderText = value;
            }
        }
        public string HeightHeaderText
        {
            get
            {
                return m_heightHeaderText;
            }
            set
            {
                m_heightHeaderText = value;
            }
        }
        public string OffsetXHeaderText
        {
            get
            {
                return m_offsetXHeaderText;
            }
            set
            {
                m_offsetXHeaderText = value;
            }
        }
        public string OffsetYHeaderText
        {
            get
            {
                return m_offsetYHeaderText;
            }
            set
            {
                m_offsetYHeaderText = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The result starts with the base.GetConfig() output and adds comma-separated key:value
        /// pairs after it. The update and delete texts go through GetText with a resource key and
        /// an English default. For example, an unset DeleteButtonText becomes the
        /// LayersAdmin_GenericButtons_RemoveButton_Text resource or "Remove". The four confirmation
        /// texts are escaped and wrapped by GetJsonString, with no fallback.
        /// </summary>
        public override string GetConfig()
        {

            return string.Format("{0}, updateButtonText:{1}, deleteButtonText:{2}," +
                "confirmTitleText:{3},confirmOkButtonText:{4},confirmCancelButtonText:{5},confirmMessage:{6}",
                                base.GetConfig(),
                                GetText(m_updateButtonText, "LayersAdmin_GenericButtons_UpdateButton_Text", "Update"),
                                GetText(m_deleteButtonText, "LayersAdmin_GenericButtons_RemoveButton_Text", "Remove"),
                                GetJsonString(EscapeInvalidJavascriptChars(m_confirmTitleText)),
                                GetJsonString(EscapeInvalidJavascriptChars(m_confirmOkButtonText)),
                                GetJsonString(EscapeInvalidJavascriptChars(m_confirmCancelButtonText)),
                                GetJsonString(EscapeInvalidJavascriptChars(m_confirmMessage)));
        }

        /// <summary>
        /// Checks the licence through the base overload with a fixed feature string and version.
        /// Derived controls can override this to check something else.
        /// </summary>
        public virtual Boolean IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// InstructionText is passed through GetTextFromResources with a resource key and an empty
        /// default before the table is built. Only a header row is created, placed in the thead
        /// section; no data rows are added here. The fixed IDs iconsTable and head get this naming
        /// container's prefix in client IDs.
        /// </summary>
        protected override void CreateChildControls()
        {
            InstructionText = GetTextFromResources(InstructionText, "LayersAdmin_ManageImageUploads_InstructionText", "");
            Table table = new Table();
            table.ID = "iconsTable";
            this.Controls.Add(table);

            TableRow header = new TableHeaderRow();
            header.ID = "head";
            header.TableSection = TableRowSection.TableHeader;
            table.Rows.Add(header);

            TableHeaderCell previewheader = new TableHeaderCell();
            previewheader.Text = m_previewHeaderText;

            TableHeaderCell nameheader = new TableHeaderCell();
            nameheader.Text = m_nameHeaderText;

            TableHeaderCell widthheader = new TableHeaderCell();
            widthheader.Text = m_widthHeaderText;

            TableHeaderCell heightheader = new TableHeaderCell();
            heightheader.Text = m_heightHeaderText;

            TableHeaderCell offsetXheader = new TableHeaderCell();
            offsetXheader.Text = m_offsetXHeaderText;

            TableHeaderCell offsetYheader = new TableHeaderCell();
            offsetYheader.Text = m_offsetYHeaderText;

            TableHeaderCell actions = new TableHeaderCell();


           // The order of these adds fixes the column order: preview, name, width, height, offset
           // X, offset Y, then an untitled actions column.
           header.Cells.Add(previewheader);
           header.Cells.Add(nameheader);
           header.Cells.Add(widthheader);
           header.Cells.Add(heightheader);
           header.Cells.Add(offsetXheader);
           header.Cells.Add(offsetYheader);
           header.Cells.Add(actions);
        }




        #endregion

    }
}
