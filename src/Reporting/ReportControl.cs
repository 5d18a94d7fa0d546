using System;
using System.ComponentModel;
using System.Web.UI;
using System.Resources;
using Talbenor.Util;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.OpenLayers;
using System.Web.UI.WebControls;
using System.Text;
using Talbenor.Configuration;
using Talbenor.Configuration.Reporting;
using Talbenor.Configuration.Security;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;

namespace Talbenor.Web.UI.Reporting
{
    /// <summary>
    /// The Report Control
    /// </summary>
    [
    ToolboxData("<{0}:ReportControl runat=server></{0}:ReportControl>"),
    ToolboxItem(true)
    ]
    public class ReportControl : CompositeControlBase, INamingContainer
    {
        #region Fields
        private string m_configurationSectionMessage;
        private string m_invalidProblemTypeSelection;
        private string m_SuccesssMessage;
        private string m_ErrorText;
        private string m_NoDescriptionText;
        private string m_InvalidEmail;
        private string m_InvalidLocation;

        private string m_finalThankYouText;
        
        private string m_reportSendingImage;
        private int? m_reportSendingImageWidth;
        private int? m_reportSendingImageHeight;

        //CSS stuff

        private string m_wizardPageCssClass;
        private string m_wizardStepContainerCssClass;
        private string m_wizardStepTextCssClass;
        private string m_wizardStep1Text;
        private string m_wizardStep2Text;
        private string m_wizardStep3Text;
        private string m_wizardStep4Text;

        private string m_problemTypeComboCssClass;
        private string m_problemTypeInitialText;
        private string m_descriptionTextAreaCssClass;
        private string m_emailTextBoxCssClass;
        private string m_buttonContainerCssClass;
        private string m_nextText;
        private string m_cancelText;
        private string m_finishText;
        private string m_nextButtonCssClass;
        private string m_cancelButtonCssClass;

        private string m_reportSendingPanelCssClass;

        private bool m_debugCallback;
        CallBack m_reportSubmitCallback;

        private Problems m_currentProblems; 
        
