/*
 * Supplies configuration for a share dialog: texts for the map-pin option, TinyURL and copy-URL,
 * the TinyURL creator, an error text, and a flag from app settings that hides social media
 * buttons. GetConfig returns an unbraced object-literal fragment appended to the base dialog
 * config. OnPreRender emits ShareDialog.js only when visible, licensed and in debug mode.
 */
using Talbenor.Configuration;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.Dialog
{
    [ToolboxData("<{0}:ShareDialog runat=server></{0}:ShareDialog>")]
    public class ShareDialog : DialogBase
    {
        private string m_includeMapPinText;
        private string m_createTinyURLText;
        private string m_copyURLText;
        private string m_buttonId;
        private string m_tinyURLCreator;
        private string m_errorText;

        public ShareDialog() : base("Talbenor.UI.ShareDialog")
        {
        }

        public override bool IsLicenced()
        {
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        public string IncludeMapPinText
        {
            get { return m_includeMapPinText; }
            set { m_includeMapPinText = value; }
        }

        public string CreateTinyURLText
        {
            get { return m_createTinyURLText; }
            set { m_createTinyURLText = value; }
        }

        public string CopyURLText
        {
            get { return m_copyURLText; }
            set { m_copyURLText = value; }
        }

        public string TinyURLCreator
        {
            get { return m_tinyURLCreator; }
            set { m_tinyURLCreator = value; }
        }

        public string ErrorText
        {
            get { return m_errorText; }
            set { m_errorText = value; }
        }

        /// <summary>
        /// Three of the texts fall back to built-in English strings when null or empty.
        /// TinyURLCreator goes through GetJsonString without the script escaping the other texts
        /// get, and ErrorText has no fallback.
        /// </summary>
        public override string GetConfig()
        {
            string baseConfig = base.GetConfig();
            // An absent or empty app setting counts as "false". Whatever value is set is
            // lowercased and inserted without quotes, so "True" becomes the literal true.
            string hideSocialMediaButtons = ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Share.HideSocialMediaButtons");

            if (String.IsNullOrEmpty(hideSocialMediaButtons))
                hideSocialMediaButtons = "false";

            return string.Format("{0},includeMapPinText:{1},createTinyURLText:{2},copyURLText:{3},tinyURLCreator:{4},errorText:{5},hideSocialMedia:{6}",
                baseConfig,

                string.IsNullOrEmpty(IncludeMapPinText)
                    ? GetJsonString("Include map pin icon")
                    : GetJsonString(Utilities.EscapeInvalidJavascriptChars(IncludeMapPinText)),

                string.IsNullOrEmpty(CreateTinyURLText)
                    ? GetJsonString("Create TinyURL")
                    : GetJsonString(Utilities.EscapeInvalidJavascriptChars(CreateTinyURLText)),

                string.IsNullOrEmpty(CopyURLText)
                    ? GetJsonString("Copy url from box below:")
                    : GetJsonString(Utilities.EscapeInvalidJavascriptChars(CopyURLText)),

                GetJsonString(TinyURLCreator),

                GetJsonString(Utilities.EscapeInvalidJavascriptChars(ErrorText)),

                hideSocialMediaButtons.ToLower()
            );
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.Visible && IsLicenced())
            {
                // No other script is emitted here, so outside debug mode this control adds nothing
                // at pre-render beyond the base behaviour.
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("ShareDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ShareDialog.js");
                }
            }
        }
    }
}
