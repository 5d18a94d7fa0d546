using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;

[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "2157.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "27700.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "29902.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "29903.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "32630.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "3857.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "4258.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "4326.js", "text/javascript")]
[assembly: WebResource(Talbenor.Configuration.KnownProjections.ResourcePrefix + "900913.js", "text/javascript")]

namespace Talbenor.Configuration
{
    /// <summary>
    /// A projection a map knows: its EPSG code and, when it is not one of the built-in ones, its
    /// Proj4js definition.
    /// </summary>
    [Serializable]
    public partial class Projection
    {
        /// <summary>Creates an empty projection.</summary>
        public Projection()
        {
        }

        /// <summary>Creates a projection from its code and Proj4js definition.</summary>
        public Projection(string code, string definition)
        {
            Code = code;
            Definition = definition;
        }

        /// <summary>The EPSG code, e.g. "27700" (or "EPSG:27700").</summary>
        public string Code { get; set; }

        /// <summary>The projection's name.</summary>
        public string Name { get; set; }

        /// <summary>The Proj4js definition (e.g. "+proj=tmerc ..."); empty for built-in ones.</summary>
        public string Definition { get; set; }
    }

    /// <summary>
    /// The projection definitions a map's pages load: the built-in ones, shipped as embedded
    /// script resources of this assembly (one a code), and those added in the configuration.
    /// </summary>
    [Serializable]
    public partial class KnownProjections
    {
        /// <summary>Prefix of the embedded definition scripts' resource names.</summary>
        public const string ResourcePrefix = "Talbenor.Configuration.Projections.EPSG";

        private static readonly string[] s_embeddedCodes = { "2157", "27700", "29902", "29903", "32630", "3857", "4258", "4326", "900913" };
        private static readonly Regex s_definitionPattern = new Regex("Proj4js\\.defs\\[\"EPSG:(?<code>[^\"]+)\"\\]\\s*=\\s*\"(?<def>[^\"]*)\"", RegexOptions.Compiled);
        private static Dictionary<string, string> s_embeddedDefinitions;

        /// <summary>Creates the built-in set with no added projections.</summary>
        public KnownProjections()
        {
            EmbeddedProjections = new Dictionary<string, string>(new CodeComparer());
            foreach (string code in s_embeddedCodes)
            {
                EmbeddedProjections[code] = ResourcePrefix + code + ".js";
            }
            Projections = new Projection[0];
        }

        /// <summary>
        /// The built-in definitions: EPSG code to the name of the embedded script resource (of this
        /// type's assembly) that defines it; a code is found with or without its "EPSG:" prefix.
        /// </summary>
        public Dictionary<string, string> EmbeddedProjections { get; set; }

        /// <summary>The projections added in the configuration.</summary>
        public Projection[] Projections { get; set; }

        /// <summary>
        /// Script defining the added projections that carry a definition:
        /// <c>Proj4js.defs["EPSG:code"] = "definition";</c> one a line.
        /// </summary>
        public string GetProjectionsJS()
        {
            StringBuilder sb = new StringBuilder();
            if (Projections != null)
            {
                foreach (Projection p in Projections)
                {
                    if (p == null || string.IsNullOrEmpty(p.Code) || string.IsNullOrEmpty(p.Definition))
                    {
                        continue;
                    }
                    sb.AppendFormat("Proj4js.defs[{0}] = {1};\r\n", JsWriter.Str("EPSG:" + StripPrefix(p.Code)), JsWriter.Str(p.Definition));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The Proj4js definition of a code ("27700" or "EPSG:27700"): an added projection's, else
        /// the built-in one's; null when unknown.
        /// </summary>
        public string GetDefinition(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            string bare = StripPrefix(code);
            if (Projections != null)
            {
                foreach (Projection p in Projections)
                {
                    if (p != null && string.Equals(StripPrefix(p.Code ?? string.Empty), bare, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(p.Definition))
                    {
                        return p.Definition;
                    }
                }
            }
            string definition;
            return EmbeddedDefinitions().TryGetValue(bare, out definition) ? definition : null;
        }

        /// <summary>
        /// Compares EPSG codes with or without their "EPSG:" prefix, ignoring case.
        /// </summary>
        [Serializable]
        private sealed class CodeComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                if (x == null || y == null)
                {
                    return x == y;
                }
                return string.Equals(StripPrefix(x), StripPrefix(y), StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(string code)
            {
                return code == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(StripPrefix(code));
            }
        }

        private static string StripPrefix(string code)
        {
            int colon = code.LastIndexOf(':');
            return (colon < 0 ? code : code.Substring(colon + 1)).Trim();
        }

        private static Dictionary<string, string> EmbeddedDefinitions()
        {
            Dictionary<string, string> definitions = s_embeddedDefinitions;
            if (definitions != null)
            {
                return definitions;
            }
            definitions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Assembly assembly = typeof(KnownProjections).Assembly;
            foreach (string code in s_embeddedCodes)
            {
                using (Stream stream = assembly.GetManifestResourceStream(ResourcePrefix + code + ".js"))
                {
                    if (stream == null)
                    {
                        continue;
                    }
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        Match m = s_definitionPattern.Match(reader.ReadToEnd());
                        if (m.Success)
                        {
                            definitions[m.Groups["code"].Value] = m.Groups["def"].Value;
                        }
                    }
                }
            }
            s_embeddedDefinitions = definitions;
            return definitions;
        }
    }
}
