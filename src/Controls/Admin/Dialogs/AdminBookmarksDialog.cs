/*
 * Hosts a BookmarksControl child that shows a map, copying the map width and height, script
 * placeholder and instruction text into it when child controls are created. The size defaults to
 * 450 by 300 pixels in the constructor. MapWidth and MapHeight can override it, but only before
 * CreateChildControls runs, because the values are copied then. Pre-render emits the base admin
 * script and the bookmarks script when debugging, or Admin.Mini.js otherwise. IsLicenced checks a
 * fixed feature key and version.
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
	/// This dialog allows a user to configure bookmarks for a map
	/// </summary>
    [ToolboxData("<{0}:AdminBookmarksDialog runat=server></{0}:AdminBookmarksDialog>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public sealed class AdminBookmarksDialog : DialogBase, INamingContainer
	{
        private BookmarksControl m_bookmarksControl;

        /// <summary>
        /// Unit is a struct, so the child receives a copy of each value. Both default to pixels,
        /// but markup may give other units such as percentages.
        /// </summary>
        private Unit m_mapWidth;
        private Unit m_mapHeight;

        public AdminBookmarksDialog()
            : base("Talbenor.UI.Admin.Dialogs.AdminBookmarksDialog")
        {
            m_mapWidth = new Unit(450, UnitType.Pixel);
            m_mapHeight = new Unit(300, UnitType.Pixel);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                // The script is registered under the key BookmarksDialog.js, while the embedded
                // resource it comes from is named AdminBookmarksDialog.js.
                EmitJavascriptFrom("BookmarksDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminBookmarksDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            m_bookmarksControl = new BookmarksControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "Bookmarks",
                MapHeight = MapHeight,
                MapWidth = MapWidth,
                InstructionText = InstructionText
            };

            Controls.Add(m_bookmarksControl);
        }

        /// <summary>
        /// Width of map control in configure bookmarks menu
        /// </summary>
        public Unit MapWidth
        {
            get { return m_mapWidth; }
            set { m_mapWidth = value; }
        }

        /// <summary>
        /// Height of map control in configure bookmarks menu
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
