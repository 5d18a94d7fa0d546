using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Jint;
using Talbenor.Web.UI.Tests.Security;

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
            if (security != null)
            {
                return security.NewRequest();
            }
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/Admin.aspx", ""), new HttpResponse(new StringWriter()));
            HttpContext.Current = context;
            return context;
        }

        /// <summary>Places the control in a page's form and makes its child controls, parent first.</summary>
        public static T Load<T>(T control) where T : Control
        {
            Page page = new Page();
            HtmlForm form = new HtmlForm { ID = "form1" };
            page.Controls.Add(form);
            if (control.ID == null)
            {
                control.ID = "admin";
            }
            form.Controls.Add(control);
            Ensure(control);
            return control;
        }

        private static void Ensure(Control control)
        {
            typeof(Control).GetMethod("EnsureChildControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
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
            engine.Execute("var window = this; function def(path) { var parts = path.split('.'), o = window; for (var i = 0; i < parts.length - 1; i++) { o = o[parts[i]] = o[parts[i]] || {}; }"
                + " if (!o[parts[parts.length - 1]]) { o[parts[parts.length - 1]] = function (c) { for (var k in c) { this[k] = c[k]; } }; } }");
            foreach (Match name in Regex.Matches(script, @"new\s+([A-Za-z_$][\w$.]*)\s*\("))
            {
                engine.Execute("def('" + name.Groups[1].Value + "');");
            }
            foreach (Match name in Regex.Matches(script, @"(?:^|[;\s])((?:Talbenor|var)[\w$.]*)\s*=\s*new", RegexOptions.Multiline))
            {
                if (!name.Groups[1].Value.StartsWith("var"))
                {
                    engine.Execute("def('" + name.Groups[1].Value + ".x');");
                }
            }
            engine.Execute(script);
            object value = engine.Evaluate(expression).ToObject();
            return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A page method's answer as the browser receives it (JSON), read back as name/value pairs.</summary>
        public static System.Collections.Generic.Dictionary<string, object> Wire(object answer)
        {
            var json = new System.Web.Script.Serialization.JavaScriptSerializer();
            return json.Deserialize<System.Collections.Generic.Dictionary<string, object>>(json.Serialize(answer));
        }

        /// <summary>Evaluates an expression over a control's config object (GetConfig()), named cfg.</summary>
        public static string Config(string config, string expression)
        {
            return Eval("var cfg = ({" + config + "});", expression);
        }
    }
}
