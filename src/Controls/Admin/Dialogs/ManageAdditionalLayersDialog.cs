/*
 * Hosts a ManageAdditionalLayersControl child and hands it the script placeholder, the instruction
 * text and two CSS class names held by this dialog. The class names are stored through
 * TextBoxCssClass and ComboBoxCssClass and are read only in CreateChildControls, so they take
 * effect only if set before the child is built. Pre-render emits the shared admin script and this
 * dialog's script while debugging is enabled, or Admin.Mini.js otherwise, and IsLicenced checks a
 * fixed feature key and version.
 */
using System.Web;
using System;
using System.Security.Permissions;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Allows the user to add or modify an additional layer.
    /// </summary>
    [ToolboxData("<{0}:ManageAdditionalLayersDialog runat=server></{0}:ManageAdditionalLayersDialog>")]
    public class ManageAdditionalLayersDialog : Talbenor.Web.UI.Controls.Dialog.DialogBase, INamingContainer
    {
        private ManageAdditionalLayersControl m_manageAdditionalLayersControl;
        /// <summary>
        /// These are empty by default rather than null, so an unset class reaches the child as an
        /// empty string.
        /// </summary>
        private String m_textBoxCssClass = "";
        private String m_comboBoxCssClass = "";

        public ManageAdditionalLayersDialog()
            : base("Talbenor.UI.Admin.Dialogs.ManageAdditionalLayersDialog")
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("ManageAdditionalLayersDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageAdditionalLayersDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Reads the fields directly rather than the properties, which is the same because the
            // properties only wrap them.
            m_manageAdditionalLayersControl = new ManageAdditionalLayersControl
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "ManageAdditionalLayers",
                TextBoxCssClass = m_textBoxCssClass,
                ComboBoxCssClass = m_comboBoxCssClass,
                InstructionText = InstructionText
            };

            Controls.Add(m_manageAdditionalLayersControl);
        }

        public String TextBoxCssClass
        {
            get { return m_textBoxCssClass; }
            set { m_textBoxCssClass = value; }
        }

        public String ComboBoxCssClass
        {
            get { return m_comboBoxCssClass; }
            set { m_comboBoxCssClass = value; }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
