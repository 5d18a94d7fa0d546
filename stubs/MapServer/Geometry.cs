// STAND-IN: part of the map-server stand-in (stubs/MapServer), which replaces the map servers (WMS, WMTS, WFS, tile
// caches, GeognoSIS) for runs and tests on 127.0.0.1. This file: the plain geometry it needs (points and polygons
// read from and written as WKT, bounds, and the distance between two geometries for area searches).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Stubs.MapServer
{
    /// <summary>
    /// A point or a polygon (one ring), in map units.
    /// </summary>
    public class Geometry
    {
        private static readonly Regex m_wkt = new Regex(@"^\s*(POINT|POLYGON)\s*\(+([^()]*)\)+\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// True for a polygon, false for a point.
        /// </summary>
        public bool IsPolygon { get; private set; }

        /// <summary>
        /// The vertices (x, y); a point has one, a polygon's ring is closed.
        /// </summary>
        public List<double[]> Points { get; private set; }

        /// <summary>
        /// Reads "POINT(x y)" or "POLYGON((x y, x y, ...))" (any case, one ring).
        /// </summary>
        public static Geometry Parse(string wkt)
        {
            var match = m_wkt.Match(wkt ?? "");
            if(!match.Success)
            {
                throw new FormatException($"not a POINT or one-ring POLYGON: {wkt}");
            }

            var points = match.Groups[2].Value.Split(',').Select(pair =>
            {
                var xy = pair.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new[] { double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture) };
            }).ToList();

            var geometry = new Geometry { IsPolygon = match.Groups[1].Value.ToUpperInvariant() == "POLYGON", Points = points };
            if(geometry.IsPolygon && !SamePoint(points[0], points[points.Count - 1]))
            {
                points.Add(points[0]);
            }
            return geometry;
        }

        /// <summary>
        /// A rectangle as a polygon.
        /// </summary>
        public static Geometry Box(double minX, double minY, double maxX, double maxY)
        {
            return new Geometry
            {
                IsPolygon = true,
                Points = new List<double[]> { new[] { minX, minY }, new[] { maxX, minY }, new[] { maxX, maxY }, new[] { minX, maxY }, new[] { minX, minY } }
            };
        }

        /// <summary>
        /// The bounds as minX, minY, maxX, maxY.
        /// </summary>
        public double[] Bounds()
        {
            return new[] { Points.Min(p => p[0]), Points.Min(p => p[1]), Points.Max(p => p[0]), Points.Max(p => p[1]) };
        }

        /// <summary>
        /// The geometry as WKT.
        /// </summary>
        public string ToWkt()
        {
            var coordinates = string.Join(",", Points.Select(p => Format(p[0]) + " " + Format(p[1])));
            return IsPolygon ? $"POLYGON(({coordinates}))" : $"POINT({coordinates})";
        }

        /// <summary>
        /// The shortest distance between this geometry and another: 0 when they touch or one holds the other.
        /// </summary>
        public double DistanceTo(Geometry other)
        {
            if(Points.Any(other.Contains) || other.Points.Any(Contains))
            {
                return 0;
            }

            var mine = Segments().ToList();
            var theirs = other.Segments().ToList();
            if(mine.Any(a => theirs.Any(b => Cross(a, b))))
            {
                return 0;
            }

            var distance = double.MaxValue;
            foreach(var p in Points)
            {
                distance = Math.Min(distance, other.DistanceFrom(p));
            }
            foreach(var p in other.Points)
            {
                distance = Math.Min(distance, DistanceFrom(p));
            }
            return distance;
        }

        /// <summary>
        /// Formats a number the way WKT and the OGC documents write it.
        /// </summary>
        public static string Format(double value)
        {
            return value.ToString("0.########", CultureInfo.InvariantCulture);
        }

        private bool Contains(double[] p)
        {
            if(!IsPolygon)
            {
                return SamePoint(Points[0], p);
            }

            var inside = false;
            for(int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
            {
                var a = Points[i];
                var b = Points[j];
                if((a[1] > p[1]) != (b[1] > p[1]) && p[0] < (b[0] - a[0]) * (p[1] - a[1]) / (b[1] - a[1]) + a[0])
                {
                    inside = !inside;
                }
            }
            return inside || Segments().Any(s => SegmentDistance(p, s[0], s[1]) == 0);
        }

        private double DistanceFrom(double[] p)
        {
            if(!IsPolygon)
            {
                return Math.Sqrt(Square(p[0] - Points[0][0]) + Square(p[1] - Points[0][1]));
            }
            return Segments().Min(s => SegmentDistance(p, s[0], s[1]));
        }

        private IEnumerable<double[][]> Segments()
        {
            for(var i = 1; i < Points.Count; i++)
            {
                yield return new[] { Points[i - 1], Points[i] };
            }
        }

        private static bool Cross(double[][] a, double[][] b)
        {
            double Side(double[] p, double[] q, double[] r) => Math.Sign((q[0] - p[0]) * (r[1] - p[1]) - (q[1] - p[1]) * (r[0] - p[0]));
            return Side(a[0], a[1], b[0]) * Side(a[0], a[1], b[1]) < 0 && Side(b[0], b[1], a[0]) * Side(b[0], b[1], a[1]) < 0;
        }

        private static double SegmentDistance(double[] p, double[] a, double[] b)
        {
            var length = Square(b[0] - a[0]) + Square(b[1] - a[1]);
            var t = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((p[0] - a[0]) * (b[0] - a[0]) + (p[1] - a[1]) * (b[1] - a[1])) / length));
            return Math.Sqrt(Square(p[0] - a[0] - t * (b[0] - a[0])) + Square(p[1] - a[1] - t * (b[1] - a[1])));
        }

        private static bool SamePoint(double[] a, double[] b)
        {
            return a[0] == b[0] && a[1] == b[1];
        }

        private static double Square(double value)
        {
            return value * value;
        }
    }
}
