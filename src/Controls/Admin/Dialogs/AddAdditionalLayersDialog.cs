/*
 * Builds a dialog that hosts one AddAdditionalMapLayersContol child and passes it the script
 * placeholder, the instruction text and two CSS class names. The class names sit in fields set
 * through the two public properties. They are copied to the child when CreateChildControls runs,
 * so they must be set before the child controls are created. During pre-render the dialog emits
 * two separate script resources when debugging is enabled, and otherwise only the Admin.Mini.js
 * resource.
 */
using System.Web;
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// Allows the user to add additional layers.
    /// </summary>
    [
        DefaultProperty("Text"),
        ToolboxData("<{0}:AddAdditionalLayersDialog runat=server></{0}:AddAdditionalLayersDialog>")
    ]
    public class AddAdditionalLayersDialog : Talbenor.Web.UI.Controls.Dialog.DialogBase, INamingContainer
    {
        private AddAdditionalMapLayersContol m_addMapLayerControl;
        /// <summary>
        /// These start as empty strings, not null, so the child receives an empty class name when
        /// the page sets none.
        /// </summary>
        private String m_textBoxCssClass = "";
        private String m_comboBoxCssClass = "";
        
        public AddAdditionalLayersDialog()
            : base("Talbenor.UI.Admin.Dialogs.AddAdditionalLayersDialog")
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("AddAdditionalLayersDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AddAdditionalLayersDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The fixed ID only has to be unique inside this dialog. Because the dialog is a
            // naming container, the child's client ID is prefixed with the dialog's own ID.
            m_addMapLayerControl = new AddAdditionalMapLayersContol()
            {
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                ID = "AddAdditionalLayers",
                TextBoxCssClass = m_textBoxCssClass,
                ComboBoxCssClass = m_comboBoxCssClass,
                InstructionText = InstructionText
            };

            Controls.Add(m_addMapLayerControl);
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
    }
}
