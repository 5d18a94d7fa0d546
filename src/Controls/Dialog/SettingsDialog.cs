/*
 * Renders a settings panel as server controls, each section in its own div: a snapping checkbox, a
 * clear-bookmarks checkbox, a clear-added-layers checkbox, a cookie policy and credits link pair,
 * and an OK button. Properties set by the page supply the label texts and two show flags.
 * CreateChildControls copies these into the controls as it builds them, while GetConfig passes the
 * button, credits and cookie policy texts to the client in the dialog's config string. OnPreRender
 * emits scripts only when the dialog is visible and licensed, and adds the bookmark, layer and
 * dialog scripts only in debug mode.
 */
using Talbenor.Web.UI.Controls.Dialog.SearchByArea.Labels;
using Newtonsoft.Json;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// the settings dialog this allows the user to change their settings
    /// </summary>
    [ToolboxData("<{0}:SettingsDialog runat=server></{0}:SettingsDialog>")]
    public class SettingsDialog : DialogBase
    {
        // we show the clear my layers option as default
        private bool m_showClearUserLayers = true;

        /// <summary>
        /// Read only in CreateChildControls: false does not drop the clear-added-layers checkbox
        /// but gives its container the extra class "hidden".
        /// </summary>
        public bool ShowClearUserLayers
        {
            get
            {
                return m_showClearUserLayers;
            }
            set
            {
                m_showClearUserLayers = value;
            }
        }

        // we show the enable snapping option as default
        private bool m_showEnableSnapping = true;

        /// <summary>
        /// Likewise for snapping: false appends "hidden" to the snap container's class instead of
        /// leaving the checkbox out.
        /// </summary>
        public bool ShowEnableSnapping
        {
            get
            {
                return m_showEnableSnapping;
            }
            set
            {
                m_showEnableSnapping = value;
            }
        }
        
        private string m_enableSnappingText;
        /// <summary>
        /// The text is copied into the snap checkbox when the child controls are created, so a
        /// value set after that does not reach the checkbox.
        /// </summary>
        public string EnableSnappingText
        {
            get { return m_enableSnappingText; }
            set { m_enableSnappingText = value;  }
        }

        /// <summary>
        /// m_buttonText backs ButtonText further down, not the ClearBookmarksText property that
        /// follows it; each backing field from here on sits just before a property it does not
        /// serve.
        /// </summary>
        private string m_buttonText;
        /// <summary>
        /// Copied into the clear-bookmarks checkbox at creation and not part of GetConfig.
        /// </summary>
        public string ClearBookmarksText
        {
            get { return m_clearBookmarksText; }
            set { m_clearBookmarksText = value; }
        }

        private string m_clearBookmarksText;
        /// <summary>
        /// Copied into the clear-added-layers checkbox at creation and not part of GetConfig.
        /// </summary>
        public string ClearAddedLayersText
        {
            get { return m_clearAddedLayersText; }
            set { m_clearAddedLayersText = value; }
        }

        private string m_clearAddedLayersText;
        /// <summary>
        /// Used as the cookie policy link text and, escaped, as cookiePolicyText in GetConfig.
        /// </summary>
        public string CookiePolicyText
        {
            get { return m_cookiePolicyText; }
            set { m_cookiePolicyText = value; }
        }

        private string m_cookiePolicyText;

        /// <summary>
        /// Used as the credits link text and, escaped, as creditsText in GetConfig.
        /// </summary>
        public string CreditsText
        {
            get { return m_creditsText; }
            set { m_creditsText= value; }
        }



        private string m_creditsText;

        /// <summary>
        /// Used as the OK button's inner text and, escaped, as buttonText in GetConfig.
        /// </summary>
        public string ButtonText
        {
            get { return m_buttonText; }
            set { m_buttonText = value; }
        }

        /// <summary>
        /// Copied to the cookie policy link's NavigateUrl; the link opens in a new window.
        /// </summary>
        public string CookiePolicyUrl { get; set; }


        /// <summary>
        /// constructor
        /// </summary>
        public SettingsDialog()
            : base("Talbenor.UI.SettingsDialog")
        {

        }

        /// <summary>
        /// OnPreRender event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(System.EventArgs e)
        {
            //call base
            base.OnPreRender(e);

            //check the dialog is visible and licenced
            if (Visible && IsLicenced())
            {
                //include json2 mini
                EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");

                //check is debug is set
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    //include bookmarks script
                    EmitJavascriptFrom("Bookmark.js", "Talbenor.Web.UI.Controls.Resources.Bookmark.js");


                    //include bookmarks manager
                    EmitJavascriptFrom("BookmarkManager.js", "Talbenor.Web.UI.Controls.Resources.BookmarkManager.js");

                    //include bookmarks dialog
                    EmitJavascriptFrom("BookmarksDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.BookmarksDialog.js");

                    //the additional layers manager helper script
                    EmitJavascriptFrom("AdditionalLayersManager.js", "Talbenor.Web.UI.Controls.Resources.AdditionalLayersManager.js");

                    //include settings dialog
                    EmitJavascriptFrom("SettingsDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.SettingsDialog.js");
                }
            }
        }

        /// <summary>
        /// Appends three comma-separated name:value fields to the base config string, and each text
        /// goes through EscapeInvalidJavascriptChars before GetJsonString wraps it. The checkbox
        /// texts are left out because they are already rendered into the controls.
        /// </summary>
        public override string GetConfig()
        {
            string config = base.GetConfig();
            return $@"{config},buttonText:{GetJsonString(EscapeInvalidJavascriptChars(m_buttonText))},creditsText:{GetJsonString(EscapeInvalidJavascriptChars(m_creditsText))},cookiePolicyText:{GetJsonString(EscapeInvalidJavascriptChars(m_cookiePolicyText))}";
        }

        /// <summary>
        /// create child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            //a container for the snapping control
            HtmlGenericControl snapContainer = new HtmlGenericControl("div");
            snapContainer.ID = @"snapContainer";
            // The empty start value is always overwritten on the next line, which picks the class
            // from ShowEnableSnapping; false gives "settingsSnapContainer hidden".
            string containerClass = "";
            if (m_showEnableSnapping) containerClass = @"settingsSnapContainer"; else containerClass = @"settingsSnapContainer hidden";
            snapContainer.Attributes.Add(@"class", containerClass);

            // The container joins the dialog before its checkbox is added; the order of the
            // Controls.Add calls on the dialog sets the rendered order of the sections.
            Controls.Add(snapContainer);


            //the snap check box
            CheckBox snapCheck = new CheckBox
            {
                ID = @"snapCheck",
                CssClass = @"settingsCheckBox",
                TextAlign = TextAlign.Right,
                Text = EnableSnappingText
            };
            snapContainer.Controls.Add(snapCheck);

            //a container for the clear bookmarks control
            HtmlGenericControl bookmarkContainer = new HtmlGenericControl("div");
            bookmarkContainer.ID = @"bookmarkContainer";
            // The bookmarks section has no show flag, so its class never gets "hidden".
            bookmarkContainer.Attributes.Add(@"class", @"settingsBookmarkContainer");

            Controls.Add(bookmarkContainer);


            //the clear bookmarks checkbox
            CheckBox clearBookmarksCheck = new CheckBox
            {
                ID = @"bookmarkCheck",
                CssClass = @"settingsCheckBox",
                TextAlign = TextAlign.Right,
                Text = ClearBookmarksText
            };
            bookmarkContainer.Controls.Add(clearBookmarksCheck);

            //a container for the clear user added layers control
            if (m_showClearUserLayers) containerClass = @"settingsUserLayersContainer"; else containerClass = @"settingsUserLayersContainer hidden";
            // containerClass was reassigned on the line above from ShowClearUserLayers, so the
            // snap container's value no longer applies here.
            HtmlGenericControl userLayersContainer = new HtmlGenericControl("div");
            userLayersContainer.ID = @"userLayersContainer";
            userLayersContainer.Attributes.Add(@"class", containerClass);

            Controls.Add(userLayersContainer);

            //the clear user added layers control
            CheckBox clearUserLayersCheck = new CheckBox
            {
                ID = @"userLayersCheck",
                CssClass = @"settingsCheckBox",
                TextAlign = TextAlign.Right,
                Text = ClearAddedLayersText
            };
            userLayersContainer.Controls.Add(clearUserLayersCheck);

            //a container for the cookie policy link
            HtmlGenericControl cookiePolicyAndCreditsContainer = new HtmlGenericControl("div");
            cookiePolicyAndCreditsContainer.ID = @"cookiePolicyAndCreditsContainer";
            // One container holds both links, the cookie policy link first and the credits link
            // second.
            cookiePolicyAndCreditsContainer.Attributes.Add(@"class", @"settingsCookiePolicyContainer");

            Controls.Add(cookiePolicyAndCreditsContainer);

            //the cookie policy link
            HyperLink cookiePolicyLink = new HyperLink
            {
                ID = @"cookiePolLink",
                CssClass = @"settingsCookiePolicyLink",
                NavigateUrl = CookiePolicyUrl,
                Text = CookiePolicyText,
                Target = @"_blank"
            };
            cookiePolicyAndCreditsContainer.Controls.Add(cookiePolicyLink);

            // add the credits
            HyperLink creditLink = new HyperLink
                                        {
                                            ID = @"creditLink",
                                            CssClass = @"settingsCreditPolicyLink",
                                            NavigateUrl = @"credits.aspx",
                                            Text = CreditsText,
                                            Target = @"_blank"
                                        };

            // The credits link always points at the relative page credits.aspx and, like the
            // cookie link, opens in a new window.
            cookiePolicyAndCreditsContainer.Controls.Add(creditLink);


            //a container for the ok button
            HtmlGenericControl buttonContainer = new HtmlGenericControl("div");
            buttonContainer.ID = @"buttonContainer";
            // The container carries the shared dialogButtonContainer class as well as its own.
            buttonContainer.Attributes.Add(@"class", @"settingsButtonContainer dialogButtonContainer");

            // the ok button
            HtmlButton okButton = new HtmlButton
            {
                ID = @"okButton",
                InnerText = ButtonText
            };
            // HtmlButton has no CssClass property, so the class is added as a raw attribute.
            okButton.Attributes.Add(@"class", @"settingsOKButton");

            buttonContainer.Controls.Add(okButton);

            //a spacer
            HtmlGenericControl spacer = new HtmlGenericControl("div");
            spacer.Attributes.Add(@"class", @"spacer");
            // The spacer follows the button inside the same container.
            buttonContainer.Controls.Add(spacer);

            // Unlike the other sections, this container is added to the dialog only after its
            // children, and it is the last section rendered.
            Controls.Add(buttonContainer);

        }

        public override bool IsLicenced()
        {
            // Same fixed product and version pair as the other dialogs in this folder that
            // override the check.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

    }
}
