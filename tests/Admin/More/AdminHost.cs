/*
 * Test helpers that stand in for the admin page hosting its controls and for the browser reading
 * their output. NewRequest makes a fake GET to the admin page the current HttpContext, optionally
 * registering identity managers. Load puts a control under a page and form and builds its child
 * controls. Tests then read the control's script or config, which Eval and Config run in a Jint
 * engine with stub constructors. HandlerRequest is the worker request behind these contexts: it
 * builds an optional multipart body and collects the response bytes for Body and Json.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Jint;
using Talbenor.Web.Security.ClaimsAware;
using Talbenor.Web.UI.Tests.Security;
using System.Text;

namespace Talbenor.Web.UI.Tests.Admin.More
{
    /// <summary>
    /// Hosts admin controls as the admin page does, behind the licence check: each control sits in
    /// the page's form and has its child controls made parent first (as ControlBase.OnLoad does);
    /// then the test reads what the licensed branch writes (GetJSObject/GetConfig, RenderChildren).
    /// </summary>
    internal static class AdminHost
    {
        /// <summary>A new request as HttpContext.Current; with a security fixture, its OWIN managers too.</summary>
        public static HttpContext NewRequest(SecurityDatabaseFixture security = null)
        {
            // The context wraps a HandlerRequest, so the context's Request and Response read the
            // fake verb, the path and the empty query from it.
            HttpContext context = new HttpContext(new HandlerRequest("GET", "/Admin.aspx", ""));
            HttpContext.Current = context;
            if (security != null)
            {
                // Registration always uses claims-aware sign-in here. Callers that need another
                // kind register on the returned context themselves, as SecurityJobTests does.
                IdentityOwinModule.Register(context, security.ConnectionString, AuthenticationType.ClaimsAware);
            }
            return context;
        }

        /// <summary>Places the control in a page's form and makes its child controls, parent first.</summary>
        public static T Load<T>(T control) where T : Control
        {
            Page page = new Page();
            HtmlForm form = new HtmlForm { ID = "form1" };
            page.Controls.Add(form);
            // Child ids are built from this ID, so a fixed fallback gives them a known prefix, for
            // example "admin_...".
            if (control.ID == null)
            {
                control.ID = "admin";
            }
            form.Controls.Add(control);
            // Children are built only after the control is in the form, so they see their page and
            // naming container while being created.
            Ensure(control);
            return control;
        }

        private static void Ensure(Control control)
        {
            // EnsureChildControls is protected on Control, so it is invoked by reflection. It
            // builds the control's children once.
            typeof(Control).GetMethod("EnsureChildControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
            // The children are copied to an array first, so the walk is not broken if building
            // them changes the collection. The recursion builds each level, parent before child.
            foreach (Control child in control.Controls.Cast<Control>().ToArray())
            {
                Ensure(child);
            }
        }

        /// <summary>The first control of the given type in the tree below the root.</summary>
        public static T Child<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                // The search is depth first: a direct child of type T wins, otherwise its subtree
                // is searched before the next sibling. The root itself is never matched, and null
                // comes back when nothing fits.
                T found = child as T ?? Child<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The HTML of the control's children, as its licensed Render writes it.</summary>
        public static string RenderChildren(Control control)
        {
            StringWriter html = new StringWriter();
            // RenderChildren is protected, so reflection writes only the children's markup and
            // bypasses the control's own Render.
            typeof(Control).GetMethod("RenderChildren", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new HtmlTextWriter(html) });
            return html.ToString();
        }

        /// <summary>
        /// Runs a control's script (e.g. GetJSObject) in a JavaScript engine where each class it
        /// constructs keeps its config object, and evaluates an expression over the result.
        /// </summary>
        public static string Eval(string script, string expression)
        {
            Engine engine = new Engine();
            // Defines def(path). It creates each missing object along a dotted path from the
            // global object and, at the last name, a constructor that copies every property of its
            // argument onto the new object. For example, def('A.B.C') makes window.A and A.B as
            // objects and A.B.C as a constructor, so "new A.B.C(cfg)" runs without the real client
            // library and keeps cfg's values readable.
            engine.Execute("var window = this; function def(path) { var parts = path.split('.'), o = window; for (var i = 0; i < parts.length - 1; i++) { o = o[parts[i]] = o[parts[i]] || {}; }"
                + " if (!o[parts[parts.length - 1]]) { o[parts[parts.length - 1]] = function (c) { for (var k in c) { this[k] = c[k]; } }; } }");
            // Each dotted name that follows "new" and precedes an opening bracket gets a stub. For
            // example, "new Talbenor.UI.Admin.Styles.TextStyleControl(" defines that whole path.
            foreach (Match name in Regex.Matches(script, @"new\s+([A-Za-z_$][\w$.]*)\s*\("))
            {
                engine.Execute("def('" + name.Groups[1].Value + "');");
            }
            // An assignment such as "Talbenor.UI.Admin.textStyles = new ..." needs its parent
            // objects to exist first. Defining name + ".x" creates every object down to the name
            // itself; the assignment then replaces the name. Names that start with "var" are
            // skipped.
            foreach (Match name in Regex.Matches(script, @"(?:^|[;\s])((?:Talbenor|var)[\w$.]*)\s*=\s*new", RegexOptions.Multiline))
            {
                if (!name.Groups[1].Value.StartsWith("var"))
                {
                    engine.Execute("def('" + name.Groups[1].Value + ".x');");
                }
            }
            engine.Execute(script);
            // A null result comes back as null. Any other value is formatted with the invariant
            // culture, so 0.3 reads as "0.3" whatever the test machine's culture.
            object value = engine.Evaluate(expression).ToObject();
            return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A page method's answer as the browser receives it (JSON), read back as name/value pairs.</summary>
        public static System.Collections.Generic.Dictionary<string, object> Wire(object answer)
        {
            var json = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Serialising and then reading back gives the shape the browser receives: properties
            // become keys, nested objects become dictionaries and arrays become ArrayList, which
            // is why SecurityJobTests casts to that type.
            return json.Deserialize<System.Collections.Generic.Dictionary<string, object>>(json.Serialize(answer));
        }

        /// <summary>Evaluates an expression over a control's config object (GetConfig()), named cfg.</summary>
        public static string Config(string config, string expression)
        {
            // The config text is wrapped in braces as the body of an object literal and bound to
            // cfg, so expressions can read it as cfg.something.
            return Eval("var cfg = ({" + config + "});", expression);
        }
    }

    /// <summary>A request to a handler: verb, query, optional multipart form; keeps the response body.</summary>
    internal sealed class HandlerRequest : HttpWorkerRequest
    {
        /// <summary>
        /// Separates the multipart parts. It must not occur in any field value or file content, or
        /// the form would be split at that point.
        /// </summary>
        private const string Boundary = "----uploadboundary";
        private readonly string m_verb;
        private readonly string m_path;
        private readonly string m_query;
        private readonly MemoryStream m_form = new MemoryStream();
        private readonly MemoryStream m_response = new MemoryStream();
        /// <summary>
        /// Stays empty until Entity first closes the form; after that it holds the whole multipart
        /// body.
        /// </summary>
        private byte[] m_body = new byte[0];

        public HandlerRequest(string verb, string path, string query)
        {
            m_verb = verb;
            m_path = path;
            m_query = query;
        }

        public int Status { get; set; }

        public string ContentType { get; set; }

        public byte[] Body
        {
            // Holds every byte written so far by SendResponseFromMemory and SendResponseFromFile.
            get { return m_response.ToArray(); }
        }

        public T Json<T>()
        {
            return new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<T>(Encoding.UTF8.GetString(Body));
        }

        public HandlerRequest Field(string name, string value)
        {
            // Each field is one part: a boundary line, a Content-Disposition header naming the
            // field, a blank line, then the value followed by CRLF.
            Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n");
            return this;
        }

        public HandlerRequest File(string name, byte[] content)
        {
            // Every file is sent under the field name files[] and labelled image/png, whatever its
            // bytes are.
            Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"files[]\"; filename=\"" + name + "\"\r\nContent-Type: image/png\r\n\r\n");
            m_form.Write(content, 0, content.Length);
            Write("\r\n");
            return this;
        }

        private void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            m_form.Write(bytes, 0, bytes.Length);
        }

        private byte[] Entity
        {
            get
            {
                // The closing boundary is written once, the first time the body is asked for, and
                // the result is kept. All Field and File calls must therefore come before the
                // request is used. With no parts, the body stays empty.
                if (m_form.Length > 0 && m_body.Length == 0)
                {
                    Write("--" + Boundary + "--\r\n");
                    m_body = m_form.ToArray();
                }
                return m_body;
            }
        }

        public override string GetKnownRequestHeader(int index)
        {
            // A multipart content type is reported only when there is a body, so a plain GET
            // carries no content type and a content length of 0.
            if (index == HeaderContentType && Entity.Length > 0) return "multipart/form-data; boundary=" + Boundary;
            if (index == HeaderContentLength) return Entity.Length.ToString();
            return null;
        }

        public override string GetAppPath() { return "/"; }
        public override string GetFilePath() { return m_path; }
        /// <summary>
        /// Maps a virtual path onto the application base, for example "/Uploads/pin.png" to the
        /// Uploads folder there.
        /// </summary>
        public override string MapPath(string path) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('/')); }
        public override string GetAppPathTranslated() { return AppDomain.CurrentDomain.BaseDirectory; }
        /// <summary>
        /// The whole body is handed over preloaded, so ReadEntityBody is never needed for more
        /// bytes and returns 0.
        /// </summary>
        public override byte[] GetPreloadedEntityBody() { return Entity; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int GetTotalEntityBodyLength() { return Entity.Length; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
        public override string GetHttpVerbName() { return m_verb; }
        public override string GetHttpVersion() { return "HTTP/1.0"; }
        public override string GetUriPath() { return m_path; }
        /// <summary>
        /// The "?" is always added, even when the query is empty.
        /// </summary>
        public override string GetRawUrl() { return m_path + "?" + m_query; }
        public override string GetQueryString() { return m_query; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return 80; }
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override int GetRemotePort() { return 50000; }
        /// <summary>
        /// Status codes and headers are discarded; only body bytes are kept.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { }
        public override void SendKnownResponseHeader(int index, string value) { }
        public override void SendUnknownResponseHeader(string name, string value) { }
        public override void SendResponseFromMemory(byte[] data, int length) { m_response.Write(data, 0, length); }
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(filename);
            // A negative length means the rest of the file from the offset onward.
            m_response.Write(bytes, (int)offset, length < 0 ? bytes.Length - (int)offset : (int)length);
        }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { }
    }
}
