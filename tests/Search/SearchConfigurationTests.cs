/*
 * Parses a spatial query section from XML through SQConfigHandler.Create. It also reads the client
 * configuration that SQControl and FMNControl build from the tests' configuration, by invoking
 * their private methods. That output is run in Jint with minimal fakes, to check both that it is
 * valid script and that it holds the configured values.
 */
using System.Linq;
using System.Reflection;
using System.Xml;
using Jint;
using Talbenor.Web.UI.FindMyNearest;
using Talbenor.Web.UI.Tests.Map;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// The custom web.config sections of the nearest and spatial query controls, and the client configuration those
    /// controls' licensed branches build from them (tests/app.config holds the sections).
    /// </summary>
    public class SearchConfigurationTests
    {
        private static string Call(object control, string method)
        {
            // Invokes a non-public, parameterless instance method that returns a string; a wrong
            // name makes GetMethod return null and Invoke throw.
            return (string)control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
        }

        private static XmlNode Section(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            // The root element is the section node, in the form a section handler receives it.
            return document.DocumentElement;
        }

        [Fact]
        public void SpatialQuerySectionGivesIconsQueriesOperatorsAndLimits()
        {
            var config = (QueryConfiguration)new SQConfigHandler().Create(null, null, Section(
                "<spatialquery showAttribute='false' maxValues='20'><icon overlay='Shops' file='shop.png' width='20' height='30' offsetx='-10' offsety='-30'/>" +
                "<queries><query text='Within' value='within' selected='true'/><query text='Touching' value='touches'/></queries>" +
                "<operators><operator value='EQ' resourcekey='SQ_Equals' canbeusedforstrings='true' canbeusedfordates='true'/></operators></spatialquery>"));

            // The offsets keep their signs, and the attributes are written in the fixed order
            // file, height, width, offsetx, offsety.
            Assert.Equal("{ file:'shop.png', height:30, width:20, offsetx:-10, offsety:-30 }", config.Icons["Shops"].ToJSON());
            Assert.Equal(new[] { "within", "touches" }, config.QueryItems.Select(q => q.Value));
            Assert.True(config.QueryItems[0].Selected);
            Assert.Equal("EQ", config.Operators.Single().Value);
            // canbeusedforbooleans is absent from the XML, so it reads as false.
            Assert.True(config.Operators[0].CanBeUsedForDates && config.Operators[0].CanBeUsedForStrings && !config.Operators[0].CanBeUsedForBooleans);
            Assert.False(config.ShowAttribute);
            Assert.Equal(20, config.MaxValues);
        }

        [Fact]
        public void SpatialQueryClientConfigurationIsValidScriptWithoutOperators()
        {
            new Requests("Map.aspx", "");
            var query = new SQControl { ID = "SQ" };

            var engine = new Engine();
            // GetOperatorsJSON gives an array and GetIconJSON gives an icons property, so both are
            // placed inside one object literal.
            engine.Execute("var c = { operatorConfigs:" + Call(query, "GetOperatorsJSON") + ", " + Call(query, "GetIconJSON") + " };");

            // The tests' configuration has no operators, so the array must still be valid script
            // with a length of 0.
            Assert.Equal(0, (int)engine.Evaluate("c.operatorConfigs.length").AsNumber());
            // The configured file name comes out with the img/ folder in front of it.
            Assert.Equal("img/shop.png", engine.Evaluate("c.icons.Shops.file").ToString());
        }

        [Fact]
        public void NearestClientConfigurationHoldsTheOverlayIconsTheMarkersUse()
        {
            new Requests("Map.aspx", "");
            var nearest = new FMNControl { ID = "FMN", ErrorText = "Failed" };
            // The script tags are stripped so that Jint runs only the script between them.
            string script = Call(nearest, "GetJsonObjects").Replace("<script type=\"text/javascript\">", "").Replace("</script>", "");

            var engine = new Engine();
            // The fakes give the script the names it uses: OpenLayers.Icon records the file and
            // the size, and Size records its width.
            engine.Execute("var Talbenor = { FMN: {}, Binder: function (o) { this.o = o; }, Templates: {} };" +
                "var OpenLayers = { Icon: function (f, s, p) { this.file = f; this.size = s; }, Size: function (w, h) { this.w = w; }, Pixel: function () {} };");
            engine.Execute(script);

            // The width of 20 comes through OpenLayers.Size into the icon's size.
            Assert.Equal("img/shop.png 20", engine.Evaluate("Talbenor.FMN.Icons.search_test_shops.file + ' ' + Talbenor.FMN.Icons.search_test_shops.size.w").ToString());
            Assert.Equal("Failed", engine.Evaluate("Talbenor.FMN.Messages.ErrorText").ToString());
        }
    }
}
