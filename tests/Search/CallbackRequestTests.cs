using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// Callback and combo-box data requests answered through the ComponentArt stand-in over a whole page
    /// request, with the controls built as the search, nearest and report controls build them in
    /// CreateChildControls.
    /// </summary>
    public class CallbackRequestTests
    {
        /// <summary>
        /// Built as AboutPropertyControl / FMNControl / ReportControl do: the CallBack joins a container first and
        /// its handler is attached after, while the child controls are created.
        /// </summary>
        private class CallbackHost : CompositeControl
        {
            public int Raised;

            protected override void CreateChildControls()
            {
                var container = new HtmlGenericControl("div") { ID = "AMPControlContainer" };
                Controls.Add(container);
                var callback = new CallBack { ID = "AMPCallback", CatchServerErrors = true };
                container.Controls.Add(callback);
                callback.LoadingPanelClientTemplate = new ClientTemplate { Text = "<div>Loading<\\/div>" };
                callback.Callback += new CallBack.CallbackEventHandler(Answer);
            }

            private void Answer(object sender, CallBackEventArgs e)
            {
                Raised++;
                if (e.Parameters[0] == "FAIL")
                    throw new Exception("Search failed");
                e.Output.Write("<div id=\"AMPResultsContainer\">{0}</div>", string.Join("|", e.Parameters));
            }
        }

        /// <summary>
        /// Built as SingleSearchControl does: a combo box in CallBack running mode whose DataRequested handler adds
        /// one page of items and sets ItemCount.
        /// </summary>
        private class ComboHost : CompositeControl
        {
            protected override void CreateChildControls()
            {
                var combo = new ComponentArt.Web.UI.ComboBox { RunningMode = ComboBoxRunningMode.CallBack, ID = "Search", DropDownPageSize = 20 };
                combo.DataRequested += (s, e) =>
                {
                    for (int i = e.StartIndex; i < e.StartIndex + e.NumItems; i++)
                        combo.Items.Add(new ComboBoxItem(e.Filter + " " + i) { Value = i + ":" + (i * 2) });
                    combo.ItemCount = e.StartIndex + e.NumItems + combo.DropDownPageSize;
                };
                Controls.Add(combo);
            }
        }

        private static string Run(Control host, string query, out int status)
        {
            var page = new Page();
            page.Controls.Add(new LiteralControl("<html><body>"));
            page.Controls.Add(host);
            page.Controls.Add(new LiteralControl("</body></html>"));
            var writer = new StringWriter();
            var context = new HttpContext(new HttpRequest("Search.aspx", "http://127.0.0.1/Search.aspx", query), new HttpResponse(writer));
            page.ProcessRequest(context);
            context.Response.Flush();
            status = context.Response.StatusCode;
            return writer.ToString();
        }

        [Fact]
        public void CallbackRequestIsAnsweredWithWhatTheHandlerWrote()
        {
            var host = new CallbackHost { ID = "AMP" };
            string answer = Run(host, "Cart_AMP_AMPCallback_Callback=1&Cart_AMP_AMPCallback_Callback_Param=ABOUTPROPERTY" +
                "&Cart_AMP_AMPCallback_Callback_Param=100.5&Cart_AMP_AMPCallback_Callback_Param=200", out int status);

            Assert.Equal(200, status);
            Assert.Equal("<div id=\"AMPResultsContainer\">ABOUTPROPERTY|100.5|200</div>", answer);
        }

        [Fact]
        public void PageRequestRendersTheCallbackWithoutRaisingIt()
        {
            var host = new CallbackHost { ID = "AMP" };
            string page = Run(host, "", out int status);

            Assert.Equal(0, host.Raised);
            Assert.Contains("<div id=\"AMP_AMPCallback\"></div>", page);
            Assert.Contains("window['AMP_AMPCallback']", page);
            Assert.Contains("loadingPanel: '<div>Loading<\\/div>'", page);
            Assert.EndsWith("</body></html>", page);
        }

        [Fact]
        public void HandlerErrorIsAnsweredToTheClientWhenCaught()
        {
            string answer = Run(new CallbackHost { ID = "AMP" }, "Cart_AMP_AMPCallback_Callback=1&Cart_AMP_AMPCallback_Callback_Param=FAIL", out int status);

            Assert.Equal(500, status);
            Assert.Equal("Search failed", answer);
        }

        [Fact]
        public void ComboDataRequestIsAnsweredWithTheItems()
        {
            string answer = Run(new ComboHost { ID = "Single" }, "Cart_Single_Search_DataRequest=1&Cart_Single_Search_Filter=High%20St" +
                "&Cart_Single_Search_StartIndex=4&Cart_Single_Search_NumItems=2", out int status);

            Assert.Equal(200, status);
            Assert.Equal("{\"itemCount\":26,\"items\":[{\"text\":\"High St 4\",\"value\":\"4:8\"},{\"text\":\"High St 5\",\"value\":\"5:10\"}]}", answer);
        }
    }
}
