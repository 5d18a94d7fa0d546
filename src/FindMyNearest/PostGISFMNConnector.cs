/*
 * Answers find-my-nearest and about-my-property queries against a PostGIS database. Each public
 * call opens its own connection through Open. ReadOverlays then lists the spatial tables, and
 * ReadColumns gives each table's non-spatial columns. The SQL built from these selects those
 * columns as text and compares the table's geometry with a point built by PointSql from the bound
 * easting and northing. Overlay numbers are positions in the sorted geometry_columns list, so
 * registering or dropping a spatial table can renumber the overlays after it. Open fills
 * m_connection, which Command, PointSql and ReadColumns read, so it must run before them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.DataAccess;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.FindMyNearest
{
    /// <summary>
    /// A find-my-nearest and about-my-property connector over a PostGIS database. The database is the
    /// configuration store's connection named by the application setting <c>FindMyNearestConnection</c>. Every
    /// spatial table it registers (PostGIS's <c>geometry_columns</c>) is an overlay, numbered from 1 in schema,
    /// table and column order and named by its table (schema-qualified outside <c>public</c>). An item's name is
    /// its <c>name</c> column, when the table has one; its attributes are its other columns. Points are taken
    /// in the geometry column's own spatial reference, so distances are in its units (metres for a projected
    /// grid).
    /// </summary>
    public class PostGISFMNConnector : DbDatabase, FMNInterface
    {
        /// <summary>
        /// The application setting of the configuration store that names the database connection.
        /// </summary>
        public const string ConnectionSetting = "FindMyNearestConnection";

        /// <summary>
        /// Configuration entry found on the first Open and reused for later calls' connection
        /// string and provider name; null until then, and stays null if the lookup throws.
        /// </summary>
        private DBConnectionBase m_connection;

        /// <summary>
        /// The overlays: every spatial table of the database.
        /// </summary>
        public WMLOverlay[] GetOverlays()
        {
            using (DbConnection db = Open())
            {
                // A number handed out here matches the one Find looks up only while
                // geometry_columns is unchanged, since both calls renumber from the same ordered
                // query.
                return ReadOverlays(db).Select(o => new WMLOverlay { OverlayNo = o.No, OverlayName = o.Name }).ToArray();
            }
        }

        /// <summary>
        /// The item of the overlay nearest to the point; null when the overlay is empty.
        /// </summary>
        public WMLData FindNearest(double easting, double northing, int overlayNo)
        {
            // Limit 1 on a query ordered by distance yields the nearest row; FirstOrDefault gives
            // null when the table has no non-null geometry.
            return Find(easting, northing, overlayNo, null, 1).FirstOrDefault();
        }

        /// <summary>
        /// The items of the overlay within <paramref name="radius"/> of the point, nearest first.
        /// </summary>
        public WMLData[] FindInRadiusXY(double easting, double northing, int overlayNo, double radius)
        {
            // No limit, so every item within the radius comes back, already ordered by distance; a
            // radius of 0 keeps only items touching the point.
            return Find(easting, northing, overlayNo, radius, null).ToArray();
        }

        /// <summary>
        /// Every item of every overlay whose geometry takes in the point, its columns as name, value pairs.
        /// </summary>
        public AMPData[] AboutPropertyXY(double easting, double northing)
        {
            List<AMPData> found = new List<AMPData>();

            using (DbConnection db = Open())
            {
                foreach (Overlay overlay in ReadOverlays(db))
                {
                    List<string> columns = ReadColumns(db, overlay);
                    // ST_Intersects also holds for a point on a boundary, so a point on an edge
                    // shared by two polygons returns both.
                    string sql = string.Format("SELECT {0} FROM {1} WHERE ST_Intersects({2}, {3})",
                        SelectList(columns), overlay.QuotedTable, Quote(overlay.GeometryColumn), PointSql(overlay));

                    // Command binds easting and northing under the names PointSql put into the
                    // SQL.
                    using (DbCommand command = Command(db, sql, easting, northing))
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            List<string> attributes = new List<string>();
                            // Attributes alternate name and value: columns id and name with the
                            // row (7, Park) give id, 7, name, Park. A NULL becomes an empty
                            // string.
                            for (int i = 0; i < columns.Count; i++)
                            {
                                attributes.Add(columns[i]);
                                attributes.Add(reader.IsDBNull(i) ? string.Empty : reader.GetString(i));
                            }
                            found.Add(new AMPData { OverlayName = overlay.Name, Attributes = attributes.ToArray() });
                        }
                    }
                }
            }

            return found.ToArray();
        }

        private List<WMLData> Find(double easting, double northing, int overlayNo, double? radius, int? limit)
        {
            List<WMLData> found = new List<WMLData>();

            using (DbConnection db = Open())
            {
                // Numbering starts at 1, so 0, negative numbers and numbers past the last overlay
                // all raise ArgumentException.
                Overlay overlay = ReadOverlays(db).FirstOrDefault(o => o.No == overlayNo);
                if (overlay == null)
                    throw new ArgumentException(string.Format("There is no overlay {0}", overlayNo), "overlayNo");

                List<string> columns = ReadColumns(db, overlay);
                string geometry = Quote(overlay.GeometryColumn);
                // With columns id and name, the select list is "id"::text, "name"::text followed
                // by the separator. A table with only a geometry column gets no separator and no
                // leading comma. ST_PointOnSurface gives a point lying on the geometry, so a
                // polygon's X and Y fall inside it. Rows with a NULL geometry are left out.
                string sql = string.Format("SELECT {0}{1}ST_X(ST_PointOnSurface({2})), ST_Y(ST_PointOnSurface({2})), ST_Distance({2}, {3}) AS fmn_distance FROM {4} WHERE {2} IS NOT NULL{5} ORDER BY fmn_distance{6}",
                    SelectList(columns), columns.Count > 0 ? ", " : string.Empty, geometry, PointSql(overlay), overlay.QuotedTable,
                    radius.HasValue ? string.Format(" AND ST_DWithin({0}, {1}, {2})", geometry, PointSql(overlay), GetDBParameterString("radius", m_connection.ProviderName)) : string.Empty,
                    limit.HasValue ? " LIMIT " + limit.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);

                using (DbCommand command = Command(db, sql, easting, northing))
                {
                    // The radius placeholder is in the SQL only when a radius was given, so the
                    // parameter is added only then, keeping parameters and placeholders in step.
                    if (radius.HasValue)
                        command.Parameters.Add(GetParameter("radius", radius.Value, m_connection.ProviderName));

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // ItemName falls back to the overlay name and is replaced below when
                            // the table has a name column.
                            WMLData item = new WMLData { OverlayName = overlay.Name, ItemName = overlay.Name };
                            for (int i = 0; i < columns.Count; i++)
                                item.Attributes[columns[i]] = reader.IsDBNull(i) ? string.Empty : reader.GetString(i);

                            if (item.Attributes.ContainsKey("name"))
                                item.ItemName = item.Attributes["name"];

                            // X, Y and distance follow the attribute columns, so with two
                            // attributes they sit at ordinals 2, 3 and 4.
                            item.X = Convert.ToDouble(reader.GetValue(columns.Count), CultureInfo.InvariantCulture);
                            item.Y = Convert.ToDouble(reader.GetValue(columns.Count + 1), CultureInfo.InvariantCulture);
                            // The control parses the distance in the current culture.
                            item.Attributes["Distance"] = Convert.ToDouble(reader.GetValue(columns.Count + 2), CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                            found.Add(item);
                        }
                    }
                }
            }

            return found;
        }

        private DbConnection Open()
        {
            // The lookup runs only until it succeeds; a missing setting or an unmatched name
            // throws, and the next call tries again.
            if (m_connection == null)
            {
                string name = ConfigurationManager.GetAppSetting(ConnectionSetting);
                m_connection = ConfigurationManager.GetConnectionStrings().FirstOrDefault(c => c.Name == name);
                if (m_connection == null)
                    throw new Exception(string.Format("There is no database connection named '{0}' (application setting {1})", name, ConnectionSetting));
            }

            // Every call gets a new open connection that its caller disposes through using.
            DbConnection db = GetDbConnection(m_connection.ConnectionString, m_connection.ProviderName);
            db.Open();
            return db;
        }

        private DbCommand Command(DbConnection db, string sql, double easting, double northing)
        {
            DbCommand command = db.CreateCommand();
            command.CommandText = sql;
            command.Parameters.Add(GetParameter("easting", easting, m_connection.ProviderName));
            command.Parameters.Add(GetParameter("northing", northing, m_connection.ProviderName));
            return command;
        }

        private string PointSql(Overlay overlay)
        {
            // The point takes the overlay's own SRID, so it is compared in the table's reference
            // system without reprojection. The easting and northing must therefore be in that
            // system's units. An SRID of 27700 gives ST_SetSRID(ST_MakePoint(easting, northing),
            // 27700).
            return string.Format("ST_SetSRID(ST_MakePoint({0}, {1}), {2})", GetDBParameterString("easting", m_connection.ProviderName),
                GetDBParameterString("northing", m_connection.ProviderName), overlay.Srid.ToString(CultureInfo.InvariantCulture));
        }

        private static List<Overlay> ReadOverlays(DbConnection db)
        {
            List<Overlay> overlays = new List<Overlay>();

            using (DbCommand command = db.CreateCommand())
            {
                // The text casts let GetString read the name-typed columns. Sorting by schema,
                // table and column fixes the numbering.
                command.CommandText = "SELECT f_table_schema::text, f_table_name::text, f_geometry_column::text, srid FROM geometry_columns ORDER BY 1, 2, 3";
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The count is taken before the add, so the first row gets 1, the second
                        // 2.
                        overlays.Add(new Overlay
                        {
                            No = overlays.Count + 1,
                            Schema = reader.GetString(0),
                            Table = reader.GetString(1),
                            GeometryColumn = reader.GetString(2),
                            Srid = Convert.ToInt32(reader.GetValue(3), CultureInfo.InvariantCulture)
                        });
                    }
                }
            }

            return overlays;
        }

        private List<string> ReadColumns(DbConnection db, Overlay overlay)
        {
            List<string> columns = new List<string>();

            using (DbCommand command = db.CreateCommand())
            {
                // Geometry and geography columns are left out so that SelectList never casts them
                // to text. Ordinal order keeps attributes in the table's own column order.
                command.CommandText = string.Format("SELECT column_name::text FROM information_schema.columns WHERE table_schema = {0} AND table_name = {1} AND udt_name NOT IN ('geometry', 'geography') ORDER BY ordinal_position",
                    GetDBParameterString("schema", m_connection.ProviderName), GetDBParameterString("table", m_connection.ProviderName));
                command.Parameters.Add(GetParameter("schema", overlay.Schema, m_connection.ProviderName));
                command.Parameters.Add(GetParameter("table", overlay.Table, m_connection.ProviderName));
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        columns.Add(reader.GetString(0));
                }
            }

            return columns;
        }

        private static string SelectList(List<string> columns)
        {
            // Columns id and name give "id"::text, "name"::text; an empty list gives an empty
            // string.
            return string.Join(", ", columns.Select(c => Quote(c) + "::text"));
        }

        private static string Quote(string identifier)
        {
            // Embedded double quotes are doubled: my"col becomes "my""col".
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private class Overlay
        {
            public int No;
            public string Schema;
            public string Table;
            public string GeometryColumn;
            public int Srid;

            public string Name
            {
                // Table parks in public is named parks; in schema leisure it is named
                // leisure.parks.
                get { return Schema == "public" ? Table : Schema + "." + Table; }
            }

            public string QuotedTable
            {
                // Unlike Name, this always carries the schema, so SQL resolves the table the same
                // way whatever the search path.
                get { return Quote(Schema) + "." + Quote(Table); }
            }
        }
    }
}
