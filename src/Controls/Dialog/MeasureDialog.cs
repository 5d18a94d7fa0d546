using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Talbenor.Web.UI.Controls.Button;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// This control provides a dialog for measuring distances/areas on the map.
    /// </summary>
    [ToolboxData("<{0}:MeasureDialog runat=server></{0}:MeasureDialog>")]
    public class MeasureDialog : DialogBase
    {
        /// <summary>
        /// Holds the button for measure area mode
        /// </summary>
        private CheckBoxRadioButton m_measureAreaButton;

        /// <summary>
        /// Holds the button for measure line/distance mode
        /// </summary>
        private CheckBoxRadioButton m_measureLineButton;

        /// <summary>
        /// Holds the title of the measurements panel.
        /// </summary>
        private string m_measureResultsText;

        /// <summary>
        /// Holds the label of the area measurement.
        /// </summary>
        private string m_measureAreaText;

        /// <summary>
        /// Holds the label for the area measurement drawing tool.
        /// </summary>
        private string m_measureAreaTooltipText;

        /// <summary>
        /// Holds the label for the line/distance measurement drawing tool.
        /// </summary>
        private string m_measureLineTooltipText;

        /// <summary>
        /// Holds the label of the distance measurement.
        /// </summary>
        private string m_measureDistanceText;

        /// <summary>
        /// Holds the label of the last segment distance measurement.
        /// </summary>
        private string m_measureLastSegmentText;

        /// <summary>
        /// Holds the label of the perimeter measurement.
        /// </summary>
        private string m_measurePerimeterText;

        /// <summary>
        /// Holds the CSS class for the measure buttons container.
        /// </summary>
        private string m_measureButtonsContainerCss;

        /// <summary>
        /// Holds the CSS class for the measure area button.
        /// </summary>
        private string m_measureAreaButtonCss;

        /// <summary>
        /// Holds the CSS class for the measure line/distance button.
        /// </summary>
        private string m_measureDistanceButtonCss;

        /// <summary>
        /// Initialises a new instance of the MeasureDialog class.
        /// </summary>
        public MeasureDialog()
            : base("Talbenor.UI.MeasureDialog")
        {
        }

        /// <summary>
        /// Whether the control is licenced to use.
        /// </summary>
        /// <returns>true/false</returns>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        /// <summary>
        /// Gets or sets the measure results text.
        /// </summary>
        /// <value>The measure results text.</value>
        public string MeasureResultsText
        {
            get { return m_measureResultsText; }
            set { m_measureResultsText = value; }
        }

        /// <summary>
        /// Gets or sets the measure area text.
        /// </summary>
        /// <value>The measure area text.</value>
        public string MeasureAreaText
        {
            get { return m_measureAreaText; }
            set { m_measureAreaText = value; }
        }

        /// <summary>
        /// Gets or sets the measure area tooltip text.
        /// </summary>
        /// <value>The measure area tooltip text.</value>
        public string MeasureAreaTooltipText
        {
            get { return m_measureAreaTooltipText; }
            set { m_measureAreaTooltipText = value; }
        }

        /// <summary>
        /// Gets or sets the measure line tooltip text.
        /// </summary>
        /// <value>The measure line tooltip text.</value>
        public string MeasureLineTooltipText
        {
            get { return m_measureLineTooltipText; }
            set { m_measureLineTooltipText = value; }
        }

        /// <summary>
        /// Gets or sets the measure distance text.
        /// </summary>
        /// <value>The measure distance text.</value>
        public string MeasureDistanceText
        {
            get { return m_measureDistanceText; }
            set { m_measureDistanceText = value; }
        }

        /// <summary>
        /// Gets or sets the measure last segment text.
        /// </summary>
        /// <value>The measure last segment text.</value>
        public string MeasureLastSegmentText
        {
            get { return m_measureLastSegmentText; }
            set { m_measureLastSegmentText = value; }
        }

        /// <summary>
        /// Gets or sets the measure perimeter text.
        /// </summary>
        /// <value>The measure perimeter text.</value>
        public string MeasurePerimeterText
        {
            get { return m_measurePerimeterText; }
            set { m_measurePerimeterText = value; }
        }

        /// <summary>
        /// Gets or sets the measure buttons container css.
        /// </summary>
        /// <value>The measure buttons container css.</value>
        public string MeasureButtonsContainerCss
        {
            get { return m_measureButtonsContainerCss; }
            set { m_measureButtonsContainerCss = value; }
        }

        /// <summary>
        /// Gets or sets the measure area button css.
        /// </summary>
        /// <value>The measure area button css.</value>
        public string MeasureAreaButtonCss
        {
            get { return m_measureAreaButtonCss; }
            set { m_measureAreaButtonCss = value; }
        }

        /// <summary>
        /// Gets or sets the measure distance button css.
        /// </summary>
        /// <value>The measure distance button css.</value>
        public string MeasureDistanceButtonCss
        {
            get { return m_measureDistanceButtonCss; }
            set { m_measureDistanceButtonCss = value; }
        }

        /// <summary> The text in the Measure Buttons legend. </summary>
        public string MeasureButtonsLegendText { get; set; }

        /// <summary>
        /// Get the configuration of the Control that can be used when the Control is being dynamically instantiated.
        /// </summary>
        /// <returns>String with one or more property:value pairs to initialise the Control.</returns>
        public override string GetConfig()
        {
            string config = base.GetConfig();
            
            // Format items {8} and {6}/{7} are out of order on purpose. The client control IDs are
            // built from this dialog's ID and must match the IDs given in CreateMeasureControls.
            return string.Format("{0},measureTitleText:{1},measureAreaText:{2},measureDistanceText:{3},measureLastSegmentText:{4},measurePerimeterText:{5},measureDistanceControlId:'{8}_measureLine',measureAreaControlId:'{8}_measureArea',measureAreaButton:{6},measureLineButton:{7}",
                   config,
                   GetJsonString(MeasureResultsText),
                   string.IsNullOrEmpty(MeasureAreaText) ? GetJsonString("Area") : GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(MeasureAreaText)),
                   string.IsNullOrEmpty(MeasureDistanceText) ? GetJsonString("Distance") : GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(MeasureDistanceText)),
                   string.IsNullOrEmpty(MeasureLastSegmentText) ? GetJsonString("Last segment") : GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(MeasureLastSegmentText)),
                   string.IsNullOrEmpty(MeasurePerimeterText) ? GetJsonString("Perimeter") : GetJsonString(Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(MeasurePerimeterText)),
                   m_measureAreaButton.ID,
                   m_measureLineButton.ID,
                   this.ID);
        }

        /// <summary>
        /// Handle the PreRender event of the control.
        /// Register required JavaScript and CSS.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Visible && IsLicenced())
            {
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("MeasureDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.MeasureDialog.js"); 
                }
            }
        }

        /// <summary>
        /// Gets a string representing the Javascript object for this control.
        /// </summary>
        /// <returns>Javascript object for this control.</returns>
        public override string GetJSObject()
        {
            string str = "";

            // The button scripts come before the dialog's own object, so the buttons exist when
            // the dialog script runs.
            str = string.Format("{0}{1}{2}", m_measureAreaButton.RenderJavascript(), m_measureLineButton.RenderJavascript(), base.GetJSObject());
            return str;
        }

        /// <summary>
        /// Create the child HtmlControls to contain the MeasureDialog internal tools.
        /// </summary>
        protected override void CreateChildControls()
        {
            HtmlGenericControl measureButtonsContainer = new HtmlGenericControl("fieldset");
            measureButtonsContainer.ID = "measureButtonsContainer";
            measureButtonsContainer.Attributes.Add("class", this.m_measureButtonsContainerCss);
            HtmlGenericControl legend = new HtmlGenericControl("legend");
            legend.Attributes.Add("class", "measureButtonsLegend");
            // InnerHtml is set without encoding, so the legend text is written as raw markup.
            legend.InnerHtml = this.MeasureButtonsLegendText;
            measureButtonsContainer.Controls.Add(legend);
            Controls.Add(measureButtonsContainer);

            // Both buttons share the "measure" group, so checking one unchecks the other, which
            // keeps only one measure mode active at a time.
            m_measureLineButton = new CheckBoxRadioButton
            {
                ID = "measureLengthBtn",
                IconCssClass = string.IsNullOrEmpty(m_measureDistanceButtonCss) ? "drawFeature measureDistance" : m_measureDistanceButtonCss,
                CssClass = "drawFeatureButton",
                CheckedCssClass = "radioButtonChecked",
                LabelCssClass = "radioButtonLabel",
                ToolTip = m_measureLineTooltipText,
                AllowParentToRender = true,
                ButtonGroup = "measure"
            };

            // The button's Javascript is rendered through this dialog's script placeholder.
            m_measureLineButton.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
           

            m_measureAreaButton = new CheckBoxRadioButton
            {
                ID = "measureAreaBtn",
                IconCssClass = string.IsNullOrEmpty(m_measureAreaButtonCss) ? "drawFeature measureArea" : m_measureAreaButtonCss,
                CssClass = "drawFeatureButton",
                CheckedCssClass = "radioButtonChecked",
                LabelCssClass = "radioButtonLabel",
                ToolTip = m_measureAreaTooltipText,
                AllowParentToRender = true,
                ButtonGroup = "measure"
            };            

            m_measureAreaButton.ScriptContentPlaceHolder = ScriptContentPlaceHolder;

            // The area button is added before the line button, so it comes first in the fieldset.
            measureButtonsContainer.Controls.Add(m_measureAreaButton);
            measureButtonsContainer.Controls.Add(m_measureLineButton);

            // Add the measure controls to the map.
            CreateMeasureControls();
        }

        /// <summary>
        /// Create the open layer measure controls
        /// </summary>
        private void CreateMeasureControls()
        {
            Talbenor.Web.UI.OpenLayers.Map map =
                      ReallyFindControl(Page.Controls, MapId) as Talbenor.Web.UI.OpenLayers.Map;
            // When no map with MapId is found, no measure controls are added, and the control IDs
            // sent in GetConfig point at nothing.
            if (map != null)
            {
                Talbenor.Web.UI.OpenLayers.OLMeasurePolygon areaMeasureControl = new Talbenor.Web.UI.OpenLayers.OLMeasurePolygon();
                // The ID suffixes _measureArea and _measureLine must match the control IDs written
                // in GetConfig.
                areaMeasureControl.ID = string.Format("{0}_measureArea",this.ID); 
                areaMeasureControl.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
                // These options are passed to the client control as they are: persist keeps the
                // drawn sketch and immediate updates the measurement while drawing.
                areaMeasureControl.Options = "persist:true,immediate:true";
                map.AddOLControl(areaMeasureControl);

                Talbenor.Web.UI.OpenLayers.OLMeasureLine distanceMeasureControl = new Talbenor.Web.UI.OpenLayers.OLMeasureLine();
                distanceMeasureControl.ID = string.Format("{0}_measureLine",this.ID);
                distanceMeasureControl.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
                distanceMeasureControl.Options = "persist:true,immediate:true";
                map.AddOLControl(distanceMeasureControl);
            }
        }
    }
}
