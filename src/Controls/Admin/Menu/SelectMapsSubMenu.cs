/*
 * Builds an admin menu entry that lists every configured map as a child item, sorted by map name,
 * so the user can switch which map is being edited. The constructor creates the children up front
 * in a private collection. CreateChildControls then places them inside a nested list in the
 * markup. GetJSObject emits each child's script object first and then the parent object, which
 * refers to the children by their IDs. OnPreRender registers the client scripts those objects
 * need.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;
using System.Collections.Generic;
using System.Web.UI;
using System.Data;


namespace Talbenor.Web.UI.Controls.Admin.Menu
{
    /// <summary>
    /// Sub menu on the Menu bar that allows you to switch maps you want to edit.
    /// </summary>
    public sealed class SelectMapsSubMenu : Talbenor.Web.UI.Controls.Menu.MenuItem
    {
        /// <summary>
        /// Holds the map items apart from Controls, so they exist before the child controls are
        /// created and can later be nested in the submenu list.
        /// </summary>
        private ControlCollection m_subControls;

        public SelectMapsSubMenu()
        {
            m_subControls = new ControlCollection(this);
            Talbenor.Configuration.ConfigurationDataSet.MapDataTable mapDataTable = ConfigurationManager.GetAllMaps();
            DataView mapDataView = mapDataTable.DefaultView;
            // Sorting the view and copying it with ToTable gives rows ordered by name. For
            // example, maps "Roads" and "Areas" become SelectMapsMenuItem0 = Areas and
            // SelectMapsMenuItem1 = Roads.
            mapDataView.Sort = "MapName";
            DataTable mapDataTableSorted = mapDataView.ToTable();
            for (int i = 0; i < mapDataTable.Rows.Count; i++)
            {
                DataRow row = mapDataTableSorted.Rows[i];
                SelectMapsMenuItem selectMapMenuItem = new SelectMapsMenuItem();
                // The ID is also the client-side variable name in the emitted script, so each item
                // needs a distinct one that is a valid identifier.
                selectMapMenuItem.ID = "SelectMapsMenuItem" + i;
                selectMapMenuItem.Text = row["MapName"].ToString();
                selectMapMenuItem.MapName = row["MapName"].ToString();

                m_subControls.Add(selectMapMenuItem);
            }
        }


        /// <summary>
        /// Before control prereneders, registers scripts to be emitted.
        /// </summary>
        /// <param name="e">Placed holder args.</param>
        protected override void
        OnPreRender
        (
            EventArgs e
        )
        {
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                // In debug mode the item script is registered before the submenu script. Otherwise
                // one minified bundle is emitted instead.
                EmitJavascriptFrom("SelectMapsMenuItem.js", "Talbenor.Web.UI.Controls.Admin.Menu.Resources.SelectMapsMenuItem.js");
                EmitJavascriptFrom("SelectMapsSubMenu.js", "Talbenor.Web.UI.Controls.Admin.Menu.Resources.SelectMapsSubMenu.js");
            }
            else            //Emit minified Javascript
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// Renders the control initialisation js.
        /// </summary>
        /// <returns>Control initialisation</returns>
        public override string
        GetJSObject()
        {
            // The child statements ({4}) come before the submenu declaration, so the names listed
            // in itemArray ({6}) already hold objects when it runs. With the two maps above,
            // itemArray becomes [SelectMapsMenuItem0,SelectMapsMenuItem1].
            return
                String.Format(
                    @"
{4}
var {0} = new Talbenor.UI.Admin.Menu.SelectMapsSubMenu({{ id:'{1}', text:'{2}', mapId:{3}, dialogId:{5}, itemArray: [{6}] }})",
                    ID,
                    ClientID,
                    Utilities.EscapeInvalidJavascriptChars(Text),
                    GetJsonString(MapId),
                    GetMenuItemsJS(),
                    GetJsonString(DialogID),
                    GetMenuItemNames());
        }

        /// <summary>
        /// Renders the controls html based on the given containers
        /// </summary>
        protected override void CreateChildControls()
        {
            //Are we a leaf item?
            var container = new HtmlGenericControl("li") { ID = string.Format("{0}_li", ID) };
            container.Attributes.Add("class", "menuitem");
            var title = new HtmlGenericControl("span") { InnerHtml = Text };
            title.Attributes.Add("class", "menuitemtext");
            // The arrow span gets the right-pointing triangle icon class only when there are map
            // items. With none, it stays unstyled.
            var arrow = new HtmlGenericControl("span");

            if (m_subControls.Count == 0)
                container.Controls.Add(title);
            else
                arrow.Attributes.Add("class", "ui-menu-icon ui-icon ui-icon-triangle-1-e rightArrow");

            Controls.Add(container);

            container.Controls.Add(arrow);
            container.Controls.Add(title);

            // The nested list starts hidden through its class and is only added to the container
            // when there is at least one map item.
            var subMenuItemContainer = new HtmlGenericControl("ul") { ID = string.Format("{0}_ul", ID) };
            subMenuItemContainer.Attributes.Add("class", "submenuitem ui-widget-header hidden");
            if (m_subControls.Count > 0)
            {
                foreach (Control control in m_subControls)
                    subMenuItemContainer.Controls.Add(control);

                container.Controls.Add(subMenuItemContainer);
            }
        }

        /// <summary>
        /// Concatenates each child's initialisation script and ends each one with a semicolon, so
        /// they run as separate statements. Returns an empty string when there are no children.
        /// </summary>
        protected string GetMenuItemsJS()
        {
            var menuItemJS = new StringBuilder();
            if (m_subControls != null && m_subControls.Count > 0)
            {
                for (int i = 0; i < m_subControls.Count; i++)
                {
                    var menuItem = m_subControls[i] as Talbenor.Web.UI.Controls.Menu.MenuItem;
                    menuItemJS.AppendFormat("{0};", menuItem.GetJSObject());
                }
            }

            return menuItemJS.ToString();
        }

        /// <summary>
        /// Builds the comma-separated list of child IDs used for itemArray, then drops the trailing
        /// comma. With no children it returns an empty string, so the client receives an empty
        /// array.
        /// </summary>
        protected string GetMenuItemNames()
        {
            var menuItemJS = new StringBuilder();
            if (m_subControls != null && m_subControls.Count > 0)
            {
                for (int i = 0; i < m_subControls.Count; i++)
                {
                    var menuItem = m_subControls[i] as Talbenor.Web.UI.Controls.Menu.MenuItem;
                    menuItemJS.AppendFormat("{0},", menuItem.ID);
                }

                //Remove trailing comma
                if (menuItemJS[menuItemJS.Length - 1] == ',')
                    menuItemJS.Remove(menuItemJS.Length - 1, 1);
            }

            return menuItemJS.ToString();
        }
    }
}
