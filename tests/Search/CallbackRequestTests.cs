/*
 * Runs whole page requests through the search controls' callbacks and checks the status, the
 * markup and sometimes the script in each answer. Run places a control in a minimal HTML page and
 * processes a request built by Requests, then returns the flushed body and the status code. Join
 * adds a CallBack under a control and binds its event to one of the control's instance methods by
 * name. Query builds the form fields that turn a request into a call to that CallBack's client ID.
 * Scripts in the answers are run in Jint against small fake globals. m_tables builds the spatial
 * schema and configuration rows, so the class joins the shared collection to keep its tests from
 * running alongside other users of that database.
 */
using System;
using System.IO;
using System.Linq;
using Talbenor.Web.UI.Common.Util;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using Jint;
using Talbenor.Web.UI.FindMyNearest;
using Talbenor.Web.UI.GazetteerControl;
using Talbenor.Web.UI.Tests.Map;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// Callback and combo-box requests answered through the ComponentArt stand-in over a whole page request, by the
    /// real nearest, about-my-property, quick search and single search controls and the PostGIS connectors
    /// (<see cref="SpatialTables"/>). The licence refuses, so the test joins each CallBack (or combo) to its control
    /// as the licensed branch of CreateChildControls does: same ID, same place in the naming container, the
    /// control's own handler.
    /// </summary>
    [Collection("Configuration database")]
    public sealed class CallbackRequestTests : IDisposable
    {
        /// <summary>
        /// Assembly-qualified type name given as ConnectorClass to the nearest controls and to the
        /// about-property control; the about-property test also passes null in its place.
        /// </summary>
        private const string Connector = "Talbenor.Web.UI.FindMyNearest.PostGISFMNConnector, Talbenor.Web.UI";

        /// <summary>
        /// xUnit makes a new instance for each test, so the schema and configuration rows are
        /// remade before every test and dropped in Dispose after it.
        /// </summary>
        private readonly SpatialTables m_tables = new SpatialTables();

        public void Dispose()
        {
            m_tables.Dispose();
        }

        /// <summary>Adds a CallBack to the control, raising the control's own handler.</summary>
        internal static CallBack Join(Control control, string callbackId, string handler, bool catchErrors = false)
        {
            // Only the quick search test passes true for catchErrors; in that test the failing
            // request answers with status 500 and the control's error text.
            var callback = new CallBack { ID = callbackId, CatchServerErrors = catchErrors };
            // CreateDelegate binds the named method to this control instance, so the CallBack
            // raises the control's own handler; a name that matches no suitable method makes this
            // throw before any request runs.
            callback.Callback += (CallBack.CallbackEventHandler)Delegate.CreateDelegate(typeof(CallBack.CallbackEventHandler), control, handler);
            // As a child of the control, the CallBack takes the control's ID as a prefix, so
            // "FMNCallback" under "FMN" gets the client ID FMN_FMNCallback, which Query must be
            // given.
            control.Controls.Add(callback);
            return callback;
        }

        /// <summary>Runs a page holding the control for the request and returns the answer.</summary>
        internal static string Run(Control control, string query, out int status, HttpSessionStateContainer session = null)
        {
            var page = new Page();
            // The literals around the control let a test check that the page renders to the end,
            // as the first test does with EndsWith.
            page.Controls.Add(new LiteralControl("<html><body>"));
            page.Controls.Add(control);
            page.Controls.Add(new LiteralControl("</body></html>"));
            var request = new Requests("Search.aspx", query, session);
            page.ProcessRequest(request.Context);
            // Flushing moves the buffered response into Body before the status and the text are
            // read.
            request.Context.Response.Flush();
            status = request.Context.Response.StatusCode;
            return request.Body.ToString();
        }

        /// <summary>The query of a callback request to the CallBack with that client ID.</summary>
        internal static string Query(string clientId, params string[] parameters)
        {
            // Each parameter is URL-encoded and repeated under the same key, so order matters:
            // Query("FMN_FMNCallback", "NEAREST", "3") gives
            // Cart_FMN_FMNCallback_Callback=1&Cart_FMN_FMNCallback_Callback_Param=NEAREST&Cart_FMN_FMNCallback_Callback_Param=3.
            return "Cart_" + clientId + "_Callback=1" + string.Concat(parameters.Select(p => "&Cart_" + clientId + "_Callback_Param=" + HttpUtility.UrlEncode(p)));
        }

        private static int Shops()
        {
            // The connector assigns the overlay numbers, so the shops overlay is looked up by its
            // name; Single throws unless exactly one overlay has that name.
            return new PostGISFMNConnector().GetOverlays().Single(o => o.OverlayName == "search_test.shops").OverlayNo;
        }

        private static FMNControl Nearest()
        {
            // NoItemsFoundText and ErrorText are set so that an empty answer or a failed answer
            // can be recognised.
            var fmn = new FMNControl { ID = "FMN", ConnectorClass = Connector, NoItemsFoundText = "Nothing", ErrorText = "Failed" };
            Join(fmn, "FMNCallback", "FMNCallback_Callback");
            return fmn;
        }

        [Fact]
        public void PageRequestRendersTheCallbackWithoutRaisingIt()
        {
            // An empty query makes this a plain page request, so the CallBack renders only its
            // placeholder div and client object.
            string page = Run(Nearest(), "", out int status);

            Assert.Equal(200, status);
            Assert.Contains("<div id=\"FMN_FMNCallback\"></div>", page);
            Assert.Contains("window['FMN_FMNCallback']", page);
            Assert.EndsWith("</body></html>", page);
        }

        [Fact]
        public void NearestCallbackAnswersTheNearestItemAndItsMarker()
        {
            // The parameters are the mode, the overlay number, then x and y of the point searched
            // from.
            string answer = Run(Nearest(), Query("FMN_FMNCallback", "NEAREST", Shops().ToString(), "430000", "290000"), out int status);

            Assert.Equal(200, status);
            Assert.Contains("<h3>search_test.shops</h3>", answer);
            Assert.Contains(">Corner Shop</a></td>", answer);
            Assert.Contains("<td>30.00m</td>", answer);
            // Singleline lets the match cross line breaks; group 1 is the body of the script block
            // that places the markers.
            string script = Regex.Match(answer, "<script[^>]*>(.*)</script>", RegexOptions.Singleline).Groups[1].Value;
            var engine = new Engine();
            // The fake Icons object is keyed search_test_shops, the overlay name with its dot
            // replaced by an underscore, and addMarker records x, y, icon and group for each
            // marker.
            engine.Execute("var markers = []; var Talbenor = { FMN: { Icons: { search_test_shops: 'shop icon' } }, Util: { clearAllMarkersInGroup: function () {} }," +
                " addMarker: function (x, y, icon, html, name, group) { markers.push(x + ',' + y + ',' + icon + ',' + group); } };");
            engine.Execute(script);
            // The marker sits on Corner Shop at 430000,290030, which is 30 m north of the searched
            // point, matching the 30.00m distance in the table.
            Assert.Equal("430000,290030,shop icon,FMN", engine.Evaluate("markers.join('|')").ToString());
        }

        [Theory]
        [InlineData("0.5", "km", new[] { "Corner Shop", "Bakery" })]
        [InlineData("2", "m", new[] { "Corner Shop", "Bakery", "Garage" })]
        public void RadiusCallbackAnswersTheItemsWithinTheRadius(string radius, string units, string[] names)
        {
            string answer = Run(Nearest(), Query("FMN_FMNCallback", "RADIUS", Shops().ToString(), "430000", "290000", radius, units), out int status);

            // The link texts come in the order the answer lists them. At 0.5 km the limit is 500
            // m: Corner Shop at 30 m and Bakery at 400 m are inside it, and Garage at 2000 m is
            // not. The "2", "m" case also expects Garage.
            Assert.Equal(names, Regex.Matches(answer, "\\);\">([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void OverlaysCallbackFillsTheOverlayListAndKeepsItInSession()
        {
            var fmn = new FMNControl { ID = "FMN", ConnectorClass = Connector };
            // The handler writes into the private field cboOverlays, so the test supplies that
            // list by reflection.
            typeof(FMNControl).GetField("cboOverlays", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fmn, new DropDownList { ID = "cboFMNOverlays" });
            Join(fmn, "fmnOverlaysCallback", "fmnOverlaysCallback_Callback");
            // The session is kept so the test can read what the callback stored in it after the
            // request.
            HttpSessionStateContainer session = Requests.NewSession();

            string answer = Run(fmn, Query("FMN_fmnOverlaysCallback"), out int status, session);

            // The list starts with a -1 "Select" entry ahead of the overlays.
            Assert.Contains("<option value=\"-1\">Select</option>", answer);
            Assert.Contains(">search_test.shops</option>", answer);
            // The stored array also holds wards, so it keeps the connection's other overlays and
            // not just the one asked about.
            Assert.Contains(((WMLOverlay[])((IHttpSessionState)session)["WMLOverlays"]).Select(o => o.OverlayName), n => n == "search_test.wards");
        }

        [Theory]
        [InlineData(Connector, "<h3>search_test.wards</h3>")]
        [InlineData(null, "<span class=\"errortext\">Failed</span>")]
        public void AboutPropertyCallbackAnswersWhatIsAtThePoint(string connector, string expected)
        {
            // With a null connector the answer is the ErrorText in an errortext span, as the
            // second data row expects.
            var amp = new AboutPropertyControl { ID = "AMP", ConnectorClass = connector, ErrorText = "Failed" };
            Join(amp, "AMPCallback", "AMPCallback_Callback");

            // The point 430010.5, 290010 lies inside the Central ward's envelope, which runs from
            // 429000 to 431000 in x and from 289000 to 291000 in y.
            string answer = Run(amp, Query("AMP_AMPCallback", "ABOUTPROPERTY", "430010.5", "290010"), out int status);

            Assert.Equal(200, status);
            Assert.Contains(expected, answer);
            if (connector != null)
            {
                Assert.Contains("<td>Central</td>", answer);
                Assert.Contains("<td><a href=\"http://127.0.0.1/central\" target=\"_blank\">url</a></td>", answer);
            }
        }

        [Theory]
        [InlineData(new[] { "high st", "2", "qs" }, 200,
            "<script type=\"text/javascript\">var addresses = [{ address:'1 High Street', x:430100, y:290200,uprn:'11'},{ address:'2 High Street', x:430110, y:290210,uprn:'12'}];" +
            "window[\"qs\"].replaceResults(addresses);window[\"qs\"].moreResultsAvailable=true;window[\"qs\"].setStatusText(window[\"qs\"].moreResultsText);")]
        [InlineData(new[] { "high st", "3", "2", "qs" }, 200,
            "<script type=\"text/javascript\">var addresses = [{ address:'4 High Street', x:430130, y:290230,uprn:'14'}];" +
            "window[\"qs\"].appendResults(addresses);window[\"qs\"].moreResultsAvailable=false;window[\"qs\"].setStatusText('');</script>")]
        [InlineData(new[] { "high st", "two", "qs" }, 500, "Search failed")]
        public void QuickSearchCallbackAnswersAPageOfAddresses(string[] parameters, int expectedStatus, string expected)
        {
            var quick = new QuickSearchCallback { ID = "qs", ErrorText = "Search failed" };
            // The last query parameter, "qs", is the client object named in the window["qs"]
            // calls. The third data row sends "two" as a number, and with catchErrors set that
            // request comes back as status 500 carrying ErrorText.
            Join(quick, "qs_callback", "cb_Callback", true);

            string answer = Run(quick, Query("qs_callback", parameters), out int status);

            Assert.Equal(expectedStatus, status);
            // StartsWith is used because the first row's expected text stops before the closing
            // script tag.
            Assert.StartsWith(expected, answer);
        }

        [Theory]
        [InlineData("high%20st", "{\"itemCount\":203,\"items\":[{\"text\":\"2 High Street\",\"value\":\"430110:290210:uprn\u00ac12\"}," +
            "{\"text\":\"3 HIGH STREET\",\"value\":\"430120:290220:uprn\u00ac13\"}]}")]
        [InlineData("no%20such%20street", "{\"itemCount\":1,\"items\":[]}")]
        public void SingleSearchComboIsAnsweredWithAPageOfAddresses(string filter, string expected)
        {
            var single = new SingleSearchControl { ID = "Single" };
            var combo = new ComponentArt.Web.UI.ComboBox();
            // The combo is placed in the private m_Search field and configured by reflection, then
            // added as a child, so the request keys Cart_Single_Single_... reach it under the
            // control.
            typeof(SingleSearchControl).GetField("m_Search", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(single, combo);
            typeof(SingleSearchControl).GetMethod("ConfigureComboBox", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(single, new object[] { combo });
            single.Controls.Add(combo);

            // StartIndex=1 with NumItems=2 skips the first match, so the answer holds 2 High
            // Street and 3 HIGH STREET; the upper-case row matches the filter too.
            string answer = Run(single, "Cart_Single_Single_DataRequest=1&Cart_Single_Single_Filter=" + filter + "&Cart_Single_Single_StartIndex=1&Cart_Single_Single_NumItems=2", out int status);

            Assert.Equal(200, status);
            // The whole JSON text is compared, including the itemCount field.
            Assert.Equal(expected, answer);
        }
    }
}
