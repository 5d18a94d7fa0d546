/*
 * Renders a labelled text box for choosing a fill pattern and creates a client-side
 * Talbenor.UI.PatternPickerControl. The client object gets the current value, a list of pattern
 * icons and a flag for updatable icons. CreateChildControls builds the markup, OnPreRender emits
 * the scripts and the constructor call, and GetIcons turns the Icons array into JavaScript object
 * text using Pattern.GetJson. Markup and script are produced only when the control is visible and
 * licensed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.Drawing
{
    public class PatternPickerControl : ControlBase, INamingContainer
    {
        private string m_labelText;
        private string m_value;
        private bool m_usesIcons;
        private Pattern[] m_icons;

        /// <summary>
        /// Builds a div with CssClass holding a Label and the TextBox PatternPickerTextBox, and
        /// links the label to the text box through AssociatedControlID.
        /// </summary>
        protected override void CreateChildControls() {
            base.CreateChildControls();
            var container = new HtmlGenericControl("div");
            container.Attributes.Add("class", CssClass);
            Controls.Add(container);
            var label = new Label() {Text = m_labelText};
            container.Controls.Add(label);
            m_patternTextBox = new TextBox() {ID = "PatternPickerTextBox"};
            container.Controls.Add(m_patternTextBox);
            label.AssociatedControlID = m_patternTextBox.ID;
        }

        protected override void Render(HtmlTextWriter writer) {
            if (this.Visible && IsLicenced()) {
                this.RenderChildren(writer);
            }
        }

        public override bool IsLicenced() {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Visible && IsLicenced())
            {
                // Debug mode emits the pattern picker library and the control script separately;
                // otherwise a single minimised file is emitted.
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Talbenor.PatternPicker.js", "Talbenor.Web.UI.Script.Talbenor.PatternPicker.js");
                    EmitJavascriptFrom("PatternPickerControl.js", "Talbenor.Web.UI.Controls.Drawing.Resources.PatternPickerControl.js");
                }
                else {
                    EmitJavascriptFrom("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
                }

                var proposedScript = "<script type=\"text/javascript\">\r\n" 
                + "//<![CDATA[\r\n" + 
                @" Talbenor.{1} = new Talbenor.UI.PatternPickerControl({{ id:'{1}', parentControl: '{0}', value:{2}, icons: [{3}], usesIcons:{4} }});" 
                + "\r\n" + "//]]\r\n" + "</script>";
                // GetIcons fills the square brackets in icons: [{3}], so an empty result gives an
                // empty JavaScript array. UsesUpdatableIcons is lowercased into a JavaScript
                // boolean.
                RenderJavascript(this.ID,
                                 String.Format(proposedScript, ClientID, ID, GetJsonString(m_value), GetIcons(),
                                               m_usesIcons.ToString().ToLower()));
            }
        }

         private TextBox m_patternTextBox;

        /// <summary>
        /// Joins the JSON of each pattern with commas; a null or empty Icons array yields an empty
        /// string. With two patterns the loop gives {...},{...}, and the trailing comma is then
        /// removed.
        /// </summary>
        private string GetIcons() {
            var buffer = new StringBuilder();
            if (Icons != null) {
                foreach (var pattern in Icons) {
                    buffer.AppendFormat("{0},",pattern.GetJson());
                }
            }
            // The length check keeps the index valid when no pattern was appended.
            if (buffer.Length > 0 && buffer[buffer.Length - 1] == ',') buffer.Remove(buffer.Length - 1, 1);
            return buffer.ToString();
        }

        #region Properties
        /// <summary>
        /// Sent to the client under the key usesIcons.
        /// </summary>
        public bool UsesUpdatableIcons {
            get { return m_usesIcons; }
            set { m_usesIcons = value; }
        }
        public string LabelText {
            get { return m_labelText; }
            set { m_labelText = value; }
        }

        public string Value {
            get { return m_value; }
            set { m_value = value; }
        }

        public Pattern[] Icons {
            get { return m_icons; }
            set { m_icons = value; }
        }
        #endregion
    }

    /// <summary>
    /// Describes one pattern icon by URL, name, width and height.
    /// </summary>
    public class Pattern
    {
        public string Url { get; set; }
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Url and Name are JSON-encoded strings, while Width and Height are written as bare
        /// integers, for example { url:..., name:..., width:16,height:16 }.
        /// </summary>
        public string GetJson()
        {
            return String.Format("{{ url:{0}, name:{1}, width:{2},height:{3} }}", Utilities.GetJsonString(Url),Utilities.GetJsonString(Name), Width, Height);
        }

    }
}
