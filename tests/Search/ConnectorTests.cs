using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.FindMyNearest;
using Talbenor.Web.UI.GazetteerControl;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// The single search connector's set-up lists (what the admin offers), over the small schema of
    /// <see cref="SpatialTables"/>, reached through the configuration store's connection "spatial". The searches
    /// themselves are tried through the controls' callbacks (CallbackRequestTests).
    /// </summary>
    [Collection("Configuration database")]
    public sealed class ConnectorTests : IDisposable
    {
        private readonly SpatialTables m_tables = new SpatialTables();

        public void Dispose()
        {
            m_tables.Dispose();
        }

        private static T Create<T>(string className) where T : class
        {
            return Type.GetType(className).GetConstructor(Type.EmptyTypes).Invoke(null) as T;
        }

        [Fact]
        public void SearchSetUpListsTheTablesAndColumnsOfTheConnection()
        {
            ISingleSearch search = Create<ISingleSearch>("Talbenor.Web.UI.GazetteerControl.PostGISSingleSearch, Talbenor.Web.UI");

            Assert.Contains("search_test.addresses", search.GetTables("spatial"));
            Assert.Equal(new[] { "address", "x", "y", "uprn" }, search.GetColumns("spatial", "search_test.addresses"));
        }
    }
}
