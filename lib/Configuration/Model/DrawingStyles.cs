using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A named set of render intents (default, select, temporary, ...) each giving the symbolizer
    /// of every geometry kind; written to the page as an OpenLayers style map held in
    /// <c>window[MapName]</c>.
    /// </summary>
    [Serializable]
    public partial class DrawingStyles
    {
        /// <summary>Creates an empty style set.</summary>
        public DrawingStyles()
        {
            RenderIntent = new Intent[0];
        }

        /// <summary>
        /// Reads <c>&lt;drawingstyles name="..."&gt;&lt;intent name="default"&gt;&lt;style
        /// name="polygon" fillColor="#f00" ... /&gt;&lt;/intent&gt;&lt;/drawingstyles&gt;</c>;
        /// a null node gives an empty set.
        /// </summary>
        public DrawingStyles(XmlNode drawingStylesNode) : this()
        {
            if (drawingStylesNode == null)
            {
                return;
            }
            XmlAttribute nameAtt = drawingStylesNode.Attributes == null ? null : drawingStylesNode.Attributes["name"];
            if (nameAtt != null)
            {
                MapName = nameAtt.Value;
            }
            List<Intent> intents = new List<Intent>();
            foreach (XmlNode intentNode in drawingStylesNode.SelectNodes("intent"))
            {
                intents.Add(new Intent(intentNode));
            }
            RenderIntent = intents.ToArray();
        }

        /// <summary>The window property a style set without a name is held in.</summary>
        public const string DefaultMapName = "talbenorStyleMap";

        /// <summary>The window property the style map is held in, e.g. "drawingStyleMap".</summary>
        public string MapName { get; set; }

        /// <summary>The render intents.</summary>
        public Intent[] RenderIntent { get; set; }

        /// <summary>The intent of the given name, or null.</summary>
        public Intent GetIntent(string name)
        {
            if (RenderIntent == null)
            {
                return null;
            }
            foreach (Intent intent in RenderIntent)
            {
                if (intent != null && string.Equals(intent.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return intent;
                }
            }
            return null;
        }

        /// <summary>
        /// The styles as JSON: <c>{"name":"x","intents":{"default":{"polygon":{...}}}}</c>.
        /// </summary>
        public string GetJson()
        {
            Dictionary<string, object> intents = new Dictionary<string, object>();
            if (RenderIntent != null)
            {
                foreach (Intent intent in RenderIntent)
                {
                    Dictionary<string, object> styles = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, DrawingStyle> s in intent.DrawingStyles)
                    {
                        styles[s.Key] = s.Value.Properties;
                    }
                    intents[intent.Name ?? string.Empty] = styles;
                }
            }
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["name"] = MapName;
            result["intents"] = intents;
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// Script that creates the style map in <c>window[MapName]</c>.
        /// </summary>
        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Script that creates the style map in <c>window[MapName]</c> (<see cref="DefaultMapName"/>
        /// when it has no name) and, when a target layer
        /// expression is given, sets it as that layer's style map.
        /// </summary>
        public string ToString(string targetLayer)
        {
            StringBuilder sb = new StringBuilder();
            string variable = string.Format("window[{0}]", JsWriter.Str(string.IsNullOrEmpty(MapName) ? DefaultMapName : MapName));
            List<string> intents = new List<string>();
            if (RenderIntent != null)
            {
                foreach (Intent intent in RenderIntent)
                {
                    intents.Add(string.Format("{0}: new OpenLayers.Style(null, {{rules: [new OpenLayers.Rule({{symbolizer: {1}}})]}})",
                        JsWriter.Str(intent.Name), intent.GetSymbolizerJS()));
                }
            }
            sb.AppendFormat("{0} = new OpenLayers.StyleMap({{{1}}});\r\n", variable, string.Join(", ", intents.ToArray()));
            if (!string.IsNullOrEmpty(targetLayer))
            {
                sb.AppendFormat("{0}.styleMap = {1};\r\n", targetLayer, variable);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// A render intent: the style of each geometry kind (point, line, polygon, text).
    /// </summary>
    [Serializable]
    public partial class Intent
    {
        /// <summary>Creates an empty intent.</summary>
        public Intent()
        {
            DrawingStyles = new DrawingStyleCollection();
        }

        /// <summary>Reads <c>&lt;intent name="..."&gt;&lt;style name="polygon" .../&gt;&lt;/intent&gt;</c>.</summary>
        public Intent(XmlNode intentNode) : this()
        {
            XmlAttribute nameAtt = intentNode.Attributes == null ? null : intentNode.Attributes["name"];
            Name = nameAtt == null ? "default" : nameAtt.Value;
            foreach (XmlNode styleNode in intentNode.SelectNodes("style"))
            {
                DrawingStyle style = new DrawingStyle(styleNode);
                DrawingStyles[style.Name ?? string.Empty] = style;
            }
        }

        /// <summary>The intent's name, e.g. "default", "select".</summary>
        public string Name { get; set; }

        /// <summary>The styles by geometry kind; a missing kind gives null.</summary>
        public DrawingStyleCollection DrawingStyles { get; set; }

        /// <summary>
        /// The symbolizers by geometry kind, as OpenLayers keys them: <c>{Point: {...}, Polygon: {...}}</c>.
        /// </summary>
        internal string GetSymbolizerJS()
        {
            JsObjectBuilder b = new JsObjectBuilder();
            foreach (KeyValuePair<string, DrawingStyle> s in DrawingStyles)
            {
                string key = s.Key;
                if (key.Length > 0)
                {
                    key = char.ToUpperInvariant(key[0]) + key.Substring(1).ToLowerInvariant();
                }
                b.Add(JsWriter.Identifier(key), s.Value.GetSymbolizerJS(false));
            }
            return b.ToString();
        }
    }

    /// <summary>
    /// Styles by geometry kind; the indexer gives null for a kind that has none.
    /// </summary>
    [Serializable]
    public partial class DrawingStyleCollection : Dictionary<string, DrawingStyle>
    {
        /// <summary>Creates an empty collection (keys compared ignoring case).</summary>
        public DrawingStyleCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>Serialization constructor.</summary>
        protected DrawingStyleCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>The style of the given kind, or null.</summary>
        public new DrawingStyle this[string key]
        {
            get
            {
                DrawingStyle style;
                return TryGetValue(key, out style) ? style : null;
            }
            set
            {
                base[key] = value;
            }
        }
    }

    /// <summary>
    /// The symbolizer of one geometry kind: OpenLayers symbolizer properties (fillColor,
    /// strokeWidth, pointRadius, ...).
    /// </summary>
    [Serializable]
    public partial class DrawingStyle
    {
        /// <summary>Creates an empty style.</summary>
        public DrawingStyle()
        {
            Properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Reads <c>&lt;style name="polygon" fillColor="#f00" fillOpacity="0.4" /&gt;</c>: every
        /// attribute but name is a symbolizer property; numbers (invariant culture) and
        /// true/false are typed.
        /// </summary>
        public DrawingStyle(XmlNode styleNode) : this()
        {
            foreach (XmlAttribute att in styleNode.Attributes)
            {
                if (att.Name == "name")
                {
                    Name = att.Value;
                    continue;
                }
                double number;
                bool flag;
                if (double.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    Properties[att.Name] = number;
                }
                else if (bool.TryParse(att.Value, out flag))
                {
                    Properties[att.Name] = flag;
                }
                else
                {
                    Properties[att.Name] = att.Value;
                }
            }
        }

        /// <summary>The geometry kind, e.g. "polygon".</summary>
        public string Name { get; set; }

        /// <summary>The symbolizer properties.</summary>
        public Dictionary<string, object> Properties { get; set; }

        /// <summary>
        /// <c>var {name}Style = {symbolizer};</c>; with <paramref name="ignorePointRadius"/> the
        /// point radius is left out, so points keep their own size.
        /// </summary>
        public string GetOpenlayersStyle(string name, bool ignorePointRadius)
        {
            return string.Format("var {0}Style = {1};\r\n", JsWriter.Identifier(name), GetSymbolizerJS(ignorePointRadius));
        }

        /// <summary>
        /// The symbolizer as a script object, numbers in the invariant culture.
        /// </summary>
        internal string GetSymbolizerJS(bool ignorePointRadius)
        {
            JsObjectBuilder b = new JsObjectBuilder();
            foreach (KeyValuePair<string, object> p in Properties)
            {
                if (ignorePointRadius && string.Equals(p.Key, "pointRadius", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string value;
                if (p.Value is double)
                {
                    value = JsWriter.Num((double)p.Value);
                }
                else if (p.Value is int)
                {
                    value = JsWriter.Num((int)p.Value);
                }
                else if (p.Value is bool)
                {
                    value = JsWriter.Bool((bool)p.Value);
                }
                else
                {
                    value = JsWriter.Str(p.Value == null ? null : Convert.ToString(p.Value, CultureInfo.InvariantCulture));
                }
                b.Add(JsWriter.Identifier(p.Key), value);
            }
            return b.ToString();
        }
    }
}
