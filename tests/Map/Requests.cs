using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Talbenor.Web.UI.Tests.Map
{
    /// <summary>
    /// A request on 127.0.0.1 as the site receives it: a real HttpContext (made current) with a session
    /// where the handler or page reads one.
    /// </summary>
    internal sealed class Requests
    {
        /// <summary>The request's context.</summary>
        public HttpContext Context;

        /// <summary>What the response wrote.</summary>
        public StringWriter Body = new StringWriter();

        /// <summary>A request for <paramref name="page"/> with <paramref name="query"/>, sharing <paramref name="session"/> when given.</summary>
        public Requests(string page, string query, HttpSessionStateContainer session = null)
        {
            Context = new HttpContext(new HttpRequest(page, "http://127.0.0.1/" + page, query), new HttpResponse(Body));
            SessionStateUtility.AddHttpSessionStateToContext(Context, session ?? NewSession());
            HttpContext.Current = Context;
        }

        /// <summary>
        /// A request through the host's worker (so that Server.MapPath finds files under the application folder,
        /// the test's bin folder).
        /// </summary>
        public Requests(string page, string query, bool mapsPaths, HttpSessionStateContainer session = null)
        {
            Context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest(page, query, Body));
            SessionStateUtility.AddHttpSessionStateToContext(Context, session ?? NewSession());
            HttpContext.Current = Context;
        }

        /// <summary>A new empty session.</summary>
        public static HttpSessionStateContainer NewSession()
        {
            return new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        }

        /// <summary>Runs a handler and returns the body it wrote.</summary>
        public string Run(IHttpHandler handler)
        {
            handler.ProcessRequest(Context);
            Context.Response.Flush();
            return Body.ToString();
        }
    }
}
