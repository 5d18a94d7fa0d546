using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin.DatabaseConnections;
using Talbenor.Web.UI.Controls.Dialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Server control for a dialog for adding a new database connection.
    /// </summary>
    [ToolboxData("<{0}:AddDatabaseConnectionsDialog runat=server></{0}:AddDatabaseConnectionsDialog>")]
    public class AddDatabaseConnectionsDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AddDatabaseConnectionsDialog()
            : base("Talbenor.UI.Admin.Dialogs.AddDatabaseConnectionsDialog")
        {
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The base pre-render runs before this dialog's own script is registered.
            base.OnPreRender(e);

            // Add Javascript
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                // The base dialog script is emitted before the script for this dialog.
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("AddDatabaseConnectionsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AddDatabaseConnectionsDialog.js");
            }
            else
            {
                // Production
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// Creates the child controls of the dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base children are built first, and the connection control is added after them.
            base.CreateChildControls();
            AddDatabaseConnectionControl addConnCtrl = new AddDatabaseConnectionControl();
            // The dialog's own settings are copied onto the child control here, so they must be
            // set before CreateChildControls runs.
            addConnCtrl.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
            addConnCtrl.ID = "AddConnection";
            addConnCtrl.TextBoxCssClass = TextBoxCssClass;
            addConnCtrl.ComboBoxCssClass = ComboBoxCssClass;
            addConnCtrl.SelectDatabaseTypeText = SelectDatabaseTypeText;
            addConnCtrl.SelectDatabaseTypeDropdownText = SelectDatabaseTypeDropdownText;
            addConnCtrl.InstructionText = InstructionText;
            this.Controls.Add(addConnCtrl);
        }

        /// <summary>
        /// Gets or sets the CssClass property applied to input boxes (Optional).
        /// </summary>
        /// <value>
        /// The CssClass property to be applied to input type boxes.
        /// </value>
        public string TextBoxCssClass 
        { 
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the CssClass property applied to Combo boxes (Optional).
        /// </summary>
        /// <value>
        /// The CssClass property to be applied to Combo boxes.
        /// </value>
        public string ComboBoxCssClass
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the text for the Select an option combo box.
        /// </summary>
        /// <value>
        /// The text prompt for the Select an option combo box.
        /// </value>
        public string SelectDatabaseTypeText { get; set; }

        /// <summary>
        /// Gets or sets the text for the Select an option default combo box item.
        /// </summary>
        /// <value>
        /// The text prompt for the Select an option default combo box item.
        /// </value>
        public string SelectDatabaseTypeDropdownText { get; set; }

        /// <summary>
        /// Shown only when the given feature path is licensed at version 9.0 or above, the same
        /// check used by the other licensed dialogs in this file.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

    }

    /// <summary>
    /// Server control for a dialog for adding a new local knowledge item.
    /// </summary>
    [ToolboxData("<{0}:AddLocalKnowledgeDialog runat=server></{0}:AddLocalKnowledgeDialog>")]
    [ParseChildren(ChildrenAsProperties = false)]
    [PersistChildren(false)]
    [ToolboxItem(true)]
    public class AddLocalKnowledgeDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AddLocalKnowledgeDialog()
            : base("Talbenor.UI.Admin.Dialogs.AddLocalKnowledgeDialog")
        {
        }

        /// <summary>
        /// Creates the child controls of the dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Add mode is set with an ID of -1, meaning no existing item, and an empty template
            // list. That puts the child control in a new-item state.
            LocalKnowledge.LocalKnowledgeControl localKnowledgeControl = new LocalKnowledge.LocalKnowledgeControl();
            localKnowledgeControl.ID = "AddLocalKnowledgeControl";
            localKnowledgeControl.AddState = true;
            localKnowledgeControl.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
            localKnowledgeControl.LocalKnowledgeId = -1;
            localKnowledgeControl.LayerTemplates = new List<LayerTemplateData>();
            this.Controls.Add(localKnowledgeControl);
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Add Javascript
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("AddLocalKnowledgeDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AddLocalKnowledgeDialog.js");
            }
            else
            {
                // Production
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }

        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }

    /// <summary>
    /// Server control for a dialog for adding a new template.
    /// </summary>
    [ToolboxData("<{0}:AddTemplateDialog runat=server></{0}:AddTemplateDialog>")]
    [ParseChildren(ChildrenAsProperties = false)]
    [PersistChildren(false)]
    [ToolboxItem(true)]
    public class AddTemplateDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Left empty, these default to the client ID plus _open or _close when the child controls
        /// are built.
        /// </summary>
        string m_openEventName;
        string m_closeEventName;
        private string m_skinUrl;
        private string m_themeUrl;

        #region SkinUrl

        /// <summary>
        /// Gets or sets the Skin Url
        /// </summary>
        public string SkinUrl
        {
            get { return m_skinUrl; }
            set { m_skinUrl = value; }
        }

        #endregion

        #region ThemeUrl

        /// <summary>
        /// Gets or sets the Theme Url
        /// </summary>
        public string ThemeUrl
        {
            get { return m_themeUrl; }
            set { m_themeUrl = value; }
        }
        #endregion

        #region OpenEventName

        /// <summary>
        /// Gets or sets the name of the Open script event.
        /// </summary>
        /// <remarks>
        /// The default value will be the client ID of the dialog followed by the term '_open'
        /// </remarks>
        /// <example>localKnowledgeDialog_open</example>
        public string OpenEventName
        {
            get { return m_openEventName; }
            set { m_openEventName = value; }
        }

        #endregion

        #region CloseEventName

        /// <summary>
        /// Gets or sets the name of the Close script event.
        /// </summary>
        /// <remarks>
        /// The default value will be the client ID of the dialog followed by the term '_close'
        /// </remarks>
        /// <example>localKnowledgeDialog_close</example>
        public string CloseEventName
        {
            get { return m_closeEventName; }
            set { m_closeEventName = value; }
        }

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AddTemplateDialog()
            : base("Talbenor.UI.Admin.Dialogs.AddTemplateDialog")
        {
        }

        /// <summary>
        /// Creates the child controls of the dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The defaults depend on ClientID, so they are filled in here once the control is in
            // the tree and not in the constructor.
            if (string.IsNullOrEmpty(m_openEventName))
            {
                m_openEventName = this.ClientID + "_open";
            }
            if (string.IsNullOrEmpty(m_closeEventName))
            {
                m_closeEventName = this.ClientID + "_close";
            }

            Templates.TemplateControl templateControl = new Templates.TemplateControl();
            templateControl.ID = "AddTemplateControl";
            templateControl.AddState = true;
            // The same event names go both to the child control and, through GetConfig, to the
            // client script. That keeps the two sides listening to one event.
            templateControl.OpenEventName = m_openEventName;
            templateControl.CloseEventName = m_closeEventName;
            templateControl.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
            templateControl.SkinUrl = SkinUrl;
            templateControl.ThemeUrl = ThemeUrl;
            // An ID of -1 together with add mode makes the child control start a new template.
            templateControl.TemplateId = -1;
            
            this.Controls.Add(templateControl);
        }


        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Add Javascript
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("AddTemplateDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AddTemplateDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }


        /// <summary>
        /// Gets the complete configuration needed to configure the dialog.
        /// </summary>
        /// <returns>JSON string containing dialog specific property name value pairs.</returns>
        public override string GetConfig()
        {
            // Adds the event names to the base config fragment. GetConfig relies on
            // CreateChildControls having run first, or the names may still be empty.
            return String.Format("{0}, openEventName: {1}, closeEventName:{2}", base.GetConfig(), GetJsonString(m_openEventName), GetJsonString(m_closeEventName)); 
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }

    /// <summary>
    /// Server control for a dialog for application level properties
    /// </summary>
    [ToolboxData("<{0}:AppSettingsDialog runat=server></{0}:AppSettingsDialog>")]
    [ParseChildren(ChildrenAsProperties = false)]
    [PersistChildren(false)]
    [ToolboxItem(true)]
    public class AppSettingsDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AppSettingsDialog()
            : base("Talbenor.UI.Admin.Dialogs.AppSettingsDialog")
        {
        }

        /// <summary>
        /// Creates the child controls of the dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The settings control gets no script placeholder or text settings, only an ID.
            base.CreateChildControls();
            ApplicationSettingsControl settingsControl = new ApplicationSettingsControl();
            settingsControl.ID = "AppSettingsCtrl";
            this.Controls.Add(settingsControl);
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Add Javascript
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                // In debug builds this dialog emits its own script before the base dialog script,
                // which is the reverse of the other dialogs.
                EmitJavascriptFrom("AppSettingsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AppSettingsDialog.js");
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
            }
            else
            {
                // Production
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }

    /// <summary>
    /// Server control for a dialog for editing the front info page of the app
    /// </summary>
    [ToolboxData("<{0}:EditFrontInfoPageDialog runat=server></{0}:EditFrontInfoPageDialog>")]
    [ParseChildren(ChildrenAsProperties = false)]
    [PersistChildren(false)]
    [ToolboxItem(true)]
    public class EditFrontInfoPageDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public EditFrontInfoPageDialog()
            : base("Talbenor.UI.Admin.Dialogs.EditFrontInfoPageDialog")
        {
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Add Javascript
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("EditFrontInfoPageDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.EditFrontInfoPageDialog.js");
            }
            else
            {
                // Production
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }


        /// <summary>
        /// Creates the child controls of the dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            EditFrontPageInfoControl pageInfoControl = new EditFrontPageInfoControl();
            pageInfoControl.ID = "EditFrontPageControl";
            pageInfoControl.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
            // Theme and skin URLs are copied as they stand when the children are built, so they
            // must be set beforehand.
            pageInfoControl.ThemeUrl = ThemeUrl;
            pageInfoControl.SkinUrl = SkinUrl;
            this.Controls.Add(pageInfoControl);
        }

        private string m_themeUrl;
        /// <summary>
        /// Gets or sets the theme url
        /// </summary>
        public string ThemeUrl
        {
            get { return m_themeUrl; }
            set { m_themeUrl = value; }
        }

        private string m_skinUrl;
        /// <summary>
        /// Gets or sets the skin url
        /// </summary>
        public string SkinUrl
        {
            get { return m_skinUrl; }
            set { m_skinUrl = value; }
        }
    }

    /// <summary>
    /// Server control for a dialog for editing watermarks
    /// </summary>
    [ToolboxData("<{0}:ManageWatermarksDialog runat=server></{0}:ManageWatermarksDialog>")]
    public class ManageWatermarksDialog : DialogBase, INamingContainer
    {
        private string m_previewHeaderText;
        private string m_nameHeaderText;
        private string m_widthHeaderText;
        private string m_heightHeaderText;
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

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ManageWatermarksDialog()
            : base("Talbenor.UI.Admin.Dialogs.ManageWatermarksDialog")
        {
        }

        /// <summary>
        /// Gets or sets the text for the confirmation dialog title.
        /// </summary>
        /// <value>
        /// The text prompt for the title of the confirmation dialog.
        /// </value>
        public string ConfirmTitleText
        {
            get { return m_confirmTitleText; }
            set { m_confirmTitleText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the confirmation dialog ok button.
        /// </summary>
        /// <value>
        /// The text prompt for the ok button of the confirmation dialog.
        /// </value>
        public string ConfirmOkButtonText
        {
            get { return m_confirmOkButtonText; }
            set { m_confirmOkButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the confirmation dialog cancel button.
        /// </summary>
        /// <value>
        /// The text prompt for the cancel button of the confirmation dialog.
        /// </value>
        public string ConfirmCancelButtonText
        {
            get { return m_confirmCancelButtonText; }
            set { m_confirmCancelButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the confirmation dialog message.
        /// </summary>
        /// <value>
        /// The text prompt for the confirmation dialog message.
        /// </value>
        public string ConfirmMessage
        {
            get { return m_confirmMessage; }
            set { m_confirmMessage = value; }
        }

        /// <summary>
        /// Gets or sets the text for the delete style button text
        /// </summary>
        /// <value>
        /// The text prompt for the delete button of the combo list.
        /// </value>
        public string DeleteButtonText
        {
            get { return m_deleteButtonText; }
            set { m_deleteButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the update button.
        /// </summary>
        /// <value>
        /// The text prompt for the update button of the combo list.
        /// </value>
        public string UpdateButtonText
        {
            get { return m_updateButtonText; }
            set { m_updateButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the preview header.
        /// </summary>
        /// <value>
        /// The text prompt for the preview header of the combo list.
        /// </value>
        public string PreviewHeaderText
        {
            get { return m_previewHeaderText; }
            set { m_previewHeaderText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the name header.
        /// </summary>
        /// <value>
        /// The text prompt for the name header of the combo list.
        /// </value>
        public string NameHeaderText
        {
            get { return m_nameHeaderText; }
            set { m_nameHeaderText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the width header.
        /// </summary>
        /// <value>
        /// The text prompt for the width header of the combo list.
        /// </value>
        public string WidthHeaderText
        {
            get { return m_widthHeaderText; }
            set { m_widthHeaderText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the height header.
        /// </summary>
        /// <value>
        /// The text prompt for the height header of the combo list.
        /// </value>
        public string HeightHeaderText
        {
            get { return m_heightHeaderText; }
            set { m_heightHeaderText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the updating prompt.
        /// </summary>
        /// <value>
        /// The text prompt for the updating prompt of the combo list.
        /// </value>
        public string UpdatingText
        {
            get { return m_updatingText; }
            set { m_updatingText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the removing prompt.
        /// </summary>
        /// <value>
        /// The text prompt for the removing prompt of the combo list.
        /// </value>
        public string RemovingText
        {
            get { return m_removingText; }
            set { m_removingText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the updating fail prompt after timeout.
        /// </summary>
        /// <value>
        /// The text prompt for the updating fail prompt of the combo list.
        /// </value>
        public string UpdateFailedText
        {
            get { return m_updateFailedText; }
            set { m_updateFailedText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the removing fail prompt after timeout.
        /// </summary>
        /// <value>
        /// The text prompt for the removing fail prompt of the combo list.
        /// </value>
        public string RemoveFailedText
        {
            get { return m_removeFailedText; }
            set { m_removeFailedText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the updating success prompt.
        /// </summary>
        /// <value>
        /// The text prompt for the updating success prompt of the combo list.
        /// </value>
        public string UpdateSuccessText
        {
            get { return m_updateSuccessText; }
            set { m_updateSuccessText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the removing success prompt.
        /// </summary>
        /// <value>
        /// The text prompt for the removing success prompt of the combo list.
        /// </value>
        public string RemoveSuccessText
        {
            get { return m_removeSuccessText; }
            set { m_removeSuccessText = value; }
        }

        /// <summary>
        /// Creates the child controls of the dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Unlike the other dialogs, the base CreateChildControls is not called here first.
            Talbenor.Web.UI.Controls.Admin.Watermarks.ManageWatermarksControl watermarks = new Talbenor.Web.UI.Controls.Admin.Watermarks.ManageWatermarksControl();
            watermarks.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
            watermarks.ID = "manageWatermarks";
            // Some values are copied from the backing fields and others through the properties.
            // Both give the same value, since each property only wraps its field.
            watermarks.HeightHeaderText = m_heightHeaderText;
            watermarks.NameHeaderText = m_nameHeaderText;
            watermarks.WidthHeaderText = m_widthHeaderText;
            watermarks.DeleteButtonText = m_deleteButtonText;
            watermarks.UpdateButtonText = m_updateButtonText;
            watermarks.PreviewHeaderText = PreviewHeaderText;
            // Only texts the page sets replace the control's own defaults.
            watermarks.UpdatingText = UpdatingText ?? watermarks.UpdatingText;
            watermarks.RemovingText = RemovingText ?? watermarks.RemovingText;
            watermarks.UpdateSuccessText = UpdateSuccessText ?? watermarks.UpdateSuccessText;
            watermarks.UpdateFailedText = UpdateFailedText ?? watermarks.UpdateFailedText;
            watermarks.RemoveFailedText = RemoveFailedText ?? watermarks.RemoveFailedText;
            watermarks.RemoveSuccessText = RemoveSuccessText ?? watermarks.RemoveSuccessText;
            watermarks.ConfirmCancelButtonText = ConfirmCancelButtonText;
            watermarks.ConfirmMessage = ConfirmMessage;
            watermarks.ConfirmOkButtonText = ConfirmOkButtonText;
            watermarks.ConfirmTitleText = ConfirmTitleText;
            watermarks.InstructionText = InstructionText;
            this.Controls.Add(watermarks);
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Add Javascript
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("ManageWatermarksDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageWatermarksDialog.js");

            }
            else
            {
                // Production
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");

            }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }

    /// <summary>
    /// Server control for a dialog for uploading watermarks
    /// </summary>
    [ToolboxData("<{0}:WatermarkUploadDialog runat=server></{0}:WatermarkUploadDialog>")]
    public class WatermarkUploadDialog : DialogBase, INamingContainer
    {
        private string m_addButtonText;
        private string m_startUploadButtonText;
        private string m_cancelUploadButtonText;
        /// <summary>
        /// Kept as a string and passed unchanged to the upload control. It is neither compiled nor
        /// checked here.
        /// </summary>
        private string m_acceptFileRegEx;
        private string m_invalidFileTypeText;
        private string m_addSuccessText;
        private string m_addFailedText;

        /// <summary>
        /// Gets or sets the text to display for an add successful event.
        /// </summary>
        public string AddSuccessText
        {
            get { return m_addSuccessText; }
            set { m_addSuccessText = value; }
        }

        /// <summary>
        /// Gets or sets the text to display for an add failed event.
        /// </summary>
        public string AddFailedText
        {
            get { return m_addFailedText; }
            set { m_addFailedText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the Add button.
        /// </summary>
        /// <value>
        /// The text prompt for the Add button.
        /// </value>
        public string AddButtonText
        {
            get { return m_addButtonText; }
            set { m_addButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the start upload button.
        /// </summary>
        /// <value>
        /// The text prompt for the start upload button.
        /// </value>
        public string StartUploadButtonText
        {
            get { return m_startUploadButtonText; }
            set { m_startUploadButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text for the cancel upload button.
        /// </summary>
        /// <value>
        /// The text prompt for the cancel upload button.
        /// </value>
        public string CancelUploadButtonText
        {
            get { return m_cancelUploadButtonText; }
            set { m_cancelUploadButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the value to display when an invalid file type is selected.
        /// </summary>
        /// <value>
        /// The text to display when an invalid file type is selected.
        /// </value>
        public string InvalidFileTypeText
        {
            get { return m_invalidFileTypeText; }
            set { m_invalidFileTypeText = value; }
        }

        /// <summary>
        /// Gets or sets the regex that files for allowable types have to match.
        /// </summary>
        /// <value>
        /// The regex that files for allowable types have to match.
        /// </value>
        public string AcceptFileRegEx
        {
            get { return m_acceptFileRegEx; }
            set { m_acceptFileRegEx = value; }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WatermarkUploadDialog()
            : base("Talbenor.UI.Admin.Dialogs.WatermarkUploadDialog")
        {
        }

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Add Javascript
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("WatermarkUploadDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.WatermarkUploadDialog.js");
            }
            else
            {
                // Production
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// Creates the child controls of the dialog.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Talbenor.Web.UI.Controls.Admin.Watermarks.WatermarkUploadControl uploadControl = new Watermarks.WatermarkUploadControl();
            uploadControl.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
            uploadControl.ID = "uploadWatermarks";
            uploadControl.AddButtonText = AddButtonText;
            uploadControl.StartUploadButtonText = StartUploadButtonText;
            uploadControl.CancelUploadButtonText = CancelUploadButtonText;
            // The prompt texts are copied onto the upload control at creation, so later changes to
            // these properties do not reach it.
            uploadControl.InvalidFileTypeText = InvalidFileTypeText;
            // Only texts and a file pattern the page sets replace the control's own defaults.
            uploadControl.AcceptFileRegEx = AcceptFileRegEx ?? uploadControl.AcceptFileRegEx;
            uploadControl.AddSuccessText = AddSuccessText ?? uploadControl.AddSuccessText;
            uploadControl.AddFailedText = AddFailedText ?? uploadControl.AddFailedText;
            uploadControl.InstructionText = InstructionText;
            this.Controls.Add(uploadControl);
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
