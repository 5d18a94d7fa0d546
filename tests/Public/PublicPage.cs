using System;
using System.IO;
using System.Web;
using System.Web.UI;
using Talbenor.Web.UI.OpenLayers;

namespace Talbenor.Web.UI.Tests.Public
{
    /// <summary>
    /// The map page as the site joins it: a Page holding a Map (ID "map1") and the controls under test,
    /// run through the whole page life cycle on a real request. Afterwards HttpContext.Current stays the
    /// request's, so a test can call what the licensed branch of a control runs.
    /// </summary>
    internal sealed class PublicPage
    {
        public readonly Page Page = new Page();
        public readonly Map Map;
        public HttpContext Context;
        public string Output;

        public PublicPage(string mapName)
        {
            Page.Controls.Add(new LiteralControl("<html><body>"));
            if (mapName != null)
            {
                Map = new Map { ID = "map1", MapName = mapName };
                Page.Controls.Add(Map);
            }
        }

        /// <summary>Adds a control to the page and returns it.</summary>
        public T Add<T>(T control) where T : Control
        {
            Page.Controls.Add(control);
            return control;
        }

        /// <summary>Runs the page for Map.aspx with the query string given.</summary>
        public PublicPage Run(string query = "")
        {
            Page.Controls.Add(new LiteralControl("</body></html>"));
            StringWriter writer = new StringWriter();
            Context = new HttpContext(new HttpRequest("Map.aspx", "http://127.0.0.1/Map.aspx" + (query.Length > 0 ? "?" + query : ""), query), new HttpResponse(writer));
            HttpContext.Current = Context;
            Page.ProcessRequest(Context);
            Output = writer.ToString();
            return this;
        }
    }
}
