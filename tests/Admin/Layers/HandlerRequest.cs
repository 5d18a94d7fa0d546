/*
 * Fakes an ASP.NET HttpWorkerRequest so tests can run an IHttpHandler, or a page method, without a
 * web server. The constructor fixes verb, path and query and, when files are passed, builds a
 * multipart body; With adds headers. Run wraps the request in an HttpContext, makes it
 * HttpContext.Current while the handler runs, flushes, then clears Current, whereas MakeCurrent
 * only sets Current and leaves it set. Output the runtime sends lands in a MemoryStream read back
 * through ResponseBytes and ResponseText, while status and response headers are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// A request to a handler of the site (verb, path, query, headers, multipart files), answered into memory.
    /// </summary>
    internal sealed class HandlerRequest : HttpWorkerRequest
    {
        /// <summary>
        /// In multipart bodies the boundary must not occur inside any file's bytes, or the parser
        /// splits the part there.
        /// </summary>
        private const string Boundary = "----adminlayers";
        private readonly string m_verb;
        private readonly string m_path;
        private readonly string m_query;
        /// <summary>
        /// Empty unless files are given; a non-empty body turns on the Content-Length override in
        /// GetKnownRequestHeader.
        /// </summary>
        private readonly byte[] m_body = new byte[0];
        /// <summary>
        /// Case-insensitive, so the runtime's lookups find headers whatever casing With used.
        /// </summary>
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly MemoryStream m_response = new MemoryStream();

        public HandlerRequest(string verb, string path, string query, params KeyValuePair<string, byte[]>[] files)
        {
            m_verb = verb;
            m_path = path;
            m_query = query;
            if (files.Length > 0)
            {
                var body = new MemoryStream();
                foreach (var file in files)
                {
                    // Each part is the boundary line, headers naming field "files[]" and the file
                    // name, a blank line, the raw bytes and a CRLF; for one file "a.txt" of 3
                    // bytes that is one part followed by the closing boundary line.
                    byte[] head = Encoding.ASCII.GetBytes("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"files[]\"; filename=\"" + file.Key + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    body.Write(head, 0, head.Length);
                    body.Write(file.Value, 0, file.Value.Length);
                    body.Write(Encoding.ASCII.GetBytes("\r\n"), 0, 2);
                }
                byte[] end = Encoding.ASCII.GetBytes("--" + Boundary + "--\r\n");
                body.Write(end, 0, end.Length);
                m_body = body.ToArray();
                // Content-Type is set only with a body; without files a request has none unless
                // With adds it.
                m_headers["Content-Type"] = "multipart/form-data; boundary=" + Boundary;
            }
        }

        /// <summary>Adds a request header.</summary>
        public HandlerRequest With(string name, string value)
        {
            // Replaces any earlier value for the name; setting Content-Type here after files would
            // replace the multipart type and its boundary.
            m_headers[name] = value;
            return this;
        }

        /// <summary>Makes this request the current one (as during a page method) and returns its context.</summary>
        public HttpContext MakeCurrent()
        {
            // Nothing here clears Current afterwards, so it stays set for the rest of the thread
            // until the caller resets it.
            HttpContext.Current = new HttpContext(this);
            return HttpContext.Current;
        }

        /// <summary>Runs the handler on this request and returns its context (response flushed).</summary>
        public HttpContext Run(IHttpHandler handler)
        {
            var context = new HttpContext(this);
            HttpContext.Current = context;
            try
            {
                handler.ProcessRequest(context);
                // Flush sends buffered output through SendResponseFromMemory into m_response;
                // without it ResponseBytes may be empty.
                context.Response.Flush();
            }
            finally
            {
                // Cleared even when the handler throws, so a failed run leaves no context behind.
                HttpContext.Current = null;
            }
            return context;
        }

        /// <summary>What the handler wrote.</summary>
        public byte[] ResponseBytes
        {
            get { return m_response.ToArray(); }
        }

        /// <summary>What the handler wrote, as text.</summary>
        public string ResponseText
        {
            get { return Encoding.UTF8.GetString(ResponseBytes); }
        }

        public override string GetKnownRequestHeader(int index)
        {
            string value;
            m_headers.TryGetValue(GetKnownRequestHeaderName(index), out value);
            // With a body, Content-Length is always its byte count, overriding any value from
            // With; without one, a value from With is returned as given.
            if (index == HeaderContentLength && m_body.Length > 0)
            {
                value = m_body.Length.ToString();
            }
            return value;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            return m_headers.TryGetValue(name, out value) ? value : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            // Only headers with no known-header index are listed; the rest are served through
            // GetKnownRequestHeader.
            return m_headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0).Select(h => new[] { h.Key, h.Value }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return m_body; }
        /// <summary>
        /// The whole body is reported as preloaded, so the runtime has nothing left to read and
        /// ReadEntityBody can return 0.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int GetTotalEntityBodyLength() { return m_body.Length; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
        public override string GetHttpVerbName() { return m_verb; }
        public override string GetHttpVersion() { return "HTTP/1.0"; }
        public override string GetUriPath() { return "/" + m_path; }
        /// <summary>
        /// Path "upload.ashx" with query "a=1" gives "/upload.ashx?a=1"; an empty query adds no
        /// "?". m_query must not be null, as its Length is read.
        /// </summary>
        public override string GetRawUrl() { return "/" + m_path + (m_query.Length > 0 ? "?" + m_query : ""); }
        public override string GetQueryString() { return m_query; }
        public override string GetAppPath() { return "/"; }
        public override string GetAppPathTranslated() { return AppDomain.CurrentDomain.BaseDirectory; }
        public override string GetFilePath() { return "/" + m_path; }
        /// <summary>
        /// "/maps/x.png" maps to maps/x.png under the application base directory, using the
        /// platform's separator.
        /// </summary>
        public override string MapPath(string virtualPath) { return Path.Combine(GetAppPathTranslated(), virtualPath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar)); }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return 80; }
        public override string GetServerName() { return "127.0.0.1"; }
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override int GetRemotePort() { return 50000; }
        public override void SendStatus(int statusCode, string statusDescription) { }
        public override void SendKnownResponseHeader(int index, string value) { }
        public override void SendUnknownResponseHeader(string name, string value) { }
        public override void SendResponseFromMemory(byte[] data, int length) { m_response.Write(data, 0, length); }
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                // A negative length means up to the end of the file; a single Read is made and
                // only the bytes it returned are written.
                byte[] data = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(data, 0, data.Length);
                m_response.Write(data, 0, read);
            }
        }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { }
    }
}
