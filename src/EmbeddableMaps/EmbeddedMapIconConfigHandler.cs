/*
 * Reads icon elements from a configuration section into a dictionary of ImageInfo, taking the
 * file, width, height, offsetx and offsety attributes. A section without icon elements yields an
 * empty dictionary.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using Talbenor.Web.UI.FindMyNearest;

namespace Talbenor.Web.UI.EmbeddableMaps
{
	public class EmbeddedMapIconConfigHandler : IConfigurationSectionHandler
	{
		public object Create(object parent, object configContext, XmlNode section)
		{
			XmlNodeList iconNode = section.SelectNodes("icon");
			var icons = new Dictionary<string, ImageInfo>();
			if (iconNode != null && iconNode.Count > 0)
			{
				foreach (XmlNode node in iconNode)
				{
					// Every entry uses the key "icon", and Dictionary.Add throws on a repeated
					// key, so the section yields at most one icon. A missing or non-numeric
					// attribute also throws.
					icons.Add("icon", new ImageInfo(node.Attributes["file"].Value, int.Parse(node.Attributes["width"].Value), int.Parse(node.Attributes["height"].Value), int.Parse(node.Attributes["offsetx"].Value), int.Parse(node.Attributes["offsety"].Value)));
				}
			}
			return icons;
		}
	}
}