        private string m_emailProblemTypeText;
        private string m_emailProblemDescriptionText;
        private string m_emailReportedByText;
        private string m_emailLocationText;
        private string m_emailLinkText;
        #endregion
        #region Constructor
        public ReportControl()
        {
            m_configurationSectionMessage = "Configuration Error Please check the Report Section";           
        }
        #endregion
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// Sets the associated map id.
        /// </summary>
        /// <value>The map ID.</value>
        public string AssociatedMapID { get; set; }
        /// <summary>
        /// Gets or sets the name of the user control. By default this is named default,
        /// to allow for more specialised Report controls, ensure your report definition configuration is uniquely named.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the invalid problem type.
        /// </summary>
        /// <value>The invalid problem type.</value>
        public string InvalidProblemType
        {
            get { return m_invalidProblemTypeSelection; }
            set { m_invalidProblemTypeSelection = value; }
        }
        /// <summary>
        /// Gets or sets the successs message.
        /// </summary>
        /// <value>The successs message.</value>
        public string SuccesssMessage
        {
            get { return m_SuccesssMessage; }
            set { m_SuccesssMessage = value; }
        }
        /// <summary>
        /// Gets or sets the error text.
        /// </summary>
        /// <value>The error text.</value>
        public string ErrorText
        {
            get { return m_ErrorText; }
            set { m_ErrorText = value; }
        }
        /// <summary>
        /// Gets or sets the no description text.
        /// </summary>
        /// <value>The no description text.</value>
        public string NoDescriptionText
        {
            get { return m_NoDescriptionText; }
            set { m_NoDescriptionText = value; }
        }
        /// <summary>
        /// Gets or sets the invalid email.
        /// </summary>
        /// <value>The invalid email.</value>
        public string InvalidEmail
        {
            get { return m_InvalidEmail; }
            set { m_InvalidEmail = value; }
        }
        /// <summary>
        /// Gets or sets the invalid location.
        /// </summary>
        /// <value>The invalid location.</value>
        public string InvalidLocation
        {
            get { return m_InvalidLocation; }
            set { m_InvalidLocation = value; }
        }
        /// <summary>
        /// Gets or sets the final thank you text.
        /// </summary>
        /// <value>The final thank you text.</value>
        public string FinalThankYouText
        {
            get { return m_finalThankYouText; }
            set { m_finalThankYouText = value; }
        }
        /// <summary>
        /// Gets or sets the report sending image. By default this is NOT defined and so no image is displayed.
        /// </summary>
        /// <value>The report sending image.</value>
        public string ReportSendingImage
        {
            get { return m_reportSendingImage ?? ""; }
            set { m_reportSendingImage = value; }
        }
        /// <summary>
        /// Gets or sets the report sending text.
        /// </summary>
        /// <value>The report sending text.</value>
        public string ReportSendingText { get; set; }
        /// <summary>
        /// Gets or sets the width of the report sending image.
        /// </summary>
        /// <value>The width of the report sending image.</value>        
        public int? ReportSendingImageWidth
        {
            get { return m_reportSendingImageWidth??16;}
            set { m_reportSendingImageWidth = value; }
        }
        /// <summary>
        /// Gets or sets the height of the report sending image.
        /// </summary>
        /// <value>The height of the report sending image.</value>
        public int? ReportSendingImageHeight
        {
            get { return m_reportSendingImageHeight ?? 16; }
            set { m_reportSendingImageHeight = value; }
        }
        /// <summary>
        /// Gets or sets the callback prefix.
        /// </summary>
        /// <value>The callback prefix.</value>
        public string CallbackPrefix { get; set; }
        /// <summary>
        /// Gets or sets the callback container CSS class.
        /// </summary>
        /// <value>The callback container CSS class.</value>
        public string CallbackContainerCssClass { get; set; }
        ///////CSS RELATED PROPERTIES
        /// <summary>
        /// Gets or sets the wizard page CSS class.
        /// </summary>
        /// <value>The wizard page CSS class.setting this to an empty string will mean the wizard is always visible.</value>
        public string WizardPageCssClass
        {
            get { return m_wizardPageCssClass; }
            set { m_wizardPageCssClass = value; }

        }
        /// <summary>
        /// Gets or sets the wizard step container CSS class.
        /// </summary>
        /// <value>The wizard step container CSS class.</value>
        public string WizardStepContainerCssClass
        {
            get { return m_wizardStepContainerCssClass; }
            set { m_wizardStepContainerCssClass = value; }
        }
        /// <summary>
        /// Gets or sets the wizard step text CSS class.
        /// </summary>
        /// <value>The wizard step text CSS class.</value>
        public string WizardStepTextCssClass
        {
            get { return m_wizardStepTextCssClass; }
            set { m_wizardStepTextCssClass = value; }
        }
        /// <summary>
        /// Gets or sets the wizard step1 text.
        /// </summary>
        /// <value>The wizard step1 text.</value>
        public string WizardStep1Text
        {
            get { return m_wizardStep1Text;}
            set { m_wizardStep1Text = value; }

        }
        /// <summary>
        /// Gets or sets the wizard step2 text.
        /// </summary>
        /// <value>The wizard step2 text.</value>
        public string WizardStep2Text
        {
            get { return m_wizardStep2Text; }
            set { m_wizardStep2Text = value; }
        }
        /// <summary>
        /// Gets or sets the wizard step3 text.
        /// </summary>
        /// <value>The wizard step3 text.</value>
        public string WizardStep3Text
        {
            get { return m_wizardStep3Text; }
            set { m_wizardStep3Text = value; }
        }
        /// <summary>
        /// Gets or sets the wizard step4 text.
        /// </summary>
        /// <value>The wizard step4 text.</value>
        public string WizardStep4Text
        {
            get { return m_wizardStep4Text; }
            set { m_wizardStep4Text = value; }
        }
        /// <summary>
        /// Gets or sets the problem type combo CSS class.
        /// </summary>
        /// <value>The problem type combo CSS class.</value>
        public string ProblemTypeComboCssClass
        {
            get { return m_problemTypeComboCssClass; }
            set { m_problemTypeComboCssClass = value; }
        }
        /// <summary>
        /// Gets or sets the problem type initial text.
        /// </summary>
        /// <value>The problem type initial text.</value>
        public string ProblemTypeInitialText
        {
            get { return m_problemTypeInitialText; }
            set { m_problemTypeInitialText = value; }
        }
        /// <summary>
        /// Gets or sets the description text area CSS class.
        /// </summary>
        /// <value>The description text area CSS class.</value>
        public string DescriptionTextAreaCssClass
        {
            get { return m_descriptionTextAreaCssClass; }
            set { m_descriptionTextAreaCssClass = value; }
        }
        /// <summary>
        /// Gets or sets the email text box CSS class.
        /// </summary>
        /// <value>The email text box CSS class.</value>
        public string EmailTextBoxCssClass
        {
            get { return m_emailTextBoxCssClass; }
            set { m_emailTextBoxCssClass = value; }
        }
        /// <summary>
        /// Gets or sets the button container CSS class.
        /// </summary>
        /// <value>The button container CSS class.</value>
        public string ButtonContainerCssClass
        {
            get { return m_buttonContainerCssClass; }
            set { m_buttonContainerCssClass = value; }
        }
        /// <summary>
        /// Gets or sets the next text.
        /// </summary>
        /// <value>The next text.</value>
        public string NextText
        {
            get { return m_nextText; }
            set { m_nextText = value; }
        }
        /// <summary>
        /// Gets or sets the cancel text.
        /// </summary>
        /// <value>The cancel text.</value>
        public string CancelText
        {
            get { return m_cancelText; }
            set { m_cancelText = value; }
        }
        /// <summary>
        /// Gets or sets the finish text.
        /// </summary>
        /// <value>The finish text.</value>
        public string FinishText
        {
            get { return m_finishText; }
            set { m_finishText = value; }
        }
        /// <summary>
        /// Gets or sets the next button CSS class.
        /// </summary>
        /// <value>The next button CSS class.</value>
        public string NextButtonCssClass
        {
            get { return m_nextButtonCssClass ; }
            set { m_nextButtonCssClass = value; }
        }
        /// <summary>
        /// Gets or sets the cancel button CSS class.
        /// </summary>
        /// <value>The cancel button CSS class.</value>
        public string CancelButtonCssClass
        {
            get { return m_cancelButtonCssClass; }
            set { m_cancelButtonCssClass = value; }
        }

