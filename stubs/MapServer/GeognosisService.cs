// STAND-IN: part of the map-server stand-in (stubs/MapServer), which replaces the map servers (WMS, WMTS, WFS, tile
// caches, GeognoSIS) for runs and tests on 127.0.0.1. This file: the GeognoSIS side, shaped by what the code asks of
// it. The catalogue's layers ("data/<layer>") and print templates ("print/<template>") are collections of items:
//   GET  /geognosis/<collection>.json[?f=<name>=<'value'>][&area=<WKT>[&buffer=<metres>]]
//        -> {"Data": ["<template>/<id>.json", ...]}   the items whose value matches and that lie within buffer of area
//        (the search-by-area handler forwards such queries; the print legend handler finds the 'Map Frame' this way)
//   GET  /geognosis/<collection>.wkt[?same filters]   -> GEOMETRYCOLLECTION(...) of those items
//   GET  /geognosis/<collection>/<id>.json            -> {"Data": {"Id", "Geometry", "PropertyMap"}}
//   GET  /geognosis/<collection>/<id>/properties.json -> {"Data": {"PropertyMap": {...}}}   (e.g. _ox#, _oy#, _sx#, _sy#)
//   GET  /geognosis/<collection>/<id>.wkt             -> the item's WKT
//   POST /geognosis/<collection>.wkt or .json, body {"Type", "Geometry": WKT, "Feature": {...}}
//        -> adds an item (kept while the stand-in runs): {"success": true, "Data": "<name>/<id>.json"}
// Values are numbers when they read as numbers, else text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Script.Serialization;

namespace Stubs.MapServer
{
    /// <summary>
    /// The GeognoSIS collections: query, read and add items.
    /// </summary>
    public class GeognosisService
    {
        private readonly Catalogue m_catalogue;

        /// <summary>
        /// Serves the given catalogue's collections.
        /// </summary>
        public GeognosisService(Catalogue catalogue)
        {
            m_catalogue = catalogue;
        }

        /// <summary>
        /// Answers a request below /geognosis/.
        /// </summary>
        public Reply Handle(Call call)
        {
            var path = call.Path.Trim('/');
            var extension = path.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? "json"
                : path.EndsWith(".wkt", StringComparison.OrdinalIgnoreCase) ? "wkt" : null;
            if(extension == null)
            {
                return Reply.NotFound(call.Path);
            }
            path = path.Substring(0, path.Length - extension.Length - 1);

            if(m_catalogue.Collections.TryGetValue(path, out var collection))
            {
                if(call.Method == "POST")
                {
                    return Add(collection, call.Body);
                }
                var items = Query(collection, call);
                if(extension == "wkt")
                {
                    return Reply.Text($"GEOMETRYCOLLECTION({string.Join(",", items.Select(i => i.Geometry.ToWkt()))})");
                }
                return Reply.Json(new Dictionary<string, object> { { "Data", items.Select(i => Reference(collection, i)).ToArray() } });
            }

            var properties = path.EndsWith("/properties", StringComparison.OrdinalIgnoreCase);
            if(properties)
            {
                path = path.Substring(0, path.Length - "/properties".Length);
            }
            var slash = path.LastIndexOf('/');
            if(slash < 0 || !m_catalogue.Collections.TryGetValue(path.Substring(0, slash), out collection)
                || !int.TryParse(path.Substring(slash + 1), out var id))
            {
                return Reply.NotFound(call.Path);
            }
            var item = collection.Snapshot().FirstOrDefault(i => i.Id == id);
            if(item == null)
            {
                return Reply.NotFound(call.Path);
            }

            if(extension == "wkt")
            {
                return Reply.Text(item.Geometry.ToWkt());
            }
            var data = new Dictionary<string, object> { { "PropertyMap", PropertyMap(item) } };
            if(!properties)
            {
                data["Id"] = item.Id;
                data["Geometry"] = item.Geometry.ToWkt();
            }
            return Reply.Json(new Dictionary<string, object> { { "Data", data } });
        }

        /// <summary>
        /// The items of a collection that pass the request's value filter (f) and area filter (area, buffer).
        /// </summary>
        private static List<Item> Query(Collection collection, Call call)
        {
            var items = collection.Snapshot();

            var filter = call.Get("f");
            if(filter != null)
            {
                var equals = filter.IndexOf('=');
                if(equals > 0)
                {
                    var name = filter.Substring(0, equals).Trim();
                    var value = filter.Substring(equals + 1).Trim().Trim('\'', '"');
                    items = items.Where(i => string.Equals(i.Get(name), value, StringComparison.OrdinalIgnoreCase)).ToList();
                }
            }

            var areaText = call.Get("area");
            if(areaText != null)
            {
                var area = Geometry.Parse(areaText);
                var buffer = double.Parse(call.Get("buffer", "0"), CultureInfo.InvariantCulture);
                items = items.Where(i => i.Geometry.DistanceTo(area) <= buffer).ToList();
            }
            return items;
        }

        private static Reply Add(Collection collection, string body)
        {
            Dictionary<string, object> posted;
            try
            {
                posted = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<Dictionary<string, object>>(body ?? "");
            }
            catch(ArgumentException ex)
            {
                return Reply.BadRequest($"the body is not JSON: {ex.Message}");
            }
            if(posted == null || !posted.TryGetValue("Geometry", out var wkt))
            {
                return Reply.BadRequest("the body needs a Geometry (WKT)");
            }

            Geometry geometry;
            try
            {
                geometry = Geometry.Parse(wkt as string);
            }
            catch(FormatException ex)
            {
                return Reply.BadRequest(ex.Message);
            }

            var properties = new List<KeyValuePair<string, string>>();
            if(posted.TryGetValue("Type", out var type))
            {
                properties.Add(new KeyValuePair<string, string>("_TYPE$", Convert.ToString(type, CultureInfo.InvariantCulture)));
            }
            if(posted.TryGetValue("Feature", out var feature) && feature is Dictionary<string, object> values)
            {
                foreach(var value in values)
                {
                    var text = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                    var suffix = value.Value is string ? "$" : "#";
                    properties.Add(new KeyValuePair<string, string>(value.Key + suffix, text));
                }
            }

            var item = collection.Add(geometry, properties);
            return Reply.Json(new Dictionary<string, object> { { "success", true }, { "Data", Reference(collection, item) } });
        }

        private static string Reference(Collection collection, Item item)
        {
            return $"{collection.Name}/{item.Id}.json";
        }

        private static Dictionary<string, object> PropertyMap(Item item)
        {
            var map = new Dictionary<string, object>();
            foreach(var property in item.Properties)
            {
                if(double.TryParse(property.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                {
                    map[property.Key] = number;
                }
                else
                {
                    map[property.Key] = property.Value;
                }
            }
            return map;
        }
    }
}
