using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Talbenor.Web.UI.Common;
using Talbenor.Web.UI.Controls.Admin.FileUpload;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Present a dialog that allows users to upload files
    /// </summary>
    [ToolboxData("<{0}:FileUploadDialog runat=server></{0}:FileUploadDialog>")]
    public class FileUploadDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// The texts and file pattern below are all null unless the page sets them. The add success
        /// and failure texts and the file pattern reach the upload control only when set; the other
        /// texts are passed unchanged.
        /// </summary>
        private String m_addButtonText;
        private String m_startUploadButtonText;
        private String m_cancelUploadButtonText;
        private String m_acceptFileRegEx;
        private String m_invalidFileTypeText;
        private String m_addSuccessText;
        private String m_addFailedText;

        /// <summary>
        /// Text to show when upload was successful
        /// </summary>
        public String AddSuccessText
        {
            get { return m_addSuccessText; }
            set { m_addSuccessText = value; }
        }

        /// <summary>
        /// Text to show when upload failed
        /// </summary>
        public String AddFailedText
        {
            get { return m_addFailedText; }
            set { m_addFailedText = value; }
        }


        /// <summary>
        /// Text for button to add file to list
        /// </summary>
        public String AddButtonText
        {
            get { return m_addButtonText; }
            set { m_addButtonText = value; }
        }

        /// <summary>
        /// Text for button to start upload of all files in list
        /// </summary>
        public String StartUploadButtonText
        {
            get { return m_startUploadButtonText; }
            set { m_startUploadButtonText = value; }
        }

        /// <summary>
        /// Text for button to cancel upload of all files in list
        /// </summary>
        public String CancelUploadButtonText
        {
            get { return m_cancelUploadButtonText; }
            set { m_cancelUploadButtonText = value; }
        }

        /// <summary>
        /// Text shown when invalid type is selected for upload
        /// </summary>
        public String InvalidFileTypeText
        {
            get { return m_invalidFileTypeText; }
            set { m_invalidFileTypeText = value; }
        }

        /// <summary>
        /// Regular expression to enforce the types of file that can be uploaded
        /// </summary>
        public String AcceptFileRegEx
        {
            get { return m_acceptFileRegEx; }
            set { m_acceptFileRegEx = value; }
        }

        public FileUploadDialog()
            : base("Talbenor.UI.Admin.Dialogs.FileUploadDialog")
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Debug builds emit the base and upload scripts separately; release builds use the
            // minimised admin bundle.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("FileUploadDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.FileUploadDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Every text property is copied at creation, so values set after child controls are
            // built are not shown.
            var fileUploadControl = new FileUploadControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "uploadFiles",
                AddButtonText = AddButtonText,
                StartUploadButtonText = StartUploadButtonText,
                CancelUploadButtonText = CancelUploadButtonText,
                InvalidFileTypeText = InvalidFileTypeText,
                InstructionText = InstructionText
            };

            // Only texts and a file pattern the page sets replace the control's own defaults.
            fileUploadControl.AddSuccessText = AddSuccessText ?? fileUploadControl.AddSuccessText;
            fileUploadControl.AddFailedText = AddFailedText ?? fileUploadControl.AddFailedText;
            fileUploadControl.AcceptFileRegEx = AcceptFileRegEx ?? fileUploadControl.AcceptFileRegEx;
            Controls.Add(fileUploadControl);
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
