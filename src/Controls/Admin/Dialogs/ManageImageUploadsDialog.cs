namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    using System;

    using System.Web.UI;
    using System.Web;

    using Talbenor.Web.UI.Controls.Admin.FileUpload;

    /// <summary>
    /// Dialog control for managing image prefabs.
    /// </summary>
    /// <remarks>
    /// This control wraps the {@link Talbenor.Web.UI.Controls.Admin.FileUpload.ManageUploadsControl ManageUploadsControl}.
    /// </remarks>
    [ToolboxData("<{0}:ManageImageUploadsDialog runat=server></{0}:ManageImageUploadsDialog>")]
    public class ManageImageUploadsDialog : AdminDialogBase, INamingContainer
    {
        /// <summary>
        /// Text to show as the preview header in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the offset y header in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the name header in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the width header in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the height header in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the offset x header in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the text on the delete buttons in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the text on the update buttons in the dynamically generated view.
        /// </summary>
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

        /// <summary>
        /// Text to show as the 'updating' text whilst the user waits in the dynamically generated view.
        /// </summary>
        public string UpdatingText
        {
            get
            {
                return m_updatingText;
            }
            set
            {
                m_updatingText = value;
            }
        }

        /// <summary>
        /// Text to show as the 'removing' text whilst the user waits in the dynamically generated view.
        /// </summary>
        public string RemovingText
        {
            get
            {
                return m_removingText;
            }
            set
            {
                m_removingText = value;
            }
        }

        /// <summary>
        /// Text to show if the update fails in the dynamically generated view.
        /// </summary>
        public string UpdateFailedText
        {
            get
            {
                return m_updateFailedText;
            }
            set
            {
                m_updateFailedText = value;
            }
        }

        /// <summary>
        /// Text to show if the removal fails in the dynamically generated view.
        /// </summary>
        public string RemoveFailedText
        {
            get
            {
                return m_removeFailedText;
            }
            set
            {
                m_removeFailedText = value;
            }
        }

        /// <summary>
        /// Text to show if the update succeeds in the dynamically generated view.
        /// </summary>
        public string UpdateSuccessText
        {
            get
            {
                return m_updateSuccessText;
            }
            set
            {
                m_updateSuccessText = value;
            }
        }

        /// <summary>
        /// Text to show if the removal succeeds in the dynamically generated view.
        /// </summary>
        public string RemoveSuccessText
        {
            get
            {
                return m_removeSuccessText;
            }
            set
            {
                m_removeSuccessText = value;
            }
        }

        /// <summary>
        /// Gets or sets the header text for the confirmation dialog when deleting an image prefab.
        /// </summary>
        public string ConfirmTitleText
        {
            get { return m_confirmTitleText; }
            set { m_confirmTitleText = value; }
        }

        /// <summary>
        /// Gets or sets the label for the button to cancel deleting an image prefab.
        /// </summary>
        public string ConfirmOkButtonText
        {
            get { return m_confirmOkButtonText; }
            set { m_confirmOkButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the label for the button to confirm that the image prefab should be deleted.
        /// </summary>
        public string ConfirmCancelButtonText
        {
            get { return m_confirmCancelButtonText; }
            set { m_confirmCancelButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the message seen by the user when they try to delete an image prefab.
        /// </summary>
        public string ConfirmMessage
        {
            get { return m_confirmMessage; }
            set { m_confirmMessage = value; }
        }

        /// <summary>
        /// Constructor for the {@link Talbenor.Web.UI.Controls.Admin.Dialogs.ManageImageUploadsDialog ManageImageUploadsDialog} control.
        /// </summary>
        public ManageImageUploadsDialog() : base("Talbenor.UI.Admin.Dialogs.ManageImageUploadsDialog") { }

        /// <summary>
        /// Builds the wrapped ManageUploadsControl and copies every configured label onto it. The
        /// copy happens at child creation, so a label set after this point never reaches the child.
        /// </summary>
        protected override void CreateChildControls()
        {
            // AllowParentToRender lets this dialog render the child itself.
            // ScriptContentPlaceHolder is passed down so the child's scripts go into the same
            // placeholder as the dialog's.
            this.AdminControl = new ManageUploadsControl
            {
                AllowParentToRender = true,
                ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                ID = "manageFiles",
                HeightHeaderText = m_heightHeaderText,
                NameHeaderText = m_nameHeaderText,
                WidthHeaderText = m_widthHeaderText,
                OffsetXHeaderText = m_offsetXHeaderText,
                OffsetYHeaderText = m_offsetYHeaderText,
                DeleteButtonText = m_deleteButtonText,
                UpdateButtonText = m_updateButtonText,
                PreviewHeaderText = this.PreviewHeaderText,
                ConfirmCancelButtonText = this.ConfirmCancelButtonText,
                ConfirmMessage = this.ConfirmMessage,
                ConfirmOkButtonText = this.ConfirmOkButtonText,
                ConfirmTitleText = this.ConfirmTitleText,
                InstructionText = this.InstructionText
            };

            var manageUploadsControl = (ManageUploadsControl)this.AdminControl;
            // Only texts the page sets replace the control's own defaults.
            manageUploadsControl.UpdatingText = UpdatingText ?? manageUploadsControl.UpdatingText;
            manageUploadsControl.RemovingText = RemovingText ?? manageUploadsControl.RemovingText;
            manageUploadsControl.UpdateSuccessText = UpdateSuccessText ?? manageUploadsControl.UpdateSuccessText;
            manageUploadsControl.UpdateFailedText = UpdateFailedText ?? manageUploadsControl.UpdateFailedText;
            manageUploadsControl.RemoveFailedText = RemoveFailedText ?? manageUploadsControl.RemoveFailedText;
            manageUploadsControl.RemoveSuccessText = RemoveSuccessText ?? manageUploadsControl.RemoveSuccessText;
            // The child is added to Controls only after every property is set, so it enters the
            // page lifecycle fully configured.
            this.Controls.Add(this.AdminControl);
        }

        /// <summary>
        /// In debug mode the separate base and dialog scripts are emitted, which are readable.
        /// Otherwise only the combined minimised admin bundle is emitted, so both sources must stay
        /// in step.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // HttpContext.Current is assumed non-null, so this only works inside a live request.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                this.EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                this.EmitJavascriptFrom("ManageImageUploadsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageImageUploadsDialog.js");
            }
            else
            {
                this.EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// The dialog reports itself as licensed only when the named feature string and version
        /// pass the base IsLicenced check.
        /// </summary>
        public override bool IsLicenced()
        {
            return this.IsLicenced(
                "GeognoSIS|Webmap|EXP",
                "9.0"
            );
        }

        #region Fields

        /// <summary>
        /// These fields back the public label properties and default to null. A null is passed
        /// unchanged to the child control.
        /// </summary>
        private string m_previewHeaderText;
        private string m_offsetYHeaderText;
        private string m_nameHeaderText;
        private string m_widthHeaderText;
        private string m_heightHeaderText;
        private string m_offsetXHeaderText;

        private string m_deleteButtonText;
        private string m_updateButtonText;

        private string m_updatingText;
        private string m_removingText;

        private string m_updateFailedText;
        private string m_updateSuccessText;

        private string m_removeFailedText;
        private string m_removeSuccessText;

        private string m_confirmTitleText;
        private string m_confirmMessage;
        private string m_confirmOkButtonText;
        private string m_confirmCancelButtonText;

        #endregion
    }
}
