/*
 * Renders a three-page report form inside a dialog and supplies its client configuration.
 * CreateChildControls builds the markup: a report-type and location page, an
 * email/comments/image/checkbox page, and a waiting page. Pages two and three start with the
 * "hidden" CSS class. OnPreRender emits the scripts, but only when the control is visible and
 * licensed. GetConfig finds the map control, looks up the report configuration named by the map,
 * and joins the base dialog config, the problem list, the service URL, the texts and two flags
 * into an unbraced object-literal fragment.
 */
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Controls;
using Talbenor.Web.UI.OpenLayers;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Talbenor.Web.UI.Controls.Dialog
{
    [ToolboxData("<{0}:ReportItDialog runat=server></{0}:ReportItDialog>")]
    public class ReportItDialog : DialogBase
    {
        /// <summary>
        /// Display texts, each set only through its matching property and with no default.
        /// reportType, clickMap, currentLocation, locationOption, email, comments, human and
        /// failedToGetReports become text of child controls in CreateChildControls. serviceUrl,
        /// loadingReportTypes, locationButtonConfirm, submit, submitting, error, humanError,
        /// reportSuccess and the two location messages travel in the GetConfig fragment instead.
        /// </summary>
        private string m_reportName;
        private string m_serviceUrl;
        private string m_errorText;
        private string m_reportTypeText;
        private string m_clickMapText;
        private string m_currentLocationText;
        private string m_locationOptionText;        
        private string m_loadingReportTypesText;        
        private string m_locationButtonConfirmText;
        private string m_locationFailedErrorMessage;
        private string m_locationUncapableMessage;
        private string m_emailLabel;
        private string m_commentsLabel;
        private string m_submitText;
        private string m_failedToGetReportsErrorMessage;
        private string m_reportSuccessMessage;
        private string m_submittingText;
        private string m_humanText;
        private string m_HumanErrorText;

        public ReportItDialog() : base("Talbenor.UI.ReportItDialog")
        {
            // The default service address is relative and is sent unchanged as serviceUrl unless
            // ServiceUrl replaces it.
            m_serviceUrl = "ReportIt.asmx";
            // Location options are on by default, while ShowImageUpload keeps the bool default of
            // false unless set.
            ShowLocationOptions = true;
        }

        /// <summary>
        /// OnPreRender checks this together with Visible, so an unlicensed dialog emits none of its
        /// scripts; the product and version strings are passed to the base check as they stand.
        /// </summary>
        public override bool IsLicenced()
        {
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        public string SubmittingText
        {
            get { return m_submittingText; }
            set { m_submittingText = value; }
        }
        public string ReportSuccessMessage
        {
            get { return m_reportSuccessMessage; }
            set { m_reportSuccessMessage = value; }
        }
        public string FailedToGetReportsErrorMessage
        {
            get { return m_failedToGetReportsErrorMessage; }
            set { m_failedToGetReportsErrorMessage = value; }
        }
        public string SubmitText
        {
            get { return m_submitText; }
            set { m_submitText = value; }
        }
        public string CommentsLabel
        {
            get { return m_commentsLabel; }
            set { m_commentsLabel = value; }
        }
        public string EmailLabel
        {
            get { return m_emailLabel; }
            set { m_emailLabel = value; }
        }
        public string LocationUncapableMessage
        {
            get { return m_locationUncapableMessage; }
            set { m_locationUncapableMessage = value; }
        }
        public string LocationFailedErrorMessage
        {
            get { return m_locationFailedErrorMessage; }
            set { m_locationFailedErrorMessage = value; }
        }
        public string LocationButtonConfirmText
        {
            get { return m_locationButtonConfirmText; }
            set { m_locationButtonConfirmText = value; }
        }
        public string LoadingReportTypesText
        {
            get { return m_loadingReportTypesText; }
            set { m_loadingReportTypesText = value; }
        }
        public string LocationOptionText
        {
            get { return m_locationOptionText; }
            set { m_locationOptionText = value; }
        }
        public string CurrentLocationText
        {
            get { return m_currentLocationText; }
            set { m_currentLocationText = value; }
        }
        public string ClickMapText
        {
            get { return m_clickMapText; }
            set { m_clickMapText = value; }
        }
        public string ReportTypeText
        {
            get { return m_reportTypeText; }
            set { m_reportTypeText = value; }
        }
        public string ErrorText
        {
            get { return m_errorText; }
            set { m_errorText = value; }
        }
        public string ServiceUrl
        {
            get { return m_serviceUrl; }
            set { m_serviceUrl = value; }
        }
        /// <summary>
        /// Each flag has two effects: it decides whether CreateChildControls builds its section
        /// (the location fieldset or the image container), and it is also emitted as a lowercase
        /// boolean in the config.
        /// </summary>
        public bool ShowLocationOptions { get; set; }
        public bool ShowImageUpload { get; set; }
        public string HumanText
        {
            get { return m_humanText; }
            set { m_humanText = value; }
        }
        public string HumanErrorText
        {
            get { return m_HumanErrorText; }
            set { m_HumanErrorText = value; }
        }
        /// <summary>
        /// Read only when ShowImageUpload is true: AddImageLabel is the text of two labels, and
        /// AddImageButtonText fills the select-file button.
        /// </summary>
        public string AddImageLabel { get; set; }
        public string AddImageButtonText { get; set; }

        /// <summary>
        /// Script registration happens at pre-render, after properties from markup and code are
        /// applied, so the Visible and licence checks see their final values.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.Visible && IsLicenced())
            {
                // In debug mode the debug OpenLayers build and each dialog script are emitted as
                // separate resources, which keeps them readable in the browser.
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
                    EmitJavascriptFrom("olSingleClick", "Talbenor.Web.UI.Script.OLSingleClick.js");
                    EmitJavascriptFrom("ReportItDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ReportItDialog.js");
                    EmitJavascriptFrom("AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
                    EmitJavascriptFrom("UserMessage.js", "Talbenor.Web.UI.Controls.Resources.UserMessage.js");
                }
                else
                {
                    // Outside debug mode only two resources are emitted: the non-debug OpenLayers
                    // build and the one resource under MinimisedScripts.
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }

        /// <summary>
        /// Builds the fragment in two timed stages, a configuration lookup and then string
        /// formatting. The result has no surrounding braces and its keys are unquoted, so it is a
        /// JavaScript object-literal fragment appended after the base config, not standalone JSON.
        /// </summary>
        public override string GetConfig()
        {
            Stopwatch stopwatch = null;
            // The stopwatch stays null when tracing is off, and every later use sits behind the
            // same Trace.IsEnabled test.
            if (this.Context.Trace.IsEnabled) stopwatch = Stopwatch.StartNew();

            // The map is found by MapId anywhere in the page's control tree, and its configuration
            // supplies the ReportName that selects the report configuration.
            Map map = (Map)ReallyFindControl(this.Page.Controls, MapId);

            MapConfiguration mapConfig = map.GetMapConfiguration();

            Talbenor.Configuration.Reporting.Problems problems = ConfigurationManager.GetReportConfiguration(mapConfig.ReportName);

            if (this.Context.Trace.IsEnabled)
            {
                stopwatch.Stop();
                this.Context.Trace.Write(this.ID, string.Format("Report IT GetConfig - get config from db took {0} ms", stopwatch.ElapsedMilliseconds));
            }

            // Start resumes rather than resets, so the second trace figure counts both the lookup
            // and the formatting.
            if (this.Context.Trace.IsEnabled) stopwatch.Start();

            string problemsJson = problems.GetProblemsJSON();

            string baseConfig = base.GetConfig();

            // Texts pass through EscapeInvalidJavascriptChars before GetJsonString, but the
            // service URL and report name do not. A null icon becomes the literal null, and the
            // GetMessagesJson result is placed at {7} without a key because it carries its own
            // keys. bool.ToString gives "True"/"False", so ToLower turns a true
            // ShowLocationOptions into the JavaScript literal true.
            string config = string.Format(
                "{0},icon:{1}, serviceUrl:{2}, problems:{3}, name:{4}, loadingReportTypesText:{5}, locationButtonConfirmText:{6}, {7},submitText:{8}, submittingText:{9}, showLocationOptions:{10}, showImageUpload:{11}",
                baseConfig,
                ((problems.Icon != null)
                    ? problems.Icon.ToJSON()
                    : "null"),
                GetJsonString(m_serviceUrl),
                problemsJson,
                GetJsonString(mapConfig.ReportName),
                GetJsonString(EscapeInvalidJavascriptChars(m_loadingReportTypesText)),
                GetJsonString(EscapeInvalidJavascriptChars(m_locationButtonConfirmText)),
                GetMessagesJson(),
                GetJsonString(EscapeInvalidJavascriptChars(m_submitText)),
                GetJsonString(EscapeInvalidJavascriptChars(m_submittingText)),
                ShowLocationOptions.ToString().ToLower(),
                ShowImageUpload.ToString().ToLower()
            );

            if (this.Context.Trace.IsEnabled)
            {
                stopwatch.Stop();
                this.Context.Trace.Write(this.ID, string.Format("Report IT GetConfig - rendering config took {0} ms", stopwatch.ElapsedMilliseconds));
            }

            return config;
        }

        /// <summary>
        /// Doubled braces are string.Format escapes, so the output holds two nested objects. For
        /// example, it produces errorMessages:{ locationFailed:..., ... } followed by messages:{
        /// reportItSuccess:... }. GetConfig drops this fragment in between other keys.
        /// </summary>
        private string GetMessagesJson()
        {
            return string.Format("errorMessages:{{ locationFailed:{0}, locationUncapable :{1}, reportItErrorMessage:{2}, notABotErrorMessage:{3} }}, messages:{{ reportItSuccess:{4} }}",
                    GetJsonString(EscapeInvalidJavascriptChars(m_locationFailedErrorMessage)),
                    GetJsonString(EscapeInvalidJavascriptChars(m_locationUncapableMessage)),
                    GetJsonString(EscapeInvalidJavascriptChars(m_errorText)),
                    GetJsonString(EscapeInvalidJavascriptChars(m_HumanErrorText)),
                    GetJsonString(EscapeInvalidJavascriptChars(m_reportSuccessMessage)));
        }
        /// <summary>
        /// Builds the whole form on the server in a fixed order: page 1, then page 2, then page 3,
        /// all placed in one reportItContainer div. The IDs and CSS classes given here are the
        /// hooks for styling; pages 2 and 3 and the error areas start with the "hidden" class.
        /// </summary>
        protected override void CreateChildControls()
        {
            HtmlGenericControl reportItContainer = new HtmlGenericControl("div") { ID = "reportItContainer" };
            reportItContainer.Attributes.Add("class", "reportItContainer");

            HtmlGenericControl reportPage1 = new HtmlGenericControl("div") { ID = "reportPage1" };
            reportPage1.Attributes.Add("class", "reportPage1");

            // reportType Container
            HtmlGenericControl reportTypeContainer = new HtmlGenericControl("div") { ID = "reportTypeContainer" };
            reportTypeContainer.Attributes.Add("class", "reportTypeContainer");

            // The legend text goes through the same escaping used for script strings even though
            // it is set as InnerHtml.
            HtmlGenericControl reportTypeText = new HtmlGenericControl("legend") { ID = "reportTypeText", InnerHtml = EscapeInvalidJavascriptChars(m_reportTypeText) };
            reportTypeText.Attributes.Add("class", "reportTypeText");

            // The fieldset holds only its legend at this point; no report-type choices are created
            // on the server.
            HtmlGenericControl reportTypes = new HtmlGenericControl("fieldset") { ID = "reportTypes" };
            reportTypes.Attributes.Add("class", "reportTypes");
            reportTypes.Controls.Add(reportTypeText);
            reportTypeContainer.Controls.Add(reportTypes);
            reportPage1.Controls.Add(reportTypeContainer);

            HtmlGenericControl reportTypeErrorContainer = new HtmlGenericControl("div") { ID = "reportTypeErrorContainer" };
            // This container starts hidden and already holds the failed-to-load message as a
            // Label.
            reportTypeErrorContainer.Attributes.Add("class", "reportTypeErrorContainer hidden");

            Label failedToLoadReportTypes = new Label() { Text = EscapeInvalidJavascriptChars(m_failedToGetReportsErrorMessage) };
            reportTypeErrorContainer.Controls.Add(failedToLoadReportTypes);
            reportPage1.Controls.Add(reportTypeErrorContainer);

            HtmlGenericControl reportBottomContainer = new HtmlGenericControl("div") { ID = "reportBottomContainer" };
            reportBottomContainer.Attributes.Add("class", "reportBottomContainer");
            reportPage1.Controls.Add(reportBottomContainer);

            // When ShowLocationOptions is false, reportBottomContainer still gets the
            // confirm-button container below, but not this fieldset.
            if (ShowLocationOptions)
            {
                // locationOption Container
                HtmlGenericControl locationOptionContainer = new HtmlGenericControl("fieldset") { ID = "reportLocationOptionContainer" };
                locationOptionContainer.Attributes.Add("class", "reportLocationOptionContainer");

                HtmlGenericControl locationOptionText = new HtmlGenericControl("legend") { ID = "locationOptionText", InnerHtml = EscapeInvalidJavascriptChars(m_locationOptionText) };
                locationOptionText.Attributes.Add("class", "reportTypeText");
                locationOptionContainer.Controls.Add(locationOptionText);

                HtmlGenericControl mapClickContainer = new HtmlGenericControl("div") { ID = "mapClickContainer" };
                mapClickContainer.Attributes.Add("class", "mapClickContainer");
                // A tabIndex of 0 puts each option wrapper div into the keyboard tab order.
                mapClickContainer.Attributes.Add("tabIndex", "0");
                locationOptionContainer.Controls.Add(mapClickContainer);

                // Both radio buttons share the "locationOptions" group, so selecting one clears
                // the other; their texts are assigned without the escaping applied to the other
                // texts.
                RadioButton rdoMapClick = new RadioButton()
                {
                    ID = "rdoMapClick",
                    CssClass = "rdoMapClick",
                    Text = m_clickMapText,
                    TextAlign = TextAlign.Right,
                    GroupName = "locationOptions"
                };
                mapClickContainer.Controls.Add(rdoMapClick);

                HtmlGenericControl currentLocationContainer = new HtmlGenericControl("div") { ID = "currentLocationContainer" };
                currentLocationContainer.Attributes.Add("class", "currentLocationContainer");
                currentLocationContainer.Attributes.Add("tabIndex", "0");
                locationOptionContainer.Controls.Add(currentLocationContainer);

                RadioButton rdoCurrentLocationClick = new RadioButton()
                {
                    ID = "rdoCurrentLocationClick",
                    CssClass = "rdoCurrentLocationClick",
                    Text = m_currentLocationText,
                    TextAlign = TextAlign.Right,
                    GroupName = "locationOptions"
                };
                currentLocationContainer.Controls.Add(rdoCurrentLocationClick);
                reportBottomContainer.Controls.Add(locationOptionContainer);
            }

            // locationButtonContainer
            HtmlGenericControl locationConfirmButtonContainer = new HtmlGenericControl("div") { ID = "locationConfirmButtonContainer" };
            locationConfirmButtonContainer.Attributes.Add("class", "locationConfirmButtonContainer dialogButtonContainer");
            reportBottomContainer.Controls.Add(locationConfirmButtonContainer);

            // The button is created with no inner text; its caption is carried in the config as
            // locationButtonConfirmText.
            HtmlGenericControl locationButton = new HtmlGenericControl("button") { ID = "locationConfirmButton" };
            locationConfirmButtonContainer.Controls.Add(locationButton);

            // page 2
            HtmlGenericControl reportPage2 = new HtmlGenericControl("div") { ID = "reportPage2" };
            // Page 2 holds the email, comments, optional image and checkbox inputs, and it starts
            // hidden.
            reportPage2.Attributes.Add("class", "reportPage2 hidden");

            // email Container
            HtmlGenericControl emailContainer = new HtmlGenericControl("div") { ID = "emailContainer" };
            emailContainer.Attributes.Add("class", "emailContainer");

            TextBox emailInput = new TextBox()
            {
                ID = "emailInput",
                CssClass = "emailInput"
            };

            // AssociatedControlID makes the Label render as a label element whose for attribute
            // points at the email box.
            Label emailInputlabel = new Label() { AssociatedControlID = "emailInput", CssClass = "emailLabel", Text = EscapeInvalidJavascriptChars(m_emailLabel) };

            emailContainer.Controls.Add(emailInputlabel);
            emailContainer.Controls.Add(emailInput);
            reportPage2.Controls.Add(emailContainer);

            // comments Container
            HtmlGenericControl commentsContainer = new HtmlGenericControl("div") { ID = "commentsContainer" };
            commentsContainer.Attributes.Add("class", "commentsContainer");

            // comments Input
            TextBox commentsInput = new TextBox()
            {
                ID = "commentsInput",
                CssClass = "commentsInput",
                TextMode = TextBoxMode.MultiLine
            };

            // The multi-line mode makes the comments box render as a textarea rather than a
            // single-line input.
            Label commentsInputlabel = new Label() { ID = "commentsInputlabel", AssociatedControlID = "commentsInput", CssClass = "commentsLabel", Text = EscapeInvalidJavascriptChars(m_commentsLabel) };

            commentsContainer.Controls.Add(commentsInputlabel);
            commentsContainer.Controls.Add(commentsInput);
            reportPage2.Controls.Add(commentsContainer);

            // The image section is built only when ShowImageUpload is true; otherwise page 2 goes
            // straight from comments to the checkbox.
            if (ShowImageUpload)
            {
                // camera Container
                HtmlGenericControl cameraContainer = new HtmlGenericControl("div") { ID = "cameraContainer" };
                cameraContainer.Attributes.Add("class", "cameraContainer");

                HtmlInputFile pictureInput = new HtmlInputFile()
                {
                    ID = "pictureInput",
                };
                pictureInput.Attributes.Add("accept", "image/*");
                // The real file input accepts only image MIME types and is hidden by CSS class;
                // the labels, the read-only name box and the button are the visible parts.
                pictureInput.Attributes.Add("class", "hidden");

                Label fileLabel = new Label() { ID = "fileLabel", AssociatedControlID = "pictureInput", CssClass = "fileLabel", Text = EscapeInvalidJavascriptChars(AddImageLabel) };
                // Both labels show AddImageLabel: the first is tied to the hidden file input, the
                // second to the read-only fileName box.
                Label cameraInputlabel = new Label() { ID = "cameraInputlabel", AssociatedControlID = "fileName", CssClass = "cameraLabel", Text = EscapeInvalidJavascriptChars(AddImageLabel) };

                HtmlInputText fileName = new HtmlInputText()
                {
                    ID = "fileName"
                };
                fileName.Attributes.Add("class", "fileName");
                // The fileName box is read-only, so the user cannot type in it; it only displays a
                // value.
                fileName.Attributes.Add("readonly", "readonly");

                HtmlButton selectFileButton = new HtmlButton()
                {
                    ID = "selectFileButton",
                    InnerHtml = EscapeInvalidJavascriptChars(AddImageButtonText)
                };
                selectFileButton.Attributes.Add("class", "selectFileButton");

                HtmlGenericControl imageSpacer = new HtmlGenericControl("div") { ID = "imageSpacer" };
                imageSpacer.Attributes.Add("class", "spacer");

                cameraContainer.Controls.Add(pictureInput);
                cameraContainer.Controls.Add(fileLabel);
                cameraContainer.Controls.Add(cameraInputlabel);
                cameraContainer.Controls.Add(fileName);
                cameraContainer.Controls.Add(selectFileButton);
                cameraContainer.Controls.Add(imageSpacer);
                reportPage2.Controls.Add(cameraContainer);
            }

            // not a bot
            HtmlGenericControl notABotContainer = new HtmlGenericControl("div") { ID = "notABotContainer" };
            notABotContainer.Attributes.Add("class", "notABotContainer");
            reportPage2.Controls.Add(notABotContainer);

            // The checkbox's label text comes from HumanText, while the hidden error div below
            // stays empty here; HumanErrorText is sent in the config as notABotErrorMessage.
            HtmlInputCheckBox notABotCheckBox = new HtmlInputCheckBox()
            {
                ID = "notABotCheckBox",
            };
            notABotCheckBox.Attributes.Add("class", "notABotCheckBox");

            Label notABotLabel = new Label() { AssociatedControlID = "notABotCheckBox", CssClass = "notABotLabel", Text = EscapeInvalidJavascriptChars(m_humanText) };

            HtmlGenericControl notABotError = new HtmlGenericControl("div") { ID = "notABotError" };
            notABotError.Attributes.Add("class", "ui-state-error notABotError hidden");

            HtmlGenericControl notABotSpacer = new HtmlGenericControl("div") { ID = "notABotSpacer" };
            notABotSpacer.Attributes.Add("class", "spacer");

            notABotContainer.Controls.Add(notABotCheckBox);
            notABotContainer.Controls.Add(notABotLabel);
            notABotContainer.Controls.Add(notABotError);
            notABotContainer.Controls.Add(notABotSpacer);

            //confirmButtonContainer
            HtmlGenericControl confirmButtonContainer = new HtmlGenericControl("div") { ID = "confirmButtonContainer" };

            confirmButtonContainer.Attributes.Add("class", "confirmButtonContainer dialogButtonContainer");
            reportPage2.Controls.Add(confirmButtonContainer);

            // The submit button, like the location button, is rendered empty; its texts are sent
            // as submitText and submittingText in the config.
            HtmlGenericControl submitButton = new HtmlGenericControl("button") { ID = "submitButton" };

            HtmlGenericControl confirmButtonSpacer = new HtmlGenericControl("div") { ID = "confirmButtonSpacer" };
            confirmButtonSpacer.Attributes.Add("class", "spacer");

            confirmButtonContainer.Controls.Add(submitButton);
            confirmButtonContainer.Controls.Add(confirmButtonSpacer);

            // page 3
            HtmlGenericControl reportPage3 = new HtmlGenericControl("div") { ID = "reportPage3" };
            // Page 3 holds only an empty submitWaitingContainer and starts hidden.
            reportPage3.Attributes.Add("class", "reportPage3 hidden");

            HtmlGenericControl submitWaitingContainer = new HtmlGenericControl("div") { ID = "submitWaitingContainer" };
            submitWaitingContainer.Attributes.Add("class", "submitWaitingContainer");
            reportPage3.Controls.Add(submitWaitingContainer);

            // The page order in the container follows the order of these Add calls.
            reportItContainer.Controls.Add(reportPage1);
            reportItContainer.Controls.Add(reportPage2);
            reportItContainer.Controls.Add(reportPage3);
            this.Controls.Add(reportItContainer);
        }
    }
}
