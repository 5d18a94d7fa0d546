using System;
using Talbenor.DataAccess;
using Talbenor.Web.UI.FindMyNearest;
using Talbenor.Web.UI.Tests.Configuration;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// A configuration database whose connection "spatial" (the nearest connector's setting) reaches a small schema
    /// made in the PostGIS database the CI starts (TALBENOR_PG_PORT, default 5433): shops (points), wards (a
    /// polygon) and addresses (the tests' singlesearch section). Users join the "Configuration database" collection.
    /// </summary>
    internal sealed class SpatialTables : IDisposable
    {
        /// <summary>The PostGIS spatial database.</summary>
        public static readonly string PostGis = "Host=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("TALBENOR_PG_PORT") ?? "5433") +
            ";Database=webmap_spatial;Username=webmap;Password=webmap";

        /// <summary>The configuration database.</summary>
        public readonly ConfigDatabase Config = new ConfigDatabase();

        /// <summary>Makes the schema and points the configuration at it.</summary>
        public SpatialTables()
        {
            Config.Insert("INSERT INTO ConnectionStrings (Name, ConnectionType, ProviderName, ConnectionString) VALUES ('spatial', 4, 'Npgsql', @p0)", PostGis);
            Config.Insert("INSERT INTO AppSettings (Key, Value) VALUES (@p0, 'spatial')", PostGISFMNConnector.ConnectionSetting);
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

        /// <summary>Drops the schema and the configuration database.</summary>
        public void Dispose()
        {
            Sql("DROP SCHEMA search_test CASCADE");
            Config.Dispose();
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
        }

        /// <summary>Runs SQL on the spatial database.</summary>
        public static void Sql(string sql)
        {
            int affected = 0;
            new DbDatabase().RunQuery(PostGis, sql, null, ref affected, "Npgsql");
        }
    }
}
