/*
 * Hosts a local knowledge management control inside a dialog and passes six label strings to it.
 * Each label is a plain property backed by its own private field. The values are copied onto the
 * child inside CreateChildControls, so they must be set before child creation. OnPreRender emits
 * the base script and a dialog-specific script in debug mode, and the minified admin bundle
 * otherwise. Licensing is checked against a fixed feature string and version.
 */
using System.ComponentModel;
using System.Web.UI;
using Talbenor.Web.UI.Controls.Admin.LocalKnowledge;
using Talbenor.Web.UI.Controls.Admin.Security;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:ManageLocalKnowledgeDialog runat=server></{0}:ManageLocalKnowledgeDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class ManageLocalKnowledgeDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// Backing fields for the label properties below; each one is only read when the child
        /// control is built.
        /// </summary>
        private string m_nameLabel;
        private string m_swdLabel;
        private string m_defaultNothingFoundTemplateLabel;
        private string m_defaultFullTemplateLabel;
        private string m_defaultSummaryTemplateLabel;
        private string m_geognoSIS8UrlLabel;

        public ManageLocalKnowledgeDialog() 
            : base("Talbenor.UI.Admin.Dialogs.ManageLocalKnowledgeDialog")
        {
            
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The six labels are copied by value at creation; a label set later does not reach the
            // child. The child ID is a fixed literal.
            var manageLocalKnowledgeControl = new ManageLocalKnowledgeControl
            {
                ID = "ManageLocalKnowledgeControl",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                NameLabel = NameLabel,
                SwdLabel = SwdLabel,
                DefaultNothingFoundTemplateLabel = DefaultNothingFoundTemplateLabel,
                DefaultSummaryTemplateLabel = DefaultSummaryTemplateLabel,
                DefaultFullTemplateLabel = DefaultFullTemplateLabel,
                GeognoSIS8UrlLabel = GeognoSIS8UrlLabel
            };

            Controls.Add(manageLocalKnowledgeControl);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // In debug mode two unminified scripts are emitted; otherwise only the minified bundle
            // is emitted, in place of both.
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("ManageLocalKnowledgeDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageLocalKnowledgeDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// The label properties have no defaults, so any label left unset reaches the child as
        /// null.
        /// </summary>
        public string NameLabel
        {
            get { return m_nameLabel; }
            set { m_nameLabel = value; }
        }

        public string SwdLabel
        {
            get { return m_swdLabel; }
            set { m_swdLabel = value; }
        }

        public string DefaultNothingFoundTemplateLabel
        {
            get { return m_defaultNothingFoundTemplateLabel; }
            set { m_defaultNothingFoundTemplateLabel = value; }
        }

        public string DefaultFullTemplateLabel
        {
            get { return m_defaultFullTemplateLabel; }
            set { m_defaultFullTemplateLabel = value; }
        }

        public string DefaultSummaryTemplateLabel
        {
            get { return m_defaultSummaryTemplateLabel; }
            set { m_defaultSummaryTemplateLabel = value; }
        }

        public string GeognoSIS8UrlLabel
        {
            get { return m_geognoSIS8UrlLabel; }
            set { m_geognoSIS8UrlLabel = value; }
        }

        public override bool IsLicenced()
        {
            // Uses the same "EXP" feature and "9.0" version check as the other admin dialogs.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
