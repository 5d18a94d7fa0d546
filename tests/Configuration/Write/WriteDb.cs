/*
 * Runs one SQL statement against the test configuration database and returns the first column of
 * the first row, or null when that value is DBNull. Count wraps Scalar for COUNT queries and
 * converts the result to a long.
 */
using System;
using Mono.Data.Sqlite;

namespace Talbenor.Web.UI.Tests.Configuration.Write
{
    /// <summary>
    /// Reads rows back from the test configuration database (the one ConfigDatabase made), for the
    /// records the read side does not return.
    /// </summary>
    internal static class WriteDb
    {
        public static object Scalar(string sql, params object[] values)
        {
            // Looks the connection string up in the loaded configuration first. When it is missing
            // there, the executable's own configuration file is opened instead.
            var settings = System.Configuration.ConfigurationManager.ConnectionStrings["webMapLayersConfig"]
                ?? System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["webMapLayersConfig"];
            using (var connection = new SqliteConnection(settings.ConnectionString))
            {
                connection.Open();
                using (var command = new SqliteCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Values are bound in order as @p0, @p1 and so on, matching the names the
                        // callers' SQL uses. A null value is sent as DBNull.
                        command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                    }
                    object value = command.ExecuteScalar();
                    // DBNull becomes null, so callers can use Assert.Null on an empty column. When
                    // no row is found, ExecuteScalar itself returns null.
                    return value == DBNull.Value ? null : value;
                }
            }
        }

        public static long Count(string sql, params object[] values)
        {
            // Convert.ToInt64 gives 0 when Scalar returns null.
            return Convert.ToInt64(Scalar(sql, values));
        }
    }
}
