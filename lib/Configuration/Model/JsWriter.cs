using System;
using System.Globalization;
using System.Text;
using System.Web;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Writes the JavaScript literals the model classes emit: strings quoted and escaped, numbers in
    /// the invariant culture (so a comma-decimal server culture still gives valid script), booleans
    /// lower case.
    /// </summary>
    internal static class JsWriter
    {
        /// <summary>
        /// A quoted, escaped JavaScript string literal; null becomes <c>null</c>.
        /// </summary>
        public static string Str(string value)
        {
            if (value == null)
            {
                return "null";
            }
            return HttpUtility.JavaScriptStringEncode(value, true);
        }

        /// <summary>
        /// A JavaScript number in the invariant culture.
        /// </summary>
        public static string Num(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return "null";
            }
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A JavaScript number in the invariant culture.
        /// </summary>
        public static string Num(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A JavaScript integer.
        /// </summary>
        public static string Num(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A JavaScript boolean.
        /// </summary>
        public static string Bool(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// A JavaScript array of strings.
        /// </summary>
        public static string StrArray(string[] values)
        {
            StringBuilder sb = new StringBuilder("[");
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(Str(values[i]));
                }
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Turns any text into a valid JavaScript identifier part (letters, digits and underscores).
        /// </summary>
        public static string Identifier(string value)
        {
            StringBuilder sb = new StringBuilder();
            if (value != null)
            {
                foreach (char c in value)
                {
                    sb.Append(char.IsLetterOrDigit(c) && c < 128 ? c : '_');
                }
            }
            return sb.ToString();
        }
    }
}
