/*
 * Hosts an ExtentsControl child with a map whose size starts at 450 by 300 pixels, passing it the
 * map size, script placeholder and instruction text when child controls are created. MapWidth and
 * MapHeight let markup or code change that size. Only a value set before CreateChildControls runs
 * reaches the child. Pre-render emits AdminDialogBase.js and ExtentsDialog.js while debugging is
 * enabled, or Admin.Mini.js otherwise, and IsLicenced checks a fixed feature key and version.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Talbenor.Web.UI.Controls.Dialog;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// This dialog allows a user to configure the extents for a map
    /// </summary>
    [ToolboxData("<{0}:ExtentsDialog runat=server></{0}:ExtentsDialog>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public sealed class ExtentsDialog : DialogBase, INamingContainer
    {
        private ExtentsControl m_extentsControl;

        private Unit m_mapWidth;
        private Unit m_mapHeight;

        public ExtentsDialog()
            : base("Talbenor.UI.Admin.Dialogs.ExtentsDialog")
        {
            // The defaults are set in the constructor so that values from markup, which the page
            // applies after construction, replace them.
            m_mapWidth = new Unit(450, UnitType.Pixel);
            m_mapHeight = new Unit(300, UnitType.Pixel);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("ExtentsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ExtentsDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The ID "ExtentsControl" is scoped by this naming container, so two ExtentsDialog
            // instances on one page still give their children distinct client IDs.
            m_extentsControl = new ExtentsControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "ExtentsControl",
                MapHeight = MapHeight,
                MapWidth = MapWidth,
                InstructionText = InstructionText
            };

            Controls.Add(m_extentsControl);
        }

        /// <summary>
        /// Width of map control in configure extents menu
        /// </summary>
        public Unit MapWidth
        {
            get { return m_mapWidth; }
            set { m_mapWidth = value; }
        }

        /// <summary>
        /// Height of map control in configure extents menu
        /// </summary>
        public Unit MapHeight
        {
            get { return m_mapHeight; }
            set { m_mapHeight = value; }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