        public string ReportSendingPanelCssClass
        {
            get { return m_reportSendingPanelCssClass; }
            set { m_reportSendingPanelCssClass = value; }
        }

        /// <summary>
        /// To help with debugging asp callbacks if problems occur.
        /// </summary>
        public bool DebugCallback
        {
            get { return m_debugCallback; }
            set { m_debugCallback = value; }
        }
        protected override void Render( HtmlTextWriter writer)
        {
            // The outer div carries the server ID, so client script that looks the control up by
            // ID finds this wrapper and its wizard pages inside it.
            writer.Write(String.Format("<div id=\"{0}\" class=\"{1}\">", ID, CssClass));
            RenderChildren(writer);
            writer.Write("</div>");

            // The script is emitted only when the child controls were built under the same check,
            // because it reads m_reportSubmitCallback, which CreateChildControls creates.
            if (Visible && IsLicenced())
            {
                // Messages are placed inside single-quoted JavaScript literals as given. The map
                // ID and callback client ID go in bare, as references to objects of those names on
                // the page.
                string js = String.Format(@"var {0} = new TalbenorReporting( {{errorMessages: {{ invalidProblemTypeSelection:'{1}', noDescription:'{2}', invalidEmailAddress: '{3}',  invalidLocation: '{4}' }}, prefix:'{5}', id:'{0}', wizardPageCssClass:'{6}', map:'{7}', callback:{8}, icon: {9},layerName:'{10}' }} );",                                    
                                    ID,m_invalidProblemTypeSelection,
                                    m_NoDescriptionText,
                                    m_InvalidEmail,
                                    m_InvalidLocation,
                                    ClientID,
                                    String.IsNullOrEmpty(WizardPageCssClass) ? "null" : WizardPageCssClass,
                                    AssociatedMapID,
                                    m_reportSubmitCallback.ClientID,
                                    this.CurrentProblems.Icon.ToJSON(),//this is the dynamic part, the icon depends on the current problem config
                                    EscapeInvalidJavascriptChars(this.CurrentProblems.LayerName));

                // When RenderJavascript returns false, the script is written inline so the
                // instance is still created.
                if (!RenderJavascript("reportingcontrol", "<script type=\"text/javascript\">" + js + "</script>"))
                {
                    writer.Write( "<script type=\"text/javascript\">");
                    writer.Write(js);
                    writer.Write("</script>");
                }
            }
        }
        /// <summary>
        /// Determines whether [control is licenced].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [control is licenced] the control is licenced; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|Add|RPT", "9.0");
        }
        protected override void OnPreRender(EventArgs e)
        {
            if (Visible && IsLicenced())
            {
                // OpenLayers is registered before Report.js because the reporting script is
                // emitted after it and runs on top of it.
                EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                EmitJavascriptFrom("Report", "Talbenor.Web.UI.Reporting.Resources.Report.js");
            }

          base.OnPreRender(e);
        }
        
