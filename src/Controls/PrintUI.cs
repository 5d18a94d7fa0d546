/*
 * A server control that builds a print page for a map and its side panel of print options, then
 * starts a client-side PrintView script object on that markup. CreateChildControls looks up the
 * Map control named by MapId, builds the tree of divs, fieldsets, text boxes, radio buttons and
 * icon buttons, and keeps the four option buttons in fields. OnPreRender reads those fields, loads
 * the jQuery and print scripts, and writes one script block that passes the buttons, labels, the
 * map's print templates and the PDF options to the PrintView constructor. Render wraps the
 * children in one div, and markup nested in the tag goes into the inner map print div.
 * CreateChildControls, OnPreRender and Render each do their work only when the control is visible
 * and licensed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.ComponentModel;
using Newtonsoft.Json;
using Talbenor.Web.UI.Controls.Print.Labels;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Configuration;
using Talbenor.Web.UI.OpenLayers;

namespace Talbenor.Web.UI.Controls
{
    /// <summary>
    /// With ChildrenAsProperties false, content nested in the control's tag is parsed as controls
    /// and passed to AddParsedSubObject. As an INamingContainer the control gives its children
    /// their own ID scope, so the fixed child IDs below do not clash with other controls on the
    /// page.
    /// </summary>
    [ToolboxData("<{0}:PrintUI runat=server></{0}:PrintUI>"),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties=false),
    ToolboxItem(true)]
    public class PrintUI : ControlBase, INamingContainer
    {
        /// <summary>
        /// Created in the constructor, not in CreateChildControls, because AddParsedSubObject fills
        /// it while the page markup is parsed. That can happen before child controls are built.
        /// </summary>
        HtmlGenericControl m_mapPrintDiv = null;

        /// <summary>
        /// The toggle-legend and toggle-notes buttons are always created in CreateChildControls.
        /// OnPreRender uses them without a null check.
        /// </summary>
        Talbenor.Web.UI.Controls.Button.Button m_toggleLegendButton;
        Talbenor.Web.UI.Controls.Button.Button m_toggleNotesButton;
        /// <summary>
        /// The direct-print and PDF buttons stay null when their options are off. OnPreRender then
        /// writes the literal null in their place in the script.
        /// </summary>
        Talbenor.Web.UI.Controls.Button.Button m_directPrintButton;
        Talbenor.Web.UI.Controls.Button.Button m_pdfButton;
        
        /// <summary>
        /// The text defaults below are used when the page sets nothing. PrintTitleText is used both
        /// as the title label and as the starting text of the title box.
        /// </summary>
        string m_portraitText = "Portrait";
        string m_landscapeText = "Landscape";
        string m_printToScaleText = "Current View Scale";
        string m_PDFPrintScaleText = "PDF Print Scale";
        string m_printTitleText = "Print Title";
        string m_printCreatorText = "Creator";

        /// <summary>
        /// This field and the ones after it have no default, so they render as empty text unless
        /// the page sets them.
        /// </summary>
        string m_returnToMappingText;
        string m_downloadPDFText;
        string m_mapId;

        /// <summary>
        /// The PDF section is shown by default, while the direct-print button is hidden unless
        /// ShowDirectPrintButton is set.
        /// </summary>
        bool m_showPDF = true;
        bool m_showDirectPrintButton;

        string m_addLegendToolTip;
        string m_toggleNotesFieldToolTip;
        string m_sendToPrinterToolTip;
        string m_createPDFToolTip;
        string m_errorDialogTitle;
        /// <summary>
        /// Written into the script with no quotes, so it must hold a JavaScript expression such as
        /// a function name, not plain text.
        /// </summary>
        string m_returnToMapFunction;

        /// <summary>
        /// The map print div gets a Predictable client ID, so its rendered id is built from this
        /// control's ClientID plus "mapprintdiv".
        /// </summary>
        public PrintUI()
        {
            m_mapPrintDiv = new HtmlGenericControl("div");
            m_mapPrintDiv.ID = "mapprintdiv";
            m_mapPrintDiv.ClientIDMode = ClientIDMode.Predictable;
            m_mapPrintDiv.Attributes.Add("class", "mapprintdiv");
        }

        #region Public Methods
        /// <summary>
        /// Calls the base overload with a feature key and version. A false result makes
        /// CreateChildControls, OnPreRender and Render all do nothing.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        #endregion
        #region Public Properties
        public string PortraitText
        {
            get { return m_portraitText; }
            set { m_portraitText = value; }
        }
        /// <summary>
        /// Set as the InnerHtml of the orientation legend, so any markup in the text is rendered as
        /// HTML, not escaped.
        /// </summary>
        public string OrientationLegendText
        {
            get;
            set;
        }
        /// <summary>
        /// Set as InnerHtml of the paper size legend, so markup in it renders as HTML.
        /// </summary>
        public string PaperSizeLegendText
        {
            get;
            set;
        }
        /// <summary>
        /// Shown as the text of the A4 radio button, which is checked by default.
        /// </summary>
        public string A4Text
        {
            get;
            set;
        }
        public string A3Text
        {
            get;
            set;
        }
        /// <summary>
        /// The design and output legend texts are also set as InnerHtml.
        /// </summary>
        public string DesignLegendText
        {
            get;
            set;
        }
        public string OutputLegendText
        {
            get;
            set;
        }
        public string LandscapeText
        {
            get { return m_landscapeText; }
            set { m_landscapeText = value; }
        }
        public string PrintToScaleText
        {
            get { return m_printToScaleText; }
            set { m_printToScaleText = value; }
        }
        public string PDFPrintScaleText
        {
            get { return m_PDFPrintScaleText; }
            set { m_PDFPrintScaleText = value; }
        }
        public string PrintTitleText
        {
            get { return m_printTitleText; }
            set { m_printTitleText = value; }
        }
        public string PrintCreatorText
        {
            get { return m_printCreatorText; }
            set { m_printCreatorText = value; }
        }
        public string ReturnToMappingText
        {
            get { return m_returnToMappingText; }
            set { m_returnToMappingText = value; }
        }
        public string DownloadPDFText
        {
            get { return m_downloadPDFText; }
            set { m_downloadPDFText = value; }
        }
        /// <summary>
        /// Names the Map control this panel prints. CreateChildControls searches the whole page for
        /// it, GetPrintTemplates searches up through the parents, and the value is written into the
        /// script as mapId.
        /// </summary>
        public string MapId
        {
            get { return m_mapId; }
            set { m_mapId = value; }
        }
        public bool ShowPDF
        {
            get { return m_showPDF; }
            set { m_showPDF = value; }
        }
        public bool ShowDirectPrintButton
        {
            get { return m_showDirectPrintButton; }
            set { m_showDirectPrintButton = value; }
        }
        public string AddLegendToolTip
        {
            get { return m_addLegendToolTip; }
            set { m_addLegendToolTip = value; }
        }
        public string ToggleNotesFieldToolTip
        {
            get { return m_toggleNotesFieldToolTip; }
            set { m_toggleNotesFieldToolTip = value; }
        }
        public string SendToPrinterToolTip
        {
            get { return m_sendToPrinterToolTip; }
            set { m_sendToPrinterToolTip = value; }
        }
        public string CreatePDFToolTip
        {
            get { return m_createPDFToolTip; }
            set { m_createPDFToolTip = value; }
        }
        public string ErrorDialogTitle
        {
            get { return m_errorDialogTitle; }
            set { m_errorDialogTitle = value; }
        }
        /// <summary>
        /// Read only by OnPreRender, where it is placed without quotes as the returnToMapFunction
        /// value of the PrintView options.
        /// </summary>
        public string ReturnToMapFunction
        {
            get { return m_returnToMapFunction; }
            set { m_returnToMapFunction = value; }
        }


        /// <summary>
        /// Text of the label for the footer notes area. It is unset by default, so the label is
        /// empty unless a page sets it.
        /// </summary>
        public string TextAreaHelpText
        {
            get;
            set;
        }
        #endregion
        #region Protected/Private Methods
        #region CreateChildControls
        /// <summary>
        /// Builds two top-level blocks. printContainer is the page being printed, with a header,
        /// map, legend and footer. printOptionsContainer holds the options panel and the return
        /// link. m_mapPrintDiv with the parsed content follows both. Every button takes its
        /// ScriptContentPlaceHolder from the Map found by MapId, so the Map must exist on the page.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (Visible && IsLicenced())
            {
                // Searches from the page's top-level controls, so the map may sit anywhere on the
                // page, not only in an ancestor of this control.
                Map map = ReallyFindControl(Page.Controls, MapId) as Map;

                HtmlGenericControl printContainer = new HtmlGenericControl("div");
                printContainer.ID = "printContainer";
                printContainer.ClientIDMode = ClientIDMode.Predictable;
                // The A4 class matches the A4 radio button, which is checked by default, so the
                // starting layout and the starting choice agree.
                printContainer.Attributes.Add("class", "A4 printContainer");

                HtmlGenericControl printOptionsContainer = new HtmlGenericControl("div");
                printOptionsContainer.ID = "printOptionsContainer";
                printOptionsContainer.ClientIDMode = ClientIDMode.Predictable;
                printOptionsContainer.Attributes.Add("class", "printOptionsContainer");

                HtmlGenericControl printOptions = new HtmlGenericControl("div");
                printOptions.ID = "printOptions";
                printOptions.ClientIDMode = ClientIDMode.Predictable;
                printOptions.Attributes.Add("class", "printOptions");
                printOptionsContainer.Controls.Add(printOptions);

                // The order of these adds sets the render order: the print page, then the options
                // panel, then the div that holds nested markup.
                Controls.Add(printContainer);
                Controls.Add(printOptionsContainer);

                Controls.Add(m_mapPrintDiv);

                HtmlGenericControl printHeaderContainer = new HtmlGenericControl("div");
                printHeaderContainer.ID = "printHeaderContainer";
                printHeaderContainer.ClientIDMode = ClientIDMode.Predictable;
                printHeaderContainer.Attributes.Add("class", "printHeaderContainer ui-widget-header");

                HtmlGenericControl mapContainer = new HtmlGenericControl("div");
                mapContainer.ID = "printMapContainer";
                mapContainer.ClientIDMode = ClientIDMode.Predictable;
                mapContainer.Attributes.Add("class", "printMapContainer");

                HtmlGenericControl legendContainer = new HtmlGenericControl("div");
                legendContainer.ID = "printLegendContainer";
                legendContainer.ClientIDMode = ClientIDMode.Predictable;
                // The legend area starts with the hidden class.
                legendContainer.Attributes.Add("class", "hidden printLegendContainer");

                HtmlGenericControl footerContainer = new HtmlGenericControl("div");
                footerContainer.ID = "printFooterContainer";
                footerContainer.ClientIDMode = ClientIDMode.Predictable;
                footerContainer.Attributes.Add("class", "printFooterContainer");

                printContainer.Controls.Add(printHeaderContainer);
                printContainer.Controls.Add(mapContainer);
                printContainer.Controls.Add(legendContainer);
                printContainer.Controls.Add(footerContainer);

                HtmlGenericControl titleContainer = new HtmlGenericControl("div");
                titleContainer.ID = "titleContainer";
                titleContainer.ClientIDMode = ClientIDMode.Predictable;
                titleContainer.Attributes.Add("class", "printTitleContainer");

                HtmlGenericControl creatorContainer = new HtmlGenericControl("div");
                creatorContainer.ID = "creatorContainer";
                creatorContainer.ClientIDMode = ClientIDMode.Predictable;
                creatorContainer.Attributes.Add("class", "printCreatorContainer");

                printHeaderContainer.Controls.Add(titleContainer);
                printHeaderContainer.Controls.Add(creatorContainer);

                Label titleLabel = new Label();
                titleLabel.ID = "titleLabel";
                titleLabel.Text = PrintTitleText;
                // AssociatedControlID is resolved by ID when rendering, so the label can be added
                // before its text box. The two IDs must stay in step.
                titleLabel.AssociatedControlID = "printTitleTextBox";
                titleLabel.CssClass = "printTitleLabel";
                titleLabel.ClientIDMode = ClientIDMode.Predictable;
                TextBox titleTextBox = new TextBox();
                titleTextBox.ID = "printTitleTextBox";
                titleTextBox.ClientIDMode = ClientIDMode.Predictable;
                // The box starts with the same text as its label, so a new print shows the title
                // label text as the title.
                titleTextBox.Text = PrintTitleText;
                titleTextBox.CssClass = "printTitleTextBox";
                titleContainer.Controls.Add(titleLabel);
                titleContainer.Controls.Add(titleTextBox);

                Label creatorLabel = new Label();
                creatorLabel.ID = "creatorLabel";
                creatorLabel.Text = PrintCreatorText;
                creatorLabel.ClientIDMode = ClientIDMode.Predictable;
                creatorLabel.AssociatedControlID = "printCreatorTextBox";
                creatorLabel.CssClass = "printCreatorLabel";

                // Defaults to the signed-in user's name when there is one, else to
                // PrintCreatorText. For example, an anonymous request gets "Creator" unless
                // PrintCreatorText was changed.
                string defaultCreatorText = PrintCreatorText;
                if (Page.User != null && Page.User.Identity != null && !string.IsNullOrEmpty(Page.User.Identity.Name))
                {
                    defaultCreatorText = Page.User.Identity.Name;
                }

                TextBox creatorTextBox = new TextBox();
                creatorTextBox.ID = "printCreatorTextBox";
                creatorTextBox.Text = defaultCreatorText;
                creatorTextBox.ClientIDMode = ClientIDMode.Predictable;
                creatorTextBox.CssClass = "printCreatorTextBox";
                creatorContainer.Controls.Add(creatorLabel);
                creatorContainer.Controls.Add(creatorTextBox);

                // A plain textarea with no server-side value, so any notes live only on the
                // client.
                HtmlGenericControl footerNotesTextArea = new HtmlGenericControl("textarea");
                footerNotesTextArea.ID = "footerNotesTextArea";
                footerNotesTextArea.ClientIDMode = ClientIDMode.Predictable;
                footerNotesTextArea.Attributes.Add("class", "printfooternotes");

                Label footerNoteLabel = new Label();
                footerNoteLabel.ID = "printfooternoteslabel";
                // Points at the textarea's ID in the same naming container, so the label renders
                // as a label for that field.
                footerNoteLabel.AssociatedControlID = "footerNotesTextArea";
                footerNoteLabel.CssClass = "printfooternoteslabel";
                footerNoteLabel.Text = TextAreaHelpText;

                footerContainer.Controls.Add(footerNotesTextArea);
                footerContainer.Controls.Add(footerNoteLabel);

                HtmlGenericControl printOptionsTitleContainer = new HtmlGenericControl("div");
                printOptionsTitleContainer.ID = "printOptionsTitleContainer";
                printOptionsTitleContainer.ClientIDMode = ClientIDMode.Predictable;
                //class for theming
                printOptionsTitleContainer.Attributes.Add("class", "ui-dialog-titlebar ui-widget-header ui-corner-all ui-helper-clearfix printOptionsTitleContainer");

                HtmlGenericControl printOptionsTitle = new HtmlGenericControl("span");
                printOptionsTitle.ID = "printOptionsTitleSpan";
                printOptionsTitle.ClientIDMode = ClientIDMode.Predictable;
                printOptionsTitle.Attributes.Add("class", "printOptionsTitleLabel");
                // This heading is fixed text and, unlike the other captions, is not exposed as a
                // property.
                printOptionsTitle.InnerText = "Print Options";

                printOptionsTitleContainer.Controls.Add(printOptionsTitle);
                printOptions.Controls.Add(printOptionsTitleContainer);

                HtmlGenericControl printOptionsContentContainer = new HtmlGenericControl("div");
                printOptionsContentContainer.ID = "printOptionsContentContainer";
                printOptionsContentContainer.ClientIDMode = ClientIDMode.Predictable;
                printOptionsContentContainer.Attributes.Add("class", "printOptionsContentContainer");

                printOptions.Controls.Add(printOptionsContentContainer);

                //Start paper size container
                HtmlGenericControl paperSizeContainer = new HtmlGenericControl("fieldset");
                // Each option group is a fieldset whose legend is set from a property, and all
                // groups share the printOptionsCommonContainer class.
                paperSizeContainer.ID = "paperSizeContainer";
                paperSizeContainer.ClientIDMode = ClientIDMode.Predictable;
                paperSizeContainer.Attributes.Add("class", "printOptionsCommonContainer paperSizeContainer");
                HtmlGenericControl paperSizeLegend = new HtmlGenericControl("legend");
                paperSizeLegend.ID = "paperSizeLegend";
                paperSizeLegend.ClientIDMode = ClientIDMode.Predictable;
                paperSizeLegend.InnerHtml = this.PaperSizeLegendText;
                paperSizeLegend.Attributes.Add("class", "paperSizeLegend");
                paperSizeContainer.Controls.Add(paperSizeLegend);
                printOptionsContentContainer.Controls.Add(paperSizeContainer);
                
                //Add a4 radiobutton
                RadioButton a4Size = new RadioButton();
                // The shared GroupName makes A4 and A3 one choice. Items added with Attributes.Add
                // on a RadioButton render on its wrapping span, so the added id and value sit on
                // the span, not on the input.
                a4Size.ID = "a4Size";
                a4Size.ClientIDMode = ClientIDMode.Predictable;
                a4Size.GroupName = "paperSize";
                a4Size.Text = A4Text;
                // A4 starts checked, which matches the A4 class on printContainer.
                a4Size.Checked = true;
                a4Size.Attributes.Add("value", "A4");
                a4Size.Attributes.Add("tabindex", "0");
                a4Size.Attributes.Add("id", "a4SizeContainer");

                //Add a3 radiobutton
                RadioButton a3Size = new RadioButton();
                // Set up the same way as A4 but unchecked, with its own span id and an A3 value.
                a3Size.ID = "a3Size";
                a3Size.ClientIDMode = ClientIDMode.Predictable;
                a3Size.GroupName = "paperSize";
                a3Size.Text = A3Text;
                a3Size.Checked = false;
                a3Size.Attributes.Add("value", "A3");
                a3Size.Attributes.Add("tabindex", "0");
                a3Size.Attributes.Add("id", "a3SizeContainer");

                paperSizeContainer.Controls.Add(a4Size);
                // A line break between the two radios, so they stack vertically.
                paperSizeContainer.Controls.Add(new Literal() { Text = "<br />" });
                paperSizeContainer.Controls.Add(a3Size);
                //End paper size container

                //Start orientation container
                HtmlGenericControl orientationContainer = new HtmlGenericControl("fieldset");
                orientationContainer.ID = "orientationContainer";
                orientationContainer.ClientIDMode = ClientIDMode.Predictable;
                orientationContainer.Attributes.Add("class", "printOptionsCommonContainer orientationContainer");

                HtmlGenericControl orientationContainerLegend = new HtmlGenericControl("legend");
                orientationContainerLegend.ID = "orientationContainerLegend";
                orientationContainerLegend.ClientIDMode = ClientIDMode.Predictable;
                orientationContainerLegend.InnerHtml = this.OrientationLegendText;
                orientationContainerLegend.Attributes.Add("class", "orientationContainerLegend");
                orientationContainer.Controls.Add(orientationContainerLegend);

                // The orientation radios share the PrintOrientation group, and Portrait starts
                // checked.
                RadioButton orientationPortrait = new RadioButton();
                orientationPortrait.ID = "orientationPortrait";
                orientationPortrait.ClientIDMode = ClientIDMode.Predictable;
                orientationPortrait.GroupName = "PrintOrientation";
                orientationPortrait.Text = PortraitText;
                orientationPortrait.Checked = true;
                orientationPortrait.Attributes.Add("value", "Portrait");
                orientationPortrait.Attributes.Add("tabindex", "0");
                orientationPortrait.Attributes.Add("id", "orientationPortraitContainer");

                // The Landscape radio starts unchecked. Its span gets the id
                // orientationLandscapeContainer.
                RadioButton orientationLandscape = new RadioButton();
                orientationLandscape.ID = "orientationLandscape";
                orientationLandscape.ClientIDMode = ClientIDMode.Predictable;
                orientationLandscape.GroupName = "PrintOrientation";
                orientationLandscape.Text = LandscapeText;
                orientationLandscape.Checked = false;
                orientationLandscape.Attributes.Add("value", "Landscape");
                orientationLandscape.Attributes.Add("tabindex", "0");
                orientationLandscape.Attributes.Add("id", "orientationLandscapeContainer");

                orientationContainer.Controls.Add(orientationPortrait);
                orientationContainer.Controls.Add(new Literal() { Text = "<br />" });
                orientationContainer.Controls.Add(orientationLandscape);
                printOptionsContentContainer.Controls.Add(orientationContainer);

                //Start Design Container
                HtmlGenericControl designContainer = new HtmlGenericControl("fieldset");
                // Holds the two page-design toggle buttons under the DesignLegendText legend.
                designContainer.ID = "designContainer";
                designContainer.ClientIDMode = ClientIDMode.Predictable;
                designContainer.Attributes.Add("class", "printOptionsCommonContainer designContainer");

                HtmlGenericControl designLegend = new HtmlGenericControl("legend");
                designLegend.ID = "designLegend";

                designLegend.ClientIDMode = ClientIDMode.Predictable;
                designLegend.InnerHtml = this.DesignLegendText;
                designLegend.Attributes.Add("class", "designLegend");

                designContainer.Controls.Add(designLegend);
                printOptionsContentContainer.Controls.Add(designContainer);

                // An icon-only button: ShowText is false, so the tooltip is its only text. The
                // field is kept so OnPreRender can output its script and ID.
                m_toggleLegendButton = new Talbenor.Web.UI.Controls.Button.Button();
                m_toggleLegendButton.ID = "toggleLegendButton";

                m_toggleLegendButton.CssClass = "printOptionButton";
                m_toggleLegendButton.IconCssClass = "printButton toggleLegendIcon";
                m_toggleLegendButton.AllowParentToRender = true;
                m_toggleLegendButton.ShowText = false;
                m_toggleLegendButton.ToolTip = this.AddLegendToolTip;
                m_toggleLegendButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
                designContainer.Controls.Add(m_toggleLegendButton);

                m_toggleNotesButton = new Talbenor.Web.UI.Controls.Button.Button();
                // The notes toggle uses the ID toggleTextArea. That ID is what the script passes
                // as toggleNotesButton.
                m_toggleNotesButton.ID = "toggleTextArea";
                m_toggleNotesButton.CssClass = "printOptionButton";
                m_toggleNotesButton.IconCssClass = "printButton toggleNotesIcon";
                m_toggleNotesButton.AllowParentToRender = true;
                m_toggleNotesButton.ShowText = false;
                m_toggleNotesButton.ToolTip = this.ToggleNotesFieldToolTip;
                m_toggleNotesButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
                designContainer.Controls.Add(m_toggleNotesButton);

                HtmlGenericControl returnToMapLinkContainer = new HtmlGenericControl("div");
                returnToMapLinkContainer.ID = "returnToMapLinkContainer";
                returnToMapLinkContainer.ClientIDMode = ClientIDMode.Predictable;
                returnToMapLinkContainer.Attributes.Add("class", "returnToMappingLinkContainer");

                // The link href is just "#", and it is added to the options panel, not to the
                // printed page.
                HyperLink returnToMapViewLink = new HyperLink();
                returnToMapViewLink.ID = "returnToMapViewLink";
                returnToMapViewLink.ClientIDMode = ClientIDMode.Predictable;
                returnToMapViewLink.Text = ReturnToMappingText;
                returnToMapViewLink.Attributes.Add("href", "#");
                returnToMapLinkContainer.Controls.Add(returnToMapViewLink);
                printOptionsContainer.Controls.Add(returnToMapLinkContainer);

                HtmlGenericControl outputContainer = new HtmlGenericControl("fieldset");
                // Holds the output choices: direct print and PDF, each only if enabled. Its legend
                // reuses the designLegend class for styling.
                outputContainer.ID = "outputContainer";
                outputContainer.ClientIDMode = ClientIDMode.Predictable;
                outputContainer.Attributes.Add("class", "printOptionsCommonContainer outputContainer");

                HtmlGenericControl outputLegend = new HtmlGenericControl("legend");
                outputLegend.ID = "outputLegend";
                outputLegend.ClientIDMode = ClientIDMode.Predictable;
                outputLegend.InnerHtml = this.OutputLegendText;
                outputLegend.Attributes.Add("class", "designLegend");

                outputContainer.Controls.Add(outputLegend);
                printOptionsContentContainer.Controls.Add(outputContainer);

                // When this is off, m_directPrintButton stays null.
                if (ShowDirectPrintButton)
                {
                    m_directPrintButton = new Talbenor.Web.UI.Controls.Button.Button();
                    m_directPrintButton.ID = "printBtn";
                    m_directPrintButton.CssClass = "printOptionButton";
                    m_directPrintButton.IconCssClass = "printButton directPrintIcon";
                    m_directPrintButton.AllowParentToRender = true;
                    m_directPrintButton.ShowText = false;
                    m_directPrintButton.ToolTip = this.SendToPrinterToolTip;
                    m_directPrintButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
                    outputContainer.Controls.Add(m_directPrintButton);
                }

                // Reads the field directly, with the same effect as ShowPDF. When it is false,
                // m_pdfButton stays null and none of the PDF controls below exist.
                if (m_showPDF)
                {
                    HtmlGenericControl pdfContainer = new HtmlGenericControl("div");
                    pdfContainer.ID = "printPdfContainer";
                    pdfContainer.ClientIDMode = ClientIDMode.Predictable;
                    pdfContainer.Attributes.Add("class", "printPdfContainer");
                    outputContainer.Controls.Add(pdfContainer);

                    HtmlGenericControl pdfButtonContainer = new HtmlGenericControl("div");
                    pdfButtonContainer.ID = "printPdfButtonContainer";
                    pdfButtonContainer.ClientIDMode = ClientIDMode.Predictable;
                    pdfButtonContainer.Attributes.Add("class", "printPdfButtonContainer ui-helper-clearfix");
                    pdfContainer.Controls.Add(pdfButtonContainer);


                    // The PDF button shares one container with the busy indicator and the scale
                    // input.
                    m_pdfButton = new Talbenor.Web.UI.Controls.Button.Button();
                    m_pdfButton.ID = "printPDFBtn";
                    m_pdfButton.CssClass = "printOptionButton pdfButton";
                    m_pdfButton.IconCssClass = "printButton pdfPrintIcon";
                    m_pdfButton.AllowParentToRender = true;
                    m_pdfButton.ShowText = false;
                    m_pdfButton.ToolTip = this.CreatePDFToolTip;
                    m_pdfButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;

                    // The busy container sets no ClientIDMode, unlike its siblings, so its client
                    // ID follows the inherited mode.
                    HtmlGenericControl pdfBusyIconContainer = new HtmlGenericControl("div") { ID = "printPDFBusyContainer" };
                    pdfBusyIconContainer.Attributes.Add("class", "printPDFBusyContainer");
                    pdfButtonContainer.Controls.Add(m_pdfButton);
                    pdfButtonContainer.Controls.Add(pdfBusyIconContainer);

                    HtmlGenericControl pdfScalecontainer = new HtmlGenericControl("div");
                    pdfScalecontainer.ID = "printPdfScaleContainer";
                    pdfScalecontainer.ClientIDMode = ClientIDMode.Predictable;
                    pdfScalecontainer.Attributes.Add("class", "printPdfScaleContainer");
                    pdfButtonContainer.Controls.Add(pdfScalecontainer);

                    // The user types only the scale denominator. The label renders
                    // PDFPrintScaleText, a line break and "1:" before this box, so typing 2500
                    // reads as 1:2500.
                    TextBox pdfPrintScaleInput = new TextBox();
                    pdfPrintScaleInput.ID = "pdfPrintScaleInput";
                    pdfPrintScaleInput.ClientIDMode = ClientIDMode.Predictable;
                    pdfPrintScaleInput.CssClass = "printScaleInput";

                    Label pdfPrintScaleLabel = new Label();
                    // The label wraps the text box as well as pointing at its ID.
                    pdfPrintScaleLabel.AssociatedControlID = pdfPrintScaleInput.ID;
                    pdfPrintScaleLabel.Controls.Add(new LiteralControl(PDFPrintScaleText));
                    pdfPrintScaleLabel.Controls.Add(new LiteralControl("<br />1:"));
                    pdfPrintScaleLabel.Controls.Add(pdfPrintScaleInput);
                    pdfScalecontainer.Controls.Add(pdfPrintScaleLabel);

                    HtmlGenericControl pdfDownloadButtonContainer = new HtmlGenericControl("div");
                    pdfDownloadButtonContainer.ID = "printPDFDownloadButtonContainer";
                    pdfDownloadButtonContainer.ClientIDMode = ClientIDMode.Predictable;
                    pdfDownloadButtonContainer.Attributes.Add("class", "pdfDownloadLink");

                    // Opens in a new window. Its href starts as "#" and the link text comes from
                    // DownloadPDFText.
                    HyperLink pdfDownloadButtonAnchor = new HyperLink();
                    pdfDownloadButtonAnchor.ID = "printPDFDownloadButtonAnchor";
                    pdfDownloadButtonAnchor.ClientIDMode = ClientIDMode.Predictable;
                    pdfDownloadButtonAnchor.Attributes.Add("href", "#");
                    pdfDownloadButtonAnchor.Attributes.Add("target", "_blank");
                    pdfDownloadButtonAnchor.Text = m_downloadPDFText;
                    pdfDownloadButtonContainer.Controls.Add(pdfDownloadButtonAnchor);

                    pdfContainer.Controls.Add(pdfDownloadButtonContainer);
                }
            }
        }
        #endregion
        #region GetText
        /// <summary>
        /// Looks up the text from resources, falling back to the default, then encodes the result
        /// as a JSON string so it can be placed in script.
        /// </summary>
        private String GetText(String originalValue, String resourceText, String defaultValue)
        {
            return Utilities.GetJsonString(GetTextFromResources(originalValue, resourceText, defaultValue));
        }
        #endregion
        #region Render
        /// <summary>
        /// Writes the outer div by hand, using the server-side ID rather than ClientID, then
        /// renders the children. The base Render is not called, so only this div and the children
        /// are output.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (Visible && IsLicenced())
            {
                writer.WriteLine("<div class=\"{0}\" id=\"{1}\" >", this.CssClass, this.ID);
                RenderChildren(writer);
                writer.WriteLine("</div>");
            }
        }
        #endregion
        #region OnPreRender
        /// <summary>
        /// Depends on the button fields that CreateChildControls sets. ASP.NET makes sure child
        /// controls exist before OnPreRender runs.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            //this adds the required scripts to the page
            if (Visible && IsLicenced())
            {
                // jQuery is emitted before jQuery UI and the print scripts that use it.
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");

                // In debug mode the three scripts are loaded as separate files. Otherwise one
                // minimised bundle is loaded.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");
                    EmitJavascriptFrom("PrintUI.js", "Talbenor.Web.UI.Controls.Print.Resources.PrintUI.js");
                    EmitJavascriptFrom("AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
                }
                else
                {   
                    EmitJavascriptFrom("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
                }

                // A default-built labels object. Serialized to JSON, it becomes the labels option.
                Talbenor.Web.UI.Controls.Print.Labels.PrintUI printUILabelObj = new Talbenor.Web.UI.Controls.Print.Labels.PrintUI();

                // The output is each button's own script, then an assignment of Talbenor.<ID> to a
                // new PrintView. Doubled braces escape the object literal's braces in the format
                // string. For example, an ID of printUI1 gives "Talbenor.printUI1 = new
                // Talbenor.UI.PrintUI.PrintView( { id:'printUI1', prefix:'<ClientID>', ...".
                // Button IDs are written without quotes. A missing optional button adds nothing
                // for {2} or {3}, because a null argument formats as an empty string.
                string js = "<script type=\"text/javascript\">\r\n//<![CDATA[\r\n" +
                String.Format(@"
{0}{1}{2}{3}Talbenor.{4} = new Talbenor.UI.PrintUI.PrintView( {{ id:'{4}', prefix:'{5}',mapId:'{6}',labels: {7}, printTemplates:{8}, returnToMapFunction: {9}, toggleNotesButton:{10},toggleLegendButton:{11}, directPrintButton:{12}, pdfButton:{13}, pdfOptions:{14} }});",
                m_toggleNotesButton.RenderJavascript(),
                m_toggleLegendButton.RenderJavascript(),
                m_directPrintButton?.RenderJavascript(),
                m_pdfButton?.RenderJavascript(),
                this.ID,
                this.ClientID,
                MapId,
                JsonConvert.SerializeObject(printUILabelObj),
                JsonConvert.SerializeObject(GetPrintTemplates()),
                this.ReturnToMapFunction,
                m_toggleNotesButton.ID,
                m_toggleLegendButton.ID,
                m_directPrintButton != null ? m_directPrintButton.ID :  "null",
                m_pdfButton != null ? m_pdfButton.ID : "null",
                GetPdfOptions()

                ) + "\r\n//]]\r\n</script>";

                // Script output goes first through the base RenderJavascript. Only when that
                // returns false is the block registered with ClientScript. The key is the
                // ControlBase type plus this ID, so a second control of that base with the same ID
                // does not register its script.
                if (!RenderJavascript(ID, js))
                {
                    if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), ID))
                    {
                        Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), ID, js);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from the parent to find the map. Returns null when it is not found, and that
        /// serializes as JSON null for printTemplates.
        /// </summary>
        private PrintTemplate[] GetPrintTemplates()
        {
            Map map = ReallyFindControlInParents(this.Parent, MapId) as Map;

            PrintTemplate[] templates = null;
            if (map != null)
                templates = ConfigurationManager.GetPrintTemplatesForMap(map.MapName);

            return templates;
        }

        private string GetPdfOptions()
        {
            // Reads extra PDF options from app settings and encodes them as a JSON string for the
            // pdfOptions value.
            string pdfOptions = ConfigurationManager.GetAppSetting("Talbenor.Web.UI.AdditionalPdfOptions");          
            return GetJsonString(pdfOptions);
        }

        #endregion
        #region AddParsedSubObject
        /// <summary>
        /// Every object parsed from the tag's body, including literal text, is cast to Control and
        /// placed in m_mapPrintDiv rather than in this control's own Controls. That is why the div
        /// must exist before parsing.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {
            m_mapPrintDiv.Controls.Add((Control)obj);
        }
        #endregion
        #endregion
    }
}
