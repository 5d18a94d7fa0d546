// Stand-in for ComponentArt.Web.UI.CallBack (outside code no registry serves). Own code written from this
// product's callers, with its own wire format: a request whose form fields (or query string) carry
// Cart_<ClientID>_Callback is a callback to this control; its values of Cart_<ClientID>_Callback_Param are the
// parameters. Such a request raises Callback and is answered with what the handler wrote to Output.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A server control that answers client callbacks: the client posts parameters, the server raises
    /// <see cref="Callback"/> and sends back the markup the handler wrote, which the client puts in the control's
    /// area on the page.
    /// </summary>
    public class CallBack : Control
    {
        /// <summary>
        /// Handles a callback request.
        /// </summary>
        public delegate void CallbackEventHandler(object sender, CallBackEventArgs e);

        private const string ClientScriptFormat =
            "window['{0}'] = {{ id: '{0}', url: '{1}', field: '{2}', loadingPanel: '{3}',\r\n" +
            "  callback: function () {{\r\n" +
            "    var self = this, el = document.getElementById(self.id), body = [encodeURIComponent(self.field) + '=1'];\r\n" +
            "    for (var i = 0; i < arguments.length; i++) body.push(encodeURIComponent(self.field + '_Param') + '=' + encodeURIComponent(arguments[i]));\r\n" +
            "    if (self.loadingPanel) el.innerHTML = self.loadingPanel;\r\n" +
            "    var x = new XMLHttpRequest();\r\n" +
            "    x.open('POST', self.url, true);\r\n" +
            "    x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');\r\n" +
            "    x.onreadystatechange = function () {{\r\n" +
            "      if (x.readyState != 4) return;\r\n" +
            "      if (x.status != 200) {{ el.innerHTML = ''; if (x.responseText) alert(x.responseText); return; }}\r\n" +
            "      el.innerHTML = x.responseText;\r\n" +
            "      var s = el.getElementsByTagName('script');\r\n" +
            "      for (var j = 0; j < s.length; j++) (0, eval)(s[j].text);\r\n" +
            "    }};\r\n" +
            "    x.send(body.join('&'));\r\n" +
            "  }}\r\n" +
            "}};\r\n";

        /// <summary>
        /// Raised when a request carries this control's callback parameters; what the handler writes to
        /// <see cref="CallBackEventArgs.Output"/> is the answer.
        /// </summary>
        public event CallbackEventHandler Callback;

        /// <summary>
        /// The URL the client posts its callbacks to; the page's own URL when not set.
        /// </summary>
        public string CallbackPrefix { get; set; }

        /// <summary>
        /// The markup the client shows in the control's area while a callback is under way.
        /// </summary>
        public ClientTemplate LoadingPanelClientTemplate { get; set; }

        /// <summary>
        /// When set, an error answer carries the whole exception (with its stack) rather than only its message.
        /// </summary>
        public bool Debug { get; set; }

        /// <summary>
        /// When set, an exception from a handler is answered to the client as an error (status 500 with the
        /// message); otherwise it goes on to the page's own error handling.
        /// </summary>
        public bool CatchServerErrors { get; set; }

        /// <summary>
        /// Answers the request when it is a callback to this control. This runs at PreRender so that handlers
        /// attached while the page's child controls are created are in place.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            NameValueCollection fields = CallbackRequest.Find(Context, CallbackRequest.FieldName(this, "Callback"));

            if (fields == null)
                return;

            string[] parameters = fields.GetValues(CallbackRequest.FieldName(this, "Callback_Param")) ?? new string[0];
            StringWriter text = new StringWriter();

            try
            {
                using (HtmlTextWriter output = new HtmlTextWriter(text))
                {
                    if (Callback != null)
                        Callback(this, new CallBackEventArgs(parameters, output));

                    output.Flush();
                }
            }
            catch (Exception ex)
            {
                if (!CatchServerErrors)
                    throw;

                CallbackRequest.Answer(Page, 500, "text/plain", Debug ? ex.ToString() : ex.Message);
                return;
            }

            CallbackRequest.Answer(Page, 200, "text/html", text.ToString());
        }

        /// <summary>
        /// Renders the control's area with its content, and the client object (named by the client ID) whose
        /// <c>callback(...)</c> posts its arguments as this control's parameters.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\">", ClientID);
            RenderChildren(writer);
            writer.Write("</div>");

            string url = string.IsNullOrEmpty(CallbackPrefix) ? Page.Request.RawUrl : CallbackPrefix;
            string loadingPanel = LoadingPanelClientTemplate == null ? string.Empty : LoadingPanelClientTemplate.Text;

            writer.Write("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n");
            writer.Write(ClientScriptFormat, ClientID, HttpUtility.JavaScriptStringEncode(url), CallbackRequest.FieldName(this, "Callback"), loadingPanel);
            writer.Write("//]]>\r\n</script>");
        }
    }
}
