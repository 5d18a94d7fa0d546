using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using Talbenor.Web.UI.OpenLayers;

namespace Talbenor.Web.UI.Tests.Public
{
    using Map = Talbenor.Web.UI.OpenLayers.Map;

    /// <summary>
    /// The map page as the site joins it: a Page holding a Map (ID "map1") and the controls under test,
    /// run through the whole page life cycle on a real request. Afterwards HttpContext.Current stays the
    /// request's, so a test can call what the licensed branch of a control runs.
    /// </summary>
    internal sealed class PublicPage
    {
        /// <summary>The site's pages hold their controls in a server form.</summary>
        private class SitePage : Page
        {
            public override void VerifyRenderingInServerForm(Control control)
            {
            }
        }

        public readonly Page Page;
        public readonly Map Map;
        public HttpContext Context;

        /// <summary>What the response was sent to (a redirect's location, for one).</summary>
        public string RedirectLocation
        {
            get { return Context.Response.RedirectLocation; }
        }
        public string Output;

        public PublicPage(string mapName, Page page = null)
        {
            Page = page ?? new SitePage();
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

        /// <summary>The markup of a control's children, as its licensed Render writes it between its own tags.</summary>
        public static string Children(Control control)
        {
            StringWriter writer = new StringWriter();
            HtmlTextWriter html = new HtmlTextWriter(writer);
            foreach (Control child in control.Controls)
            {
                child.RenderControl(html);
            }
            return writer.ToString();
        }

        /// <summary>Runs the page for Map.aspx with the query string given.</summary>
        public PublicPage Run(string query = "", Action<HttpContext> prepare = null)
        {
            Page.Controls.Add(new LiteralControl("</body></html>"));
            StringWriter writer = new StringWriter();
            Context = new HttpContext(new HttpRequest("Map.aspx", "http://127.0.0.1/Map.aspx" + (query.Length > 0 ? "?" + query : ""), query), new HttpResponse(writer));
            HttpContext.Current = Context;
            // As the host's default authentication leaves an anonymous request.
            Context.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            prepare?.Invoke(Context);
            Page.ProcessRequest(Context);
            Output = writer.ToString();
            return this;
        }
    }
}
