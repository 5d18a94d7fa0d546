using System;
using System.Collections.Generic;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A stored HTML template.
    /// </summary>
    [Serializable]
    public partial class TemplateData
    {
        /// <summary>The template's id; 0 or less for a new one.</summary>
        public int TemplateId { get; set; }

        /// <summary>The template's name.</summary>
        public string TemplateName { get; set; }

        /// <summary>The template's HTML.</summary>
        public string TemplateHtml { get; set; }
    }
}

namespace Talbenor.Configuration.Templates
{
    /// <summary>
    /// The stored templates by name, as the client binder takes them.
    /// </summary>
    [Serializable]
    public partial class TemplateCache
    {
        /// <summary>Creates an empty cache.</summary>
        public TemplateCache()
        {
            Templates = new Dictionary<string, string>();
        }

        /// <summary>Template HTML by template name.</summary>
        public Dictionary<string, string> Templates { get; set; }

        /// <summary>
        /// The templates as an object literal: <c>{'name': '&lt;html&gt;', ...}</c>.
        /// </summary>
        public string GetJSON()
        {
            return ToTemplateObject(Templates);
        }

        /// <summary>
        /// Template HTML by name as an object literal, strings escaped for script.
        /// </summary>
        public static string ToTemplateObject(IDictionary<string, string> templates)
        {
            List<string> members = new List<string>();
            if (templates != null)
            {
                foreach (KeyValuePair<string, string> t in templates)
                {
                    members.Add(string.Format("{0}: {1}", JsWriter.Str(t.Key), JsWriter.Str(t.Value ?? string.Empty)));
                }
            }
            return "{" + string.Join(", ", members.ToArray()) + "}";
        }
    }
}
