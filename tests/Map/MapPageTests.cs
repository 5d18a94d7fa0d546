/*
 * Runs an ASP.NET Page holding OpenLayers.Map controls through a full request and checks the HTML
 * it writes. It also checks where a map finds its configuration when the store has no such map,
 * and what an unknown map name does. Run puts the maps into a form on a new page, processes the
 * request and flushes the response, so that Body holds everything written.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Map
{
    /// <summary>
    /// The map control on a page request, with its configuration from the configuration database. The licence
    /// refuses, so each map's init function is emitted with an empty body (the page's own script keeps working).
    /// </summary>
    [Collection("Configuration database")]
    public sealed class MapPageTests : IDisposable
    {
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        /// <summary>
        /// The maps are added to the form in the order given, each under its own ID.
        /// </summary>
        private static string Run(string query, params OpenLayers.Map[] maps)
        {
            var page = new Page();
            var form = new HtmlForm { ID = "form1" };
            page.Controls.Add(form);
            foreach (OpenLayers.Map map in maps)
                form.Controls.Add(map);
            var request = new Requests("Map.aspx", query);
            page.ProcessRequest(request.Context);
            // The response is flushed so that everything written reaches Body before it is read.
            request.Context.Response.Flush();
            return request.Body.ToString();
        }

        [Fact]
        public void EachMapOnThePageGetsItsContainerAndInitFunction()
        {
            m_db.AddMap("main", true);

            // The second map has no CssClass, so its container is written with class "".
            string page = Run("", new OpenLayers.Map { ID = "main", MapName = "main", CssClass = "map" }, new OpenLayers.Map { ID = "second", MapName = "main" });

            Assert.Contains("<div id=\"main_container\" class=\"map\"></div>", page);
            Assert.Contains("<div id=\"second_container\" class=\"\"></div>", page);
            // Each init function is named Talbenor.init followed by the control's ID, whatever its
            // MapName.
            Assert.Contains("Talbenor.initmain = function (){\r\n}", page);
            Assert.Contains("Talbenor.initsecond = function (){\r\n}", page);
            // The page references the script handler with a seed query parameter.
            Assert.Contains("JavascriptHandler.axd?seed=", page);
        }

        [Fact]
        public void WithNoMapInTheStoreTheMapIsReadFromWebConfig()
        {
            new Requests("Map.aspx", "");

            // No map named "Fallback" is added to the store, so this configuration comes from the
            // test's configuration file: projection 3857 and a single XYZ overlay.
            MapConfiguration config = new OpenLayers.Map { ID = "main", MapName = "Fallback" }.GetMapConfiguration();

            Assert.Equal("3857", config.Projection);
            Assert.Equal("Base map", Assert.IsType<XYZOverlay>(Assert.Single(config.Overlays)).Name);
            // A map without a MapName throws, with a message saying so.
            var e = Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => new OpenLayers.Map { ID = "other" }.GetMapConfiguration());
            Assert.Contains("No MapName property has been set", e.Message);
        }

        [Fact]
        public void UnknownMapIsSentToMapNotFound()
        {
            m_db.AddMap("main", true);
            var request = new Requests("Map.aspx", "MapName=nosuch");
            var page = new Page();
            page.Controls.Add(new OpenLayers.Map { ID = "main", MapName = "main" });

            // The query names a map the store lacks. Processing throws, and the response still
            // holds the redirect to MapNotFound with the name passed on.
            Assert.ThrowsAny<Exception>(() => page.ProcessRequest(request.Context));
            Assert.Equal("/MapNotFound.aspx?MapName=nosuch", request.Context.Response.RedirectLocation);
        }
    }
}
