using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;

namespace Talbenor.Web.Security.ClaimsAware.Identity.Models
{
    /// <summary>
    /// Runs the stores' parameterised SQL against the configuration database (SQLite), one
    /// connection per call.
    /// </summary>
    internal class SecurityDatabase
    {
        private readonly string m_connectionString;

        /// <summary>
        /// Commands against the database named by the connection string.
        /// </summary>
        public SecurityDatabase(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            m_connectionString = connectionString;
        }

        /// <summary>
        /// Runs the statements in one transaction; each is SQL text with its parameters as
        /// name/value pairs.
        /// </summary>
        public void Execute(params Statement[] statements)
        {
            using (var connection = new SqliteConnection(m_connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (Statement statement in statements)
                    {
                        using (SqliteCommand command = CreateCommand(connection, statement.Sql, statement.Parameters))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Reads every row of a query through the given reader function.
        /// </summary>
        public List<T> Query<T>(string sql, Func<IDataRecord, T> read, params object[] parameters)
        {
            var rows = new List<T>();
            using (var connection = new SqliteConnection(m_connectionString))
            {
                connection.Open();
                using (SqliteCommand command = CreateCommand(connection, sql, parameters))
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(read(reader));
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// The text form in which dates are stored.
        /// </summary>
        public static object FromDate(DateTime value)
        {
            return value.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A stored date, or DateTime.MinValue for none.
        /// </summary>
        public static DateTime ToDate(IDataRecord record, string column)
        {
            string text = ToText(record, column);
            return string.IsNullOrEmpty(text) ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// A stored text, or null.
        /// </summary>
        public static string ToText(IDataRecord record, string column)
        {
            object value = record[column];
            return value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A stored 0/1 flag.
        /// </summary>
        public static bool ToBool(IDataRecord record, string column)
        {
            object value = record[column];
            return value != DBNull.Value && Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>
        /// A stored integer.
        /// </summary>
        public static int ToInt(IDataRecord record, string column)
        {
            return Convert.ToInt32(record[column], CultureInfo.InvariantCulture);
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, object[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                command.Parameters.Add(new SqliteParameter((string)parameters[i], parameters[i + 1] ?? DBNull.Value));
            }
            return command;
        }
    }

    /// <summary>
    /// One SQL statement and its parameters as name/value pairs.
    /// </summary>
    internal class Statement
    {
        /// <summary>
        /// A statement with its parameters as name/value pairs.
        /// </summary>
        public Statement(string sql, params object[] parameters)
        {
            Sql = sql;
            Parameters = parameters;
        }

        /// <summary>
        /// The SQL text.
        /// </summary>
        public string Sql { get; private set; }

        /// <summary>
        /// The parameters as name/value pairs.
        /// </summary>
        public object[] Parameters { get; private set; }
    }
}
