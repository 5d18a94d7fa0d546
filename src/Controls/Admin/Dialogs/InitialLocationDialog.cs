/*
 * Hosts an InitialLocationControl child showing a map whose size starts at 450 by 300 pixels. The
 * size, script placeholder and instruction text are copied into the child when child controls are
 * created, so setting MapWidth or MapHeight after CreateChildControls has run leaves the child's
 * size unchanged. Pre-render emits AdminDialogBase.js and InitialLocationDialog.js when debugging
 * is enabled and Admin.Mini.js otherwise. IsLicenced checks a fixed feature key and version.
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
	/// This dialog allows a user to configure the initial location for a map
	/// </summary>
    [ToolboxData("<{0}:InitialLocationDialog runat=server></{0}:InitialLocationDialog>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public sealed class InitialLocationDialog : DialogBase, INamingContainer
	{
        /// <summary>
        /// Both sizes are pixel Units by default. A page may assign any Unit, including
        /// percentages, and the child receives whatever is held here.
        /// </summary>
        private Unit m_mapWidth;
        private Unit m_mapHeight;
        private InitialLocationControl m_initialLocationControl;

        public InitialLocationDialog()
            : base("Talbenor.UI.Admin.Dialogs.InitialLocationDialog")
        {
            m_mapWidth = new Unit(450, UnitType.Pixel);
            m_mapHeight = new Unit(300, UnitType.Pixel);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // This needs a non-null HttpContext.Current, which holds during a normal page request.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("InitialLocationDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.InitialLocationDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            // The base controls are created first, so this child follows them in Controls.
            base.CreateChildControls();
            m_initialLocationControl = new InitialLocationControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "InitialLocation",
                InstructionText = InstructionText,
                MapHeight = MapHeight,
                MapWidth = MapWidth
            };

            Controls.Add(m_initialLocationControl);
        }

        /// <summary>
        /// Width of map control in configure initial location menu
        /// </summary>
        public Unit MapWidth
        {
            get { return m_mapWidth; }
            set { m_mapWidth = value; }
        }

        /// <summary>
        /// Height of map control in configure initial location menu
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
