using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.Admin.Menu
{
    /// <summary>
    /// Representation of the General Settings link on the Admin menu.
    /// </summary>
    public sealed class GeneralSettingsMenuItem : Talbenor.Web.UI.Controls.Menu.MenuItem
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
            // Only the menu-item script is needed in debug builds. Release builds rely on the
            // shared admin bundle.
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom(
                    "GeneralSettingsMenuItem.js",
                    "Talbenor.Web.UI.Controls.Admin.Menu.Resources.GeneralSettingsMenuItem.js");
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
            // Overwrites any MapName set beforehand with the configured default map each time the
            // script is built.
            m_mapName = ConfigurationManager.GetDefaultMapName();
            // Text and map name sit inside single quotes, so they are only escaped. The settings
            // text and dialog id are JSON strings and carry their own quotes.
            return
                String.Format(
                    @"
var {0} = new Talbenor.UI.Admin.Menu.GeneralSettingsMenuItem({{ id:'{1}', text:'{2}', mapName:'{3}', settingsText:{4}, parentControl:'{1}', dialogId:{5} }})",
                    ID,
                    ClientID,
                    Utilities.EscapeInvalidJavascriptChars(Text),
                    Utilities.EscapeInvalidJavascriptChars(m_mapName),
                Utilities.GetJsonString(GetTextFromResources("", "LayersAdmin_Menu_GeneralSettings_SettingsText", "Settings")),
                GetJsonString(DialogID)                    
                    );
        }


        /// <summary>
        /// Renders the controls html based on the given containers
        /// </summary>
        protected override void CreateChildControls()
        {
            var container = new HtmlGenericControl("li") { ID = string.Format("{0}_li", ID) };
            container.Attributes.Add("class", "menuitem leafmenu");
            // Text is written as InnerHtml, so any markup in it is rendered as HTML and not as
            // text.
            var title = new HtmlGenericControl("span") { ID = string.Format("{0}_title", ID), InnerHtml = Text };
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
