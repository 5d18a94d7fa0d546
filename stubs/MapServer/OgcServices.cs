// STAND-IN: part of the map-server stand-in (stubs/MapServer), which replaces the map servers (WMS, WMTS, WFS, tile
// caches, GeognoSIS) for runs and tests on 127.0.0.1. This file: the OGC services and the tile cache, computed from
// the catalogue: WMS 1.1.1/1.3.0 (GetCapabilities, GetMap, GetLegendGraphic), WFS 1.0.0/1.1.0/2.0.0 (GetCapabilities,
// DescribeFeatureType, GetFeature), WMTS 1.0.0 (GetCapabilities, GetTile) and tile caches (CacheMetadata.txt or
// .json, XYZ tiles).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Stubs.MapServer
{
    /// <summary>
    /// WMS, WFS, WMTS and the tile cache.
    /// </summary>
    public class OgcServices
    {
        private static readonly XNamespace m_xlink = "http://www.w3.org/1999/xlink";
        private static readonly XNamespace m_xsd = "http://www.w3.org/2001/XMLSchema";
        private static readonly XNamespace m_ows11 = "http://www.opengis.net/ows/1.1";
        private static readonly XNamespace m_wmts = "http://www.opengis.net/wmts/1.0";

        private readonly Catalogue m_catalogue;

        /// <summary>
        /// Serves the given catalogue.
        /// </summary>
        public OgcServices(Catalogue catalogue)
        {
            m_catalogue = catalogue;
        }

        /// <summary>
        /// /wms?request=GetCapabilities|GetMap|GetLegendGraphic
        /// </summary>
        public Reply Wms(Call call)
        {
            switch(call.Get("request", "").ToLowerInvariant())
            {
                case "getcapabilities":
                    return Reply.Xml(WmsCapabilities(call));
                // GetMap reads only layers, bbox, width, height and transparent. The styles,
                // format and crs/srs parameters are not read, so every map is a PNG whose bbox is
                // taken as minx,miny,maxx,maxy in the catalogue's coordinate system. A WMS server
                // honours those parameters or answers with a service exception.
                case "getmap":
                    var layers = Layers(call.Get("layers", ""));
                    if(layers == null)
                    {
                        return ServiceException("LayerNotDefined", $"unknown layer in {call.Get("layers")}");
                    }
                    var box = Catalogue.Numbers(call.Get("bbox", ""));
                    if(box.Length != 4)
                    {
                        return ServiceException("MissingParameterValue", "bbox must hold minx,miny,maxx,maxy");
                    }
                    var transparent = string.Equals(call.Get("transparent"), "true", StringComparison.OrdinalIgnoreCase);
                    // A missing width or height falls back to 256 pixels here, whereas a WMS
                    // GetMap request must carry both.
                    return Reply.Png(Renderer.Map(layers, box, int.Parse(call.Get("width", "256")), int.Parse(call.Get("height", "256")), transparent, null));
                case "getlegendgraphic":
                    var legendLayers = Layers(call.Get("layer", call.Get("layers", "")));
                    return legendLayers == null ? ServiceException("LayerNotDefined", $"unknown layer {call.Get("layer")}") : Reply.Png(Renderer.Legend(legendLayers));
                default:
                    return ServiceException("OperationNotSupported", $"request {call.Get("request")} is not supported");
            }
        }

        /// <summary>
        /// /wfs?request=GetCapabilities|DescribeFeatureType|GetFeature, versions 1.0.0, 1.1.0 (the default) and 2.0.0.
        /// </summary>
        public Reply Wfs(Call call)
        {
            var version = WfsVersion(call);
            switch(call.Get("request", "").ToLowerInvariant())
            {
                case "getcapabilities":
                    return Reply.Xml(WfsCapabilities(call, version));
                case "describefeaturetype":
                    var described = Layers(call.Get("typename", call.Get("typenames", "")));
                    return described == null ? ServiceException("InvalidParameterValue", $"unknown type {call.Get("typename")}") : Reply.Xml(Schema(described, version), "text/xml; subtype=gml/3.1.1");
                // GetFeature narrows the result only by typename(s), bbox and maxfeatures/count.
                // Filter, featureid, propertyname, srsname, outputformat, resulttype and
                // startindex are not read, as a WFS server would read them, so features always
                // come back in catalogue order and in the catalogue's coordinate system.
                case "getfeature":
                    var types = Layers(call.Get("typename", call.Get("typenames", "")));
                    return types == null || types.Count == 0 ? ServiceException("InvalidParameterValue", $"unknown type {call.Get("typename")}") : Reply.Xml(Features(call, types, version));
                default:
                    return ServiceException("OperationNotSupported", $"request {call.Get("request")} is not supported");
            }
        }

        /// <summary>
        /// /wmts?request=GetCapabilities|GetTile, and tiles at /wmts/{layer}/{set}/{matrix}/{col}/{row}.png
        /// </summary>
        public Reply Wmts(Call call)
        {
            if(call.Path.Length > 0)
            {
                // In the REST form, the second segment (the tile matrix set) is dropped without
                // being checked against the cache, so any value there gives the same tile.
                var parts = call.Path.Replace(".png", "").Split('/');
                return parts.Length == 5 ? Tile(parts[0], parts[2], parts[3], parts[4]) : Reply.NotFound(call.Path);
            }

            switch(call.Get("request", "").ToLowerInvariant())
            {
                case "getcapabilities":
                    return Reply.Xml(WmtsCapabilities(call));
                // GetTile reads only layer, tilematrix, tilecol and tilerow. The tilematrixset,
                // style and format parameters are not checked, as a WMTS server would check them.
                // The level is the integer after the last colon of tilematrix, so
                // "EPSG:27700-base:3" and "3" both give level 3.
                case "gettile":
                    return Tile(call.Get("layer"), call.Get("tilematrix"), call.Get("tilecol"), call.Get("tilerow"));
                default:
                    return ServiceException("OperationNotSupported", $"request {call.Get("request")} is not supported");
            }
        }

        /// <summary>
        /// /tiles/{cache}/CacheMetadata.txt (or .json, as the cache has) and /tiles/{cache}/{z}/{x}/{y}.png
        /// </summary>
        public Reply Tiles(Call call)
        {
            var parts = call.Path.Split('/');
            var cache = m_catalogue.FindTileCache(parts[0]);
            if(cache == null)
            {
                return Reply.NotFound(call.Path);
            }

            if(parts.Length == 2 && parts[1] == "CacheMetadata." + cache.Metadata)
            {
                var extent = "Tile Cache Extent: " + string.Join(", ", cache.Extent.Select(Geometry.Format));
                var resolutions = "Resolutions: " + string.Join(", ", cache.Resolutions.Select(Geometry.Format));
                if(cache.Metadata == "json")
                {
                    return Reply.Json(new Dictionary<string, object>
                    {
                        { "name", cache.Name }, { "title", cache.Title }, { "tileSize", cache.TileSize },
                        { "extent", extent }, { "resolutions", resolutions }
                    });
                }
                return Reply.Text($"Tile Cache Name: {cache.Name}\r\nTile Cache Title: {cache.Title}\r\nTile Size: {cache.TileSize}\r\n{extent}\r\n{resolutions}\r\n");
            }

            if(parts.Length == 4 && parts[3].EndsWith(".png"))
            {
                return Tile(cache.Name, parts[1], parts[2], parts[3].Replace(".png", ""));
            }
            return Reply.NotFound(call.Path);
        }

        private Reply Tile(string cacheName, string level, string column, string row)
        {
            var cache = m_catalogue.FindTileCache(cacheName);
            if(cache == null || !int.TryParse(level?.Split(':').Last(), out var z) || !int.TryParse(column, out var x) || !int.TryParse(row, out var y))
            {
                return Reply.NotFound($"{cacheName}/{level}/{column}/{row}");
            }
            var box = cache.TileBounds(z, x, y);
            return box == null ? Reply.NotFound($"{cacheName}/{level}/{column}/{row}")
                : Reply.Png(Renderer.Map(m_catalogue.Layers, box, cache.TileSize, cache.TileSize, false, $"{cache.Name} {z}/{x}/{y}"));
        }

        private XDocument WmsCapabilities(Call call)
        {
            var v111 = call.Get("version") == "1.1.1";
            XNamespace ns = v111 ? XNamespace.None : "http://www.opengis.net/wms";
            var url = call.BaseUrl + "/wms?";
            var crsName = v111 ? "SRS" : "CRS";
            XElement Online(string href) => new XElement(ns + "OnlineResource", new XAttribute(m_xlink + "type", "simple"), new XAttribute(m_xlink + "href", href));
            XElement Operation(string name, params string[] formats) => new XElement(ns + name,
                formats.Select(f => new XElement(ns + "Format", f)),
                new XElement(ns + "DCPType", new XElement(ns + "HTTP", new XElement(ns + "Get", Online(url)))));
            XElement Box(double[] b) => new XElement(ns + "BoundingBox", new XAttribute(crsName, m_catalogue.Crs),
                new XAttribute("minx", Geometry.Format(b[0])), new XAttribute("miny", Geometry.Format(b[1])),
                new XAttribute("maxx", Geometry.Format(b[2])), new XAttribute("maxy", Geometry.Format(b[3])));
            var w = m_catalogue.Wgs84;
            XElement Geographic() => v111
                ? new XElement(ns + "LatLonBoundingBox", new XAttribute("minx", Geometry.Format(w[0])), new XAttribute("miny", Geometry.Format(w[1])), new XAttribute("maxx", Geometry.Format(w[2])), new XAttribute("maxy", Geometry.Format(w[3])))
                : new XElement(ns + "EX_GeographicBoundingBox",
                    new XElement(ns + "westBoundLongitude", Geometry.Format(w[0])), new XElement(ns + "eastBoundLongitude", Geometry.Format(w[2])),
                    new XElement(ns + "southBoundLatitude", Geometry.Format(w[1])), new XElement(ns + "northBoundLatitude", Geometry.Format(w[3])));

            var all = AllBounds();
            var root = new XElement(ns + (v111 ? "WMT_MS_Capabilities" : "WMS_Capabilities"),
                new XAttribute("version", v111 ? "1.1.1" : "1.3.0"),
                new XAttribute(XNamespace.Xmlns + "xlink", m_xlink.NamespaceName),
                new XElement(ns + "Service",
                    new XElement(ns + "Name", v111 ? "OGC:WMS" : "WMS"),
                    new XElement(ns + "Title", m_catalogue.Title),
                    new XElement(ns + "Abstract", m_catalogue.Abstract),
                    Online(call.BaseUrl + "/wms")),
                new XElement(ns + "Capability",
                    new XElement(ns + "Request",
                        Operation("GetCapabilities", v111 ? "application/vnd.ogc.wms_xml" : "text/xml"),
                        Operation("GetMap", "image/png"),
                        Operation("GetLegendGraphic", "image/png")),
                    new XElement(ns + "Exception", new XElement(ns + "Format", v111 ? "application/vnd.ogc.se_xml" : "XML")),
                    new XElement(ns + "Layer",
                        new XElement(ns + "Title", m_catalogue.Title),
                        new XElement(ns + crsName, m_catalogue.Crs),
                        Geographic(),
                        Box(all),
                        m_catalogue.Layers.Select(layer => new XElement(ns + "Layer", new XAttribute("queryable", "0"),
                            new XElement(ns + "Name", layer.Name),
                            new XElement(ns + "Title", layer.Title),
                            new XElement(ns + "Abstract", layer.Abstract),
                            new XElement(ns + crsName, m_catalogue.Crs),
                            Geographic(),
                            Box(layer.Bounds()),
                            new XElement(ns + "Style",
                                new XElement(ns + "Name", "default"),
                                new XElement(ns + "Title", "default"),
                                new XElement(ns + "LegendURL", new XAttribute("width", "180"), new XAttribute("height", "22"),
                                    new XElement(ns + "Format", "image/png"),
                                    Online($"{url}service=WMS&request=GetLegendGraphic&format=image/png&layer={layer.Name}"))))))));
            if(!v111)
            {
                root.Add(new XAttribute("xmlns", ns.NamespaceName));
            }
            return new XDocument(new XDeclaration("1.0", "UTF-8", null), root);
        }

        private static string WfsVersion(Call call)
        {
            var asked = call.Get("version") ?? call.Get("acceptversions", "").Split(',').FirstOrDefault(v => v == "1.0.0" || v == "1.1.0" || v == "2.0.0");
            return asked == "1.0.0" || asked == "2.0.0" ? asked : "1.1.0";
        }

        private static XNamespace WfsNamespace(string version)
        {
            return version == "2.0.0" ? "http://www.opengis.net/wfs/2.0" : "http://www.opengis.net/wfs";
        }

        private static XNamespace GmlNamespace(string version)
        {
            return version == "2.0.0" ? "http://www.opengis.net/gml/3.2" : "http://www.opengis.net/gml";
        }

        private XDocument WfsCapabilities(Call call, string version)
        {
            var wfs = WfsNamespace(version);
            XNamespace ows = version == "2.0.0" ? m_ows11 : "http://www.opengis.net/ows";
            XNamespace tb = m_catalogue.Namespace;
            var url = call.BaseUrl + "/wfs?";
            var w = m_catalogue.Wgs84;
            XElement root;

            if(version == "1.0.0")
            {
                root = new XElement(wfs + "WFS_Capabilities", new XAttribute("version", version), new XAttribute("xmlns", wfs.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + m_catalogue.Prefix, tb.NamespaceName),
                    new XElement(wfs + "Service",
                        new XElement(wfs + "Name", "WFS"),
                        new XElement(wfs + "Title", m_catalogue.Title),
                        new XElement(wfs + "Abstract", m_catalogue.Abstract),
                        new XElement(wfs + "OnlineResource", call.BaseUrl + "/wfs")),
                    new XElement(wfs + "Capability", new XElement(wfs + "Request",
                        new[] { "GetCapabilities", "DescribeFeatureType", "GetFeature" }.Select(op => new XElement(wfs + op,
                            new XElement(wfs + "DCPType", new XElement(wfs + "HTTP", new XElement(wfs + "Get", new XAttribute("onlineResource", url)))))))),
                    new XElement(wfs + "FeatureTypeList",
                        new XElement(wfs + "Operations", new XElement(wfs + "Query")),
                        m_catalogue.Layers.Select(layer => new XElement(wfs + "FeatureType",
                            new XElement(wfs + "Name", $"{m_catalogue.Prefix}:{layer.Name}"),
                            new XElement(wfs + "Title", layer.Title),
                            new XElement(wfs + "Abstract", layer.Abstract),
                            new XElement(wfs + "SRS", m_catalogue.Crs),
                            new XElement(wfs + "LatLongBoundingBox", new XAttribute("minx", Geometry.Format(w[0])), new XAttribute("miny", Geometry.Format(w[1])),
                                new XAttribute("maxx", Geometry.Format(w[2])), new XAttribute("maxy", Geometry.Format(w[3])))))));
            }
            else
            {
                root = new XElement(wfs + "WFS_Capabilities", new XAttribute("version", version),
                    new XAttribute(XNamespace.Xmlns + "wfs", wfs.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "ows", ows.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "xlink", m_xlink.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + m_catalogue.Prefix, tb.NamespaceName),
                    new XElement(ows + "ServiceIdentification",
                        new XElement(ows + "Title", m_catalogue.Title),
                        new XElement(ows + "Abstract", m_catalogue.Abstract),
                        new XElement(ows + "ServiceType", "WFS"),
                        new XElement(ows + "ServiceTypeVersion", version)),
                    new XElement(ows + "OperationsMetadata",
                        new[] { "GetCapabilities", "DescribeFeatureType", "GetFeature" }.Select(op => new XElement(ows + "Operation", new XAttribute("name", op),
                            new XElement(ows + "DCP", new XElement(ows + "HTTP", new XElement(ows + "Get", new XAttribute(m_xlink + "href", url))))))),
                    new XElement(wfs + "FeatureTypeList",
                        m_catalogue.Layers.Select(layer => new XElement(wfs + "FeatureType",
                            new XElement(wfs + "Name", $"{m_catalogue.Prefix}:{layer.Name}"),
                            new XElement(wfs + "Title", layer.Title),
                            new XElement(wfs + "Abstract", layer.Abstract),
                            new XElement(wfs + (version == "2.0.0" ? "DefaultCRS" : "DefaultSRS"), "urn:ogc:def:crs:" + m_catalogue.Crs.Replace(":", "::")),
                            new XElement(ows + "WGS84BoundingBox",
                                new XElement(ows + "LowerCorner", $"{Geometry.Format(w[0])} {Geometry.Format(w[1])}"),
                                new XElement(ows + "UpperCorner", $"{Geometry.Format(w[2])} {Geometry.Format(w[3])}"))))));
            }
            return new XDocument(new XDeclaration("1.0", "UTF-8", null), root);
        }

        private XDocument Schema(IList<Layer> layers, string version)
        {
            XNamespace tb = m_catalogue.Namespace;
            var gml = GmlNamespace(version);
            var root = new XElement(m_xsd + "schema",
                new XAttribute(XNamespace.Xmlns + "xsd", m_xsd.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "gml", gml.NamespaceName),
                new XAttribute(XNamespace.Xmlns + m_catalogue.Prefix, tb.NamespaceName),
                new XAttribute("targetNamespace", tb.NamespaceName),
                new XAttribute("elementFormDefault", "qualified"),
                new XElement(m_xsd + "import", new XAttribute("namespace", gml.NamespaceName)));
            foreach(var layer in layers)
            {
                root.Add(new XElement(m_xsd + "complexType", new XAttribute("name", layer.Name + "Type"),
                    new XElement(m_xsd + "complexContent",
                        new XElement(m_xsd + "extension", new XAttribute("base", "gml:AbstractFeatureType"),
                            new XElement(m_xsd + "sequence",
                                new XElement(m_xsd + "element", new XAttribute("name", "geom"), new XAttribute("type", "gml:GeometryPropertyType"),
                                    new XAttribute("minOccurs", "0"), new XAttribute("maxOccurs", "1")),
                                layer.PropertyTypes().Select(p => new XElement(m_xsd + "element", new XAttribute("name", p.Key),
                                    new XAttribute("type", "xsd:" + p.Value), new XAttribute("minOccurs", "0"), new XAttribute("maxOccurs", "1"))))))));
                root.Add(new XElement(m_xsd + "element", new XAttribute("name", layer.Name), new XAttribute("type", $"{m_catalogue.Prefix}:{layer.Name}Type"),
                    new XAttribute("substitutionGroup", version == "2.0.0" ? "gml:AbstractFeature" : "gml:_Feature")));
            }
            return new XDocument(new XDeclaration("1.0", "UTF-8", null), root);
        }

        private XDocument Features(Call call, IList<Layer> layers, string version)
        {
            var wfs = WfsNamespace(version);
            var gml = GmlNamespace(version);
            XNamespace tb = m_catalogue.Namespace;
            var box = Catalogue.Numbers(call.Get("bbox", ""));
            var area = box.Length >= 4 ? Geometry.Box(box[0], box[1], box[2], box[3]) : null;
            // The limit is read from maxfeatures (the WFS 1.x name) or count (the 2.0 name)
            // whatever version was asked. A non-numeric value makes int.Parse throw, where a WFS
            // server would return an exception report.
            var limit = int.Parse(call.Get("maxfeatures", call.Get("count", int.MaxValue.ToString())));

            var members = layers.SelectMany(layer => layer.Snapshot().Where(i => area == null || i.Geometry.DistanceTo(area) == 0)
                .Select(item => new { layer, item })).Take(limit).ToList();

            XElement GmlGeometry(Geometry g)
            {
                var srs = new XAttribute("srsName", m_catalogue.Crs);
                if(version == "1.0.0")
                {
                    var coordinates = new XElement(gml + "coordinates", string.Join(" ", g.Points.Select(p => Geometry.Format(p[0]) + "," + Geometry.Format(p[1]))));
                    return g.IsPolygon
                        ? new XElement(gml + "Polygon", srs, new XElement(gml + "outerBoundaryIs", new XElement(gml + "LinearRing", coordinates)))
                        : new XElement(gml + "Point", srs, coordinates);
                }
                var positions = string.Join(" ", g.Points.Select(p => Geometry.Format(p[0]) + " " + Geometry.Format(p[1])));
                return g.IsPolygon
                    ? new XElement(gml + "Polygon", srs, new XElement(gml + "exterior", new XElement(gml + "LinearRing", new XElement(gml + "posList", positions))))
                    : new XElement(gml + "Point", srs, new XElement(gml + "pos", positions));
            }

            var root = new XElement(wfs + "FeatureCollection",
                new XAttribute(XNamespace.Xmlns + "wfs", wfs.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "gml", gml.NamespaceName),
                new XAttribute(XNamespace.Xmlns + m_catalogue.Prefix, tb.NamespaceName),
                new XAttribute(version == "2.0.0" ? "numberMatched" : "numberOfFeatures", members.Count),
                members.Select(m => new XElement(version == "2.0.0" ? wfs + "member" : gml + "featureMember",
                    new XElement(tb + m.layer.Name,
                        new XAttribute(version == "1.0.0" ? (XName)"fid" : gml + "id", $"{m.layer.Name}.{m.item.Id}"),
                        new XElement(tb + "geom", GmlGeometry(m.item.Geometry)),
                        m.item.Properties.Select(p => new XElement(tb + p.Key, p.Value))))));
            if(version == "2.0.0")
            {
                root.Add(new XAttribute("numberReturned", members.Count));
            }
            return new XDocument(new XDeclaration("1.0", "UTF-8", null), root);
        }

        private XDocument WmtsCapabilities(Call call)
        {
            var w = m_catalogue.Wgs84;
            var root = new XElement(m_wmts + "Capabilities", new XAttribute("version", "1.0.0"),
                new XAttribute("xmlns", m_wmts.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "ows", m_ows11.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "xlink", m_xlink.NamespaceName),
                new XElement(m_ows11 + "ServiceIdentification",
                    new XElement(m_ows11 + "Title", m_catalogue.Title),
                    new XElement(m_ows11 + "Abstract", m_catalogue.Abstract),
                    new XElement(m_ows11 + "ServiceType", "OGC WMTS"),
                    new XElement(m_ows11 + "ServiceTypeVersion", "1.0.0")),
                new XElement(m_wmts + "Contents",
                    m_catalogue.TileCaches.Select(cache => new XElement(m_wmts + "Layer",
                        new XElement(m_ows11 + "Title", cache.Title),
                        new XElement(m_ows11 + "WGS84BoundingBox",
                            new XElement(m_ows11 + "LowerCorner", $"{Geometry.Format(w[0])} {Geometry.Format(w[1])}"),
                            new XElement(m_ows11 + "UpperCorner", $"{Geometry.Format(w[2])} {Geometry.Format(w[3])}")),
                        new XElement(m_ows11 + "Identifier", cache.Name),
                        new XElement(m_wmts + "Style", new XAttribute("isDefault", "true"), new XElement(m_ows11 + "Identifier", "default")),
                        new XElement(m_wmts + "Format", "image/png"),
                        new XElement(m_wmts + "TileMatrixSetLink", new XElement(m_wmts + "TileMatrixSet", MatrixSetName(cache))),
                        new XElement(m_wmts + "ResourceURL", new XAttribute("format", "image/png"), new XAttribute("resourceType", "tile"),
                            new XAttribute("template", $"{call.BaseUrl}/wmts/{cache.Name}/{{TileMatrixSet}}/{{TileMatrix}}/{{TileCol}}/{{TileRow}}.png")))),
                    m_catalogue.TileCaches.Select(cache => new XElement(m_wmts + "TileMatrixSet",
                        new XElement(m_ows11 + "Identifier", MatrixSetName(cache)),
                        new XElement(m_ows11 + "SupportedCRS", "urn:ogc:def:crs:" + m_catalogue.Crs.Replace(":", "::")),
                        cache.Resolutions.Select((resolution, level) => new XElement(m_wmts + "TileMatrix",
                            new XElement(m_ows11 + "Identifier", $"{MatrixSetName(cache)}:{level}"),
                            new XElement(m_wmts + "ScaleDenominator", Geometry.Format(resolution / 0.00028)),
                            new XElement(m_wmts + "TopLeftCorner", $"{Geometry.Format(cache.Extent[0])} {Geometry.Format(cache.Extent[3])}"),
                            new XElement(m_wmts + "TileWidth", cache.TileSize),
                            new XElement(m_wmts + "TileHeight", cache.TileSize),
                            new XElement(m_wmts + "MatrixWidth", cache.MatrixSize(level)[0]),
                            new XElement(m_wmts + "MatrixHeight", cache.MatrixSize(level)[1])))))),
                new XElement(m_wmts + "ServiceMetadataURL", new XAttribute(m_xlink + "href", call.BaseUrl + "/wmts?request=GetCapabilities")));
            return new XDocument(new XDeclaration("1.0", "UTF-8", null), root);
        }

        private string MatrixSetName(TileCache cache)
        {
            return $"{m_catalogue.Crs}-{cache.Name}";
        }

        private double[] AllBounds()
        {
            var all = m_catalogue.Layers.Select(l => l.Bounds()).ToList();
            return new[] { all.Min(b => b[0]), all.Min(b => b[1]), all.Max(b => b[2]), all.Max(b => b[3]) };
        }

        /// <summary>
        /// The layers named in a comma-separated list, or null when one is unknown.
        /// </summary>
        private List<Layer> Layers(string names)
        {
            var layers = names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => m_catalogue.FindLayer(n.Trim())).ToList();
            return layers.Any(l => l == null) ? null : layers;
        }

        private static Reply ServiceException(string code, string message)
        {
            var document = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement("ServiceExceptionReport", new XAttribute("version", "1.3.0"),
                    new XElement("ServiceException", new XAttribute("code", code), message)));
            var reply = Reply.Xml(document);
            reply.Status = 400;
            return reply;
        }
    }
}
