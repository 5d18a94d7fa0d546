/*
 * Hosts a GeneralMapSettingsControl child and passes it the script placeholder, the instruction
 * text and the ShowLocalKnowledge flag, which is true unless the page turns it off. GetConfig
 * extends the base configuration string with the default map name and a localized settings word.
 * As a side effect it sets the dialog's title from those same two values. Pre-render emits the
 * shared and dialog-specific scripts while debugging, or Admin.Mini.js otherwise.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Controls.Dialog;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Dialog responsible for configuring default view settings for the map
    /// </summary>
    [ToolboxData("<{0}:GeneralMapSettingsDialog runat=server></{0}:GeneralMapSettingsDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public sealed class GeneralMapSettingsDialog : DialogBase, INamingContainer
    {
        private GeneralMapSettingsControl m_generalSettingsControl;

        /// <summary>
        /// Whether to show the Local Knowledge Group field
        /// </summary>
        public bool ShowLocalKnowledge { get; set; }

        /// <summary>
        /// Dialog responsible for configuring default view settings for the map
        /// </summary>
        public GeneralMapSettingsDialog()
            : base("Talbenor.UI.Admin.Dialogs.GeneralMapSettingsDialog")
        {
            // default to on
            ShowLocalKnowledge = true;
        }

        /// <summary>
        /// TitleText is assigned here, so the title is built from the map name only once GetConfig
        /// has been called.
        /// </summary>
        public override string GetConfig()
        {
            var mapName = ConfigurationManager.GetDefaultMapName();
            // If the lookup yields "Settings" and the default map is named "Town", the title
            // becomes "Town Settings".
            var settingsText = GetTextFromResources("", "LayersAdmin_Menu_GeneralSettings_SettingsText", "Settings");
            TitleText = $"{mapName} {settingsText}";

            // Appends two name:value entries after a comma that follows the base config, with each
            // value run through Utilities.GetJsonString.
            return $"{base.GetConfig()}, mapName:{Utilities.GetJsonString(mapName)}, settingsText:{Utilities.GetJsonString(settingsText)}";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("GeneralMapSettingsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.GeneralMapSettingsDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            m_generalSettingsControl = new GeneralMapSettingsControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "GeneralMapSettings",
                InstructionText = InstructionText,
                ShowLocalKnowledge = ShowLocalKnowledge
            };

            Controls.Add(m_generalSettingsControl);
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }        
    }
}
