using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration
{
    /// <summary>
    /// A configuration database made from the shipped schema (site/App_Data/webMapLayersConfig.sql) in a
    /// new temp folder, which |DataDirectory| (and so the "webMapLayersConfig" connection string) points at.
    /// Tests that use it belong to the "Configuration database" collection, so they run one at a time.
    /// </summary>
    public sealed class ConfigDatabase : IDisposable
    {
        private readonly string m_folder;
        private readonly string m_connectionString;

        /// <summary>Creates the database and points |DataDirectory| at it.</summary>
        public ConfigDatabase()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "talbenor-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
            m_connectionString = "Data Source=" + Path.Combine(m_folder, "webMapLayersConfig.db");
            using (SqliteConnection connection = new SqliteConnection(m_connectionString))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(File.ReadAllText(FindSchema()), connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            AppDomain.CurrentDomain.SetData("DataDirectory", m_folder + Path.DirectorySeparatorChar);
        }

        /// <summary>Runs parameterised SQL (@p0, @p1...) and returns the last inserted rowid.</summary>
        public long Insert(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection(m_connectionString))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
                    }
                    command.ExecuteNonQuery();
                }
                using (SqliteCommand command = new SqliteCommand("SELECT last_insert_rowid()", connection))
                {
                    return (long)command.ExecuteScalar();
                }
            }
        }

        /// <summary>Adds a map and returns its MapID.</summary>
        public long AddMap(string name, bool defaultMap = false)
        {
            return Insert("INSERT INTO Map (MapName, Description, DefaultMap, AllowAnonymousAccess, ProjectionID, DisplayProjectionID) VALUES (@p0, @p1, @p2, 1, 1, 2)",
                          name, name + " description", defaultMap ? 1 : 0);
        }

        /// <summary>Removes the temp folder.</summary>
        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            try
            {
                Directory.Delete(m_folder, true);
            }
            catch (IOException)
            {
            }
        }

        internal static string FindSchema()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "site", "App_Data", "webMapLayersConfig.sql");
                if (File.Exists(path))
                {
                    return path;
                }
            }
            throw new FileNotFoundException("site/App_Data/webMapLayersConfig.sql not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }

    /// <summary>The tests that share the process-wide |DataDirectory| and ConfigurationManager caches.</summary>
    [CollectionDefinition("Configuration database", DisableParallelization = true)]
    public class ConfigDatabaseCollection
    {
    }
}
