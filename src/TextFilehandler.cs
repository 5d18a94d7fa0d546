/*
 * HTTP handler base that serves one or more text files as a single no-cache response. The public
 * ProcessRequest does nothing, so a subclass overrides it and calls one of the protected overloads
 * with either a folder and file name or a list of paths. The file contents are read and joined,
 * every #BASEURL# is replaced with the site's base URL, and SendResponse writes the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI
{
    public class TextFileHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// The handler instance may be reused across requests, which works because the class keeps
        /// no per-request fields.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public virtual void ProcessRequest(HttpContext context)
        {
        }

        protected void ProcessRequest(HttpContext context, string folder, string fileName, string mimeType)
        {
            var text = new StringBuilder();
            var filePath = Path.Combine(folder, fileName);
            text.Append(GetFileAsString(filePath));
            SendResponse(context, text.ToString(), mimeType);
        }

        protected void ProcessRequest(HttpContext context, IEnumerable<string> filenames, string outputMimeType)
        {
            var text = new StringBuilder();
            foreach (string filePath in filenames)
            {
                text.Append(GetFileAsString(filePath));
                // A line break follows each file, so files are separated and the output ends with
                // one.
                text.AppendLine();
            }
            SendResponse(context, text.ToString(), outputMimeType);
        }

        protected virtual void SendResponse(HttpContext context, string file, string mimeType)
        {
            context.Response.ClearHeaders();
            context.Response.Clear();
            // Buffer is on, so the body is held back and ContentType can still be set after Write.
            context.Response.Buffer = true;
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Cache.SetNoTransforms();
            context.Response.Cache.SetAllowResponseInBrowserHistory(true);
            context.Response.Write(file.Replace("#BASEURL#", GetBaseURL(context)));
            context.Response.ContentType = mimeType;
        }

        #region Utility Methods

        protected string GetFileAsString(string filePath)
        {
            var reader = new StreamReader(filePath);
            string contents = reader.ReadToEnd();
            reader.Close();
            return contents;
        }

        public string GetBaseURL(HttpContext context)
        {
            return Utilities.GetBaseURL(context);
        }

        #endregion
    }
}
