/*
 * Wraps the add-map-layer control in a dialog: the dialog holds the CSS class names, hands them
 * and its instruction text to the child it creates, and emits the client scripts for the dialog.
 * In debug mode the base and dialog scripts are emitted as separate files; otherwise the single
 * minimised admin bundle is emitted.
 */
namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web;

    using Talbenor.Web.UI.Controls.Dialog;

    /// <summary>
    /// Dialog control that wraps an {@link Talbenor.Web.UI.Controls.AddMapLayerControl AddMapLayerControl}.
    /// </summary>
    [ToolboxData("<{0}:AddLayersDialog runat=server></{0}:AddLayersDialog>")]
    [ToolboxItem(true), PersistChildren(false), ParseChildren(ChildrenAsProperties = false)]
    public sealed class AddLayersDialog : DialogBase, INamingContainer
    {
        #region Public

        public string TextBoxCssClass
        {
            get
            {
                return m_textBoxCssClass;
            }
            set
            {
                m_textBoxCssClass = value;
            }
        }

        public string ComboBoxCssClass
        {
            get
            {
                return m_comboBoxCssClass;
            }
            set
            {
                m_comboBoxCssClass = value;
            }
        }

        public AddLayersDialog() : base("Talbenor.UI.Admin.Dialogs.AddLayersDialog") { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The application's debugging setting decides between the readable per-file scripts
            // and Admin.Mini.js.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                this.EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                this.EmitJavascriptFrom("AddLayersDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AddLayersDialog.js");
            }
            else
            {
                this.EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Values are copied once, at creation, so setting TextBoxCssClass, ComboBoxCssClass or
            // InstructionText after child controls exist does not reach the child.
            m_addMapLayerControl = new AddMapLayerControl
            {
                ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                ID = "AddLayers",
                TextBoxCssClass = this.m_textBoxCssClass,
                ComboBoxCssClass = this.m_comboBoxCssClass,
                InstructionText = this.InstructionText
            };

            this.Controls.Add(m_addMapLayerControl);
        }

        /// <summary>
        /// Licensing is checked by the base overload with a fixed product list and version string;
        /// the other admin dialogs pass the same pair.
        /// </summary>
        public override bool IsLicenced()
        {
            return this.IsLicenced(
                "GeognoSIS|Webmap|EXP",
                "9.0"
            );
        }

        #endregion

        #region Fields

        private AddMapLayerControl m_addMapLayerControl;
        /// <summary>
        /// Both CSS fields start as empty strings rather than null, so the child receives an empty
        /// class name when the page sets none.
        /// </summary>
        private string m_textBoxCssClass = "";
        private string m_comboBoxCssClass = "";

        #endregion
    }
}
