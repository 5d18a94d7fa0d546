using System;
using System.Data;
using Mono.Data.Sqlite;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// Shared SQLite access of the configuration readers and writers: opens the configuration database and runs
    /// parameterised SQL on it.
    /// </summary>
    public abstract class SQLiteConfigConnection
    {
        private readonly string m_connectionString;

        /// <summary>
        /// Creates the connection helper for a connection string.
        /// </summary>
        /// <param name="connectionString">SQLite connection string of the configuration database.</param>
        protected SQLiteConfigConnection(string connectionString)
        {
            m_connectionString = connectionString;
        }

        /// <summary>
        /// The connection string of the configuration database.
        /// </summary>
        protected string ConnectionString
        {
            get { return m_connectionString; }
        }

        /// <summary>
        /// Opens a connection with foreign keys enforced (so deleting a map deletes its rows).
        /// </summary>
        /// <returns>The open connection.</returns>
        protected SqliteConnection OpenConnection()
        {
            SqliteConnection connection = new SqliteConnection(m_connectionString);
            connection.Open();
            using (SqliteCommand command = new SqliteCommand("PRAGMA foreign_keys = ON", connection))
            {
                command.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>
        /// Makes a command with its parameters named @p0, @p1... in the order given.
        /// </summary>
        /// <param name="connection">Open connection.</param>
        /// <param name="sql">SQL text using @p0, @p1...</param>
        /// <param name="values">Parameter values; null is written as NULL.</param>
        /// <returns>The command.</returns>
        protected static SqliteCommand CreateCommand(SqliteConnection connection, string sql, params object[] values)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
                }
            }
            return command;
        }

        /// <summary>
        /// Runs a query and returns its rows.
        /// </summary>
        /// <param name="sql">SQL text using @p0, @p1...</param>
        /// <param name="values">Parameter values.</param>
        /// <returns>The rows.</returns>
        protected DataTable Query(string sql, params object[] values)
        {
            DataTable table = new DataTable();
            Fill(table, sql, values);
            return table;
        }

        /// <summary>
        /// Runs a query and loads its rows into a table (a typed table keeps its own columns).
        /// </summary>
        /// <param name="table">Table to fill.</param>
        /// <param name="sql">SQL text using @p0, @p1...</param>
        /// <param name="values">Parameter values.</param>
        protected void Fill(DataTable table, string sql, params object[] values)
        {
            using (SqliteConnection connection = OpenConnection())
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
            {
                adapter.Fill(table);
            }
        }

        /// <summary>
        /// Runs a query and returns the first column of the first row, or null.
        /// </summary>
        /// <param name="sql">SQL text using @p0, @p1...</param>
        /// <param name="values">Parameter values.</param>
        /// <returns>The value, or null when there is no row or it is NULL.</returns>
        protected object Scalar(string sql, params object[] values)
        {
            using (SqliteConnection connection = OpenConnection())
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            {
                object value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        /// <param name="sql">SQL text using @p0, @p1...</param>
        /// <param name="values">Parameter values.</param>
        /// <returns>Rows changed.</returns>
        protected int Execute(string sql, params object[] values)
        {
            using (SqliteConnection connection = OpenConnection())
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }
    }
}
