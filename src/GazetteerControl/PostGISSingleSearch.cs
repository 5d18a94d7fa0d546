using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.DataAccess;

namespace Talbenor.Web.UI.GazetteerControl
{
    /// <summary>
    /// A single-search connector over a PostGIS (PostgreSQL) table. The <c>singlesearch</c> section names the
    /// configuration store's connection, the table and its columns; an item matches when its results column
    /// contains the typed text, in any case. Items come in the order of the results column.
    /// </summary>
    public class PostGISSingleSearch : DbDatabase, ISingleSearch
    {
        /// <summary>
        /// The items whose results column contains <paramref name="filter"/>, from <paramref name="start"/> up to
        /// (not including) <paramref name="end"/>.
        /// </summary>
        public DataSet GetItems(string filter, int start, int end)
        {
            SingleSearch search = (SingleSearch)System.Configuration.ConfigurationManager.GetSection("singlesearch");
            DBConnectionBase connection = FindConnection(search.ConnectionName);
            string provider = connection.ProviderName;

            List<SearchColumn> columns = new List<SearchColumn> { search.ResultsColumn, search.EastingColumn, search.NorthingColumn };
            columns.AddRange(search.AdditionalResultColumns);

            string sql = string.Format("SELECT {0} FROM {1} WHERE {2}::text ILIKE {3} ORDER BY {2} LIMIT {4} OFFSET {5}",
                string.Join(", ", columns.Select(c => Quote(c.ColumnName) + " AS " + Quote(string.IsNullOrEmpty(c.Alias) ? c.ColumnName : c.Alias))),
                QuoteTable(search.TableName), Quote(search.ResultsColumn.ColumnName), GetDBParameterString("filter", provider),
                GetDBParameterString("count", provider), GetDBParameterString("start", provider));

            // The typed text is matched literally: LIKE's own wildcards and escape in it are escaped.
            string pattern = "%" + (filter ?? string.Empty).Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";

            using (DbConnection db = Open(connection))
            using (DbCommand command = db.CreateCommand())
            {
                command.CommandText = sql;
                command.Parameters.Add(GetParameter("filter", pattern, provider));
                command.Parameters.Add(GetParameter("count", Math.Max(0, end - start), provider));
                command.Parameters.Add(GetParameter("start", start, provider));

                DataSet items = new DataSet();
                DataTable table = new DataTable("items");
                using (DbDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                items.Tables.Add(table);
                return items;
            }
        }

        /// <summary>
        /// Offered in the admin pages.
        /// </summary>
        public bool Ignore
        {
            get { return false; }
        }

        /// <summary>
        /// Configured by the <c>singlesearch</c> section.
        /// </summary>
        public Type ConfigurationClass
        {
            get { return typeof(SingleSearch); }
        }

        /// <summary>
        /// The resource key of the connector's name.
        /// </summary>
        public string ConnectorResXTag
        {
            get { return "SingleSearch_PostGIS"; }
        }

        /// <summary>
        /// The tables and views of the named connection, schema-qualified outside <c>public</c>, in order.
        /// </summary>
        public string[] GetTables(string connectionName)
        {
            List<string> tables = new List<string>();

            using (DbConnection db = Open(FindConnection(connectionName)))
            using (DbCommand command = db.CreateCommand())
            {
                command.CommandText = "SELECT table_schema::text, table_name::text FROM information_schema.tables WHERE table_schema NOT IN ('pg_catalog', 'information_schema') ORDER BY 1, 2";
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        tables.Add(reader.GetString(0) == "public" ? reader.GetString(1) : reader.GetString(0) + "." + reader.GetString(1));
                }
            }

            return tables.ToArray();
        }

        /// <summary>
        /// The columns of <paramref name="table"/> (schema-qualified outside <c>public</c>) in the named connection,
        /// in the table's order.
        /// </summary>
        public string[] GetColumns(string connectionName, string table)
        {
            List<string> columns = new List<string>();
            DBConnectionBase connection = FindConnection(connectionName);
            string[] parts = SplitTable(table);

            using (DbConnection db = Open(connection))
            using (DbCommand command = db.CreateCommand())
            {
                command.CommandText = string.Format("SELECT column_name::text FROM information_schema.columns WHERE table_schema = {0} AND table_name = {1} ORDER BY ordinal_position",
                    GetDBParameterString("schema", connection.ProviderName), GetDBParameterString("table", connection.ProviderName));
                command.Parameters.Add(GetParameter("schema", parts[0], connection.ProviderName));
                command.Parameters.Add(GetParameter("table", parts[1], connection.ProviderName));
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        columns.Add(reader.GetString(0));
                }
            }

            return columns.ToArray();
        }

        private static DBConnectionBase FindConnection(string connectionName)
        {
            DBConnectionBase connection = ConfigurationManager.GetConnectionStrings().FirstOrDefault(c => c.Name == connectionName);
            if (connection == null)
                throw new Exception(string.Format("There is no database connection named '{0}'", connectionName));
            return connection;
        }

        private DbConnection Open(DBConnectionBase connection)
        {
            DbConnection db = GetDbConnection(connection.ConnectionString, connection.ProviderName);
            db.Open();
            return db;
        }

        private static string[] SplitTable(string table)
        {
            int dot = table.IndexOf('.');
            return dot < 0 ? new[] { "public", table } : new[] { table.Substring(0, dot), table.Substring(dot + 1) };
        }

        private static string QuoteTable(string table)
        {
            string[] parts = SplitTable(table);
            return Quote(parts[0]) + "." + Quote(parts[1]);
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
