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
    /// The PostGIS connectors, created by reflection as the controls create them, over the small schema of
    /// <see cref="SpatialTables"/>, reached through the configuration store's connection "spatial".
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

        private static FMNInterface Nearest()
        {
            return Create<FMNInterface>("Talbenor.Web.UI.FindMyNearest.PostGISFMNConnector, Talbenor.Web.UI");
        }

        [Fact]
        public void NearestAndRadiusSearchesFindTheOverlaysItemsByDistance()
        {
            FMNInterface fmn = Nearest();
            int shops = fmn.GetOverlays().Single(o => o.OverlayName == "search_test.shops").OverlayNo;

            WMLData nearest = fmn.FindNearest(430000, 290000, shops);
            WMLData[] within = fmn.FindInRadiusXY(430000, 290000, shops, 500);

            Assert.Equal("Corner Shop", nearest.ItemName);
            Assert.Equal(430000, nearest.X);
            Assert.Equal(30, double.Parse(nearest.Attributes["Distance"], CultureInfo.CurrentCulture), 6);
            Assert.Equal(new[] { "Corner Shop", "Bakery" }, within.Select(i => i.ItemName));
            Assert.Equal("food", within[1].Attributes["kind"]);
        }

        [Fact]
        public void AboutPropertyGivesTheColumnsOfWhatIsAtThePoint()
        {
            AMPData ward = Nearest().AboutPropertyXY(430010, 290010).Single(a => a.OverlayName == "search_test.wards");

            Assert.Equal(new[] { "ward", "Central", "url", "http://127.0.0.1/central" }, ward.Attributes);
        }

        [Fact]
        public void SingleSearchPagesTheItemsContainingTheText()
        {
            var section = (SingleSearch)System.Configuration.ConfigurationManager.GetSection("singlesearch");
            ISingleSearch search = Create<ISingleSearch>(section.SearchClass);

            DataTable items = search.GetItems("high st", 1, 3).Tables[0];

            Assert.Equal(new object[] { "2 High Street", "3 HIGH STREET" }, items.Rows.Cast<DataRow>().Select(r => r["address"]));
            Assert.Equal(430110.0, items.Rows[0]["X"]);
            Assert.Equal(12L, items.Rows[0]["uprn"]);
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
