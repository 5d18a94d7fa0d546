using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Reads the web.config sections a map falls back to when the configuration store cannot be read:
    /// "map" (one map) and "maps" (maps by name, each a &lt;map&gt; element). A map element's attributes set the
    /// MapConfiguration properties of the same name; each child element is an overlay named by its class, e.g.
    /// &lt;XYZOverlay Name="Base" Url="http://127.0.0.1:8095/tiles/basemap/${z}/${x}/${y}.png" /&gt;, whose
    /// attributes set its properties, Url giving its base URL.
    /// </summary>
    public class MapSectionHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// The map of a "map" section, or the maps by name of a "maps" section.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            if (section.Name == "maps")
            {
                Dictionary<string, MapConfiguration> maps = new Dictionary<string, MapConfiguration>();
                foreach (XmlElement element in section.ChildNodes.OfType<XmlElement>())
                {
                    MapConfiguration map = ReadMap(element);
                    maps[map.Name] = map;
                }
                return maps;
            }
            return ReadMap((XmlElement)section);
        }

        private static MapConfiguration ReadMap(XmlElement element)
        {
            MapConfiguration map = new MapConfiguration();
            SetProperties(map, element);
            List<Overlay> overlays = new List<Overlay>();
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                Type type = typeof(Overlay).Assembly.GetType(typeof(Overlay).Namespace + "." + child.Name, true);
                Overlay overlay = (Overlay)Activator.CreateInstance(type);
                SetProperties(overlay, child);
                overlays.Add(overlay);
            }
            map.Overlays = overlays.ToArray();
            return map;
        }

        private static void SetProperties(object target, XmlElement element)
        {
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name == "Url")
                {
                    ((HttpOverlay)target).BaseUrl = new[] { new Url(attribute.Value) };
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(attribute.Name);
                property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture), null);
            }
        }
    }
}
