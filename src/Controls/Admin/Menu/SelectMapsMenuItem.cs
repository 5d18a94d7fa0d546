using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.Admin.Menu
{
    /// <summary>
    /// A 'leaf' menu that exists within a 'SelectMapSubMenu'.
    /// </summary>
    public sealed class SelectMapsMenuItem : Talbenor.Web.UI.Controls.Menu.MenuItem
    {
        private string m_mapName;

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
            // Debug builds also emit the sub-menu script, because these items are created by
            // SelectMapsSubMenu.
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("SelectMapsSubMenu.js", "Talbenor.Web.UI.Controls.Admin.Menu.Resources.SelectMapsSubMenu.js");
                EmitJavascriptFrom("SelectMapsMenuItem.js", "Talbenor.Web.UI.Controls.Admin.Menu.Resources.SelectMapsMenuItem.js");
            }
            else            //Emit minified Javascript
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// Returns initialisation the js required for the control. 
        /// </summary>
        /// <returns>Control initialisation.</returns>
        public override string
        GetJSObject()
        {
            // itemArray is always empty, because a map item is a leaf. Text and map name are
            // escaped for single-quoted JavaScript strings.
            return
                String.Format(
                    @"
var {0} = new Talbenor.UI.Admin.Menu.SelectMapsMenuItem({{ id:'{1}', text:'{2}', mapName:'{3}', itemArray:[] }})",
                    ID,
                    ClientID,
                    Utilities.EscapeInvalidJavascriptChars(Text),
                    Utilities.EscapeInvalidJavascriptChars(m_mapName));
        }

        /// <summary>
        /// Renders the controls html based on the given containers
        /// </summary>
        protected override void CreateChildControls()
        {
            var container = new HtmlGenericControl("li") { ID = string.Format("{0}_li", ID) };
            container.Attributes.Add("class", "menuitem leafmenu");
            // The title attribute shows the full map name, for example on hover.
            container.Attributes.Add("title", Text);

            // InnerText encodes the map name. No ID is set, so the span gets an automatic id.
            var title = new HtmlGenericControl("span") { InnerText = Text };
            title.Attributes.Add("class", "menuitemtext");
            container.Controls.Add(title);

            Controls.Add(container);
        }

        /// <summary>
        /// The name of the map to use when admining.
        /// </summary>
        public string MapName
        {
            get { return m_mapName; }
            set { m_mapName = value; }
        }
    }
}
