using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Talbenor.DataAccess;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.FindMyNearest;
using Talbenor.Web.UI.GazetteerControl;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// The PostGIS connectors, created by reflection as the controls create them, over a small schema this test
    /// makes in the PostGIS database the CI starts (TALBENOR_PG_PORT, default 5433), reached through the
    /// configuration store's connection "spatial".
    /// </summary>
    [Collection("Configuration database")]
    public sealed class ConnectorTests : IDisposable
    {
        private static readonly string PostGis = "Host=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("TALBENOR_PG_PORT") ?? "5433") +
            ";Database=webmap_spatial;Username=webmap;Password=webmap";

        private readonly ConfigDatabase m_config = new ConfigDatabase();

        public ConnectorTests()
        {
            m_config.Insert("INSERT INTO ConnectionStrings (Name, ConnectionType, ProviderName, ConnectionString) VALUES ('spatial', 4, 'Npgsql', @p0)", PostGis);
            m_config.Insert("INSERT INTO AppSettings (Key, Value) VALUES (@p0, 'spatial')", PostGISFMNConnector.ConnectionSetting);
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
            Sql("DROP SCHEMA IF EXISTS search_test CASCADE; CREATE SCHEMA search_test;" +
                "CREATE TABLE search_test.shops (name text, kind text, geom geometry(Point, 27700));" +
                "INSERT INTO search_test.shops VALUES ('Bakery', 'food', ST_SetSRID(ST_MakePoint(430400, 290000), 27700))," +
                " ('Corner Shop', 'general', ST_SetSRID(ST_MakePoint(430000, 290030), 27700)), ('Garage', 'cars', ST_SetSRID(ST_MakePoint(432000, 290000), 27700));" +
                "CREATE TABLE search_test.wards (ward text, url text, geom geometry(Polygon, 27700));" +
                "INSERT INTO search_test.wards VALUES ('Central', 'http://127.0.0.1/central', ST_MakeEnvelope(429000, 289000, 431000, 291000, 27700));" +
                "CREATE TABLE search_test.addresses (address text, x double precision, y double precision, uprn bigint);" +
                "INSERT INTO search_test.addresses VALUES ('1 High Street', 430100, 290200, 11), ('2 High Street', 430110, 290210, 12)," +
                " ('3 HIGH STREET', 430120, 290220, 13), ('4 High Street', 430130, 290230, 14), ('1 Low Road', 430500, 290500, 15)");
        }

        public void Dispose()
        {
            Sql("DROP SCHEMA search_test CASCADE");
            m_config.Dispose();
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
        }

        private static void Sql(string sql)
        {
            int affected = 0;
            new DbDatabase().RunQuery(PostGis, sql, null, ref affected, "Npgsql");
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
