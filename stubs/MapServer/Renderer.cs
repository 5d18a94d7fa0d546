// STAND-IN: part of the map-server stand-in (stubs/MapServer), which replaces the map servers (WMS, WMTS, WFS, tile
// caches, GeognoSIS) for runs and tests on 127.0.0.1. This file: draws maps, tiles and legends as PNG from the
// catalogue's features (System.Drawing; libgdiplus under Mono).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Stubs.MapServer
{
    /// <summary>
    /// Draws the catalogue's layers into PNG images.
    /// </summary>
    public static class Renderer
    {
        /// <summary>
        /// Draws the layers' features inside the box (minX, minY, maxX, maxY) into an image of the given size; the
        /// label, when given, is written in the top-left corner with a frame round the image (tiles).
        /// </summary>
        public static byte[] Map(IEnumerable<Layer> layers, double[] box, int width, int height, bool transparent, string label)
        {
            using(var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using(var graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.Clear(transparent ? Color.Transparent : Color.FromArgb(245, 243, 236));

                var scaleX = width / (box[2] - box[0]);
                var scaleY = height / (box[3] - box[1]);
                PointF ToPixel(double[] p) => new PointF((float)((p[0] - box[0]) * scaleX), (float)((box[3] - p[1]) * scaleY));

                var area = Geometry.Box(box[0], box[1], box[2], box[3]);
                foreach(var layer in layers)
                {
                    var colour = ColorTranslator.FromHtml(layer.Colour ?? "#555555");
                    using(var fill = new SolidBrush(Color.FromArgb(110, colour)))
                    using(var solid = new SolidBrush(colour))
                    using(var pen = new Pen(colour, 2))
                    {
                        foreach(var item in layer.Snapshot().Where(i => i.Geometry.DistanceTo(area) == 0))
                        {
                            if(item.Geometry.IsPolygon)
                            {
                                var points = item.Geometry.Points.Select(ToPixel).ToArray();
                                graphics.FillPolygon(fill, points);
                                graphics.DrawPolygon(pen, points);
                            }
                            else
                            {
                                var p = ToPixel(item.Geometry.Points[0]);
                                graphics.FillEllipse(solid, p.X - 5, p.Y - 5, 10, 10);
                            }
                        }
                    }
                }

                if(label != null)
                {
                    using(var pen = new Pen(Color.FromArgb(120, 120, 120)))
                    using(var font = new Font(FontFamily.GenericSansSerif, 9))
                    {
                        graphics.DrawRectangle(pen, 0, 0, width - 1, height - 1);
                        graphics.DrawString(label, font, Brushes.DimGray, 4, 4);
                    }
                }
                return Png(bitmap);
            }
        }

        /// <summary>
        /// A legend: one row a layer, with its symbol and title.
        /// </summary>
        public static byte[] Legend(IList<Layer> layers)
        {
            const int rowHeight = 22;
            using(var bitmap = new Bitmap(180, Math.Max(1, layers.Count) * rowHeight, PixelFormat.Format32bppArgb))
            using(var graphics = Graphics.FromImage(bitmap))
            using(var font = new Font(FontFamily.GenericSansSerif, 9))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.Clear(Color.White);
                for(var i = 0; i < layers.Count; i++)
                {
                    var colour = ColorTranslator.FromHtml(layers[i].Colour ?? "#555555");
                    var top = i * rowHeight + 4;
                    using(var brush = new SolidBrush(colour))
                    {
                        if(layers[i].IsPolygon)
                        {
                            graphics.FillRectangle(brush, 4, top, 14, 14);
                        }
                        else
                        {
                            graphics.FillEllipse(brush, 5, top + 1, 12, 12);
                        }
                    }
                    graphics.DrawString(layers[i].Title, font, Brushes.Black, 24, top);
                }
                return Png(bitmap);
            }
        }

        private static byte[] Png(Bitmap bitmap)
        {
            using(var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
