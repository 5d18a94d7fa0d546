// STAND-IN: part of the map-server stand-in (stubs/MapServer), which replaces the map servers (WMS, WMTS, WFS, tile
// caches, GeognoSIS) for runs and tests on 127.0.0.1. This file: what it holds, read from its data file
// (catalogue.xml): layers of features, tile caches, print templates, its users and its key. Items posted to it are
// kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Stubs.MapServer
{
    /// <summary>
    /// One feature of a layer or one item of a print template: an id, a geometry and named values.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// The id, unique in its collection.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The geometry.
        /// </summary>
        public Geometry Geometry { get; set; }

        /// <summary>
        /// The values by name, in the order they were given.
        /// </summary>
        public List<KeyValuePair<string, string>> Properties { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The value of a property, or null.
        /// </summary>
        public string Get(string name)
        {
            return Properties.Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault();
        }
    }

    /// <summary>
    /// A named list of items: a layer's features ("data/&lt;layer&gt;") or a print template's items ("print/&lt;name&gt;").
    /// </summary>
    public class Collection
    {
        /// <summary>
        /// The path of the collection under the GeognoSIS root, e.g. "data/schools".
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The last segment of the key.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The items as read from the data file; once serving, read them through Snapshot and add through Add.
        /// </summary>
        public List<Item> Items { get; } = new List<Item>();

        /// <summary>
        /// A copy of the items, safe to read while others add.
        /// </summary>
        public List<Item> Snapshot()
        {
            lock(Items)
            {
                return Items.ToList();
            }
        }

        /// <summary>
        /// Adds an item with the next free id and returns it.
        /// </summary>
        public Item Add(Geometry geometry, IEnumerable<KeyValuePair<string, string>> properties)
        {
            lock(Items)
            {
                var item = new Item { Id = Items.Count == 0 ? 1 : Items.Max(i => i.Id) + 1, Geometry = geometry };
                item.Properties.AddRange(properties);
                Items.Add(item);
                return item;
            }
        }
    }

    /// <summary>
    /// A layer of features, served by WMS, WFS and GeognoSIS.
    /// </summary>
    public class Layer : Collection
    {
        /// <summary>
        /// The title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The abstract.
        /// </summary>
        public string Abstract { get; set; }

        /// <summary>
        /// The colour it is drawn in, as #rrggbb.
        /// </summary>
        public string Colour { get; set; }

        /// <summary>
        /// True when its features are polygons.
        /// </summary>
        public bool IsPolygon
        {
            get { return Snapshot().Any(i => i.Geometry.IsPolygon); }
        }

        /// <summary>
        /// The bounds of its features as minX, minY, maxX, maxY.
        /// </summary>
        public double[] Bounds()
        {
            var all = Snapshot().Select(i => i.Geometry.Bounds()).ToList();
            return new[] { all.Min(b => b[0]), all.Min(b => b[1]), all.Max(b => b[2]), all.Max(b => b[3]) };
        }

        /// <summary>
        /// The names of its properties with "string", "int" or "double" as their values allow.
        /// </summary>
        public List<KeyValuePair<string, string>> PropertyTypes()
        {
            var items = Snapshot();
            var names = items.SelectMany(i => i.Properties.Select(p => p.Key)).Distinct();
            return names.Select(name =>
            {
                var values = items.Select(i => i.Get(name)).Where(v => v != null).ToList();
                var type = values.All(v => int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)) ? "int"
                    : values.All(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) ? "double" : "string";
                return new KeyValuePair<string, string>(name, type);
            }).ToList();
        }
    }

    /// <summary>
    /// A tile cache: its extent, tile size and resolutions (largest first), tiles counted from the top-left corner.
    /// </summary>
    public class TileCache
    {
        /// <summary>
        /// The name, the folder of its tiles and metadata.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// minX, minY, maxX, maxY.
        /// </summary>
        public double[] Extent { get; set; }

        /// <summary>
        /// The width and height of a tile in pixels.
        /// </summary>
        public int TileSize { get; set; }

        /// <summary>
        /// "txt" or "json": which metadata file it has.
        /// </summary>
        public string Metadata { get; set; }

        /// <summary>
        /// Metres per pixel at each zoom level, largest first.
        /// </summary>
        public double[] Resolutions { get; set; }

        /// <summary>
        /// The bounds of a tile as minX, minY, maxX, maxY, or null when the level or tile is outside the cache.
        /// </summary>
        public double[] TileBounds(int level, int column, int row)
        {
            if(level < 0 || level >= Resolutions.Length || column < 0 || row < 0)
            {
                return null;
            }
            var span = Resolutions[level] * TileSize;
            var minX = Extent[0] + column * span;
            var maxY = Extent[3] - row * span;
            if(minX >= Extent[2] || maxY <= Extent[1])
            {
                return null;
            }
            return new[] { minX, maxY - span, minX + span, maxY };
        }

        /// <summary>
        /// The number of tile columns and rows at a level.
        /// </summary>
        public int[] MatrixSize(int level)
        {
            var span = Resolutions[level] * TileSize;
            return new[] { (int)Math.Ceiling((Extent[2] - Extent[0]) / span), (int)Math.Ceiling((Extent[3] - Extent[1]) / span) };
        }
    }

    /// <summary>
    /// Everything the stand-in holds, read from its data file.
    /// </summary>
    public class Catalogue
    {
        /// <summary>
        /// The service title.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// The service abstract.
        /// </summary>
        public string Abstract { get; private set; }

        /// <summary>
        /// The coordinate system of all geometries, e.g. "EPSG:27700".
        /// </summary>
        public string Crs { get; private set; }

        /// <summary>
        /// The namespace of the WFS feature types; its last segment is their prefix.
        /// </summary>
        public string Namespace { get; private set; }

        /// <summary>
        /// The prefix of the WFS feature types.
        /// </summary>
        public string Prefix
        {
            get { return Namespace.Split('/').Last(); }
        }

        /// <summary>
        /// The area covered in longitude and latitude: west, south, east, north.
        /// </summary>
        public double[] Wgs84 { get; private set; }

        /// <summary>
        /// User names and passwords accepted under /secure/.
        /// </summary>
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The query parameter that carries the key under /keyed/.
        /// </summary>
        public string ApiKeyParam { get; private set; }

        /// <summary>
        /// The key accepted under /keyed/.
        /// </summary>
        public string ApiKey { get; private set; }

        /// <summary>
        /// The layers.
        /// </summary>
        public List<Layer> Layers { get; } = new List<Layer>();

        /// <summary>
        /// The tile caches.
        /// </summary>
        public List<TileCache> TileCaches { get; } = new List<TileCache>();

        /// <summary>
        /// The GeognoSIS collections: every layer ("data/&lt;name&gt;") and print template ("print/&lt;name&gt;").
        /// </summary>
        public Dictionary<string, Collection> Collections { get; } = new Dictionary<string, Collection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the data file.
        /// </summary>
        public static Catalogue Load(string path)
        {
            var root = XDocument.Load(path).Root;
            var catalogue = new Catalogue
            {
                Title = (string)root.Attribute("title"),
                Abstract = (string)root.Attribute("abstract"),
                Crs = (string)root.Attribute("crs"),
                Namespace = (string)root.Attribute("namespace"),
                Wgs84 = Numbers((string)root.Attribute("wgs84")),
                ApiKeyParam = (string)root.Element("apiKey")?.Attribute("param"),
                ApiKey = (string)root.Element("apiKey")?.Attribute("value")
            };

            foreach(var user in root.Elements("user"))
            {
                catalogue.Users[(string)user.Attribute("name")] = (string)user.Attribute("password");
            }

            foreach(var element in root.Elements("layer"))
            {
                var layer = new Layer
                {
                    Name = (string)element.Attribute("name"),
                    Title = (string)element.Attribute("title"),
                    Abstract = (string)element.Attribute("abstract"),
                    Colour = (string)element.Attribute("colour")
                };
                layer.Key = "data/" + layer.Name;
                layer.Items.AddRange(element.Elements("feature").Select(f => ReadItem(f, Geometry.Parse((string)f.Attribute("wkt")))));
                catalogue.Layers.Add(layer);
                catalogue.Collections[layer.Key] = layer;
            }

            foreach(var element in root.Elements("tileCache"))
            {
                catalogue.TileCaches.Add(new TileCache
                {
                    Name = (string)element.Attribute("name"),
                    Title = (string)element.Attribute("title"),
                    Extent = Numbers((string)element.Attribute("extent")),
                    TileSize = (int)element.Attribute("tileSize"),
                    Metadata = (string)element.Attribute("metadata"),
                    Resolutions = Numbers((string)element.Attribute("resolutions"))
                });
            }

            foreach(var element in root.Elements("printTemplate"))
            {
                var template = new Collection { Name = (string)element.Attribute("name") };
                template.Key = "print/" + template.Name;
                foreach(var itemElement in element.Elements("item"))
                {
                    var item = ReadItem(itemElement, null);
                    double Value(string name) => double.Parse(item.Get(name), CultureInfo.InvariantCulture);
                    var ox = Value("_ox#");
                    var oy = Value("_oy#");
                    var sx = Value("_sx#");
                    var sy = Value("_sy#");
                    item.Geometry = Geometry.Box(ox - sx / 2, oy - sy / 2, ox + sx / 2, oy + sy / 2);
                    template.Items.Add(item);
                }
                catalogue.Collections[template.Key] = template;
            }

            return catalogue;
        }

        /// <summary>
        /// The layer of that name (with or without the feature-type prefix), or null.
        /// </summary>
        public Layer FindLayer(string name)
        {
            name = name ?? "";
            if(name.Contains(":"))
            {
                name = name.Substring(name.IndexOf(':') + 1);
            }
            return Layers.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The tile cache of that name, or null.
        /// </summary>
        public TileCache FindTileCache(string name)
        {
            return TileCaches.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads numbers separated by spaces or commas.
        /// </summary>
        public static double[] Numbers(string text)
        {
            return (text ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        private static Item ReadItem(XElement element, Geometry geometry)
        {
            var item = new Item { Id = (int)element.Attribute("id"), Geometry = geometry };
            foreach(var property in element.Elements("property"))
            {
                item.Properties.Add(new KeyValuePair<string, string>((string)property.Attribute("name"), property.Value));
            }
            return item;
        }
    }
}
