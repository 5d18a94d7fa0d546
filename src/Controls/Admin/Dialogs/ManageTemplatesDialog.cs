/*
 * Hosts a template management control in a dialog and adds open and close event names to the
 * client configuration. GetConfig fills any missing event name with one derived from ClientID and
 * writes it back into the field. Because of that write-back, whether the child control receives
 * the derived names or the unset values depends on whether GetConfig runs before
 * CreateChildControls. Skin and theme URLs are passed straight through to the child.
 */
using System.ComponentModel;
using System.Web.UI;

using Talbenor.Web.UI.Controls.Admin.Templates;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    [ToolboxData("<{0}:ManageTemplatesDialog runat=server></{0}:ManageTemplatesDialog>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class ManageTemplatesDialog : DialogBase, INamingContainer
    {
        /// <summary>
        /// These fields are set through the properties or lazily by GetConfig, which stores the
        /// derived defaults here.
        /// </summary>
        private string m_openEventName;
        private string m_closeEventName;
        private string m_skinUrl;
        private string m_themeUrl;

        public string SkinUrl
        {
            get { return m_skinUrl; }
            set { m_skinUrl = value; }
        }

        public string ThemeUrl
        {
            get { return m_themeUrl; }
            set { m_themeUrl = value; }
        }


        public string OpenEventName
        {
            get { return m_openEventName; }
            set { m_openEventName = value; }
        }

        public string CloseEventName
        {
            get { return m_closeEventName; }
            set { m_closeEventName = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary> 
        public ManageTemplatesDialog()
            : base("Talbenor.UI.Admin.Dialogs.ManageTemplatesDialog")
        {

        }

        /// <summary>
        /// Extends the base configuration string with the two event names. Each name is passed
        /// through GetJsonString, so the text it appends depends on that method's encoding.
        /// </summary>
        public override string GetConfig()
        {
            // A null or empty name is replaced by ClientID plus a suffix; for example, ClientID
            // "main_Templates" gives "main_Templates_open" and "main_Templates_close".
            if (string.IsNullOrEmpty(m_openEventName))
            {
                m_openEventName = ClientID + "_open";
            }

            if (string.IsNullOrEmpty(m_closeEventName))
            {
                m_closeEventName = ClientID + "_close";
            }

            // The base config comes first, followed by the literal ", openEventName: " and ",
            // closeEventName:" segments, so the base string must end where another entry can
            // follow.
            return string.Format("{0}, openEventName: {1}, closeEventName:{2}", base.GetConfig(),
                GetJsonString(m_openEventName),
                GetJsonString(m_closeEventName));

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The child reads the public properties, so it only sees the defaulted event names if
            // GetConfig has already filled the fields.
            var manageTemplatesControl = new ManageTemplatesControl
            {
                ID = "ManageTemplates",
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                OpenEventName = OpenEventName,
                CloseEventName = CloseEventName,
                SkinUrl = SkinUrl,
                ThemeUrl = ThemeUrl
                
            };
            
            Controls.Add(manageTemplatesControl);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // Debug mode emits the base script and the templates script; otherwise only the
            // minified admin bundle is emitted.
            if (System.Web.HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
                EmitJavascriptFrom("ManageTemplatesDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.ManageTemplatesDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

    }
}
