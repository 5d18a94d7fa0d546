using System.Web.UI;
using System.ComponentModel;

namespace Talbenor.Web.UI.GoogleAnalytics
{
    /// <summary>
    /// Invisible control used to track how the ASP.NET components are downloaded by customers
    /// </summary>
    [ToolboxData("<{0}:GoogleAnalytics runat=server></{0}:GoogleAnalytics>")]
    [ToolboxItem(true)]
    public class GoogleAnalytics : ControlBase
    {
        #region Fields

        /// <summary>
        /// Web Property ID
        /// </summary>

        private string m_webPropertyId;
        #endregion

        #region Constructor
        /// <summary>
        /// Initialise a new instance of <see cref="GoogleAnalytics"/>
        /// </summary>
        public GoogleAnalytics()
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the WebPropertyId
        /// </summary>
        public string WebPropertyId
        {
            get { return m_webPropertyId; }
            set
            {
                m_webPropertyId = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Render html output for this control
        /// </summary>
        /// <param name="writer">The html writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Only renders when visible and licensed; otherwise nothing at all is written.
            if (Visible)
            {
                if (IsLicenced())
                {
                    writer.WriteLine("<script type=\"text/javascript\">");
                    writer.WriteLine("//<![CDATA[");
                    writer.WriteLine("var _gaq = _gaq || [];");
                    // The property id goes into a quoted script string unescaped, so it must not
                    // contain a single quote.
                    writer.WriteLine(string.Format("_gaq.push(['_setAccount', '{0}']);", m_webPropertyId));
                    writer.WriteLine("_gaq.push(['_trackPageview']);");
                    writer.WriteLine("(function() {");
                    writer.WriteLine("var ga = document.createElement('script'); ga.type = 'text/javascript'; ga.async = true;");
                    // Picks the script host to match the page protocol so an https page does not
                    // load the script over http.
                    writer.WriteLine("ga.src = ('https:' == document.location.protocol ? 'https://ssl' : 'http://www') + '.google-analytics.com/ga.js';");
                    writer.WriteLine("var s = document.getElementsByTagName('script')[0]; s.parentNode.insertBefore(ga, s);");
                    writer.WriteLine("})();");
                    writer.WriteLine("//]]>");
                    writer.WriteLine("</script>");
                }
            }
        }
        #endregion
    }
}
