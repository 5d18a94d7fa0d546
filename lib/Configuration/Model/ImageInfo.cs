using System;
using System.Web;
using System.Xml;

namespace Talbenor.Configuration
{
    /// <summary>
    /// An icon or image stored in the configuration: its file (relative to the application), size
    /// and the offset of its anchor point.
    /// </summary>
    [Serializable]
    public partial class ImageInfo
    {
        /// <summary>Creates an empty image with id -1 (not stored).</summary>
        public ImageInfo()
        {
            id = -1;
        }

        /// <summary>
        /// Reads the image from an element's attributes file, width, height, offsetx, offsety (and
        /// optionally name, id); missing or non-numeric attributes leave their defaults.
        /// </summary>
        public ImageInfo(XmlNode imageNode) : this()
        {
            if (imageNode == null || imageNode.Attributes == null)
            {
                return;
            }
            FileName = Attribute(imageNode, "file");
            ImageName = Attribute(imageNode, "name");
            Width = IntAttribute(imageNode, "width", 0);
            Height = IntAttribute(imageNode, "height", 0);
            OffsetX = IntAttribute(imageNode, "offsetx", 0);
            OffsetY = IntAttribute(imageNode, "offsety", 0);
            id = IntAttribute(imageNode, "id", -1);
        }

        /// <summary>
        /// Creates an image from its file, size, anchor offset and stored id (-1 when not stored).
        /// </summary>
        public ImageInfo(string fileName, int width, int height, int offsetX, int offsetY, int id)
        {
            FileName = fileName;
            Width = width;
            Height = height;
            OffsetX = offsetX;
            OffsetY = offsetY;
            this.id = id;
        }

        /// <summary>The stored id; -1 when not stored.</summary>
        public int id { get; set; }

        /// <summary>The image's name.</summary>
        public string ImageName { get; set; }

        /// <summary>The file, relative to the application root (or an absolute address).</summary>
        public string FileName { get; set; }

        /// <summary>Width in pixels.</summary>
        public int Width { get; set; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; set; }

        /// <summary>Horizontal offset of the anchor point in pixels.</summary>
        public int OffsetX { get; set; }

        /// <summary>Vertical offset of the anchor point in pixels.</summary>
        public int OffsetY { get; set; }

        /// <summary>
        /// The address a browser loads the image from: absolute addresses unchanged, files relative
        /// to the application made absolute to the application's path.
        /// </summary>
        public string GetImageUrl()
        {
            string file = FileName;
            if (string.IsNullOrEmpty(file))
            {
                return file;
            }
            if (file.StartsWith("/") || file.IndexOf("://", StringComparison.Ordinal) > 0 || file.StartsWith("data:"))
            {
                return file;
            }
            string relative = file.StartsWith("~/") ? file : "~/" + file;
            if (HttpContext.Current != null)
            {
                return VirtualPathUtility.ToAbsolute(relative);
            }
            return relative.Substring(1);
        }

        /// <summary>
        /// The image for client script:
        /// <c>{ id: 1, name: 'x', file: '/app/a.png', height: 34, width: 20, offsetx: -10, offsety: -34 }</c>.
        /// </summary>
        public string ToJSON()
        {
            return new JsObjectBuilder()
                .Add("id", JsWriter.Num(id))
                .Add("name", JsWriter.Str(ImageName))
                .Add("file", JsWriter.Str(GetImageUrl()))
                .Add("height", JsWriter.Num(Height))
                .Add("width", JsWriter.Num(Width))
                .Add("offsetx", JsWriter.Num(OffsetX))
                .Add("offsety", JsWriter.Num(OffsetY))
                .ToString();
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute att = node.Attributes[name];
            return att == null ? null : att.Value;
        }

        private static int IntAttribute(XmlNode node, string name, int fallback)
        {
            int value;
            string text = Attribute(node, name);
            if (text != null && int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return fallback;
        }
    }
}
