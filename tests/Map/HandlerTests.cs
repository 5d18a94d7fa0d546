/*
 * Runs the map handlers on requests built in memory by Requests and compares the bodies they
 * write. JavascriptHandler writes script text held in the session. EmbeddedMapHandler builds a
 * loader script for a map configured in the test database, or fails when a parameter or the map is
 * missing. AbsoluteStylesheetHandler joins css files from the bin folder and puts in the site's
 * base url.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Talbenor.Web.UI.EmbeddableMaps;
using Talbenor.Web.UI.OpenLayers;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Map
{
    /// <summary>
    /// The map's handlers answering requests as the site routes them: the overlay-URL script, the embedded map
    /// script and its stylesheets.
    /// </summary>
    [Collection("Configuration database")]
    public sealed class HandlerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own ConfigDatabase, and Dispose releases it.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        /// <summary>
        /// Without param the handler writes the "urls" session value, and with param it writes the
        /// value under that key. The currentProblems value is in the session but comes back empty,
        /// so not every session key is written out.
        /// </summary>
        [Theory]
        [InlineData("seed=1", "window.map_Locations=['http://127.0.0.1:8095/wms'];")]
        [InlineData("seed=1&param=addtionalurls", "window.extra=[];")]
        [InlineData("seed=1&param=currentProblems", "")]
        public void JavascriptHandlerWritesTheSessionUrlArray(string query, string expected)
        {
            var request = new Requests("JavascriptHandler.axd", query);
            request.Context.Session["urls"] = "window.map_Locations=['http://127.0.0.1:8095/wms'];";
            request.Context.Session["addtionalurls"] = "window.extra=[];";
            request.Context.Session["currentProblems"] = "a report's details";

            Assert.Equal(expected, request.Run(new JavascriptHandler()));
        }

        [Fact]
        public void EmbeddedMapScriptLoadsTheMapScriptsAndItsStyles()
        {
            // The icon row is attached to the map on the next statement, so the embedded map is
            // configured with a symbol.
            long icon = m_db.Insert("INSERT INTO Icons (Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY) VALUES ('pin', 'img/pin.png', 20, 30, -10, -30)");
            long map = m_db.AddMap("embed");
            m_db.Insert("UPDATE Map SET EmbeddableMapIconID = @p0 WHERE MapID = @p1", icon, map);
            var handler = new EmbeddedMapHandler();

            // The second request has no controls parameter, so its stylesheet link ends with an
            // empty "controls=".
            string script = new Requests("embed.axd", "mapid=emb&mapname=embed&controls=keymap,featureinfo&showsymbol=true&X=1&Y=2").Run(handler);
            string second = new Requests("embed.axd", "mapid=emb&mapname=embed").Run(handler);

            Assert.StartsWith("if (typeof (Talbenor) == \"undefined\")", script);
            Assert.Contains("Talbenor.initemb = function (){", script);
            Assert.Contains("function addScriptemb0() {", script);
            Assert.Contains("Talbenor.initemb(); }", script);
            Assert.Contains("styleTag.href = 'http://127.0.0.1/GetStyles.axd?controls=keymap,featureinfo';", script);
            Assert.Contains("styleTag.href = 'http://127.0.0.1/GetStyles.axd?controls=';", second);
            // This collects the url of every "var url='…'" line. Comparing the urls with their
            // Distinct sequence shows that no script is loaded twice, and that order is kept.
            string[] urls = Regex.Matches(script, "var url='([^']*)'").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(urls.Distinct(), urls);
        }

        [Fact]
        public void EmbeddedMapAllowingAddInsIsServedToAnAnonymousPage()
        {
            m_db.AddMap("embed");

            // Asking for add-ins still yields the map's init script.
            string script = new Requests("embed.axd", "mapid=emb&mapname=embed&allowAddIns=true").Run(new EmbeddedMapHandler());

            Assert.Contains("Talbenor.initemb = function (){", script);
        }

        [Theory]
        [InlineData("mapname=embed", "mapid")]
        [InlineData("mapid=emb", "mapname")]
        public void EmbeddedMapWithoutARequiredParameterFails(string query, string missing)
        {
            m_db.AddMap("embed");
            // A missing mapid or mapname throws a plain Exception whose message names the missing
            // parameter.
            Exception e = Assert.Throws<Exception>(() => new Requests("embed.axd", query).Run(new EmbeddedMapHandler()));
            Assert.Contains("required parameter, " + missing + ", missing", e.Message);
        }

        [Fact]
        public void UnknownEmbeddedMapIsSentToMapNotFound()
        {
            m_db.AddMap("embed");
            var request = new Requests("embed.axd", "mapid=emb&mapname=nosuch");

            // The handler sets a redirect to MapNotFound.aspx, carrying the unknown name, and the
            // run then throws, so any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => request.Run(new EmbeddedMapHandler()));
            Assert.Equal("/MapNotFound.aspx?MapName=nosuch", request.Context.Response.RedirectLocation);
        }

        [Theory]
        [InlineData("controls=keymap", "#map{}\n\n")]
        [InlineData("controls=keymap,FeatureInfo", "#map{}\n\n.fi{background:url(http://127.0.0.1/img/fi.png)}\n\n")]
        public void EmbeddedStylesheetsAreJoinedWithTheBaseUrl(string query, string expected)
        {
            // The mapsPaths request resolves paths under the bin folder, so the css files are
            // written there.
            string css = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "css");
            Directory.CreateDirectory(css);
            File.WriteAllText(Path.Combine(css, "EmbeddableMaps.css"), "#map{}\n");
            File.WriteAllText(Path.Combine(css, "EmbeddableFeatureInfo.css"), ".fi{background:url(#BASEURL#img/fi.png)}\n");
            var request = new Requests("GetStyles.axd", query, true);

            // Each file's text is followed by Environment.NewLine, so a file ending "\n" gives
            // "\n" plus NewLine. The expected text is adjusted to match that on every platform.
            Assert.Equal(expected.Replace("\n\n", "\n" + Environment.NewLine), request.Run(new AbsoluteStylesheetHandler()));
            Assert.Equal("text/css", request.Context.Response.ContentType);
        }
    }
}