        protected override void CreateChildControls()
        {
            if (Visible && IsLicenced())
            {
                // Page 1 holds the problem type, description and e-mail steps. Its class comes
                // from WizardPageCssClass, which the client script also receives to switch pages.
                HtmlGenericControl wizardPage1 = new HtmlGenericControl("div");
                wizardPage1.ID = "WizardPage1";
                this.Controls.Add(wizardPage1);
                wizardPage1.Attributes.Add("class", WizardPageCssClass);

                #region Page1
                HtmlGenericControl step1Div= new HtmlGenericControl("div");
                step1Div.ID = "Step1Container";
                wizardPage1.Controls.Add(step1Div);
                step1Div.Attributes.Add("class",WizardStepContainerCssClass);

                HtmlGenericControl step1SpanText = new HtmlGenericControl("span");
                step1SpanText.ID = "step1Text";
                step1Div.Controls.Add(step1SpanText);
                step1SpanText.Attributes.Add("class", WizardStepTextCssClass);

                step1SpanText.InnerHtml = WizardStep1Text;   



                // The list is filled before it is added to its container. Items come from the
                // report configuration, and the first item holds the value -1 as a placeholder.
                DropDownList cbProblemTypes= new DropDownList
                                             {
                                                 ID="ProblemDropDownList"                                                 
                                             };
                if (!String.IsNullOrEmpty(m_problemTypeComboCssClass))
                    cbProblemTypes.CssClass = m_problemTypeComboCssClass;

                GetProblems(cbProblemTypes);
                step1Div.Controls.Add(cbProblemTypes);

                HtmlGenericControl form2Div= new HtmlGenericControl("div");
                form2Div.ID = "Step2Container";
                wizardPage1.Controls.Add(form2Div);
                form2Div.Attributes.Add("class", WizardStepContainerCssClass);


                HtmlGenericControl step2SpanText= new HtmlGenericControl("span");
                step2SpanText.ID = "step2Text";
                form2Div.Controls.Add(step2SpanText);
                step2SpanText.Attributes.Add("class", WizardStepTextCssClass);

                step2SpanText.InnerHtml = WizardStep2Text;   

                TextBox tbDescription = new TextBox();
                tbDescription.TextMode = TextBoxMode.MultiLine;
                tbDescription.ID = "ProblemDescriptionText";
                tbDescription.CssClass = m_descriptionTextAreaCssClass;
                form2Div.Controls.Add(tbDescription);

                //Form Part 3 - Email Address
                HtmlGenericControl step3Div=new   HtmlGenericControl("div");
                step3Div.ID = "Step3Container";
                wizardPage1.Controls.Add(step3Div);
                step3Div.Attributes.Add("class", WizardStepContainerCssClass);

                HtmlGenericControl step3SpanText= new HtmlGenericControl("span");
                step3SpanText.ID = "step3Text";
                step3Div.Controls.Add(step3SpanText);
                step3SpanText.Attributes.Add("class", WizardStepTextCssClass);

                step3SpanText.InnerHtml = WizardStep3Text;



                TextBox emailTb = new TextBox();
                emailTb.ID = "EmailTextBox";
                emailTb.CssClass = m_emailTextBoxCssClass;
                step3Div.Controls.Add(emailTb);

                //Form Part 4 - Button container and buttons for first part

                HtmlGenericControl buttonContainer = new HtmlGenericControl("div");
                buttonContainer.ID = "page1buttonsContainer";
                wizardPage1.Controls.Add(buttonContainer);
                buttonContainer.Attributes.Add("class", ButtonContainerCssClass);

                HtmlGenericControl butNext = new HtmlGenericControl("button");
                butNext.ID = "page1Nextbutton";
                butNext.Attributes.Add("class", NextButtonCssClass);
                butNext.InnerHtml = NextText;
                buttonContainer.Controls.Add(butNext);

                buttonContainer.Controls.Add(new Literal { Text = "<div class=\"spacer\"></div>" });

                #endregion
                #region Page 2
                HtmlGenericControl wizardPage2 = new HtmlGenericControl("div");
                wizardPage2.ID = "WizardPage2";
                this.Controls.Add(wizardPage2);
                // Page 2 starts with the hidden class, so only page 1 shows until the client moves
                // to the map step.
                wizardPage2.Attributes.Add("class", "hidden");

                HtmlGenericControl locationStepContainer = new HtmlGenericControl("div");
                locationStepContainer.ID = "Step4Container";
                wizardPage2.Controls.Add(locationStepContainer);
                locationStepContainer.Attributes.Add("class", WizardStepContainerCssClass);

                HtmlGenericControl step4SpanText = new HtmlGenericControl("span");
                step4SpanText.ID = "Step4Text";
                locationStepContainer.Controls.Add(step4SpanText);
                step4SpanText.Attributes.Add("class", WizardStepTextCssClass);

                step4SpanText.InnerHtml = WizardStep4Text;   

                // The map is searched for across the whole page by AssociatedMapID. If it is not
                // found, no click control is added and no location can be picked.
                Talbenor.Web.UI.OpenLayers.Map mapObj = ReallyFindControl(Page.Controls, AssociatedMapID) as Talbenor.Web.UI.OpenLayers.Map;
                if (mapObj != null)
                {
                    OLSingleClick oll = new OLSingleClick { ID = String.Format("{0}_singleClick", ID)};
                    oll.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
                    // The click handler is bound on the client to the object named by this
                    // control's ID, which the Render script assigns to window.
                    oll.OnClientClick = String.Format("Talbenor.Util.createDelegate(window['{0}'], window['{0}'].mapClicked)", ID);
                    oll.Options = "stopSingle:true";
                    mapObj.OLControls.Add(oll);
                }
                //Form Part 4 - Button container and buttons for last
                HtmlGenericControl buttonContainer2 = new HtmlGenericControl("div");
                buttonContainer2.ID = "page2buttonsContainer";
                wizardPage2.Controls.Add(buttonContainer2);
                buttonContainer2.Attributes.Add("class", ButtonContainerCssClass);

                HtmlGenericControl cancelButton = new HtmlGenericControl("button");
                cancelButton.ID="page2CancelButton";
                cancelButton.Attributes.Add("class", CancelButtonCssClass);
                cancelButton.InnerHtml = CancelText;
                buttonContainer2.Controls.Add(cancelButton);

                HtmlGenericControl finishButton = new HtmlGenericControl("button");
                finishButton.ID="page2FinishButton";
                finishButton.Attributes.Add("class",NextButtonCssClass);
                finishButton.InnerHtml = FinishText;
                buttonContainer2.Controls.Add(finishButton);

                buttonContainer2.Controls.Add(new Literal { Text = "<div class=\"spacer\"></div>" });
                #region callback
                HtmlGenericControl callbackContainer = new HtmlGenericControl("div");
                if (!String.IsNullOrEmpty(CallbackContainerCssClass))
                    callbackContainer.Attributes.Add("class", CallbackContainerCssClass);
                wizardPage2.Controls.Add(callbackContainer);

                // -Handle the report submit callback
                m_reportSubmitCallback = new CallBack
                {                   
                    ID = "ReportCallback"
                };
                // The prefix is set only when one is configured, so otherwise the CallBack keeps
                // its own default.
                if (!String.IsNullOrEmpty(CallbackPrefix)) m_reportSubmitCallback.CallbackPrefix = CallbackPrefix; 
                m_reportSubmitCallback.Debug = this.DebugCallback; 
                // The loading template escapes the forward slashes with backslashes. Image width
                // and height fall back to 16 through their getters, so .Value never meets null.
                m_reportSubmitCallback.LoadingPanelClientTemplate = new ClientTemplate
                {
                    Text = String.Format(
                                        "<div id=\"ReportSendingDiv\" class=\"{0}\">{1}&nbsp;<img class=\"spinner\" height=\"{2}\" alt=\"{1}\" src=\"{3}\" width=\"{4}\" \\/><\\/div>",
                                        ReportSendingPanelCssClass,ReportSendingText,ReportSendingImageHeight.Value,ReportSendingImage,ReportSendingImageWidth.Value)
                };
                callbackContainer.Controls.Add(m_reportSubmitCallback);
                
                // The handler is attached after the CallBack joins the control tree, during child
                // creation, so it exists before the callback request raises its event.
                m_reportSubmitCallback.Callback += new CallBack.CallbackEventHandler(ReportSubmitCallback_CallBack);
                #endregion
                #endregion
            }
        }

