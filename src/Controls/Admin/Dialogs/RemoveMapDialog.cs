/*
 * Hosts a map removal control in a dialog, copying seven text properties and InstructionText onto
 * it when CreateChildControls runs. Unlike the other dialogs, its OnPreRender emits scripts only
 * when the dialog is both visible and licensed. In debug mode it emits the base and removal
 * scripts, and otherwise the minified admin bundle.
 */
using System.ComponentModel;
using System.Web.UI;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:RemoveMapDialog runat=server></{0}:RemoveMapDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class RemoveMapDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// These texts are only read when the child is created, so they must be set before
        /// CreateChildControls runs; any text left unset reaches the child as null.
        /// </summary>
        public string CancelButtonText { get; set; }
        public string DeleteButtonText { get; set; }
        public string SelectMapListText { get; set; }
        public string DeleteDialogText { get; set; }
        public string DeleteDialogTitle { get; set; }
        public string DeleteDialogConfirmButtonText { get; set; }
        public string DeleteDialogCancelButtonText { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RemoveMapDialog()
            : base("Talbenor.UI.Admin.Dialogs.RemoveMapDialog")
        {
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            // Scripts are skipped entirely for a hidden or unlicensed dialog, so neither the base
            // script nor the bundle is emitted in that case. IsLicenced is re-evaluated on every
            // pre-render.
            if (Visible && IsLicenced())
            {
                // When debugging is on, the two unminified scripts are emitted; otherwise the
                // single minified bundle is emitted in their place.
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                    EmitJavascriptFrom("RemoveMapDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.RemoveMapDialog.js");
                }
                else
                {
                    EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
                }
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The child gets a fixed ID together with all the dialog's texts, copied by value at
            // creation time.
            var removeMapControl = new RemoveMapControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "removeMap",
                SelectMapListText = SelectMapListText,
                DeleteButtonText = DeleteButtonText,
                CancelButtonText = CancelButtonText,
                DeleteDialogText = DeleteDialogText,
                DeleteDialogTitle = DeleteDialogTitle,
                DeleteDialogConfirmButtonText = DeleteDialogConfirmButtonText,
                DeleteDialogCancelButtonText = DeleteDialogCancelButtonText,
                InstructionText = InstructionText
            };

            Controls.Add(removeMapControl);
        }

        public override bool IsLicenced()
        {
            // Licensing is checked against the "EXP" feature and version "9.0", and the same
            // result also gates script output in OnPreRender.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
