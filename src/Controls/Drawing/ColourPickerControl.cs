/*
 * Renders a labelled text box for picking a colour and creates a client-side
 * Talbenor.UI.ColourPickerControl bound to it. CreateChildControls builds the markup. OnPreRender
 * emits the jQuery scripts and the picker script, then registers a constructor call carrying the
 * initial Value and ShowHexField. Both steps run only when the control is visible and licensed.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Configuration.Util;

namespace Talbenor.Web.UI.Controls.Drawing
{
    public class ColourPickerControl : ControlBase, INamingContainer
    {
        private string m_labelText;
        private string m_value;
        private bool m_showHexField;

        public ColourPickerControl() {
        }

        public string LabelText {
            get { return m_labelText; }
            set { m_labelText = value; }
        }

        public string Value {
            get { return m_value; }
            set { m_value = value; }
        }


        public bool ShowHexField {
            get { return m_showHexField; }
            set { m_showHexField = value; }
        }

        /// <summary>
        /// Kept as a field so that its ID is available when the label is linked to it.
        /// </summary>
        private TextBox m_colourTextBox;
        /// <summary>
        /// Builds a div carrying CssClass that holds a Label and a TextBox with the fixed ID
        /// ColourPickerTextBox. Setting AssociatedControlID makes the label render as a label
        /// element pointing at the text box.
        /// </summary>
        protected override void CreateChildControls() {
            base.CreateChildControls();
            var container = new HtmlGenericControl("div");
            container.Attributes.Add("class", CssClass);
            Controls.Add(container);
            var label = new Label() { Text = m_labelText };
            container.Controls.Add(label);
            m_colourTextBox = new TextBox() {ID ="ColourPickerTextBox"  };
            container.Controls.Add(m_colourTextBox);
            label.AssociatedControlID = m_colourTextBox.ID;
        }

        protected override void Render(HtmlTextWriter writer) {
            if (Visible && IsLicenced()) {
                this.RenderChildren(writer);
            }
        }

        public override bool IsLicenced() {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Visible && this.IsLicenced())
            {
                Talbenor.Configuration.Util.Utilities.GetConfigConnector();

				// jQuery and jQuery UI are emitted in every mode, ahead of the picker scripts.
				EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
				//Javascript for this control has been merged into the OpenLayers.Talbenor.MergedUIControls.js file
				if(System.Web.HttpContext.Current.IsDebuggingEnabled)
				{
					// In debug mode the colour picker plugin and the control script are emitted as
					// separate resources. Otherwise a single combined minimised file is emitted
					// instead.
					EmitJavascriptFrom("colorPicker.js", "Talbenor.Web.UI.Script.colorPicker.jquery.colorPicker.js");
					EmitJavascriptFrom("ColourPickerControl.js", "Talbenor.Web.UI.Controls.Drawing.Resources.ColourPickerControl.js");
				}
				else
				{
					EmitJavascriptFrom("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
				}
                var proposedScript = "<script type=\"text/javascript\">\r\n" +
                                     "//<![CDATA[\r\n" +
                                     @" Talbenor.{1} = new Talbenor.UI.ColourPickerControl({{ id:'{1}', parentControl: '{0}', value:{2}, showHexField:{3} }});" + "\r\n" +
                                     "//]]\r\n" +
                                     "</script>";
                // Value is JSON-encoded. ShowHexField is lowercased because bool.ToString gives
                // True or False, which are not JavaScript literals.
                RenderJavascript(this.ID, String.Format(proposedScript, ClientID, ID, GetJsonString(m_value),
                                                        ShowHexField.ToString().ToLower()));
            }
        }
    }
}