        private Problems GetConfiguration()
        {
            // With no Name set, the configuration named default is used.
            return ConfigurationManager.GetReportConfiguration(String.IsNullOrEmpty(Name) ? "default" : Name);

        }

        private void GetProblems(DropDownList cbProblemTypes)
        {
            if (CurrentProblems == null)
                CurrentProblems = GetConfiguration();
            
            // A missing or empty problem list leaves the drop-down with no items and only changes
            // the configuration message.
            if (CurrentProblems != null && CurrentProblems.Count > 0)
            {
                ListItem defaultItem= new ListItem(m_problemTypeInitialText, "-1");
                cbProblemTypes.Items.Add(defaultItem);
                foreach (Problem problem in CurrentProblems)
                {                    
                    ListItem li = new ListItem(problem.ProblemType, problem.ID.ToString());
                    cbProblemTypes.Items.Add(li);
                }
            }
            else m_configurationSectionMessage = "Please check for Problem element under report section of config file";
        }

        /// <summary>
        /// The value is also stored in session state under currentProblems, so that callback
        /// requests can reach the problem list.
        /// </summary>
        public Problems CurrentProblems
        {
            get
            {
                if (m_currentProblems == null)
                {
                    m_currentProblems = (Problems)Page.Session["currentProblems"];
                }
                return m_currentProblems;
            }
            set
            {
                m_currentProblems = value;
                Page.Session["currentProblems"] = value;
            }
        }
        /// <summary>
        /// Gets or sets the email problem type text.
        /// </summary>
        /// <value>The email problem type text.</value>
        public string EmailProblemTypeText
        {
            get { return m_emailProblemTypeText; }
            set { m_emailProblemTypeText = value; }
        }
        /// <summary>
        /// Gets or sets the email problem description text.
        /// </summary>
        /// <value>The email problem description text.</value>
        public string EmailProblemDescriptionText
        {
            get { return m_emailProblemDescriptionText; }
            set { m_emailProblemDescriptionText = value; }
        }
        /// <summary>
        /// Gets or sets the email reported by text.
        /// </summary>
        /// <value>The email reported by text.</value>
        public string EmailReportedByText
        {
            get { return m_emailReportedByText; }
            set { m_emailReportedByText = value; }
        }
        /// <summary>
        /// Gets or sets the email location text.
        /// </summary>
        /// <value>The email location text.</value>
        public string EmailLocationText
        {
            get { return m_emailLocationText; }
            set { m_emailLocationText = value; }
        }
        /// <summary>
        /// Gets or sets the email link text.
        /// </summary>
        /// <value>The email link text.</value>
        public string EmailLinkText
        {
            get { return m_emailLinkText; }
            set { m_emailLinkText = value; }
        }
        
