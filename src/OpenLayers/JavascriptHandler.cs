using System;
using System.Web;
using System.Web.SessionState;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Handler for serving up preprocessed javascript.
    /// </summary>
    public class JavascriptHandler : IHttpHandler, IReadOnlySessionState
    {
        /// <summary>
        /// Returning false means the handler is not reused across requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
      
        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="context">The context.</param>
        public void ProcessRequest(HttpContext context)
        {
            // With no param, the session value under urls is returned; param=addtionalurls returns the
            // additional layers' urls. Any other key, or a missing value, writes an empty body.
            string id = context.Request.Params["param"];
            if (string.IsNullOrEmpty(id))
            {
                context.Response.AddHeader("Content-Type", "text/javascript");
                // Read-only session access is enough here, because values are only read.
                context.Response.Write(context.Session["urls"]);
            }
            else if (id == "addtionalurls")
            {
                context.Response.AddHeader("Content-Type", "text/javascript");
                context.Response.Write(context.Session[id]);
            }
            return;                    
        }       
    }
    
}
