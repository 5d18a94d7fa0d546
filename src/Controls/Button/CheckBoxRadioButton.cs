using System.Web.UI;
namespace Talbenor.Web.UI.Controls.Button
{
    /// <summary>
    /// <para>
    /// Server control to render an html checkbox or radiobutton with a Talbenor.UI.CheckBoxRadioButton attached.
    /// </para><para>
    /// Supported Properties:-
    /// </para><para>
    /// CheckedCssClass
    /// IconCssClass
    /// LabelCssClass
    /// ButtonGroup
    /// LabelText
    /// IsCheckBox
    /// ChangeHandler
    /// Checked
    /// </para>
    /// </summary>
    [ToolboxData("<{0}:RadioButton runat=server></{0}:RadioButton>")]	
    public class CheckBoxRadioButton : ButtonBase
    {
        /// <summary>
        /// The toolbox tag is RadioButton, but IsCheckBox selects whether a checkbox or a radio
        /// input is rendered.
        /// </summary>
        public CheckBoxRadioButton() : base("Talbenor.UI.CheckBoxRadioButton") { }

        #region Properties
        /// <summary>
        /// Checked if true
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// script to execute when the button is changedd
        /// </summary>
        public string ChangeHandler { get; set; }

        /// <summary>
        /// Icon css class
        /// </summary>
        public string IconCssClass { get; set; }

        /// <summary>
        /// css class when checked
        /// </summary>
        public string CheckedCssClass { get; set; }

        /// <summary>
        /// css class for the text label
        /// </summary>
        public string LabelCssClass { get; set; }

        /// <summary>
        /// Group the button is in if radio
        /// </summary>
        public string ButtonGroup { get; set; }

        /// <summary>
        /// Checkbox if true, radioButton if false
        /// </summary>
        public bool IsCheckBox { get; set; }

        /// <summary>
        /// text for the label
        /// </summary>
        public string LabelText { get; set; }
        #endregion

        #region Control Overrides
        /// <summary>
        /// javascript (only renders in debug mode)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Visible && this.IsLicenced())
            {
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    this.EmitJavascriptFrom("CheckBoxRadioButton.js", "Talbenor.Web.UI.Controls.Button.Resources.CheckBoxRadioButton.js");
                }
            }
        }
        /// <summary>
        /// html render
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Renders nothing when hidden or unlicensed.
            if (this.Visible && this.IsLicenced())
            {
                string htmlChecked = "";
                if (Checked)
                    htmlChecked = "checked";
                // ButtonGroup becomes the input name, which groups radio inputs together. The
                // label "for" points at the input id, and the container id is that id plus
                // "_container". When Checked is false, placeholder {5} is empty and no checked
                // attribute is written.
                writer.Write("<div id=\"{0}_container\" class=\"{1}\"><label for=\"{0}\" title=\"{2}\" >{6}</label><input name=\"{3}\" id=\"{0}\" type=\"{4}\" {5}/></div>"
                    , this.ID, this.CssClass, this.ToolTip, this.ButtonGroup, IsCheckBox ? "checkbox" : "radio", htmlChecked, EscapeInvalidJavascriptChars(LabelText));
            }

        }
        /// <summary>
        /// jquery checkboxradio config
        /// </summary>
        /// <returns></returns>
        protected override string GetButtonConfig()
        {
            // Doubled braces produce literal braces; the three css classes map onto the jQuery UI
            // checkboxradio class keys shown.
            return string.Format("icon:true,classes:{{\"ui-checkboxradio-checked\":{0},\"ui-checkboxradio-icon\":{1},\"ui-checkboxradio-label\":{2} }}",
                                 GetJsonString(CheckedCssClass), GetJsonString(IconCssClass), GetJsonString(LabelCssClass));
        }

        protected override string GetConfig()
        {
            return string.Format("{0}, changeHandler:{1}", base.GetConfig(), GetJsonFunction(ChangeHandler));
        }

        #endregion
    }
}
