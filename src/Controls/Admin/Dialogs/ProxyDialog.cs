using System.Web.UI;
using Talbenor.Web.UI.Controls.Admin.Proxy;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Dialog for the proxy list; the text properties set on it are passed to the inner proxy
    /// control.
    /// </summary>
    [ToolboxData("<{0}:ProxyDialog runat=server></{0}:ProxyDialog>")]
    public class ProxyDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProxyDialog() : base("Talbenor.UI.Admin.Dialogs.ProxyDialog") {}

        /// <summary>
        /// In debug builds the proxy script is emitted after the shared base script; release builds
        /// use the bundle.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js",
                                   "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("ProxyDialog.js",
                                   "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ProxyDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js",
                                   "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// All texts are copied when the children are built, so they must be set before that.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Null texts are passed through unchanged; any defaults come from the proxy control.
            var proxyControl = new ProxyControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "proxyControl",
                NewItemHelpText = NewItemHelpText,
                NewItemTitleText = NewItemTitleText,
                NewItemAddText = NewItemAddText,
                NewItemCloseText = NewItemCloseText,
                AddButtonText = AddButtonText,
                RemoveItemButtonText = RemoveItemButtonText,
                DeleteDialogTitle = DeleteDialogTitle,
                DeleteDialogText = DeleteDialogText,
                DeleteDialogConfirmationText = DeleteDialogConfirmationText,
                DeleteDialogCancelText = DeleteDialogCancelText,
                InstructionText = InstructionText
            };

            Controls.Add(proxyControl);
        }

        /// <summary>
        /// i18n text for the new item help
        /// </summary>
        public string NewItemHelpText { get; set; }

        /// <summary>
        /// i18n text for the new item dialog title
        /// </summary>
        public string NewItemTitleText { get; set; }

        /// <summary>
        /// i18n text for the new item dialog add button
        /// </summary>
        public string NewItemAddText { get; set; }

        /// <summary>
        /// i18n text for the new item dialog close button
        /// </summary>
        public string NewItemCloseText { get; set; }

        /// <summary>
        /// i18n text for the add new item button on the main dialog
        /// </summary>
        public string AddButtonText { get; set; }

        /// <summary>
        /// i18n text for the remove item button
        /// </summary>
        public string RemoveItemButtonText { get; set; }

        /// <summary>
        /// i18n text for the delete dialog title
        /// </summary>
        public string DeleteDialogTitle { get; set; }

        /// <summary>
        /// i18n text for the delete dialog text
        /// </summary>
        public string DeleteDialogText { get; set; }

        /// <summary>
        /// i18n text for the delete dialog confirmation button
        /// </summary>
        public string DeleteDialogConfirmationText { get; set; }

        /// <summary>
        /// i18n text for the delete dialog cancel button
        /// </summary>
        public string DeleteDialogCancelText { get; set; }

        /// <summary>
        /// Shown only under the general admin licence.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
