using System;
using System.IO;
using Mono.Data.Sqlite;

namespace Talbenor.Web.UI.Tests.Configuration.Write
{
    /// <summary>
    /// A configuration database in a temp file, created from the shipped schema
    /// (site/App_Data/webMapLayersConfig.sql), with SQL helpers for setting up and checking rows.
    /// </summary>
    public sealed class TempConfigDb : IDisposable
    {
        private readonly string m_path;

        public TempConfigDb()
        {
            m_path = Path.Combine(Path.GetTempPath(), "configwrite-" + Guid.NewGuid().ToString("N") + ".db");
            ConnectionString = "Data Source=" + m_path;
            Execute(File.ReadAllText(FindSchema()));
        }

        public string ConnectionString { get; }

        public int Execute(string sql, params object[] values)
        {
            using (var connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                using (var command = Command(connection, sql, values))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        public object Scalar(string sql, params object[] values)
        {
            using (var connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                using (var command = Command(connection, sql, values))
                {
                    var value = command.ExecuteScalar();
                    return value == DBNull.Value ? null : value;
                }
            }
        }

        public long Count(string sql, params object[] values)
        {
            return Convert.ToInt64(Scalar(sql, values));
        }

        /// <summary>
        /// Adds a map row and returns its id.
        /// </summary>
        public long AddMap(string name, bool isDefault = false)
        {
            Execute("INSERT INTO Map (MapName, DefaultMap) VALUES (@p0, @p1)", name, isDefault ? 1 : 0);
            return (long)Scalar("SELECT MapID FROM Map WHERE MapName = @p0", name);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            try
            {
                File.Delete(m_path);
            }
            catch (IOException)
            {
            }
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
        {
            var command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        private static string FindSchema()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "site", "App_Data", "webMapLayersConfig.sql");
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            throw new FileNotFoundException("site/App_Data/webMapLayersConfig.sql not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
