/*
 * Builds the Add Maps dialog by creating one AddMapsControl child with the script placeholder and
 * instruction text from DialogBase. During pre-render it emits the shared AdminDialogBase.js and
 * its own AddMapsDialog.js while debugging is enabled, and otherwise only Admin.Mini.js.
 * IsLicenced delegates to the base check with a fixed feature key and version.
 */
using System;
using System.ComponentModel;
using System.Web;
using Talbenor.Web.UI.Common;
using Talbenor.Web.UI.Controls.Dialog;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
	/// <summary>
	/// Renders the Add Maps dialog
	/// </summary>
	[ToolboxData("<{0}:AddMapsDialog runat=server></{0}:AddMapsDialog>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public sealed class AddMapsDialog : DialogBase, INamingContainer
	{
        private AddMapsControl m_selectMapsControl;

        public AddMapsDialog()
            : base("Talbenor.UI.Admin.Dialogs.AddMapsDialog")
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("AddMapsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AddMapsDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The child takes InstructionText as it stands when child controls are created. A
            // later change to the dialog's text does not reach it.
            m_selectMapsControl = new AddMapsControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "AddMaps",
                InstructionText = InstructionText
            };

            Controls.Add(m_selectMapsControl);
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
	}
}
