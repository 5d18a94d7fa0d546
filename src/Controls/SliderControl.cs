/*
 * Produces the server-side markup for a slider: an outer div holding a minimum label, the slider
 * div, a maximum label, a spacer and a text line. The client class SliderControl brings the slider
 * to life in the browser. OnPreRender passes it min, max, step, value and optional custom values,
 * formatted with the invariant culture. Render writes only the children, so the outer div, which
 * carries CssClass and ToolTip, is the outermost element. Like the other map controls, it is gated
 * by the same licence feature string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls
{
    public class SliderControl : ControlBase, INamingContainer
    {
        /// <summary>
        /// This div with ID "SliderControl" is the element both labels point to, and the client
        /// script works against it.
        /// </summary>
        private HtmlGenericControl m_sliderControl;

        public string SliderText { get; set; }

        private String m_minLabel;
        private String m_maxLabel;

        private String m_leftLabelCssClass;
        private String m_rightLabelCssClass;
        private String m_sliderContainerCssClass;

        /// <summary>
        /// These doubles default to 0, so an unconfigured slider is sent min:0, max:0, step:0,
        /// value:0.
        /// </summary>
        private double m_min;
        private double m_max;
        private double m_step;
        private double m_value;


        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A hidden slider registers no script, and ASP.NET does not call Render for invisible
            // controls either.
            if (Visible)
            {

                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("SliderControl.js", typeof(SliderControl).Namespace + ".Resources.SliderControl.js");
                }

                // The invariant culture keeps the decimal point a dot, so the output stays valid
                // JavaScript under cultures such as de-DE, where 0.5 would otherwise print as 0,5.
                // For example, Min 0, Max 1, Step 0.1, Value 0.5 and CustomValues {10, 20} give
                // "min:0, max:1, step:0.1, value:0.5,customValues:[10,20]". A null CustomValues
                // gives an empty array.
                String Script = String.Format(CultureInfo.InvariantCulture,
                    "<script type=\"text/javascript\">\r\n//<![CDATA[\r\n Talbenor.{1} = new Talbenor.UI.SliderControl({{ id:'{1}', parentControl: '{0}', min:{2}, max:{3}, step:{4}, value:{5},customValues:[{6}] }});\r\n//]]\r\n</script>",
                    this.ClientID,
                    this.ID,
                    m_min,
                    m_max,
                    m_step,
                    m_value,
                    (CustomValues != null ? String.Join(",", CustomValues) : ""));

                RenderJavascript(ID, Script);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            HtmlGenericControl SliderContainer = new HtmlGenericControl("div");
            SliderContainer.ID = "SliderContainer";
            // The control's CssClass and ToolTip go on this inner div rather than on a wrapper of
            // the control itself.
            SliderContainer.Attributes.Add("class", CssClass);
            SliderContainer.Attributes.Add("title", ToolTip);
            this.Controls.Add(SliderContainer);

            #region Left Label

            HtmlGenericControl LeftLabelContainer = new HtmlGenericControl("div");
            LeftLabelContainer.Attributes.Add("class", m_leftLabelCssClass);
            SliderContainer.Controls.Add(LeftLabelContainer);


            #endregion Left Label

            #region Slider Control

            HtmlGenericControl SliderControlContainer = new HtmlGenericControl("div");
            SliderControlContainer.Attributes.Add("class", m_sliderContainerCssClass);
            SliderContainer.Controls.Add(SliderControlContainer);

            #endregion Slider Control

            #region Right Label

            HtmlGenericControl RightLabelContainer = new HtmlGenericControl("div");
            RightLabelContainer.Attributes.Add("class", m_rightLabelCssClass);
            SliderContainer.Controls.Add(RightLabelContainer);


            #endregion Right Label

            //fix to ensure container is sized correcty
            HtmlGenericControl clearfix = new HtmlGenericControl("div");
            // An empty div with class "spacer" follows the three label and slider columns, ahead
            // of the text line.
            clearfix.Attributes.Add("class", "spacer");
            SliderContainer.Controls.Add(clearfix);

            #region SliderText
            HtmlGenericControl SliderTextContainer = new HtmlGenericControl("div");
            SliderTextContainer.Attributes.Add("class", "sliderTextContainer");

            HtmlGenericControl sliderTextSpan = new HtmlGenericControl("span");
            sliderTextSpan.Attributes.Add("class", "sliderText");
            // SliderText is set as InnerHtml, so markup in it is rendered.
            sliderTextSpan.InnerHtml = SliderText;
            SliderTextContainer.Controls.Add(sliderTextSpan);

            SliderContainer.Controls.Add(SliderTextContainer);

            #endregion SliderText

            #region Setup Controls

            // The labels are filled only after their containers are attached, so they sit inside
            // the left and right columns.
            Label LeftLabel = new Label();
            LeftLabel.Text = m_minLabel;
            LeftLabelContainer.Controls.Add(LeftLabel);


            m_sliderControl = new HtmlGenericControl("div");
            m_sliderControl.ID = "SliderControl";
            SliderControlContainer.Controls.Add(m_sliderControl);


            Label RightLabel = new Label();
            RightLabel.Text = m_maxLabel;
            RightLabelContainer.Controls.Add(RightLabel);

            // AssociatedControlID makes both labels render as label elements whose for attribute
            // names the slider div. The ID must be set, as it is above, before the labels render.
            LeftLabel.AssociatedControlID = m_sliderControl.ID;
            RightLabel.AssociatedControlID = m_sliderControl.ID;

            #endregion
        }

        #region Properties

        public double Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        public double Max
        {
            get { return m_max; }
            set { m_max = value; }
        }

        public double Step
        {
            get { return m_step; }
            set { m_step = value; }
        }

        public double Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public String MinLabel
        {
            get { return m_minLabel; }
            set { m_minLabel = value; }
        }

        public String MaxLabel
        {
            get { return m_maxLabel; }
            set { m_maxLabel = value; }
        }

        public String LeftLabelCssClass
        {
            get { return m_leftLabelCssClass; }
            set { m_leftLabelCssClass = value; }
        }

        public String RightLabelCssClass
        {
            get { return m_rightLabelCssClass; }
            set { m_rightLabelCssClass = value; }
        }

        public String SliderContainerCssClass
        {
            get { return m_sliderContainerCssClass; }
            set { m_sliderContainerCssClass = value; }
        }

        /// <summary>
        /// Only integers are accepted. They are joined with commas into the client's customValues
        /// array.
        /// </summary>
        public int[] CustomValues { get; set; }
        #endregion

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
