/*
 * Checks the script each overlay kind writes for the web map. ScriptHost builds the script under a
 * comma-decimal culture and runs it against constructors that record their class name and
 * arguments. Make builds one configured overlay per kind string, and the theory reads back one
 * expression for each kind. A second test checks the group entry given to the layers dialog. The
 * url strings passed to Make never appear in the results: the expected urls come from the shared
 * map_Locations array that ScriptHost defines.
 */
using System.Drawing;
using Talbenor.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Model
{
    public class OverlayScriptTests
    {
        /// <summary>
        /// Wraps each string in a Url so the overlays' BaseUrl arrays can be filled inline; an
        /// empty call gives an empty array.
        /// </summary>
        private static Url[] Urls(params string[] urls)
        {
            return System.Array.ConvertAll(urls, u => new Url(u));
        }

        /// <summary>
        /// Any kind string not listed, "group" included, falls to the default case, which builds a
        /// group of the "xyz" and "tilecache" overlays by calling Make again.
        /// </summary>
        private static Overlay Make(string kind)
        {
            switch (kind)
            {
                case "wms":
                    // The quotes in the name must be escaped in the emitted string literal or the
                    // script would not parse; the theory expects the name back unchanged, and the
                    // bare "27700" back as "EPSG:27700".
                    return new WMSOverlay { LayerId = 3, Name = "Roads 'A'", BaseUrl = Urls("a", "b"), Layers = new[] { "a", "b" }, Buffer = 2, Projection = "27700" };
                case "tileservice":
                    // Under the comma-decimal culture, culture formatting would write these
                    // fractional and negative values as "0,5" and so on; the theory expects "0.5",
                    // "-10.25" and "3.5".
                    return new TileService { LayerId = 4, Name = "ts", BaseUrl = Urls("a"), Layers = new[] { "base" }, f = 0.5, ox = -10.25, oy = 3.5 };
                case "wmts":
                    return new WMTS { LayerId = 5, Name = "w", BaseUrl = Urls("a", "b"), Layers = new[] { "l" }, MatrixSet = "ms", ApiKey = "k", ApiKeyParam = "key",
                        MatrixIds = new[] { new Matrix { Identifier = "0", ScaleDenominator = 1500.5, TopLeftCornerX = 0.25 } } };
                case "wfs":
                    return new WFSOverlay { LayerId = 6, Name = "f", BaseUrl = Urls("a"), Layers = new[] { "roads" }, MaxFeatures = 50,
                        DrawingStyles = new DrawingStyles { MapName = "wfsStyles", RenderIntent = new[] { new Intent { Name = "default" } } } };
                case "xyz":
                    // The theory expects TransitionEffect "none" to come out as null in the
                    // script.
                    return new XYZOverlay { LayerId = 7, Name = "x", BaseUrl = Urls("a"), TileSize = new Size(512, 512), TransitionEffect = "none" };
                case "tilecache":
                    return new TileCacheOverlay { LayerId = 8, Name = "t", BaseUrl = Urls("a"), Layer = "basic", ImageFormat = "image/jpeg" };
                case "gsis8":
                    return new GeognoSIS8Overlay { LayerId = 9, Name = "g", BaseUrl = Urls("a"), Swd = "maps/a.swd" };
                case "file":
                    return new AdditionalGeognoSIS8FileLayer { LayerId = 10, Name = "file", Path = "up/a.shp", IsAdditional = true };
                case "bing":
                    return new Bing { LayerId = 11, Name = "b", ApiKey = "k", Type = "Aerial" };
                default:
                    // The two children have one url each, so from start index 1 the first reads u1
                    // and the second u2, as the "group" row expects.
                    return new Group { LayerId = 12, Name = "grp", Overlays = new Overlay[] { Make("xyz"), Make("tilecache") } };
            }
        }

        /// <summary>
        /// Each overlay kind's script, made under a comma-decimal culture, runs, creates its layer
        /// class in the variable the map adds, and carries its settings and its own urls (from
        /// the start index in the shared url array).
        /// </summary>
        [Theory]
        [InlineData("wms", "v.CLASS_NAME + '|' + v.args[0] + '|' + v.args[1].join() + '|' + v.args[2].layers + '|' + v.args[3].buffer + '|' + v.args[3].projection.args[0]", "OpenLayers.Layer.TalbenorWMS|Roads 'A'|u1,u2|a,b|2|EPSG:27700")]
        [InlineData("tileservice", "v.args[2].f + '|' + v.args[2].ox + '|' + v.args[2].oy + '|' + v.args[2].layer", "0.5|-10.25|3.5|base")]
        [InlineData("wmts", "v.args[0].matrixIds[0].scaleDenominator + '|' + v.args[0].matrixIds[0].topLeftCorner.args[0] + '|' + v.args[0].url.join()", "1500.5|0.25|u1,u2")]
        [InlineData("wfs", "v.args[1].protocol.args[0].featureType + '|' + v.args[1].protocol.args[0].url + '|' + v.args[1].protocol.args[0].maxFeatures + '|' + (v.args[1].styleMap === window.wfsStyles)", "roads|u1|50|true")]
        [InlineData("xyz", "v.args[2].tileSize.args.join() + '|' + v.args[2].transitionEffect", "512,512|null")]
        [InlineData("tilecache", "v.args[2] + '|' + v.args[3].format", "basic|image/jpeg")]
        [InlineData("gsis8", "v.CLASS_NAME + '|' + v.args[2].swd", "Talbenor.OpenLayers.Layer.GeognoSISRest|maps/a.swd")]
        [InlineData("file", "v.CLASS_NAME + '|' + v.args[1]", "Talbenor.GeognoSIS8AdditionalFileLayer|u1")]
        [InlineData("bing", "v.args[0].key + '|' + v.args[0].type", "k|Aerial")]
        [InlineData("group", "v.length + '|' + v[0].args[1].join() + '|' + v[1].args[1].join()", "2|u1|u2")]
        public void OverlayScriptCreatesItsLayerWithItsSettings(string kind, string expression, string expected)
        {
            Overlay overlay = Make(kind);
            // With start index 1 the overlay's first url is map_Locations[1], so two urls read
            // back as "u1,u2". The variable name goes inside brackets: for a group it names both
            // children and v keeps length 2, while a single layer is unwrapped so the expressions
            // can use v directly.
            string result = ScriptHost.Run(
                () => overlay.RenderOverlayJS(1, "map_Locations") + "var v = [" + overlay.GetJavaScriptVariableName() + "];\nif (v.length == 1) { v = v[0]; }",
                expression);
            Assert.Equal(expected, result);
        }

        /// <summary>
        /// The groups the layers dialog receives are valid script naming each layer's variable.
        /// </summary>
        [Fact]
        public void GroupLayerConfigNamesItsLayers()
        {
            Overlay group = Make("group");
            string result = ScriptHost.Run(() => "var g = " + group.GetSimpleLayerConfig("map") + ";",
                "g.name + '|' + g.layers.length + '|' + g.layers[1].layerName");
            // The expected layer name ends in the type name and LayerId 8 of the group's second
            // child, the tilecache overlay.
            Assert.Equal("grp|2|talbenorLayer_TileCacheOverlay_8", result);
        }
    }
}
