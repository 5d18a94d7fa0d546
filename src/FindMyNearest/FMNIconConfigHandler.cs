/*
 * Reads the fmnIcons configuration section into a dictionary keyed by overlay name, each value an
 * ImageInfo built from an icon element's file, size and offset attributes.
 */
using System.Configuration;
using System.Xml;
using System.Collections.Generic;
using System.Web.Configuration;

namespace Talbenor.Web.UI.FindMyNearest
{
    public class FMNIconConfigHandler : IConfigurationSectionHandler
    {
        #region IConfigurationSectionHandler Members

        public object Create(object parent, object configContext, XmlNode section)
        {
            var Icons = section.SelectNodes("icon");
            var icondic = new Dictionary<string, ImageInfo>();

            if (Icons != null && Icons.Count > 0)
            {
                foreach (XmlNode icon in Icons)
                {
                    // Each icon element needs overlay, file, width, height, offsetx and offsety; a
                    // duplicate overlay name makes Add throw, as does a non-integer number.
                    icondic.Add(icon.Attributes["overlay"].Value, new ImageInfo(icon.Attributes["file"].Value, int.Parse(icon.Attributes["width"].Value), int.Parse(icon.Attributes["height"].Value), int.Parse(icon.Attributes["offsetx"].Value), int.Parse(icon.Attributes["offsety"].Value)));
                }
            }

            return icondic;
        }
        #endregion
    }
}
