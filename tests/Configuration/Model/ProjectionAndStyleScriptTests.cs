using System.IO;
using System.Xml;
using Talbenor.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Model
{
    public class ProjectionAndStyleScriptTests
    {
        /// <summary>
        /// Every built-in projection names an embedded script defining its code for Proj4js, the
        /// lookup finds definitions by code with or without the EPSG prefix, and added
        /// projections are written as definitions; the map finds an embedded definition by its code
        /// with or without the "EPSG:" prefix the store gives.
        /// </summary>
        [Fact]
        public void KnownProjectionsDefineTheirCodes()
        {
            KnownProjections known = new KnownProjections
            {
                Projections = new[] { new Projection("EPSG:32631", "+proj=utm +zone=31 +datum=WGS84 +units=m +no_defs") }
            };
            foreach (var p in known.EmbeddedProjections)
            {
                using (Stream s = typeof(KnownProjections).Assembly.GetManifestResourceStream(p.Value))
                using (StreamReader r = new StreamReader(s))
                {
                    string text = r.ReadToEnd();
                    Assert.StartsWith("+proj=", ScriptHost.Run(() => text, "Proj4js.defs['EPSG:" + p.Key + "']"));
                }
            }
            Assert.Contains("+lat_0=49", known.GetDefinition("EPSG:27700"));
            Assert.Equal(known.GetDefinition("27700"), known.GetDefinition("EPSG:27700"));
            Assert.Null(known.GetDefinition("1234567"));
            Assert.Contains("+zone=31", ScriptHost.Run(known.GetProjectionsJS, "Proj4js.defs['EPSG:32631']"));
            Assert.Equal(known.EmbeddedProjections["27700"], known.EmbeddedProjections["EPSG:27700"]);
        }

        /// <summary>
        /// Drawing styles become a style map in window[MapName], bound to the target layer, with
        /// invariant numbers; the selection style leaves the point radius out.
        /// </summary>
        [Fact]
        public void DrawingStylesScriptBuildsStyleMap()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<drawingstyles name='drawStyles'><intent name='default'><style name='polygon' fillOpacity='0.4' strokeColor='#ff0000' pointRadius='6'/></intent>" +
                        "<intent name='select'><style name='polygon' fillOpacity='0.25' pointRadius='9'/></intent></drawingstyles>");
            DrawingStyles styles = new DrawingStyles(doc.DocumentElement);
            string result = ScriptHost.Run(
                () => "var layer = {};\n" + styles.ToString("layer") + styles.GetIntent("select").DrawingStyles["polygon"].GetOpenlayersStyle("selection", true),
                "(layer.styleMap === window.drawStyles) + '|' + layer.styleMap.args[0]['default'].args[1].rules[0].args[0].symbolizer.Polygon.fillOpacity + '|' + selectionStyle.fillOpacity + '|' + selectionStyle.pointRadius");
            Assert.Equal("true|0.4|0.25|undefined", result);
            Assert.Null(styles.GetIntent("select").DrawingStyles["line"]);
        }

        /// <summary>
        /// The map's restricted extent and bookmarks are written with invariant numbers.
        /// </summary>
        [Fact]
        public void ExtentAndBookmarkScriptUseInvariantNumbers()
        {
            Extent extent = new Extent(0.5, -1.25, 700000.75, 1300000);
            Bookmark bookmark = new Bookmark { Id = 2, Name = "Town 'centre'", Extent = extent };
            string result = ScriptHost.Run(
                () => "var b = " + extent.GetNewBoundsJSON() + "; var d = " + bookmark.GetDialogJson() + ";",
                "b.args.join('|') + '|' + d.name + '|' + d.maxX");
            Assert.Equal("0.5|-1.25|700000.75|1300000|Town 'centre'|700000.75", result);
        }
    }
}
