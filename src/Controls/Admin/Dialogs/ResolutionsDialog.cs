/*
 * Puts the resolutions control inside a dialog, passing on the dialog's script placeholder and
 * instruction text. Depending on whether debugging is enabled, it emits either the base and
 * resolutions dialog scripts or the minimised admin bundle.
 */
namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;

    using Talbenor.Web.UI.Controls.Dialog;

    /// <summary>
    /// Dialog control showing the prefab resolutions control.
    /// </summary>
    /// <remarks>
    /// This control wraps a ResolutionsControl.
    /// </remarks>
    [ToolboxData("<{0}:ResolutionsDialog runat=server></{0}:ResolutionsDialog>")]
    [ToolboxItem(true), PersistChildren(false), ParseChildren(ChildrenAsProperties = false)]
    public sealed class ResolutionsDialog : DialogBase, INamingContainer
    {
        #region Public

        /// <summary>
        /// Constructor for the {@link Talbenor.Web.UI.Controls.Admin.Dialogs.ResolutionsDialog ResolutionsDialog} control.
        /// </summary>
        public ResolutionsDialog() : base("Talbenor.UI.Admin.Dialogs.ResolutionsDialog") { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // With debugging on, AdminDialogBase.js is emitted before ResolutionsDialog.js;
            // otherwise only Admin.Mini.js is emitted.
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                this.EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                this.EmitJavascriptFrom("ResolutionsDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ResolutionsDialog.js");
            }
            else
            {
                this.EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <inheritdoc />
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // InstructionText is read when this runs, so it needs to be set before child controls
            // are created; unlike the layer dialogs, no CSS classes are passed.
            m_resolutionsControl = new ResolutionsControl
            {
                ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                ID = "Resolutions",
                InstructionText = this.InstructionText
            };

            this.Controls.Add(m_resolutionsControl);
        }

        public override bool IsLicenced()
        {
            // Same product list and version string as the other admin dialogs.
            return this.IsLicenced(
                "GeognoSIS|Webmap|EXP",
                "9.0"
            );
        }

        #endregion

        #region Fields

        private ResolutionsControl m_resolutionsControl;

        #endregion
    }
}
