/*
 * Calls AdminPage's capability-reading page methods against a local HTTP server on port 8095 and
 * checks the settings objects they hand back to the WMS, WFS and WMTS editors. The successful
 * cases check versions, abstract text, layer names, the WFS namespace and prefix, and WMTS matrix
 * sets. The last test checks that a closed port, missing credentials or a wrong API key each come
 * back as ErrorState on the returned settings, since any exception thrown by these calls would
 * fail the test instead.
 */
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Web.UI.Admin;
using Talbenor.Web.UI.Controls.Admin;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// The "get details from the server" buttons of the WMS, WFS and WMTS editors: AdminPage's page
    /// methods reading the map-server stand-in, and the error each gives back when the server cannot be read.
    /// </summary>
    public class CapabilitiesTests
    {
        private const string Server = "http://127.0.0.1:8095/";
        /// <summary>
        /// Port 9 on loopback: every call the failure test makes here must report ErrorState.
        /// </summary>
        private const string Unreachable = "http://127.0.0.1:9/";

        /// <summary>
        /// The second row passes credentials with authentication on; the failure test calls the
        /// same "secure/wms" path without them and expects an error.
        /// </summary>
        [Theory]
        [InlineData("wms", false, "", "")]
        [InlineData("secure/wms", true, "mapuser", "mappass")]
        public void WMSLayersAreReadFromTheCapabilities(string path, bool useAuthentication, string user, string password)
        {
            WMSSettings settings = AdminPage.GetWMSLayersFromCapabilities(Server + path, useAuthentication, user, password);

            // ErrorMessage is the assertion message, so a failure shows the server's error text.
            Assert.False(settings.ErrorState, settings.ErrorMessage);
            Assert.Equal("1.3.0", settings.Version);
            Assert.Contains("imaginary town", settings.AbstractText);
            Assert.Contains(settings.Layers, l => l.Name == "schools" && l.Title == "Schools");
        }

        [Fact]
        public void WFSFeatureTypesAndTheChosenTypesSchemaAreRead()
        {
            WFSSettings wfs = AdminPage.GetWFSLayers(Server + "wfs");

            Assert.False(wfs.ErrorState, wfs.ErrorMessage);
            Assert.Equal("1.1.0", wfs.Version);
            // Single throws unless exactly one name ends in "parks"; matching by suffix lets the
            // listed name carry a prefix, which the assertions below expect to come back split
            // into FeaturePrefix "tb" and LayerName "parks".
            string parks = wfs.Layers.Select(l => l[0]).Single(n => n.EndsWith("parks"));

            // GetWFSLayerSettings reads the chosen type from LayerName, so it is set before the
            // call.
            wfs.LayerName = parks;
            WFSSettings chosen = AdminPage.GetWFSLayerSettings(wfs);
            Assert.Equal("http://stand-in.invalid/ns/tb", chosen.FeatureNameSpace);
            Assert.Equal("tb", chosen.FeaturePrefix);
            Assert.Equal("parks", chosen.LayerName);
            Assert.False(string.IsNullOrEmpty(chosen.GeometryColumn));
        }

        /// <summary>
        /// The third row gives a URL that already carries a query string and still expects the
        /// capabilities to be read.
        /// </summary>
        [Theory]
        [InlineData("wmts", null, null)]
        [InlineData("keyed/wmts", "stand-in-key", "key")]
        [InlineData("wmts?service=WMTS", null, null)]
        public void WMTSLayersAndMatrixSetsAreReadFromTheCapabilities(string path, string apiKey, string apiKeyParam)
        {
            WMTSSettings settings = AdminPage.GetWMTSCapabilities(Server + path, apiKey, apiKeyParam, false, null, null);

            Assert.False(settings.ErrorState, settings.ErrorMessage);
            // The layer "basemap" must appear exactly once; the next assertion needs at least one
            // of its matrix sets present in MatrixSets with one or more matrices.
            WMTSLayerInfo layer = settings.Layers.Single(l => l.Identifier == "basemap");
            Assert.Contains(settings.MatrixSets, m => layer.MatrixSets.Contains(m.Identifier) && m.Matrices.Count > 0);
        }

        [Fact]
        public void AnUnreachableOrWrongServerGivesTheErrorToTheEditor()
        {
            Assert.True(AdminPage.GetWMSLayersFromCapabilities(Unreachable + "wms", false, "", "").ErrorState);
            // The protected path without credentials must fail, as must the keyed path with a
            // wrong key below.
            Assert.True(AdminPage.GetWMSLayersFromCapabilities(Server + "secure/wms", false, "", "").ErrorState);
            Assert.True(AdminPage.GetWFSLayers(Unreachable + "wfs").ErrorState);
            Assert.True(AdminPage.GetWMTSCapabilities(Unreachable + "wmts", null, null, false, null, null).ErrorState);
            Assert.True(AdminPage.GetWMTSCapabilities(Server + "keyed/wmts", "wrong", "key", false, null, null).ErrorState);
        }
    }
}
