/*
 * Hosts a notice board admin control in a dialog. Its licence check uses a different feature
 * string ("NB") from the other admin dialogs, and OnPreRender emits the base and notice board
 * scripts when debugging, or the minified admin bundle otherwise.
 */
using System.ComponentModel;
using System.Web.UI;

using Talbenor.Web.UI.Controls.Admin.NoticeBoard;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:NoticeBoardDialog runat=server></{0}:NoticeBoardDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class NoticeBoardDialog : Dialog.DialogBase, INamingContainer
    {
        public NoticeBoardDialog() : base("Talbenor.UI.Admin.Dialogs.NoticeBoardDialog")
        {
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The child ID is a fixed literal; only the script placeholder is passed through from
            // the dialog.
            var noticeBoardAdmin = new NoticeBoardAdminControl()
                                 {
                                     ID = "NoticeBoardAdmin",
                                     ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                                 };
            Controls.Add(noticeBoardAdmin);
        }

        public override bool IsLicenced()
        {
            // This dialog is gated on the "NB" feature, so it can be licensed independently of the
            // "EXP" admin dialogs; the version is still "9.0".
            return IsLicenced("GeognoSIS|Webmap|NB", "9.0");
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // In debug mode both the base script and the notice board script are emitted; in
            // release mode the bundle replaces them.
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("NoticeBoardDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.NoticeBoardDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }
    }
}
