using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Controls.Dialog.SearchByArea;
using Talbenor.Web.UI.Controls.NoticeBoard.EmbeddedSearch;
using Talbenor.Web.UI.Controls.Print;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Public
{
    /// <summary>
    /// The public handlers (search-by-area proxy and CSV export, print legend, embedded search and its stylesheet),
    /// each through ProcessRequest on a real request. GeognoSIS is the map-server stand-in on 127.0.0.1:8095.
    /// </summary>
    [Collection("Configuration database")]
    public class HandlerTests : IDisposable
    {
        private const string MapServer = "http://127.0.0.1:8095/";
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        /// <summary>
        /// Holds the body of the most recent request, because each Request call replaces it.
        /// </summary>
        private StringWriter m_output;

        public void Dispose()
        {
            m_db.Dispose();
        }

        /// <summary>
        /// A request as the host hands it over (verb, body, content type); the response is written to m_output,
        /// binary output included.
        /// </summary>
        private sealed class Worker : SimpleWorkerRequest
        {
            private readonly string m_method;
            private readonly byte[] m_body;
            private readonly string m_contentType;

            /// <summary>
            /// A null body becomes an empty byte array, so a GET request still reports a
            /// Content-Length of 0.
            /// </summary>
            public Worker(string path, string query, string method, string body, string contentType, TextWriter output)
                : base(path, query, output)
            {
                m_method = method;
                m_body = Encoding.UTF8.GetBytes(body ?? "");
                m_contentType = contentType;
            }

            public override string GetHttpVerbName()
            {
                return m_method;
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return m_body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                // The whole body is reported as preloaded, so the runtime reads nothing beyond
                // m_body.
                return true;
            }

            public override string GetKnownRequestHeader(int index)
            {
                // Content-Length is the byte count of the UTF-8 body, not its character count.
                if (index == HeaderContentLength)
                    return m_body.Length.ToString();
                if (index == HeaderContentType)
                    return m_contentType;
                return base.GetKnownRequestHeader(index);
            }
        }

        /// <summary>
        /// Each call starts a fresh output writer and makes the context current, because handlers
        /// may read HttpContext.Current.
        /// </summary>
        private HttpContext Request(string path, string query, string method = "GET", string body = null, string contentType = "application/json")
        {
            m_output = new StringWriter();
            HttpContext context = new HttpContext(new Worker(path, query, method, body, contentType, m_output));
            HttpContext.Current = context;
            return context;
        }

        private static void Run(IHttpHandler handler, HttpContext context)
        {
            try
            {
                // Ending a response aborts the thread. ResetAbort keeps the test thread running,
                // and the flush then writes the buffered output into m_output.
                handler.ProcessRequest(context);
            }
            catch (System.Threading.ThreadAbortException)
            {
                System.Threading.Thread.ResetAbort();
            }
            context.Response.Flush();
        }

        /// <summary>A map whose GeognoSIS overlay is the stand-in's data folder.</summary>
        private long AddGeognoSISMap(string name)
        {
            long map = m_db.AddMap(name);
            long overlay = m_db.Insert("INSERT INTO GeognoSIS8Overlays (MapID, Name, ProjectionID) VALUES (@p0, 'Town data', 1)", map);
            m_db.Insert("INSERT INTO LayerUrls (LayerType, LayerID, Url) VALUES ('geognosis8', @p0, @p1)", overlay, MapServer + "geognosis/data/");
            Talbenor.Configuration.ConfigurationManager.ResetMapConfiguration(name);
            return overlay;
        }

        [Fact]
        public void SearchByAreaQueryIsForwardedToTheMapsGeognoSISOverlay()
        {
            long overlay = AddGeognoSISMap("sba");
            HttpContext context = Request("SearchByAreaQuery.axd", "", "POST",
                "{\"mapName\":\"sba\",\"overlayId\":\"" + overlay + "\",\"endpoint\":\"schools.json\"}");

            Run(new SearchByAreaQueryHandler(), context);

            // Success means status 200 and a Data array that starts with the three schools files.
            Assert.Equal(200, context.Response.StatusCode);
            // The stand-in is shared, so other runs may have added schools after these.
            Assert.StartsWith("{\"Data\":[\"schools/1.json\",\"schools/2.json\",\"schools/3.json\"", m_output.ToString());
        }

        [Theory]
        [InlineData("POST", "{\"mapName\":\"sba\",\"overlayId\":\"OVERLAY\",\"endpoint\":\"../../wms\"}", 400, "endpoint is not valid")]
        [InlineData("POST", "{\"mapName\":\"sba\",\"overlayId\":\"999\",\"endpoint\":\"schools.json\"}", 500, "overlay 999 does not exist in sba")]
        [InlineData("POST", "{\"mapName\":\"sba\",\"endpoint\":\"schools.json\"}", 500, "parameter overlayId is missing")]
        [InlineData("POST", "{\"mapName\":\"nowhere\",\"overlayId\":\"1\",\"endpoint\":\"schools.json\"}", 500, "Map 'nowhere' was not found")]
        [InlineData("GET", null, 405, "")]
        [InlineData("POST", "{\"mapName\":\"sba\",\"overlayId\":\"OVERLAY\",\"endpoint\":\"nothing.json\"}", 500, "upstream request failed")]
        public void SearchByAreaQueryRefusesWhatItCannotForward(string method, string body, int status, string message)
        {
            long overlay = AddGeognoSISMap("sba");
            // "OVERLAY" in a body is replaced by the real overlay id, and a null body stays null
            // for the GET case.
            HttpContext context = Request("SearchByAreaQuery.axd", "", method, body == null ? null : body.Replace("OVERLAY", overlay.ToString()));

            Run(new SearchByAreaQueryHandler(), context);

            // Status codes in these cases: 400 for an endpoint that leaves the data folder, 405
            // for GET, and 500 for an unknown overlay, a missing overlayId, an unknown map or a
            // failed upstream request. The body starts with the message.
            Assert.Equal(status, context.Response.StatusCode);
            Assert.StartsWith(message, m_output.ToString());
        }

        [Fact]
        public void NoGeognoSISOverlayInTheMapIsAServerError()
        {
            // The map has no overlay of this kind, so the handler answers 500 with exactly this
            // message.
            m_db.AddMap("plain");
            Talbenor.Configuration.ConfigurationManager.ResetMapConfiguration("plain");
            HttpContext context = Request("SearchByAreaQuery.axd", "", "POST", "{\"mapName\":\"plain\",\"overlayId\":\"1\",\"endpoint\":\"schools.json\"}");

            Run(new SearchByAreaQueryHandler(), context);

            Assert.Equal(500, context.Response.StatusCode);
            Assert.Equal("There are no geognosis overlays in plain", m_output.ToString());
        }

        [Fact]
        public void SearchResultsAreSentBackAsACsvAttachment()
        {
            // The csv field is form-encoded so that the CRLF inside it survives, and the handler
            // writes it back unchanged as an attachment.
            HttpContext context = Request("SearchByAreaDataToCSV.axd", "", "POST",
                "csv=" + HttpUtility.UrlEncode("NAME,PUPILS\r\nRiverside Academy,940"), "application/x-www-form-urlencoded");

            Run(new SearchByAreaDataToCSVHandler(), context);

            Assert.Equal("NAME,PUPILS\r\nRiverside Academy,940", m_output.ToString());
            Assert.Equal("attachment;filename=ExportedSQResults.csv", context.Response.Headers["Content-Disposition"]);
        }
    
        [Fact]
        public void LegendImagesArePostedIntoThePrintTemplatesMapFrame()
        {
            // Legends are fetched only from hosts listed in ProxyAllowedHosts.
            m_db.Insert("INSERT INTO ProxyAllowedHosts (Host) VALUES ('127.0.0.1')");
            string template = MapServer + "geognosis/print/A4Landscape";
            string legend = MapServer + "wms?service=WMS&request=GetLegendGraphic&version=1.1.1&layer=schools&format=image/png";
            HttpContext context = Request("PrintLegend.axd", "imgurl=" + HttpUtility.UrlEncode(legend) + "&itemurl=" + HttpUtility.UrlEncode(template + ".wkt") + "&tlx=10&tly=20");
            // The map server is shared, so items are counted before the run and the check after it
            // is a lower bound.
            int before = ItemCount(template);

            Run(new PrintLegendHandler(), context);
            string first = m_output.ToString();
            // The second request repeats the same query; Substring(1) drops the leading "?".
            context = Request("PrintLegend.axd", context.Request.Url.Query.Substring(1));
            Run(new PrintLegendHandler(), context);

            Assert.Equal("{\"success\":true}{\"success\":true}", first + m_output);
            // Both posts must each add an item, so the count must grow by at least two.
            Assert.True(ItemCount(template) >= before + 2);
        }

        [Theory]
        [InlineData("no-such-image.png", "print/A4Landscape", true)]
        [InlineData("wms?service=WMS&request=GetLegendGraphic&version=1.1.1&layer=schools&format=image/png", "print/A4Landscape", false)]
        [InlineData("wms?service=WMS&request=GetLegendGraphic&version=1.1.1&layer=schools&format=image/png", "data/parks", true)]
        public void LegendThatCannotBePlacedInAMapFrameOfAnAllowedHostIsNoSuccess(string legend, string template, bool hostAllowed)
        {
            // The three cases are a missing image, a host not listed in ProxyAllowedHosts, and a
            // target that is not a print template. Each must answer success false and add no item.
            if (hostAllowed)
            {
                m_db.Insert("INSERT INTO ProxyAllowedHosts (Host) VALUES ('127.0.0.1')");
            }
            HttpContext context = Request("PrintLegend.axd", "imgurl=" + HttpUtility.UrlEncode(MapServer + legend) + "&itemurl=" + HttpUtility.UrlEncode(MapServer + "geognosis/" + template + ".wkt"));
            int before = ItemCount(MapServer + "geognosis/" + template);

            Run(new PrintLegendHandler(), context);

            Assert.Equal("{\"success\":false}", m_output.ToString());
            Assert.Equal(before, ItemCount(MapServer + "geognosis/" + template));
        }

        private static int ItemCount(string template)
        {
            // The item count is the length of the Data array in the template's ".json" document.
            using (WebClient client = new WebClient())
            {
                return Newtonsoft.Json.Linq.JObject.Parse(client.DownloadString(template + ".json"))["Data"].Count();
            }
        }

        [Fact]
        public void EmbeddedSearchScriptCarriesTheQuickSearchesAndTheNoticeBoardUrl()
        {
            long map = m_db.AddMap("embedded");
            // The search is flagged as a quick search, and the cached searches are reset so the
            // handler reads it.
            m_db.Insert("INSERT INTO SingleSearches (MapID, Name, ConnectorClass, QuickSearch) VALUES (@p0, 'Addresses', 'PostGIS', 1)", map);
            Talbenor.Configuration.ConfigurationManager.ResetSearches();
            HttpContext context = Request("EmbeddedSearch.axd", "controlTagId=box1&embeddedControlId=search1&noticeboardUrl=" + HttpUtility.UrlEncode("http://127.0.0.1/noticeboard.aspx?board=x") + "&delay=250");

            Run(new EmbeddedSearchHandler(), context);

            string script = m_output.ToString();
            Assert.Equal("application/x-javascript", context.Response.ContentType);
            // The init function is named after embeddedControlId, and the quick search id adds
            // "_qs" to it.
            Assert.Contains("Talbenor.initsearch1 = function() { Talbenor.search1_qs = new Talbenor.UI.NoticeBoard.NoticeBoardEmbeddedQuickSearch({ id:'search1_qs'", script);
            Assert.Contains("delay:250", script);
            Assert.Contains("Addresses", script);
            Assert.Contains("containerID:'box1'", script);
            Assert.Contains("var baseUrl = 'http://127.0.0.1/noticeboard.aspx?board=x';", script);
            Assert.Contains("styleTag.href = 'http://127.0.0.1/GetSearchStyles.axd';", script);
            Assert.Contains("initialText:\"Type an address or place to search\"", script);
        }

        [Theory]
        [InlineData("embeddedControlId=search1&noticeboardUrl=x", "controlTagId, missing")]
        [InlineData("controlTagId=box1&noticeboardUrl=x", "embeddedControlId, missing")]
        [InlineData("controlTagId=box1');alert(1)//&embeddedControlId=search1&noticeboardUrl=x", "controlTagId, is not a valid identifier")]
        public void EmbeddedSearchNeedsBothIdentifiers(string query, string message)
        {
            HttpContext context = Request("EmbeddedSearch.axd", query);

            // The handler is called directly instead of through Run, so its exception reaches
            // Assert.Throws.
            Exception e = Assert.Throws<Exception>(() => new EmbeddedSearchHandler().ProcessRequest(context));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void SearchStylesheetIsServedWithTheSitesBaseUrl()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "css");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "EmbeddableSearch.css"), ".close { background: url(#BASEURL#img/embeddedsearch/close_button.png); }");
            HttpContext context = Request("GetSearchStyles.axd", "");

            Run(new StyleSheetHandler(), context);
            // The css folder is deleted right after the run, so later tests start without the
            // file.
            Directory.Delete(folder, true);

            Assert.Equal("text/css", context.Response.ContentType);
            Assert.Equal(".close { background: url(http://127.0.0.1/img/embeddedsearch/close_button.png); }", m_output.ToString());
        }
    }
}
