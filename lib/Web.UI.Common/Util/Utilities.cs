namespace Talbenor.Web.UI.Common.Util
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Resources;
    using System.Text;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.UI;

    /// <summary>
    /// Helpers shared by the controls, pages and handlers: JavaScript literals for the client-side
    /// configuration objects, resource texts, control lookup, the error log folder and URLs.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The application-relative folder the error log is written to.
        /// </summary>
        private const string ERROR_LOG_FOLDER = "~/App_Data/Logs";

        private const string NULL_LITERAL = "null";

        #region JSON literals

        /// <summary>
        /// A JavaScript string literal: the value put between double quotes as it is, or null when
        /// the value is null. The value is not escaped here: callers escape text that may hold
        /// quotes, backslashes or line breaks with <see cref="EscapeInvalidJavascriptChars"/> first.
        /// </summary>
        /// <param name="value">The string's text.</param>
        public static string GetJsonString(string value)
        {
            if (value == null)
            {
                return NULL_LITERAL;
            }
            return "\"" + value + "\"";
        }

        /// <summary>
        /// A JavaScript number literal from its text, or null when the text is empty or not a number.
        /// </summary>
        /// <param name="value">The number's text, in invariant culture.</param>
        public static string GetJsonInt(string value)
        {
            double number;
            if (string.IsNullOrWhiteSpace(value)
                || !double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return NULL_LITERAL;
            }
            return value.Trim();
        }

        /// <summary>
        /// A JavaScript array literal wrapping comma-separated items: "[" + items + "]", or null when
        /// the items are null (an empty string gives an empty array).
        /// </summary>
        /// <param name="items">The array's items, already as JavaScript, comma-separated.</param>
        public static string GetJsonArray(string items)
        {
            if (items == null)
            {
                return NULL_LITERAL;
            }
            return "[" + items + "]";
        }

        /// <summary>
        /// A JavaScript expression written as it is (a function, a function name or another literal
        /// such as an object), or null when it is empty.
        /// </summary>
        /// <param name="value">The JavaScript expression.</param>
        public static string GetJsonFunction(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return NULL_LITERAL;
            }
            return value;
        }

        /// <summary>
        /// A JavaScript object literal: the value as it is when it is already braced, else its
        /// members wrapped in braces; null when it is empty.
        /// </summary>
        /// <param name="value">The object literal or its comma-separated members.</param>
        public static string GetJsonObject(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return NULL_LITERAL;
            }
            string trimmed = value.Trim();
            if (trimmed.StartsWith("{", StringComparison.Ordinal))
            {
                return trimmed;
            }
            return "{" + trimmed + "}";
        }

        /// <summary>
        /// A JavaScript regular expression literal (/pattern/) for a pattern, with unescaped forward
        /// slashes escaped; null when the pattern is empty.
        /// </summary>
        /// <param name="pattern">The regular expression's pattern.</param>
        public static string GetJsonRegEx(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return NULL_LITERAL;
            }
            StringBuilder sb = new StringBuilder("/");
            bool escaped = false;
            foreach (char c in pattern)
            {
                if (c == '/' && !escaped)
                {
                    sb.Append('\\');
                }
                sb.Append(c);
                escaped = c == '\\' && !escaped;
            }
            sb.Append('/');
            return sb.ToString();
        }

        /// <summary>
        /// Escapes text for use inside a JavaScript string literal in a page's script block:
        /// backslashes, single and double quotes, carriage returns and line feeds are backslash
        /// escaped, and "&lt;/" becomes "&lt;\/" so the text cannot close the script element.
        /// Null stays null.
        /// </summary>
        /// <param name="value">The text to escape.</param>
        public static string EscapeInvalidJavascriptChars(string value)
        {
            if (value == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(value.Length + 16);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\'':
                        sb.Append("\\'");
                        break;
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '/':
                        if (i > 0 && value[i - 1] == '<')
                        {
                            sb.Append("\\/");
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Resources

        /// <summary>
        /// The texts shipped for the keys of "Talbenor.Web.Resources" that the code reads with no
        /// default of its own (Talbenor.Web.Resources.resx beside this file).
        /// </summary>
        private static readonly ResourceManager ShippedTexts = new ResourceManager("Talbenor.Web.Resources", typeof(Utilities).Assembly);

        /// <summary>
        /// A global resource string; when there is none, the shipped text for the key, or null.
        /// </summary>
        /// <param name="resourceBase">The global resource class key, e.g. "Talbenor.Web.Resources".</param>
        /// <param name="key">The resource key.</param>
        public static string GetResourceString(string resourceBase, string key)
        {
            return GetResourceString(resourceBase, key, resourceBase == ShippedTexts.BaseName ? ShippedTexts.GetString(key) : null);
        }

        /// <summary>
        /// A global resource string, or the default when there is none (no such key or resource
        /// file, an empty text, or no hosted HTTP request).
        /// </summary>
        /// <param name="resourceBase">The global resource class key, e.g. "Talbenor.Web.Resources".</param>
        /// <param name="key">The resource key.</param>
        /// <param name="defaultValue">The text used when the resource has none.</param>
        public static string GetResourceString(string resourceBase, string key, string defaultValue)
        {
            // Global resources are compiled by the hosting web application: outside it (no current
            // request, or a request made by hand) there are none to read.
            if (HttpContext.Current == null || !HostingEnvironment.IsHosted)
            {
                return defaultValue;
            }

            string value = null;
            try
            {
                value = HttpContext.GetGlobalResourceObject(resourceBase, key) as string;
            }
            catch (MissingManifestResourceException)
            {
                // No resource file for this class key.
            }
            catch (HttpException)
            {
                // No global resources compiled for the application.
            }

            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        #endregion

        #region Controls

        /// <summary>
        /// Finds a control by ID anywhere below a collection, through nested naming containers,
        /// depth first; null when none has that ID.
        /// </summary>
        /// <param name="controls">The collection to search, e.g. Page.Controls.</param>
        /// <param name="id">The control's ID.</param>
        public static Control ReallyFindControl(ControlCollection controls, string id)
        {
            if (controls == null || string.IsNullOrEmpty(id))
            {
                return null;
            }
            foreach (Control control in controls)
            {
                if (control.ID == id)
                {
                    return control;
                }
                Control found = ReallyFindControl(control.Controls, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion

        #region Paths and URLs

        /// <summary>
        /// The folder the error log is written to: ~/App_Data/Logs of the web application, or
        /// App_Data/Logs under the application domain's base folder outside a web application.
        /// </summary>
        public static string GetErrorLogFolder()
        {
            string folder = null;
            if (HostingEnvironment.IsHosted)
            {
                folder = HostingEnvironment.MapPath(ERROR_LOG_FOLDER);
            }
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Logs");
            }
            return folder;
        }

        /// <summary>
        /// The current request's application base URL, e.g. "http://host:port/app/".
        /// </summary>
        public static string GetBaseURL()
        {
            return GetBaseURL(HttpContext.Current);
        }

        /// <summary>
        /// A request's application base URL: scheme, host, port and application path, ending in "/".
        /// </summary>
        /// <param name="context">The request's context.</param>
        public static string GetBaseURL(HttpContext context)
        {
            HttpRequest request = context.Request;
            string applicationPath = request.ApplicationPath ?? "/";
            if (!applicationPath.EndsWith("/", StringComparison.Ordinal))
            {
                applicationPath += "/";
            }
            return request.Url.GetLeftPart(UriPartial.Authority) + applicationPath;
        }

        /// <summary>
        /// Makes an application-relative URL ("~/x", "/x" or "x") absolute against the current
        /// request's application base URL; an absolute URL is returned as it is.
        /// </summary>
        /// <param name="relativeUrl">The URL.</param>
        public static string ToAbsoluteUrl(string relativeUrl)
        {
            if (string.IsNullOrEmpty(relativeUrl))
            {
                return relativeUrl;
            }
            if (relativeUrl.Contains("://") || relativeUrl.StartsWith("//", StringComparison.Ordinal))
            {
                return relativeUrl;
            }
            string path = relativeUrl;
            if (path.StartsWith("~", StringComparison.Ordinal))
            {
                path = path.Substring(1);
            }
            return GetBaseURL() + path.TrimStart('/');
        }

        #endregion
    }
}
