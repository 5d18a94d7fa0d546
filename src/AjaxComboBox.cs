/*
 * Renders a combo box whose entries come from a URL rather than from markup items. It adds chunk
 * size, delay and minimum-character settings to the base ComboBox and writes them into one client
 * constructor call, along with the inherited initial text, error text, loading and row-selected
 * settings. Scripts are registered during pre-render and the div plus inline script are written at
 * render, in both cases only when the control is visible and IsLicenced returns true.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web;
using System.Resources;

namespace Talbenor.Web.UI
{
    /// <summary>
    /// ComboBox control that has its entries provided from an AJAX enabled web service
    /// </summary>
    [ToolboxData("<{0}:AjaxComboBox runat=server></{0}:AjaxComboBox>")]
	public class AjaxComboBox : ComboBox
	{
        private int m_minChars;
        private int m_delay;
        private int m_resultsChunkSize;
        private string m_enterPressedEventHandler;
        private string m_url;

        /// <summary>
        /// Defaults are 50 results per chunk, 4 typed characters before a request, and a delay
        /// value of 750 that is passed to the client unchanged.
        /// </summary>
        public AjaxComboBox()
        {
            m_resultsChunkSize = 50;
            m_minChars = 4;
            m_delay = 750;
        }

        public int MinimumChars
        {
            get { return m_minChars; }
            set { m_minChars = value; }
        }

        public int Delay
        {
            get { return m_delay; }
            set { m_delay = value; }
        }

        public int ResultsChunkSize
        {
            get { return m_resultsChunkSize; }
            set { m_resultsChunkSize = value; }
        }

        public string ClientEnterPressedEventHandler
        {
            get { return m_enterPressedEventHandler; }
            set { m_enterPressedEventHandler = value; }
        }

        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The base ComboBox pre-render registers the jQuery, ExtJS and combo scripts; only
            // debug builds add the separate AjaxComboBox script here, and otherwise nothing beyond
            // the base scripts is added.
            base.OnPreRender(e);
            if (Visible && IsLicenced())
            {
                    if (HttpContext.Current.IsDebuggingEnabled)
                        EmitJavascriptFrom("AjaxComboBox", "Talbenor.Web.UI.Controls.Resources.AjaxComboBox.js");
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Visible && IsLicenced())
            {

                writer.Write("<div id=\"{0}\" class=\"{1}\"></div>\r\n", ID, CssClass);

                // This replaces the base render, so Items, Disabled and DropDownStyle are not
                // written out. Doubled braces become the literal braces of the options object, and
                // the numeric settings are written unquoted.
                writer.Write("<script type=\"text/javascript\" >\r\n"
                    + "//<![CDATA[\r\n"
                    + "var {0} = new Talbenor.UI.AjaxComboBox(" +
                    "{{id:'{0}',applyTo:'{0}',resultsChunkSize:{1},delay:{2},minChars:{3},initialText:{4},enterPressedEventHandler:{5}, url:{6}, errorText:{7}, rowSelectedCallback:{8},loading:{9} }})\r\n"
                    + "//]]\r\n"
                    + "</script>",
                    ID,
                    m_resultsChunkSize,
                    m_delay,
                    m_minChars,
                    GetJsonString(InitialText),
                    GetJsonString(m_enterPressedEventHandler),
                    GetJsonString(m_url),
                    GetJsonString(ErrorText),
                    GetJsonString(ClientSideRowSelected),
                    GetLoadingJson());
            }
        }
	}
}
