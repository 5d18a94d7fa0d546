/*
 * Shows the manage-layers control in a dialog together with a button for saving the layer order
 * and an empty div for the waiting state of that save. GetConfig passes the button's ID, the
 * waiting container's ID and the localised waiting, saved and error messages to the client class,
 * so the IDs it writes must match the ones CreateChildControls assigns. In debug mode the base,
 * dialog and user-message scripts are emitted separately; otherwise the minimised admin bundle is
 * emitted.
 */
namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web;

    using Talbenor.Web.UI.Controls.Dialog;
    using Talbenor.Web.UI.Controls.Button;

    /// <summary>
    /// Dialog control that wraps a {@link Talbenor.Web.UI.Controls.ManageLayersControl ManageLayersControl}.
    /// </summary>
    [ToolboxData("<{0}:ManageLayersDialog runat=server></{0}:ManageLayersDialog>")]
    [ToolboxItem(true), PersistChildren(false), ParseChildren(ChildrenAsProperties = false)]
    public sealed class ManageLayersDialog : DialogBase, INamingContainer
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

        public ManageLayersDialog() : base("Talbenor.UI.Admin.Dialogs.ManageLayersDialog") { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (HttpContext.Current.IsDebuggingEnabled)
            {
                this.EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                this.EmitJavascriptFrom("ManageLayersDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageLayersDialog.js");
                // UserMessage.js is emitted here in addition to the dialog scripts; in release
                // mode it is not listed separately.
                this.EmitJavascriptFrom("UserMessage.js", "Talbenor.Web.UI.Controls.Resources.UserMessage.js");
            }
            else
            {
                this.EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// Returns the client side javascript constructor arguments.
        /// </summary>
        /// <returns>
        /// The correctly formatted arguments.
        /// </returns>
        public override string GetConfig()
        {
            // Appends JavaScript object members to the base config; each text is escaped and then
            // wrapped in single quotes. The resource fallbacks are key-like strings, so a missing
            // resource yields, for example, 'LayerOrder_Saved'. The button ID comes from
            // m_saveOrderButtonId, and 'waitingContainer' is a literal that has to equal
            // savingContainer.ID.
            return String.Format(
                "{0}, saveOrderButton:'{1}', waitingText:'{2}', waitingContainerId:'waitingContainer', layersOrderSaved:'{3}',layersOrderError:'{4}'",
                base.GetConfig(),
                m_saveOrderButtonId,
                EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_Dialog_LayerOrder_Waiting", "LayerOrder_Waiting")),
                EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_Dialog_LayerOrder_Saved", "LayerOrder_Saved")),
                EscapeInvalidJavascriptChars(GetTextFromResources("", "LayersAdmin_Dialog_LayerOrder_SavingError", "LayerOrder_SavingError"))
            );
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Created after the base children, so it comes after them in Controls, followed by the
            // save button and then the waiting div.
            m_manageLayersControl = new ManageLayersControl
            {
                ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                ID = "ManageLayers",
                TextBoxCssClass = this.m_textBoxCssClass,
                ComboBoxCssClass = this.m_comboBoxCssClass,
                InstructionText = this.InstructionText,
            };

            this.Controls.Add(m_manageLayersControl);

            Button saveOrderButton = new Button();
            // Shares m_saveOrderButtonId with GetConfig, so changing that value changes both the
            // button and the client config together.
            saveOrderButton.ID = m_saveOrderButtonId;
            // The fallback text is the resource key itself, which then appears on the button when
            // the resource is missing.
            saveOrderButton.LabelText = GetTextFromResources("","LayersAdmin_Dialog_LayerOrder_SaveOrderButton_Text", "LayersAdmin_Dialog_LayerOrder_SaveOrderButton_Text");
            this.Controls.Add(saveOrderButton);


            // Empty div with class submitWaitingContainer; its ID is the one named as
            // waitingContainerId in GetConfig.
            HtmlGenericControl savingContainer = new HtmlGenericControl("div");
            savingContainer.ID = "waitingContainer";
            savingContainer.Attributes.Add("class", "submitWaitingContainer");
            this.Controls.Add(savingContainer);
        }

        public override bool IsLicenced()
        {
            return this.IsLicenced(
                "GeognoSIS|Webmap|EXP",
                "9.0"
            );
        }

        #endregion


        #region Fields

        private ManageLayersControl m_manageLayersControl;
        private string m_textBoxCssClass = "";
        private string m_comboBoxCssClass = "";
        /// <summary>
        /// Fixed button ID used both for the server control and in the client config.
        /// </summary>
        private string m_saveOrderButtonId = "saveLayersOrderButton";

        #endregion
    }
}
