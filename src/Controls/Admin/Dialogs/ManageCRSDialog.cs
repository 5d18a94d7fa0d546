/*
 * Wraps a single CRS management control in a dialog, emits either the debug base script or the
 * minified admin bundle, and gates licensing on a fixed feature and version.
 */
using System;
using System.Web.UI;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    public class ManageCRSDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// ManageCRS Constructor
        /// </summary>
        public ManageCRSDialog()
            : base("Talbenor.UI.Admin.Dialogs.AdminDialogBase")
        {
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The child ID is a fixed literal rather than being derived from this dialog's ID, so
            // uniqueness depends on this being an INamingContainer.
            var manageCRSCtrl = new ManageCRSControl() { ID = "ManageCRSCtrl" };

            Controls.Add(manageCRSCtrl);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // With debugging on, only the base dialog script is emitted; otherwise only the
            // minified bundle is.
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
