/*
 * Hosts a database connection management control inside a dialog. The dialog's five public text
 * and CSS properties, plus InstructionText, are copied onto the child when CreateChildControls
 * runs, so those properties must be set before child controls are created to have any effect.
 * OnPreRender emits two unminified scripts when debugging is enabled, and the single minified
 * admin bundle otherwise.
 */
using System.Web.UI;
using Talbenor.Web.UI.Controls.Admin.DatabaseConnections;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:ManageDatabaseConnectionsDialog runat=server></{0}:ManageDatabaseConnectionsDialog>")]
    public class ManageDatabaseConnectionsDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ManageDatabaseConnectionsDialog() : base("Talbenor.UI.Admin.Dialogs.ManageDatabaseConnectionsDialog") {}

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                // In debug mode the dialog-specific script is emitted in addition to the base
                // script; in release mode the bundle is emitted in place of both.
                EmitJavascriptFrom("ManageDatabaseConnectionsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageDatabaseConnectionsDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The values are copied at creation time, so a property changed after
            // CreateChildControls has run is not seen by the child. The child ID is a fixed
            // literal.
            var manageControl = new ManageDatabaseConnectionsControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "manageDBConnections",
                DeleteDialogText = DeleteDialogText,
                DeleteDialogTitle = DeleteDialogTitle,
                DeleteDialogConfirmButtonText = DeleteDialogConfirmButtonText,
                DeleteDialogCancelButtonText = DeleteDialogCancelButtonText,
                TextBoxCssClass = TextBoxCssClass,
                InstructionText = InstructionText
            };

            Controls.Add(manageControl);
        }

        /// <summary>
        /// TextBoxCssClass
        /// </summary>
        public string TextBoxCssClass { get; set; }

        /// <summary>
        /// DeleteDialogText
        /// </summary>
        public string DeleteDialogText { get; set; }

        /// <summary>
        /// DeleteDialogTitle
        /// </summary>
        public string DeleteDialogTitle { get; set; }

        /// <summary>
        /// DeleteDialogConfirmButtonText
        /// </summary>
        public string DeleteDialogConfirmButtonText { get; set; }

        /// <summary>
        /// DeleteDialogCancelButtonText
        /// </summary>
        public string DeleteDialogCancelButtonText { get; set; }

        /// <summary>
        /// Licensing is checked against the "EXP" feature string and version "9.0".
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
