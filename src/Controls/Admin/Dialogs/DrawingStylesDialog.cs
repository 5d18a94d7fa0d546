/*
 * Hosts a StyleControl child that edits a drawing style. It gives the child a fixed starting style
 * along with the CSS classes, flags, intent, style type and sample text that the page sets through
 * this dialog's properties. Every property only wraps its field, and the values are copied into
 * the child when CreateChildControls runs, so they must be set before then. The child is both
 * stored as AdminControl on AdminDialogBase and added to Controls. Pre-render emits
 * DrawingStylesDialog.js when debugging is enabled and Admin.Mini.js otherwise, and IsLicenced
 * checks a fixed feature key and version.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.Common;
using Talbenor.Web.UI.Controls.Admin.Styles;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Admin.Dialogs
{
    /// <summary>
    /// A dialog that renders a StyleControl
    /// </summary>
    [ToolboxData("<{0}:DrawingStylesDialog runat=server></{0}:DrawingStylesDialog>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public sealed class DrawingStylesDialog : AdminDialogBase, INamingContainer
    {
        /// <summary>
        /// The string fields stay null unless the page sets them. Those handed to the child reach
        /// it as null in that case.
        /// </summary>
        private string m_previewContainerCssClass;
        private string m_previewImageCssClass;
        private string m_canvasCssClass;
        private string m_radioButtonCssClass;
        private string m_pickerLeftCssClass;
        private string m_pickerRightCssClass;
        private string m_styleContainerCssClass;
        private string m_pointStyleCssClass;
        private string m_lineStyleCssClass;
        private string m_lineColourCssClass;
        private string m_fillColourCssClass;
        private string m_lineColourLabel;
        private string m_fillColourLabel;
        private string m_lineStyleLabel;
        private string m_pointStyleLabel;
        private string m_transparentLabel;
        private string m_opaqueLabel;
        private string m_sampleText;
        /// <summary>
        /// These flags default to false, so each matching child option is passed as false unless
        /// the page sets it.
        /// </summary>
        private bool m_showHexColour;
        /// <summary>
        /// When unset, the style type and intent hold their enum's zero value, and that is what the
        /// child receives.
        /// </summary>
        private StyleTypeEnum m_styleType;
        private IntentTypeEnum m_intent;
        private bool m_showPinControl;
        private bool m_showTextControls;
        private bool m_showTextControlSeparator;
        /// <summary>
        /// Holds the StyleControl built in CreateChildControls, the same instance that is handed to
        /// the base class as AdminControl.
        /// </summary>
        private StyleControl m_drawingStyleControl;

        public DrawingStylesDialog()
            : base("Talbenor.UI.Admin.Dialogs.DrawingStylesDialog")
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("DrawingStylesDialog.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.DrawingStylesDialog.js");
            }
            else
            {
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }

        /// <summary>
        /// The base controls are created first, so the style control is added after them.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The child ID is built from this dialog's ID: an ID of "LineStyle" gives
            // "LineStyle_StyleControl". A null ID formats as empty, giving "_StyleControl". The
            // starting style is fixed here and comes from no property: a #FF0000 line of width 1
            // at 0.5 stroke opacity, a #000000 fill at 0.5 fill opacity, and null line and point
            // styles. The picker and style-container classes are read from the fields directly,
            // which is the same as reading their properties because those only wrap the fields.
            m_drawingStyleControl = new StyleControl
            {
                ID = string.Format("{0}_StyleControl", ID),
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                CanvasCssClass = CanvasCssClass,
                PreviewContainerCssClass = PreviewContainerCssClass,
                PreviewImageCssClass = PreviewImageCssClass,
                LineColour = "#FF0000",
                FillOpacity = 0.5,
                StrokeOpacity = 0.5,
                FillColour = "#000000",
                LineStyle = null,
                PointStyle = null,
                LineWidth = 1,
                PickerLeftCssClass = m_pickerLeftCssClass,
                PickerRightCssClass = m_pickerRightCssClass,
                StyleContainerCssClass = m_styleContainerCssClass,
                IntentName = Intent,
                StyleType = StyleType,
                ShowPinControl = ShowPinControl,
                ShowTextControls = ShowTextControls,
                ShowSeparator = ShowTextControlSeparator,
                Text = SampleText,
                ShowHexColour = ShowHexColour,
                FillColourCssClass = FillColourCssClass,
                LineStyleCssClass = LineStyleCssClass,
                LineColourCssClass = LineColourCssClass,
                PointStyleCssClass = PointStyleCssClass,
                InstructionText = InstructionText,
                AllowParentToRender = true                
            };

            // AdminControl is set before the child joins Controls, so the base class and the
            // control tree hold the same instance.
            AdminControl = m_drawingStyleControl;

            Controls.Add(m_drawingStyleControl);
        }

        /// <summary>
        /// This class, together with the line-colour, fill-colour, preview, canvas, picker and
        /// container class properties, is copied to the child property of the same name.
        /// </summary>
        public string PointStyleCssClass
        {
            get { return m_pointStyleCssClass; }
            set { m_pointStyleCssClass = value; }
        }

        public string LineStyleCssClass
        {
            get { return m_lineStyleCssClass; }
            set { m_lineStyleCssClass = value; }
        }

        public string LineColourCssClass
        {
            get { return m_lineColourCssClass; }
            set { m_lineColourCssClass = value; }
        }

        public string FillColourCssClass
        {
            get { return m_fillColourCssClass; }
            set { m_fillColourCssClass = value; }
        }

        public bool ShowHexColour
        {
            get { return m_showHexColour; }
            set { m_showHexColour = value; }
        }

        public string PreviewContainerCssClass
        {
            get { return m_previewContainerCssClass; }
            set { m_previewContainerCssClass = value; }
        }

        public string PreviewImageCssClass
        {
            get { return m_previewImageCssClass; }
            set { m_previewImageCssClass = value; }
        }

        public string CanvasCssClass
        {
            get { return m_canvasCssClass; }
            set { m_canvasCssClass = value; }
        }

        public string LineColourLabel
        {
            get { return m_lineColourLabel; }
            set { m_lineColourLabel = value; }
        }

        public string FillColourLabel
        {
            get { return m_fillColourLabel; }
            set { m_fillColourLabel = value; }
        }

        public string LineStyleLabel
        {
            get { return m_lineStyleLabel; }
            set { m_lineStyleLabel = value; }
        }

        public string PointStyleLabel
        {
            get { return m_pointStyleLabel; }
            set { m_pointStyleLabel = value; }
        }

        public string RadioButtonCssClass
        {
            get { return m_radioButtonCssClass; }
            set { m_radioButtonCssClass = value; }
        }        

        public string TransparentLabel
        {
            get { return m_transparentLabel; }
            set { m_transparentLabel = value; }
        }

        public string OpacqueLabel
        {
            get { return m_opaqueLabel; }
            set { m_opaqueLabel = value; }
        }

        public string PickerLeftCssClass
        {
            get { return m_pickerLeftCssClass; }
            set { m_pickerLeftCssClass = value; }
        }

        public string PickerRightCssClass
        {
            get { return m_pickerRightCssClass; }
            set { m_pickerRightCssClass = value; }
        }
              
        public string StyleContainerCssClass
        {
            get { return m_styleContainerCssClass; }
            set { m_styleContainerCssClass = value; }
        }

        /// <summary>
        /// Handed to the child as IntentName.
        /// </summary>
        public IntentTypeEnum Intent
        {
            get { return m_intent; }
            set { m_intent = value; }
        }

        public StyleTypeEnum StyleType
        {
            get { return m_styleType; }
            set { m_styleType = value; }
        }

        public bool ShowTextControls
        {
            get { return m_showTextControls; }
            set { m_showTextControls = value; }
        }

        public bool ShowPinControl
        {
            get { return m_showPinControl; }
            set { m_showPinControl = value; }
        }

        /// <summary>
        /// Handed to the child as its Text property.
        /// </summary>
        public string SampleText
        {
            get { return m_sampleText; }
            set { m_sampleText = value; }
        }

        /// <summary>
        /// Handed to the child as ShowSeparator, a property whose name differs from this one.
        /// </summary>
        public bool ShowTextControlSeparator
        {
            get { return m_showTextControlSeparator; }
            set { m_showTextControlSeparator = value; }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
