using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// One open connection (and transaction) to the SQLite configuration database, with the few
    /// statement helpers the writer uses. Values always travel as parameters, given as
    /// name/value pairs: <c>Execute("... WHERE MapID = @MapID", "@MapID", 3)</c>.
    /// </summary>
    internal sealed class SqliteDb : IDisposable
    {
        private readonly SqliteConnection m_connection;
        private SqliteTransaction m_transaction;

        /// <summary>
        /// Opens the database with foreign keys enforced and starts a transaction.
        /// </summary>
        public SqliteDb(string connectionString)
        {
            m_connection = new SqliteConnection(connectionString);
            m_connection.Open();
            using (var cmd = m_connection.CreateCommand())
            {
                cmd.CommandText = "PRAGMA foreign_keys = ON";
                cmd.ExecuteNonQuery();
            }
            m_transaction = m_connection.BeginTransaction();
        }

        /// <summary>
        /// Commits the work done on this connection.
        /// </summary>
        public void Commit()
        {
            m_transaction.Commit();
            m_transaction = null;
        }

        /// <summary>
        /// Rolls back uncommitted work and closes the connection.
        /// </summary>
        public void Dispose()
        {
            if (m_transaction != null)
            {
                m_transaction.Rollback();
                m_transaction = null;
            }
            m_connection.Dispose();
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        public int Execute(string sql, params object[] parameters)
        {
            using (var cmd = CreateCommand(sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs an INSERT and returns the rowid of the new row.
        /// </summary>
        public int Insert(string sql, params object[] parameters)
        {
            Execute(sql, parameters);
            return Convert.ToInt32(Scalar("SELECT last_insert_rowid()"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs a query and returns the first column of the first row (null when there is none).
        /// </summary>
        public object Scalar(string sql, params object[] parameters)
        {
            using (var cmd = CreateCommand(sql, parameters))
            {
                var value = cmd.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// Runs a query and returns its rows.
        /// </summary>
        public DataTable Query(string sql, params object[] parameters)
        {
            using (var cmd = CreateCommand(sql, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                var table = new DataTable();
                table.Locale = CultureInfo.InvariantCulture;
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i), typeof(object));
                }
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        /// <summary>
        /// The column names of a table of this database, in their declared order.
        /// </summary>
        public List<string> Columns(string table)
        {
            var names = new List<string>();
            foreach (DataRow row in Query("SELECT name FROM pragma_table_info(@Table)", "@Table", table).Rows)
            {
                names.Add(Convert.ToString(row[0], CultureInfo.InvariantCulture));
            }
            return names;
        }

        /// <summary>
        /// Copies the rows of <paramref name="table"/> whose <paramref name="keyColumn"/> is
        /// <paramref name="fromKey"/>, giving the copies <paramref name="toKey"/> and new ids.
        /// When <paramref name="andColumn"/> is given, only rows where it equals <paramref name="andValue"/>.
        /// </summary>
        /// <returns>Old id to new id of every copied row.</returns>
        public Dictionary<long, long> CopyRows(string table, string idColumn, string keyColumn, object fromKey, object toKey, string andColumn = null, object andValue = null)
        {
            var map = new Dictionary<long, long>();
            var columns = Columns(table);
            columns.Remove(idColumn);
            string filter = andColumn == null ? "" : $" AND \"{andColumn}\" = @And";
            string select = $"SELECT * FROM \"{table}\" WHERE \"{keyColumn}\" = @Key{filter} ORDER BY \"{idColumn}\"";
            var rows = andColumn == null ? Query(select, "@Key", fromKey) : Query(select, "@Key", fromKey, "@And", andValue);
            string sql = $"INSERT INTO \"{table}\" (\"{string.Join("\", \"", columns)}\") VALUES (@p{string.Join(", @p", Indexes(columns.Count))})";
            foreach (DataRow row in rows.Rows)
            {
                var parameters = new List<object>();
                for (int i = 0; i < columns.Count; i++)
                {
                    object value = row[columns[i]];
                    if (columns[i] == keyColumn)
                    {
                        value = toKey;
                    }
                    parameters.Add("@p" + i);
                    parameters.Add(value);
                }
                long newId = Insert(sql, parameters.ToArray());
                map[Convert.ToInt64(row[idColumn], CultureInfo.InvariantCulture)] = newId;
            }
            return map;
        }

        private static IEnumerable<string> Indexes(int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return i.ToString(CultureInfo.InvariantCulture);
            }
        }

        private SqliteCommand CreateCommand(string sql, object[] parameters)
        {
            var cmd = m_connection.CreateCommand();
            cmd.Transaction = m_transaction;
            cmd.CommandText = sql;
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)parameters[i], ToDbValue(parameters[i + 1]));
            }
            return cmd;
        }

        private static object ToDbValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            if (value.GetType().IsEnum)
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
