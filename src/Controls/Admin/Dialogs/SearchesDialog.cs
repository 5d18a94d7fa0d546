/*
 * Hosts a ConfigureSearchesControl child in the mode set through Mode, storing it as AdminControl
 * and adding it to Controls, so one class renders each searches dialog. Pre-render emits
 * AdminDialogBase.js and SearchesDialog.js when debugging is enabled and Admin.Mini.js otherwise.
 * IsLicenced checks a fixed feature key and version.
 */
using System;
using System.Web;
using Talbenor.Web.UI.Common;
using Talbenor.Web.UI.Controls.Admin.Searches;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Renders all Searches dialogs
    /// Use Mode to specify which mode that the dialog should be rendered in
    /// </summary>
    public class SearchesDialog : AdminDialogBase, INamingContainer
    {
        private ConfigureSearchesControl.ControlState m_mode;

        public ConfigureSearchesControl.ControlState Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        public SearchesDialog()
            : base("Talbenor.UI.Admin.Dialogs.SearchesDialog")
        {
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The ID puts the mode's name first, so a mode named Edit would give "EditSearches".
            // Mode must be set before child controls are created for the child to receive it.
            AdminControl = new ConfigureSearchesControl
            {
                ID = m_mode + "Searches",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                Mode = Mode,
                AllowParentToRender = true
            };

            Controls.Add(AdminControl);
        }
            
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("SearchesDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.SearchesDialog.js");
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