        /// <summary>
        /// Handles the CallBack callback of the ReportSubmitCallback.  Generates a report in the database and/or sends a report as an email.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ComponentArt.Web.UI.CallBackEventArgs"/> instance containing the event data.</param>
        protected void ReportSubmitCallback_CallBack(object sender, CallBackEventArgs e)
        {
            // This flag is set by either the database step or the e-mail step. One failure is
            // enough to show ErrorText, even if the other step succeeded.
            bool errorSendingReport = false;
            StringBuilder sb = new StringBuilder();
			// 0-p id, 1-de, 2-em, 3-Ln, 4-Lt units, 5-zoom, 6- scale, 7-srid
            Report report = new Report();

            try
            {
                // A parse failure here or below is not caught in this method. The finally block
                // still writes the reply, with success shown because the flag is still false.
                Problem problem = CurrentProblems.Find(prob => prob.ID == Int32.Parse(e.Parameters[0]));
                if (problem != null)
                {
                    // Single quotes are removed from the description. For example, "don't" is
                    // stored as "dont".
                    problem.Description = e.Parameters[1].Replace("'", "");

                    double LocationX = double.Parse(e.Parameters[3], System.Globalization.CultureInfo.InvariantCulture);
                    double LocationY = double.Parse(e.Parameters[4], System.Globalization.CultureInfo.InvariantCulture);
                    problem.LocationX = LocationX;
                    problem.LocationY = LocationY;

                    int zoomLevel = -1;
                    double mapScale = -1;

                    // The client sends the literal text null when the map has no zoom or scale. In
                    // that case -1 is passed on.
                    if (e.Parameters[5] != "null")
                        zoomLevel = Int32.Parse(e.Parameters[5]);

                    if (e.Parameters[6] != "null")
                        mapScale = double.Parse(e.Parameters[6]);

                    report.ProblemToLog = problem;
                    report.SiteEmail = CurrentProblems.SiteEmail;
                    // A subject set on the problem is used first. Otherwise the subject from the
                    // section is used.
                    if (String.IsNullOrEmpty(problem.EmailSubject))
                        report.EmailSubject = CurrentProblems.EmailSubject;
                    else report.EmailSubject = problem.EmailSubject;
                    
                    report.Sender = e.Parameters[2];
                    int inSrid=0;
                    // When parameter 7 is missing, not a number, or 0, the value 27700 is used as
                    // the SRID.
                    int.TryParse(e.Parameters[7], out inSrid);
                    if (inSrid == 0) inSrid = 27700;
                    // Both the WriteToDb setting and CanLogDatabase must be true before a database
                    // write is attempted.
                    if (CurrentProblems.WriteToDb && CurrentProblems.CanLogDatabase)
                    {
                        try
                        {
                            report.LogtoDatabase(CurrentProblems.DBDetails, inSrid);
                        }
                        catch (Exception ex)
                        {
                            ErrorReporter.WriteError("An error has occured while logging the report into database.", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());                      
                            errorSendingReport = true;
                        }
                    }
                    try
                    {
                        if (CurrentProblems.SendEmail)
                        {
                            // Only the query string is removed from the page URL used as the
                            // e-mail link, so a URL like page.aspx?theme=a becomes page.aspx.
                            string link = Page.Request.Url.AbsoluteUri.Split('?')[0];// allows linking of multiple themes.

                            report.SendEmail(m_emailProblemTypeText, m_emailProblemDescriptionText, m_emailReportedByText, m_emailLocationText, m_emailLinkText, link, (int)mapScale, -1);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorReporter.WriteError("An error has occured while sending the report.", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                        errorSendingReport = true;
                    }

                    // When neither output is enabled, the report goes nowhere. This is only
                    // logged, and the user still gets the success message.
                    if (!CurrentProblems.SendEmail && !CurrentProblems.WriteToDb)
                    {
                        ErrorReporter.WriteError("ReportSubmitCallback_CallBack", "It seems you have configured reporting to not send emails or write to a database. Are you sure about this?", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                    }
                }
            }
            finally
            {
                // The reply always resets the client object first, on both success and error.
                sb.AppendFormat("window['{0}'].reset();", ID); 
                if (!errorSendingReport)
                {
                    sb.Append(String.Format("alert('{0}');\r\n", m_SuccesssMessage));
                    sb.Append(String.Format("window.{0}.RPTCallbackComplete();", ID));
                }
                else
                {
                    sb.Append(String.Format("alert('{0}');\r\n", m_ErrorText));

                }
            }
            if (sb != null && sb.ToString().Length > 0)
            {
                e.Output.WriteLine("<script type=\"text/javascript\" language=\"javascript\" >");
                e.Output.WriteLine(sb.ToString());
                e.Output.WriteLine("</script>");
            }
        }
    }
}
