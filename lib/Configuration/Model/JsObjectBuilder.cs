using System.Collections.Generic;
using System.Text;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Builds a JavaScript object literal from name/value pairs whose values are already script
    /// (use <see cref="JsWriter"/> to write them).
    /// </summary>
    internal sealed class JsObjectBuilder
    {
        private readonly List<KeyValuePair<string, string>> m_members = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Adds or replaces a member whose value is raw script.
        /// </summary>
        public JsObjectBuilder Add(string name, string script)
        {
            for (int i = 0; i < m_members.Count; i++)
            {
                if (m_members[i].Key == name)
                {
                    m_members[i] = new KeyValuePair<string, string>(name, script);
                    return this;
                }
            }
            m_members.Add(new KeyValuePair<string, string>(name, script));
            return this;
        }

        /// <summary>
        /// The object literal, e.g. <c>{a: 1, b: 'x'}</c>.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < m_members.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(m_members[i].Key).Append(": ").Append(m_members[i].Value);
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
