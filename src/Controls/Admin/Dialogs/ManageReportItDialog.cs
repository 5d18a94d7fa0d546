/*
 * Hosts a ReportItControl child in the mode chosen through Mode, registering it as AdminControl
 * and adding it to Controls. The mode also forms part of the child ID and is sent to the client
 * through GetConfig as dialogType, so one class serves each mode. IsLicenced checks a feature key
 * that differs from the one the other admin dialogs use. Pre-render emits the base and ReportIt
 * scripts while debugging, or Admin.Mini.js otherwise.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using Talbenor.Web.UI.Controls.Admin.ReportIt;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Renders both the Add and Manage ReportIt dialogs.
    /// Use Mode to specify which mode that the dialog should be rendered in
    /// </summary>
    [
        ToolboxData("<{0}:ManageReportItDialog runat=server></{0}:ManageReportItDialog>"),
        ToolboxItem(true),
        PersistChildren(false),
        ParseChildren(ChildrenAsProperties = false)
    ]
    public class ManageReportItDialog : AdminDialogBase, INamingContainer
    {
        /// <summary>
        /// When unset, the mode is the ControlState value whose number is zero.
        /// </summary>
        private ReportItControl.ControlState m_mode;
        
        public ManageReportItDialog()
            : base("Talbenor.UI.Admin.Dialogs.ManageReportItDialog")
        {
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|Add|RPT", "9.0");
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The ID appends the mode's name, so a mode named Manage would give
            // "ReportItAdminControl_Manage" and dialogs in different modes get distinct child IDs.
            AdminControl = new ReportItControl
            {
                ID = "ReportItAdminControl_" + Mode,
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                AllowParentToRender = true,
                Mode = m_mode
            };

            Controls.Add(AdminControl);
        }

        public override string GetConfig()
        {
            // The mode name is escaped for JavaScript and then JSON-quoted before it is appended
            // after the base config.
            return string.Format("{0}, dialogType:{1}", base.GetConfig(), GetJsonString(EscapeInvalidJavascriptChars(Mode.ToString())));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("ReportItDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageReportItDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        public ReportItControl.ControlState Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }
    }
}
