using System;
using System.Globalization;
using System.Threading;
using Jint;

namespace Talbenor.Web.UI.Tests.Configuration.Model
{
    /// <summary>
    /// Runs emitted script in a JavaScript engine with a recording stand-in for the OpenLayers
    /// (and Talbenor layer) classes: each constructor keeps its arguments in <c>args</c>.
    /// </summary>
    internal static class ScriptHost
    {
        private const string Fakes = @"
var window = this;
function def(path) {
    var parts = path.split('.'), o = window;
    for (var i = 0; i < parts.length - 1; i++) { o = o[parts[i]] = o[parts[i]] || {}; }
    o[parts[parts.length - 1]] = function () { this.CLASS_NAME = path; this.args = Array.prototype.slice.call(arguments); };
}
['OpenLayers.Layer', 'OpenLayers.Layer.TalbenorWMS', 'OpenLayers.Layer.WMTS', 'OpenLayers.Layer.TileCache',
 'OpenLayers.Layer.TalbenorTileService', 'OpenLayers.Layer.XYZ', 'OpenLayers.Layer.OSM', 'OpenLayers.Layer.Bing',
 'OpenLayers.Layer.Google', 'OpenLayers.Layer.Vector', 'OpenLayers.Strategy.BBOX', 'OpenLayers.Protocol.WFS',
 'OpenLayers.Projection', 'OpenLayers.Size', 'OpenLayers.LonLat', 'OpenLayers.Bounds', 'OpenLayers.StyleMap',
 'OpenLayers.Style', 'OpenLayers.Rule', 'Talbenor.OpenLayers.Layer.GeognoSISRest',
 'Talbenor.OpenLayers.Layer.WMSFromCapabilities', 'Talbenor.GeognoSIS8AdditionalFileLayer'].forEach(def);
var Proj4js = { defs: {} };
window.map_Locations = ['u0', 'u1', 'u2', 'u3', 'u4'];
";

        /// <summary>
        /// Makes script under a comma-decimal culture, runs it and evaluates an expression.
        /// </summary>
        public static string Run(Func<string> makeScript, string expression)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            string script;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                script = makeScript();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
            Engine engine = new Engine();
            engine.Execute(Fakes);
            engine.Execute(script);
            return engine.Evaluate(expression).ToString();
        }
    }
}
